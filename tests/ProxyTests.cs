/*
 * Checks what the proxy reports for a plug-in folder before any command runs. Also checks that a
 * folder with no plug-in yields a fallback whose only menu item answers false.
 */
using Xunit;

namespace RALRORIO.Tests
{
	public class ProxyTests
	{
		[Fact]
		public void ThePluginFolderAnswersItsPluginsIdNameTypeAndMenu()
		{
			string output = HostRunner.Run("VColorDotNet");
			Assert.Contains("product 1179403608, ID 4032199365\n", output);
			Assert.Contains("name: Erase Vertex Color .NET Plugin       Copyright(C) 2009 Sample Works\n", output);
			Assert.Contains("type: select\nmenu 0: 頂点カラーを削除する\n", output);
			Assert.DoesNotContain("menu 1", output);
		}

		[Fact]
		public void AFolderWithNoPluginFallsBackToNullPluginImplements()
		{
			// The None folder holds no plug-in for the proxy to load.
			string output = HostRunner.Run("None", "menu 0");
			Assert.Contains("name: Null Plugin / .NET Proxy Plugin / Copyright(C) 2009 RALRORIO\n", output);
			Assert.Contains("menu 0: .NET Proxy Plugin用のプラグインを見つけられませんでした。\n", output);
			Assert.Contains("> menu 0\nanswer: False\n", output);
		}
	}
}
