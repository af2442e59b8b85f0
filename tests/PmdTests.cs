/*
 * Writes every PMD section into memory, loads it with Import and checks a value from each section.
 * Load must answer false for a wrong header letter, a wrong version, or a stream too short to hold
 * them.
 */
using System.IO;
using RALRORIO.PMD;
using Xunit;

namespace RALRORIO.Tests
{
	public class PmdTests
	{
		[Fact]
		public void LoadReadsEverySectionAsWritten()
		{
			var stream = new MemoryStream();
			var w = new PmdWriter(stream);
			w.Header("初音ミク", "コメント");
			w.UInt(3);
			w.Vertex(1, 2, 3, 0.25f, 0.75f);
			w.Vertex(4, 5, 6, 0, 1);
			w.Vertex(7, 8, 9, 1, 0);
			w.UInt(6);
			w.UShorts(0, 1, 2, 2, 1, 0);
			// The two materials cover 3 edges each, which matches the 6 indices above.
			w.UInt(2);
			w.Material(1, 0.5f, 0.25f, 0.8f, 5, 3, "tex.bmp");
			w.Material(0, 1, 0, 1, 10, 3, "");
			w.UShorts(2);
			w.Bone("センター", -1, 1, 0, 0, 1, 0);
			w.Bone("頭", 0, 0, 7, 0, 2, 0);
			// One IK: two ushorts, a member count of 2, Parameter1 15, a float, and then the two
			// member bones.
			w.UShorts(1);
			w.UShorts(1, 0);
			w.Byte(2);
			w.UShorts(15);
			w.Floats(0.5f);
			w.UShorts(0, 1);
			// One morph: a 20-byte name, an item count of 1, a byte, and one item of four uints.
			w.UShorts(1);
			w.Sjis("まばたき", 20);
			w.UInt(1);
			w.Byte(3);
			w.UInt(7); w.UInt(8); w.UInt(9); w.UInt(10);
			w.Flush();
			stream.Position = 0;

			var import = new Import();
			Assert.True(import.Load(new BinaryReader(stream)));
			var d = import.Document;
			// Shift-JIS names come back without the zero bytes that pad them to 20.
			Assert.Equal("初音ミク", d.Name);
			Assert.Equal("コメント", d.Comment);
			Assert.Equal(3, d.Vertices.Count);
			Assert.Equal(6f, d.Vertices[1].Position.Z);
			Assert.Equal(0.75f, d.Vertices[0].TexCoord.Y);
			// The weight of 100 and the ambient of 0.4 come from the values PmdWriter fixes for
			// every vertex and material.
			Assert.Equal(100, d.Vertices[0].Weight);
			Assert.Equal(new ushort[] { 0, 1, 2, 2, 1, 0 }, d.Indices);
			Assert.Equal(2, d.Materials.Count);
			Assert.Equal(0.8f, d.Materials[0].Diffuse.W);
			Assert.Equal(5f, d.Materials[0].Shininess);
			Assert.Equal(0.4f, d.Materials[0].Ambient.Z);
			Assert.Equal(3u, d.Materials[1].NumberEdges);
			Assert.Equal("tex.bmp", d.Materials[0].TextureFileName);
			Assert.Equal("", d.Materials[1].TextureFileName);
			Assert.Equal("頭", d.Bones[1].Name);
			Assert.Equal(-1, d.Bones[0].ParentIndex);
			Assert.Equal(BoneKind.InvisibleProtected, d.Bones[1].Kind);
			Assert.Equal(2f, d.Bones[1].Position.Y);
			Assert.Equal(15, d.IKs[0].Parameter1);
			Assert.Equal(new ushort[] { 0, 1 }, d.IKs[0].MemberBones);
			Assert.Equal("まばたき", d.Morphs[0].Name);
			Assert.Equal(3, d.Morphs[0].Reserved);
			Assert.Equal(10u, d.Morphs[0].Items[0].Data4);
		}

		[Theory]
		[InlineData(new byte[] { (byte)'P', (byte)'m', (byte)'x', 0, 0, 0x80, 0x3F })]
		[InlineData(new byte[] { (byte)'P', (byte)'m', (byte)'d', 0, 0, 0, 0x40 })]
		[InlineData(new byte[] { (byte)'P', (byte)'m' })]
		public void LoadRejectsAStreamWithoutThePmdHeaderAndVersion(byte[] data)
		{
			Assert.False(new Import().Load(new BinaryReader(new MemoryStream(data))));
		}
	}
}
