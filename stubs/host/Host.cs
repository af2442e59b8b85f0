// Stand-in for the 3D modeler (a host program, not rebuilt). Given one plug-in folder (the proxy,
// RALRORIO.dll and the stand-in library libmqsdk.so, the plug-in in its dotnet subfolder) and a
// list of commands, it loads the proxy and calls its entry points by name, as the modeler finds a
// plug-in's exports by name. Its document lives in libmqsdk.so; its commands do what a user does,
// and it prints the document, the menu, the plug-in's windows and its message boxes, which it reads
// and closes as a user would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

static unsafe class Host
{
	/// <summary>The modeler version this stands in for, as MQCheckVersion is asked.</summary>
	const uint ModelerVersion = 9360;

	/// <summary>The stand-in library, by the name that finds the copy loaded from the plug-in folder.</summary>
	const string Library = "libmqsdk.so";

	[StructLayout(LayoutKind.Sequential)]
	struct Point3 { public float X, Y, Z; }

	[DllImport("libdl.so.2")] static extern IntPtr dlopen(string file, int flags);
	[DllImport(Library)] static extern IntPtr HostNewDocument();
	[DllImport(Library)] static extern IntPtr HostDescribe(IntPtr document);
	[DllImport(Library)] static extern IntPtr DocumentGetScene(IntPtr document, int index);
	[DllImport(Library)] static extern int DocumentAddObject(IntPtr document, IntPtr obj);
	[DllImport(Library, EntryPoint = "DocumentSelectVertex")] static extern int SelectVertex(IntPtr document, int obj, int vertex);
	[DllImport(Library)] static extern IntPtr ObjectCreate();
	[DllImport(Library)] static extern void ObjectSetName(IntPtr obj, byte[] name, int size);
	[DllImport(Library)] static extern int ObjectAddVertex(IntPtr obj, Point3 point);
	[DllImport(Library, EntryPoint = "ObjectAddFace")] static extern int AddFace(IntPtr obj, int count, int[] points);
	[DllImport(Library, EntryPoint = "ObjectSetFaceVertexColor")] static extern void SetCornerColour(IntPtr obj, int face, int corner, uint colour);
	[DllImport(Library)] static extern void KeynoteSetFrame(int frame);

	static readonly string[] typeNames = { "", "import", "", "create", "object", "select", "station", "command" };
	static Type module;
	static IntPtr document, current;
	static int currentIndex = -1;

	static int Main(string[] args)
	{
		if (args.Length == 0)
		{
			Console.Error.WriteLine("usage: MQHost.exe PLUGIN-FOLDER [COMMAND ...]");
			return 2;
		}
		Console.OutputEncoding = new UTF8Encoding(false);
		string folder = Path.GetFullPath(args[0]);
		// The proxy's DllImport(Library) and this program's must reach the one library, so it is
		// loaded from the plug-in folder first (RTLD_NOW | RTLD_GLOBAL).
		if (dlopen(Path.Combine(folder, "libmqsdk.so"), 0x102) == IntPtr.Zero)
		{
			Console.Error.WriteLine("no libmqsdk.so in " + folder);
			return 2;
		}
		return Start(folder, args.Skip(1));
	}

	/// <summary>
	/// Apart from Main, as Mono binds a method's DllImports when it compiles it: after the dlopen.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	static int Start(string folder, IEnumerable<string> commands)
	{
		module = Assembly.LoadFrom(Path.Combine(folder, "RALRORIO.Metasequoia.Plugins.ProxyPlugin.dll")).GetType("Module1");
		if (((delegate*<uint, uint>)Export("MQCheckVersion"))(ModelerVersion) == 0)
		{
			Console.WriteLine("The plug-in does not run on this version of the modeler.");
			return 1;
		}
		document = HostNewDocument();
		PrintPlugin();
		// Windows open only where there is a display (run under xvfb-run).
		bool display = Environment.GetEnvironmentVariable("DISPLAY") != null;
		if (display)
		{
			var timer = new Timer { Interval = 50 };
			timer.Tick += delegate { CloseMessageBoxes(); };
			timer.Start();
		}
		foreach (string command in commands)
		{
			Console.WriteLine("> " + command);
			Run(command.Split(' '));
			if (display) PrintWindows();
		}
		return 0;
	}

	/// <summary>The entry point of that name, to be called as the export it stands for.</summary>
	static IntPtr Export(string name)
	{
		return module.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).MethodHandle.GetFunctionPointer();
	}

	static string Text(sbyte* text)
	{
		return Marshal.PtrToStringAnsi(new IntPtr(text));
	}

	static void PrintPlugin()
	{
		uint product, id;
		((delegate*<uint*, uint*, void>)Export("MQGetPlugInID"))(&product, &id);
		int type = ((delegate*<int>)Export("MQGetPlugInType"))();
		Console.WriteLine("product {0}, ID {1}", product, id);
		Console.WriteLine("name: " + Text(((delegate*<sbyte*>)Export("MQGetPlugInName"))()));
		Console.WriteLine("type: " + (type < typeNames.Length ? typeNames[type] : type.ToString()));
		for (int i = 0; type == 1; i++)
		{
			string fileType = Text(((delegate*<int, sbyte*>)Export("MQEnumFileType"))(i));
			if (fileType == null) break;
			Console.WriteLine("file type {0}: {1} (.{2})", i, fileType, Text(((delegate*<int, sbyte*>)Export("MQEnumFileExt"))(i)));
		}
		for (int i = 0; type != 1; i++)
		{
			string text = Text(((delegate*<int, sbyte*>)Export("MQEnumString"))(i));
			if (text == null) break;
			Console.WriteLine("menu {0}: {1}", i, text);
		}
	}

	static void Run(string[] c)
	{
		void* doc = document.ToPointer();
		switch (c[0])
		{
		case "object":
			current = ObjectCreate();
			byte[] name = Encoding.UTF8.GetBytes(c[1] + "\0");
			ObjectSetName(current, name, name.Length);
			currentIndex = DocumentAddObject(document, current);
			break;
		case "vertex":
			ObjectAddVertex(current, new Point3 { X = float.Parse(c[1]), Y = float.Parse(c[2]), Z = float.Parse(c[3]) });
			break;
		case "face":
			AddFace(current, c.Length - 1, c.Skip(1).Select(int.Parse).ToArray());
			break;
		case "colour":
			SetCornerColour(current, int.Parse(c[1]), int.Parse(c[2]), Convert.ToUInt32(c[3], 16));
			break;
		case "select":
			SelectVertex(document, currentIndex, int.Parse(c[1]));
			break;
		case "keynote-frame":
			KeynoteSetFrame(int.Parse(c[1]));
			break;
		case "import":
			Import(string.Join(" ", c.Skip(1)));
			break;
		case "menu":
			Console.WriteLine("answer: " + (((delegate*<int, void*, int>)Export("MQExecute"))(int.Parse(c[1]), doc) != 0));
			break;
		case "activate":
		case "deactivate":
			((delegate*<int>)Export("MQInitialize"))();
			Console.WriteLine("active: " + (((delegate*<void*, int, int>)Export("MQActivate"))(doc, c[0] == "activate" ? 1 : 0) != 0));
			break;
		case "move":
		case "click":
			int* state = stackalloc int[2];
			state[0] = int.Parse(c[1]);
			state[1] = int.Parse(c[2]);
			void* scene = DocumentGetScene(document, 0).ToPointer();
			foreach (string e in c[0] == "move" ? new[] { "MQOnMouseMove" } : new[] { "MQOnLeftButtonDown", "MQOnLeftButtonUp" })
				((delegate*<void*, void*, void*, int>)Export(e))(doc, scene, state);
			break;
		case "print":
			Console.Write(Marshal.PtrToStringAnsi(HostDescribe(document)));
			break;
		default:
			Console.WriteLine("unknown command: " + c[0]);
			break;
		}
	}

	/// <summary>Imports the file with the plug-in's file type whose extension it has.</summary>
	static void Import(string file)
	{
		string extension = Path.GetExtension(file).TrimStart('.');
		for (int i = 0; ; i++)
		{
			string ext = Text(((delegate*<int, sbyte*>)Export("MQEnumFileExt"))(i));
			if (ext == null)
			{
				Console.WriteLine("no file type for ." + extension);
				return;
			}
			if (string.Equals(ext, extension, StringComparison.OrdinalIgnoreCase))
			{
				IntPtr name = Marshal.StringToHGlobalAnsi(Path.GetFullPath(file));
				Console.WriteLine("answer: " + (((delegate*<int, sbyte*, void*, int>)Export("MQImportFile"))(i, (sbyte*)name, document.ToPointer()) != 0));
				Marshal.FreeHGlobal(name);
				return;
			}
		}
	}

	/// <summary>Reads each open message box and presses its first button.</summary>
	static void CloseMessageBoxes()
	{
		foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
		{
			Type type = form.GetType();
			if (type.Name != "MessageBoxForm") continue;
			Console.WriteLine("message box: " + type.GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form));
			((Button[])type.GetField("buttons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form))[0].PerformClick();
		}
	}

	/// <summary>Prints each visible window of the plug-in: its title and the text it shows.</summary>
	static void PrintWindows()
	{
		Application.DoEvents();
		foreach (Form form in Application.OpenForms)
		{
			if (!form.Visible || form.GetType().Name == "MessageBoxForm") continue;
			Console.WriteLine("window \"{0}\"{1}:", form.Text, form.TopMost ? " (top-most)" : "");
			foreach (Control control in form.Controls)
				Console.WriteLine("  " + control.Text.Replace("\r\n", "\n  "));
		}
	}
}
