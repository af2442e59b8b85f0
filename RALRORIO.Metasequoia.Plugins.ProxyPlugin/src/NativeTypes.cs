// The proxy's own native blocks. Each is reached only through pointers and Module1's offsets.

/// <summary>
/// The core block of a plugin of one kind, 128 bytes: the PluginProxy part at 4,
/// the plugin slot at 8, the service slot at 12, and the name, menu text, file type and extension
/// buffers at 16, 44, 72 and 100.
/// </summary>
public struct MQCreatePluginCore { }
public struct MQSelectPluginCore { }
public struct MQObjectPluginCore { }
public struct MQImportPluginCore { }
public struct MQStationPluginCore { }
public struct MQCommandPluginCore { }

/// <summary>The part of a core block at offset 4.</summary>
public struct PluginProxy { }

/// <summary>The core block as the modeler sees it.</summary>
public struct MQPluginProxy { }

/// <summary>
/// The server of the one plugin a process hosts: the plugin's kind at offset 0 and the base plugin
/// pointer at offset 4.
/// </summary>
public struct DotNetPluginServer { }

/// <summary>
/// A slot holding a GCHandle in its first 4 bytes.
/// </summary>
public struct CreatePluginRoot { }
public struct SelectPluginRoot { }
public struct ObjectPluginRoot { }
public struct ImportPluginRoot { }
public struct StationPluginRoot { }
public struct CommandPluginRoot { }
public struct PluginServiceRoot { }
public struct StationServiceRoot { }
public struct CommandServiceRoot { }
public struct CoreRoot { }

/// <summary>
/// A native string of at most 28 bytes, kept by the stand-in library's String* functions.
/// </summary>
public struct StringBuffer { }
