/*
 * Hosts one managed plugin behind the modeler's C entry points. Block lazily allocates the 16-byte
 * server and returns the core block that GetBasePluginInstance gives for it. CreateBasePlugin
 * picks the plugin class and its kind, builds the 128-byte block, and writes the kind at the
 * server's offset 0. Every MQ entry point reads that kind through Kind and casts the same block
 * pointer to the matching core type before calling that kind's function, so the block and the
 * recorded kind must agree. Event entry points split between command and station functions, and
 * mouse events reach only the command handlers, which call the managed plugin kept in the block's
 * slot at offset 8.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text;
using RALRORIO.Metasequoia.Plugins;

/// <summary>
/// The start of the proxy and the entry points that the modeler finds by name. One process hosts
/// one plugin: the first entry point that needs it creates it.
/// </summary>
internal partial class Module1
{
	/// <summary>
	/// Null until the first Block call; after that it holds 16 unmanaged bytes, with the plugin
	/// kind at offset 0 and a pointer-sized field at offset 4, and it is allocated only once.
	/// </summary>
	private unsafe static DotNetPluginServer* server;

	/// <summary>
	/// These are parallel arrays: the base at index i gives the kind at index i. CreateBasePlugin
	/// takes the first base the plugin type derives from, so this order decides the kind of a type
	/// that matches more than one base. A new kind needs an entry in both arrays and in every
	/// switch below.
	/// </summary>
	private static readonly Type[] pluginBases = { typeof(CreatePlugin), typeof(SelectPlugin), typeof(ObjectPlugin), typeof(ImportPlugin), typeof(CommandPlugin), typeof(StationPlugin) };
	private static readonly PluginType[] pluginKinds = { PluginType.Create, PluginType.Select, PluginType.Object, PluginType.Import, PluginType.Command, PluginType.Station };

	/// <summary>
	/// The text zero-terminated in the system code page, as the modeler takes strings.
	/// </summary>
	internal static byte[] AnsiBytes(string text)
	{
		// The terminator is appended before encoding, so "ab" yields 3 bytes with the last one 0,
		// and callers pass that full length, terminator included.
		return Encoding.Default.GetBytes(text + "\0");
	}

	internal static MQColor ToNativeColor(RALRORIO.Metasequoia.Plugins.Color color)
	{
		// Only the R, G and B components are carried over.
		return new MQColor { r = color.R, g = color.G, b = color.B };
	}

	/// <summary>
	/// Finds the plugin class in the dotnet subfolder, or takes NullPluginImplements where there
	/// is none, and creates it in a new core block of its kind with a Core and the service of that
	/// kind. The kind is kept at offset 0 of the server.
	/// </summary>
	internal unsafe static MQBasePlugin* CreateBasePlugin(DotNetPluginServer* p)
	{
		Type type = Module1.FindPluginTypeInFolder();
		// With no type the loop does not run, and a type that none of the listed bases matches
		// also leaves the kind at Select.
		PluginType kind = PluginType.Select;
		for (int i = 0; type != null && i < pluginBases.Length; i++)
		{
			if (pluginBases[i].IsAssignableFrom(type))
			{
				kind = pluginKinds[i];
				break;
			}
		}
		*(int*)p = (int)kind;
		// AllocHGlobal does not clear memory, so all 128 bytes are zeroed first; this leaves the
		// slots at 8 and 12 empty until they are filled below.
		byte* block = (byte*)Marshal.AllocHGlobal(128);
		for (int i = 0; i < 128; i++) block[i] = 0;
		// Runs for offsets 16, 44, 72 and 100, so the four 28-byte string buffers fill the block
		// exactly up to byte 128.
		for (int offset = 16; offset <= 100; offset += 28)
		{
			Module1.StringBufferInit((StringBuffer*)(block + offset));
		}
		// Core gets two views of the same block: Proxy at offset 4 and MQProxy at its start.
		Core core = new Core { Proxy = (PluginProxy*)(block + 4), MQProxy = (MQPluginProxy*)block };
		IPluginService service;
		// Each kind allocates its own plugin slot at offset 8 and builds its service over the
		// start of the block; Command takes the default branch.
		switch (kind)
		{
		case PluginType.Create:
			Module1.AllocateCreatePluginSlot((CreatePluginRoot*)(block + 8));
			service = new MQCreatePluginService((MQCreatePluginCore*)block);
			break;
		case PluginType.Select:
			Module1.AllocateSelectPluginSlot((SelectPluginRoot*)(block + 8));
			service = new MQSelectPluginService((MQSelectPluginCore*)block);
			break;
		case PluginType.Object:
			Module1.AllocateObjectPluginSlot((ObjectPluginRoot*)(block + 8));
			service = new MQObjectPluginService((MQObjectPluginCore*)block);
			break;
		case PluginType.Import:
			Module1.AllocateImportPluginSlot((ImportPluginRoot*)(block + 8));
			service = new MQImportPluginService((MQImportPluginCore*)block);
			break;
		case PluginType.Station:
			Module1.AllocateStationPluginSlot((StationPluginRoot*)(block + 8));
			service = new MQStationPluginService((MQStationPluginCore*)block);
			break;
		default:
			Module1.AllocateCommandPluginSlot((CommandPluginRoot*)(block + 8));
			service = new MQCommandPluginService((MQCommandPluginCore*)block);
			break;
		}
		// Every kind's service slot has the same layout, whatever type it is read back as.
		Module1.SetPluginServiceSlot(Module1.AllocatePluginServiceSlot((PluginServiceRoot*)(block + 12)), service);
		// type needs a public constructor that takes the Core and the service. Without one,
		// Activator throws MissingMethodException, and an exception thrown by the constructor
		// arrives wrapped in TargetInvocationException.
		Plugin plugin = (type == null) ? new NullPluginImplements(core, service) : (Plugin)Activator.CreateInstance(type, core, service);
		// Stores the plugin through the setter of the same kind, which receives the block at
		// offset 4.
		switch (kind)
		{
		case PluginType.Create: Module1.SetCreatePlugin((MQCreatePluginCore*)(block + 4), plugin); break;
		case PluginType.Select: Module1.SetSelectPlugin((MQSelectPluginCore*)(block + 4), plugin); break;
		case PluginType.Object: Module1.SetObjectPlugin((MQObjectPluginCore*)(block + 4), plugin); break;
		case PluginType.Import: Module1.SetImportPlugin((MQImportPluginCore*)(block + 4), plugin); break;
		case PluginType.Station: Module1.SetStationPlugin((MQStationPluginCore*)(block + 4), plugin); break;
		default: Module1.SetCommandPlugin((MQCommandPluginCore*)(block + 4), plugin); break;
		}
		// The modeler holds the block's start as the base plugin, and every entry point gets the
		// same address back from Block.
		return (MQBasePlugin*)block;
	}

	/// <summary>The core block of the one plugin, created on first use.</summary>
	private unsafe static void* Block()
	{
		if (server == null)
		{
			// The int kind sits at 0 and the nint written at 4 spans bytes 4 to 11 in a 64-bit
			// process; both start at zero before GetBasePluginInstance first sees the server.
			server = (DotNetPluginServer*)Marshal.AllocHGlobal(16);
			*(int*)server = 0;
			*(nint*)((byte*)server + 4) = 0;
		}
		return Module1.GetBasePluginInstance(server);
	}

	private unsafe static PluginType Kind()
	{
		// Calls Block first so that server exists before its first int is read.
		Block();
		return (PluginType)(*(int*)server);
	}

	internal unsafe static void MQGetPlugInID(uint* product, uint* id)
	{
		void* p = Block();
		// Dispatches on the kind that CreateBasePlugin wrote and casts the block to that kind's
		// core type; Command falls to the default branch, as in the functions below.
		switch (Kind())
		{
		case PluginType.Create: Module1.GetCreatePluginIds((MQCreatePluginCore*)p, product, id); break;
		case PluginType.Select: Module1.GetSelectPluginIds((MQSelectPluginCore*)p, product, id); break;
		case PluginType.Object: Module1.GetObjectPluginIds((MQObjectPluginCore*)p, product, id); break;
		case PluginType.Import: Module1.GetImportPluginIds((MQImportPluginCore*)p, product, id); break;
		case PluginType.Station: Module1.GetStationPluginIds((MQStationPluginCore*)p, product, id); break;
		default: Module1.GetCommandPluginIds((MQCommandPluginCore*)p, product, id); break;
		}
	}

	internal unsafe static sbyte* MQGetPlugInName()
	{
		void* p = Block();
		switch (Kind())
		{
		case PluginType.Create: return Module1.GetCreatePluginName((MQCreatePluginCore*)p);
		case PluginType.Select: return Module1.GetSelectPluginName((MQSelectPluginCore*)p);
		case PluginType.Object: return Module1.GetObjectPluginName((MQObjectPluginCore*)p);
		case PluginType.Import: return Module1.GetImportPluginName((MQImportPluginCore*)p);
		case PluginType.Station: return Module1.GetStationPluginName((MQStationPluginCore*)p);
		default: return Module1.GetCommandPluginName((MQCommandPluginCore*)p);
		}
	}

	internal unsafe static int MQGetPlugInType()
	{
		void* p = Block();
		switch (Kind())
		{
		case PluginType.Create: return Module1.GetCreatePluginType((MQCreatePluginCore*)p);
		case PluginType.Select: return Module1.GetSelectPluginType((MQSelectPluginCore*)p);
		case PluginType.Object: return Module1.GetObjectPluginType((MQObjectPluginCore*)p);
		case PluginType.Import: return Module1.GetImportPluginType((MQImportPluginCore*)p);
		case PluginType.Station: return Module1.GetStationPluginType((MQStationPluginCore*)p);
		default: return Module1.GetCommandPluginType((MQCommandPluginCore*)p);
		}
	}

	/// <summary>
	/// The menu text of the index; a station or command plugin has one, at index 0. Null ends the
	/// menu.
	/// </summary>
	internal unsafe static sbyte* MQEnumString(int index)
	{
		void* p = Block();
		switch (Kind())
		{
		case PluginType.Create: return Module1.GetCreatePluginMenuText((MQCreatePluginCore*)p, index);
		case PluginType.Select: return Module1.GetSelectPluginMenuText((MQSelectPluginCore*)p, index);
		case PluginType.Object: return Module1.GetObjectPluginMenuText((MQObjectPluginCore*)p, index);
		// Station and command plugins have a single menu item, so index 0 gives its text and index
		// 1 already gives null.
		case PluginType.Station: return index == 0 ? Module1.GetStationPluginMenuText((MQStationPluginCore*)p) : null;
		case PluginType.Command: return index == 0 ? Module1.GetCommandPluginMenuText((MQCommandPluginCore*)p) : null;
		// Import plugins list file types through MQEnumFileType instead, so they have no menu text
		// here.
		default: return null;
		}
	}

	/// <summary>
	/// Runs the menu item of a create, select or object plugin; 1 where the document changed.
	/// </summary>
	internal unsafe static int MQExecute(int index, MQCDocument* doc)
	{
		void* p = Block();
		switch (Kind())
		{
		case PluginType.Create: return Module1.ExecuteCreatePlugin((MQCreatePluginCore*)p, index, doc);
		case PluginType.Select: return Module1.ExecuteSelectPlugin((MQSelectPluginCore*)p, index, doc);
		case PluginType.Object: return Module1.ExecuteObjectPlugin((MQObjectPluginCore*)p, index, doc);
		// Station, command and import plugins answer 0 here.
		default: return 0;
		}
	}

	/// <summary>
	/// These three read the block as an import core; MQImportFile passes the chosen file-type index
	/// and the file name straight on.
	/// </summary>
	internal unsafe static sbyte* MQEnumFileType(int index) { return Module1.GetImportFileTypeText((MQImportPluginCore*)Block(), index); }
	internal unsafe static sbyte* MQEnumFileExt(int index) { return Module1.GetImportFileExtension((MQImportPluginCore*)Block(), index); }
	internal unsafe static int MQImportFile(int index, sbyte* filename, MQCDocument* doc) { return Module1.ExecuteImportPlugin((MQImportPluginCore*)Block(), index, filename, doc); }

	// The station and command events: a command plugin's go to its OnCommand functions, a station
	// plugin's to its OnStation functions.
	private unsafe static MQCommandPluginCore* CommandBlock() { return Kind() == PluginType.Command ? (MQCommandPluginCore*)Block() : null; }
	/// <summary>
	/// Any kind other than command is read here as a station core.
	/// </summary>
	private unsafe static MQStationPluginCore* StationBlock() { return (MQStationPluginCore*)Block(); }

	internal unsafe static int MQInitialize()
	{
		// CommandBlock is non-null only for a command plugin, so create, select, object, import
		// and station plugins all take the station branch; every event function below repeats the
		// same split.
		if (Module1.CommandBlock() != null)
		{
			return Module1.InitializeCommandPlugin(Module1.CommandBlock());
		}
		else
		{
			return Module1.InitializeStationPlugin(Module1.StationBlock());
		}
	}

	internal unsafe static void MQExit()
	{
		if (Module1.CommandBlock() != null)
		{
			Module1.ExitCommandPlugin(Module1.CommandBlock());
		}
		else
		{
			Module1.ExitStationPlugin(Module1.StationBlock());
		}
	}

	internal unsafe static int MQActivate(MQCDocument* doc, int flag)
	{
		if (Module1.CommandBlock() != null)
		{
			return Module1.OnCommandActivating(Module1.CommandBlock(), doc, flag);
		}
		else
		{
			return Module1.OnStationActivating(Module1.StationBlock(), doc, flag);
		}
	}

	internal unsafe static int MQIsActivated(MQCDocument* doc)
	{
		if (Module1.CommandBlock() != null)
		{
			return Module1.IsCommandDocumentActivated(Module1.CommandBlock(), doc);
		}
		else
		{
			return Module1.IsStationDocumentActivated(Module1.StationBlock(), doc);
		}
	}

	internal unsafe static void MQOnDraw(MQCDocument* doc, MQCScene* scene, int width, int height)
	{
		if (Module1.CommandBlock() != null)
		{
			Module1.OnCommandDraw(Module1.CommandBlock(), doc, scene, width, height);
		}
		else
		{
			Module1.OnStationDraw(Module1.StationBlock(), doc, scene, width, height);
		}
	}

	internal unsafe static void MQOnWindowStateChanged(MQCDocument* doc, int flag)
	{
		if (Module1.CommandBlock() != null)
		{
			Module1.OnCommandWindowStateChanged(Module1.CommandBlock(), doc, flag);
		}
		else
		{
			Module1.OnStationWindowStateChanged(Module1.StationBlock(), doc, flag);
		}
	}

	internal unsafe static int MQOnUserMessage(MQCDocument* doc, uint product, uint id, sbyte* description, void* message)
	{
		if (Module1.CommandBlock() != null)
		{
			return Module1.OnCommandReceiveUserMessage(Module1.CommandBlock(), doc, product, id, description, message);
		}
		else
		{
			return Module1.OnStationReceiveUserMessage(Module1.StationBlock(), doc, product, id, description, message);
		}
	}

	internal unsafe static void MQOnCloseDocument(MQCDocument* doc)
	{
		if (Module1.CommandBlock() != null)
		{
			Module1.OnCommandCloseDocument(Module1.CommandBlock(), doc);
		}
		else
		{
			Module1.OnStationCloseDocument(Module1.StationBlock(), doc);
		}
	}

	internal unsafe static int MQOnUndo(MQCDocument* doc, int state)
	{
		if (Module1.CommandBlock() != null)
		{
			return Module1.OnCommandUndo(Module1.CommandBlock(), doc, state);
		}
		else
		{
			return Module1.OnStationUndo(Module1.StationBlock(), doc, state);
		}
	}

	internal unsafe static int MQOnRedo(MQCDocument* doc, int state)
	{
		if (Module1.CommandBlock() != null)
		{
			return Module1.OnCommandRedo(Module1.CommandBlock(), doc, state);
		}
		else
		{
			return Module1.OnStationRedo(Module1.StationBlock(), doc, state);
		}
	}

	internal unsafe static void MQOnUpdateUndo(MQCDocument* doc, int state, int size)
	{
		if (Module1.CommandBlock() != null)
		{
			Module1.OnCommandUpdateUndo(Module1.CommandBlock(), doc, state, size);
		}
		else
		{
			Module1.OnStationUpdateUndo(Module1.StationBlock(), doc, state, size);
		}
	}

	internal unsafe static void MQOnObjectModified(MQCDocument* doc)
	{
		if (Module1.CommandBlock() != null)
		{
			Module1.OnCommandObjectModified(Module1.CommandBlock(), doc);
		}
		else
		{
			Module1.OnStationObjectModified(Module1.StationBlock(), doc);
		}
	}

	internal unsafe static void MQOnObjectSelected(MQCDocument* doc)
	{
		if (Module1.CommandBlock() != null)
		{
			Module1.OnCommandObjectSelected(Module1.CommandBlock(), doc);
		}
		else
		{
			Module1.OnStationObjectSelected(Module1.StationBlock(), doc);
		}
	}

	internal unsafe static void MQOnUpdateObjects(MQCDocument* doc)
	{
		if (Module1.CommandBlock() != null)
		{
			Module1.OnCommandUpdateObjects(Module1.CommandBlock(), doc);
		}
		else
		{
			Module1.OnStationUpdateObjects(Module1.StationBlock(), doc);
		}
	}

	internal unsafe static void MQOnMaterialModified(MQCDocument* doc)
	{
		if (Module1.CommandBlock() != null)
		{
			Module1.OnCommandMaterialModified(Module1.CommandBlock(), doc);
		}
		else
		{
			Module1.OnStationMaterialModified(Module1.StationBlock(), doc);
		}
	}

	internal unsafe static void MQOnUpdateMaterials(MQCDocument* doc)
	{
		if (Module1.CommandBlock() != null)
		{
			Module1.OnCommandUpdateMaterials(Module1.CommandBlock(), doc);
		}
		else
		{
			Module1.OnStationUpdateMaterials(Module1.StationBlock(), doc);
		}
	}

	internal unsafe static void MQOnSceneUpdated(MQCDocument* doc, MQCScene* scene)
	{
		if (Module1.CommandBlock() != null)
		{
			Module1.OnCommandSceneUpdated(Module1.CommandBlock(), doc, scene);
		}
		else
		{
			Module1.OnStationSceneUpdated(Module1.StationBlock(), doc, scene);
		}
	}

	internal unsafe static int MQOnLeftButtonDown(MQCDocument* doc, MQCScene* scene, MQCommandPlugin.MOUSE_BUTTON_STATE* state)
	{
		// Mouse events have no station branch and go straight to the command handler with
		// CommandBlock's result.
		return Module1.OnCommandLeftButtonDown(Module1.CommandBlock(), doc, scene, state);
	}

	internal unsafe static int MQOnLeftButtonUp(MQCDocument* doc, MQCScene* scene, MQCommandPlugin.MOUSE_BUTTON_STATE* state)
	{
		return Module1.OnCommandLeftButtonUp(Module1.CommandBlock(), doc, scene, state);
	}

	internal unsafe static int MQOnMouseMove(MQCDocument* doc, MQCScene* scene, MQCommandPlugin.MOUSE_BUTTON_STATE* state)
	{
		return Module1.OnCommandMouseMove(Module1.CommandBlock(), doc, scene, state);
	}

	/// <summary>
	/// The command plugin's own mouse handlers, in place of the SDK's defaults: each hands the
	/// event on to the plugin and answers 1 where the plugin took it.
	/// </summary>
	internal unsafe static int OnCommandLeftButtonDown(MQCommandPluginCore* p, MQCDocument* doc, MQCScene* scene, MQCommandPlugin.MOUSE_BUTTON_STATE* state)
	{
		// Reads the managed plugin from the slot at offset 8 of the core block, and wraps the
		// native document and scene in new Document and Scene objects for each event.
		return Module1.GetCommandPluginSlotValue((CommandPluginRoot*)((IntPtr)p + 8)).OnMouseLeftButtonDown(new Document(doc), new Scene(scene), ToMouseState(state)) ? 1 : 0;
	}

	internal unsafe static int OnCommandLeftButtonUp(MQCommandPluginCore* p, MQCDocument* doc, MQCScene* scene, MQCommandPlugin.MOUSE_BUTTON_STATE* state)
	{
		return Module1.GetCommandPluginSlotValue((CommandPluginRoot*)((IntPtr)p + 8)).OnMouseLeftButtonUp(new Document(doc), new Scene(scene), ToMouseState(state)) ? 1 : 0;
	}

	internal unsafe static int OnCommandMouseMove(MQCommandPluginCore* p, MQCDocument* doc, MQCScene* scene, MQCommandPlugin.MOUSE_BUTTON_STATE* state)
	{
		return Module1.GetCommandPluginSlotValue((CommandPluginRoot*)((IntPtr)p + 8)).OnMouseMove(new Document(doc), new Scene(scene), ToMouseState(state)) ? 1 : 0;
	}

	private unsafe static MouseState ToMouseState(MQCommandPlugin.MOUSE_BUTTON_STATE* state)
	{
		// Only X and Y are copied into Location; no other field of the native state is carried
		// into MouseState.
		return new MouseState { Location = new Point(state->X, state->Y) };
	}
}
