// Stand-in: the modeler SDK's native types that the proxy points at (the modeler is not rebuilt).
// Opaque where the proxy only passes pointers on; a layout where it or the stand-in library reads
// fields. Their native side is stubs/native/mqsdk.c.
using System.Runtime.InteropServices;

public struct MQCDocument { }
public struct MQCObject { }
public struct MQCMaterial { }
public struct MQCScene { }
public struct MQSetting { }
public struct MQSendMessageInfo { }
public struct MQBasePlugin { }
public struct MQMenuBasePlugin { }
public struct MQCreatePlugin { }
public struct MQSelectPlugin { }
public struct MQObjectPlugin { }
public struct MQImportPlugin { }

[StructLayout(LayoutKind.Sequential)]
public struct MQPoint
{
	public float x, y, z;
}

[StructLayout(LayoutKind.Sequential)]
public struct MQColor
{
	public float r, g, b;
}

[StructLayout(LayoutKind.Sequential)]
public struct MQCoordinate
{
	public float u, v;
}

public struct MQStationPlugin
{
	public struct NEW_DOCUMENT_PARAM { }
	public struct SAVE_DOCUMENT_PARAM { }
}

public struct MQCommandPlugin
{
	/// <summary>
	/// What a hit test of a screen point found: the hit type (0 none, 1 vertex, 2 line, 3 face),
	/// the point hit and the indices of what holds it (-1 where none).
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct HIT_TEST_PARAM
	{
		public int HitType;
		public MQPoint HitPos;
		public int ObjectIndex;
		public int VertexIndex;
		public int LineIndex;
		public int FaceIndex;
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct MOUSE_BUTTON_STATE
	{
		public int X, Y;
	}
}
