/*
 * Drives the host with lists of commands against sample plug-in folders and checks what it prints:
 * corner colours after an erase, message boxes from menu answers, and a command plug-in's window
 * and visual objects. Each run is its own host process, so no state carries between tests.
 */
using Xunit;

namespace RALRORIO.Tests
{
	public class PluginTests
	{
		/// <summary>Two objects with faces of three and four points and some corner colours.</summary>
		static string[] TwoObjects(string selectInA, string selectInB)
		{
			return new[]
			{
				"object a", "vertex 0 0 0", "vertex 1 0 0", "vertex 1 1 0", "vertex 0 1 0", "vertex 5 5 5",
				"face 0 1 2", "face 0 2 3 1", "colour 0 0 FF0000FF", "colour 0 1 FF00FF00", "colour 1 2 11223344", selectInA,
				"object b", "vertex 0 0 0", "vertex 2 0 0", "vertex 2 2 0", "face 0 1 2", "colour 0 1 AABBCCDD", selectInB,
				"menu 0", "print",
			};
		}

		[Fact]
		public void EraseVertexColourWhitensTheCornersOfSelectedVerticesInEveryObject()
		{
			var commands = new System.Collections.Generic.List<string>(TwoObjects("select 2", "select 1")) { "menu 1", "print" };
			string output = HostRunner.Run("VColorDotNet", commands.ToArray());
			Assert.Contains("> menu 0\nanswer: True\n", output);
			// Vertex 2 is corner 2 of f0 and corner 1 of f1, so only those corners turn white.
			// Corner 2 of f1 is vertex 3 and keeps 11223344.
			Assert.Contains("  f0 0 1 2 uv (0, 0) (0, 0) (0, 0) colours FF0000FF FF00FF00 FFFFFFFF material -1\n", output);
			Assert.Contains("  f1 0 2 3 1 uv (0, 0) (0, 0) (0, 0) (0, 0) colours 00000000 FFFFFFFF 11223344 00000000 material -1\n", output);
			Assert.Contains("  f0 0 1 2 uv (0, 0) (0, 0) (0, 0) colours 00000000 FFFFFFFF 00000000 material -1\n", output);
			// Index 1 is past the plug-in's only menu item, so it answers false.
			Assert.Contains("> menu 1\nanswer: False\n> print\n", output);
			Assert.Contains("settings: opened 1, closed 1\n", output);
		}

		[Fact]
		public void EraseVertexColourAnswersFalseWhereNoSelectedVertexIsOnAFace()
		{
			string output = HostRunner.Run("VColorDotNet", TwoObjects("select 4", "print"));
			Assert.Contains("> menu 0\nanswer: False\n", output);
			Assert.DoesNotContain("FFFFFFFF", output);
			// The final print still shows b's colour, since nothing was selected in b.
			Assert.Contains("AABBCCDD", output.Substring(output.LastIndexOf("> print")));
		}

		[Fact]
		public void KeynoteCoOpShowsTheKeynotePluginsAnswers()
		{
			// Message boxes are printed by the host's timer, which runs only where DISPLAY is set.
			// Each box shows before its answer because it is closed while the command is still
			// running. After menu 2 the frame reads 0 again.
			string output = HostRunner.Run("RALRORIO.Metasequoia.Keynote", "menu 0", "menu 1", "keynote-frame 42", "menu 3", "menu 2", "menu 3", "menu 4", "menu 5");
			Assert.Contains(
				"> menu 0\nmessage box: Keynoteはアクティブです。\nanswer: True\n" +
				"> menu 1\nmessage box: 30 FPS\nanswer: True\n" +
				"> keynote-frame 42\n> menu 3\nmessage box: Frame 42\nanswer: True\n" +
				"> menu 2\nanswer: True\n> menu 3\nmessage box: Frame 0\nanswer: True\n" +
				"> menu 4\nmessage box: Version 200\nanswer: True\n" +
				"> menu 5\nanswer: False\n", output);
		}

		[Fact]
		public void CommandSampleDrawsAxesAndShowsWhatLiesUnderTheMouse()
		{
			string output = HostRunner.Run("CommandPluginDotNet", "object a", "vertex 0 0 0", "vertex 1 0 0", "vertex 1 1 0", "face 0 1 2",
				"activate", "print", "move 420 240", "move 100 100", "deactivate", "print");
			const string window = "window \".NET Command Plugin Sample (C)2009 Plugin Author\" (top-most):\n";
			Assert.Contains("> activate\nactive: True\n" + window, output);
			Assert.Contains(
				"visual 0 \"\": 2 vertices, 1 faces, colour (1, 0, 0)\n  v0 (0, 0, 0)\n  v1 (1, 0, 0)\n" +
				"  f0 0 1 uv (0, 0) (0, 0) colours 00000000 00000000 material -1\n" +
				"visual 1 \"\": 2 vertices, 1 faces, colour (0, 1, 0)\n  v0 (0, 0, 0)\n  v1 (0, 1, 0)\n" +
				"  f0 0 1 uv (0, 0) (0, 0) colours 00000000 00000000 material -1\n" +
				"visual 2 \"\": 2 vertices, 1 faces, colour (0, 0, 1)\n  v0 (0, 0, 0)\n  v1 (0, 0, 1)\n", output);
			// Here 420,240 hits vertex 1 of object 0, and 100,100 hits nothing, so every index is
			// -1.
			Assert.Contains("> move 420 240\n" + window + "  Vertex,\n  (1,0,0)\n  O:0, V:1, L:-1, F:-1\n", output);
			Assert.Contains("> move 100 100\n" + window + "  Nothing,\n  (0,0,0)\n  O:-1, V:-1, L:-1, F:-1\n", output);
			string afterwards = output.Substring(output.IndexOf("> deactivate"));
			Assert.StartsWith("> deactivate\nactive: False\n> print\n", afterwards);
			Assert.DoesNotContain("visual", afterwards);
			Assert.DoesNotContain("window", afterwards);
		}
	}
}
