/*
 * Builds a small PMD model in a temporary file, has the host import it with the PmdImporter
 * plug-in folder and print the document, then checks the printed mesh, materials and bone object.
 * WriteModel takes the bone section as a delegate, so each test varies only the bones while the
 * rest of the file stays the same.
 */
using System;
using System.IO;
using Xunit;

namespace RALRORIO.Tests
{
	public class ImportTests
	{
		/// <summary>
		/// Five vertices, three triangles, the first material on one triangle and the second on two,
		/// and three bones in a chain: the model of README's example (stubs/host/example.pmd).
		/// </summary>
		public static void WriteModel(Stream stream, Action<PmdWriter> bones)
		{
			var w = new PmdWriter(stream);
			w.Header("example", "");
			w.UInt(5);
			w.Vertex(0, 0, 1, 0, 0);
			w.Vertex(1, 0, 1, 1, 0);
			w.Vertex(0, 1, 2, 0, 1);
			w.Vertex(1, 1, 2, 1, 1);
			w.Vertex(0, 2, 3, 0.5f, 0.25f);
			// Nine indices make three triangles. The materials take 3 and then 6 of them, so face
			// 0 gets material 0 and faces 1 and 2 get material 1.
			w.UInt(9);
			w.UShorts(0, 1, 2, 1, 3, 2, 2, 3, 4);
			w.UInt(2);
			w.Material(1, 0.5f, 0.25f, 0.8f, 5, 3, "tex.bmp");
			w.Material(0, 1, 0, 1, 10, 6, "");
			bones(w);
			// Zero IKs and zero morphs end the file.
			w.UShorts(0, 0);
			w.Flush();
		}

		public static void ChainOfThreeBones(PmdWriter w)
		{
			w.UShorts(3);
			w.Bone("センター", -1, 1, 0, 0, 1, 0.5f);
			w.Bone("上半身", 0, 2, 0, 0, 2, 0.5f);
			w.Bone("頭", 1, 0, 0, 0, 3, 0.5f);
		}

		static string Import(Action<PmdWriter> bones)
		{
			// A GUID name keeps runs apart. HostRunner quotes the import command as one argument,
			// and the host rejoins the path after splitting it at spaces.
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pmd");
			using (var stream = File.Create(file)) WriteModel(stream, bones);
			try { return HostRunner.Run("RALRORIO.PmdImporter", "import " + file, "print"); }
			finally { File.Delete(file); }
		}

		[Fact]
		public void ImportingAPmdFileAddsTheMeshItsMaterialsAndTheBones()
		{
			string output = Import(ChainOfThreeBones);
			Assert.Contains("file type 0: PMD (*.pmd) (.pmd)\n", output);
			Assert.Contains("answer: True\n", output);
			// Each z comes back negated: (0, 0, 1) prints as (0, 0, -1). Both materials print the
			// same ambient and specular, since the writer gives every material the same values for
			// those.
			Assert.Contains(
				"object 0 \"sdef:main\": 5 vertices, 3 faces\n" +
				"  v0 (0, 0, -1)\n  v1 (1, 0, -1)\n  v2 (0, 1, -2)\n  v3 (1, 1, -2)\n  v4 (0, 2, -3)\n" +
				"  f0 0 1 2 uv (0, 0) (1, 0) (0, 1) colours 00000000 00000000 00000000 material 0\n" +
				"  f1 1 3 2 uv (1, 0) (1, 1) (0, 1) colours 00000000 00000000 00000000 material 1\n" +
				"  f2 2 3 4 uv (0, 1) (1, 1) (0.5, 0.25) colours 00000000 00000000 00000000 material 1\n" +
				"object 1 \"bone:bones\": 6 vertices, 4 faces\n" +
				"  v0 (0, 0, 0)\n  v1 (0, 1, -0.5)\n  v2 (0, 2, -0.5)\n  v3 (0, 3, -0.5)\n  v4 (0.25, 1, -0.5)\n  v5 (0.25, 2, -0.5)\n" +
				"  f0 0 1 uv (0, 0) (0, 0) colours 00000000 00000000 material -1\n" +
				"  f1 1 2 4 uv (0, 0) (0, 0) (0, 0) colours 00000000 00000000 00000000 material -1\n" +
				"  f2 1 2 uv (0, 0) (0, 0) colours 00000000 00000000 material -1\n" +
				"  f3 2 3 5 uv (0, 0) (0, 0) (0, 0) colours 00000000 00000000 00000000 material -1\n" +
				"material 0: colour (1, 0.5, 0.25), alpha 0.8, diffuse 0.620835, ambient 0.281557, specular 0.5, power 5, texture \"tex.bmp\"\n" +
				"material 1: colour (0, 1, 0), alpha 1, diffuse 0.58661, ambient 0.281557, specular 0.5, power 10, texture \"\"\n",
				output);
		}

		[Fact]
		public void BonesWithNoChildOrOfZeroLengthAddNoFaces()
		{
			string output = Import(w =>
			{
				w.UShorts(3);
				w.Bone("センター", -1, 1, 0, 0, 1, 0);
				w.Bone("同じ位置", 0, 2, 0, 0, 1, 0);
				w.Bone("先", 1, 0, 0, 0, 1, 0);
			});
			// Each child lies on its own bone and the last bone names child 0, so no faces are
			// made. The object keeps one vertex per bone plus one more.
			Assert.Contains("object 1 \"bone:bones\": 4 vertices, 0 faces\n", output);
		}
	}
}
