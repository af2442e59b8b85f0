using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace RALRORIO.Tests
{
	/// <summary>
	/// Runs the modeler's stand-in (stubs/host) on a plug-in folder of the build, as the README's
	/// start command does, and returns what it prints.
	/// </summary>
	public static class HostRunner
	{
		public static readonly string Root = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(HostRunner).Assembly.Location), "../../../.."));

		public static string Run(string plugin, params string[] commands)
		{
			var start = new ProcessStartInfo("mono")
			{
				Arguments = string.Join(" ", new[] { "stubs/host/bin/Debug/net48/MQHost.exe", "plugins/" + plugin }.Concat(commands).Select(a => "\"" + a + "\"")),
				WorkingDirectory = Root,
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				StandardOutputEncoding = Encoding.UTF8,
			};
			start.EnvironmentVariables["MONO_IOMAP"] = "all";
			using (var process = Process.Start(start))
			{
				string output = process.StandardOutput.ReadToEnd();
				string error = process.StandardError.ReadToEnd();
				process.WaitForExit();
				return output + error;
			}
		}
	}
}
