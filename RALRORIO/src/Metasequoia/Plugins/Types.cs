using System.Drawing;
using RALRORIO.Framework;

namespace RALRORIO.Metasequoia.Plugins
{
	/// <summary>
	/// The numbers are the plugin types the host is told.
	/// </summary>
	public enum PluginType
	{
		Import = 1,
		Create = 3,
		Object = 4,
		Select = 5,
		Station = 6,
		Command = 7,
	}

	public enum VisualStyle
	{
		DefaultStyle,
	}

	public enum HitType
	{
		Nothing,
		Vertex,
		Line,
		Face,
	}

	/// <summary>
	/// Red, green and blue, each from 0 to 1.
	/// </summary>
	public struct Color
	{
		public float R;
		public float G;
		public float B;

		public Color(float r, float g, float b)
		{
			R = r;
			G = g;
			B = b;
		}
	}

	/// <summary>
	/// A message for another plugin, named by its product and ID. A struct, so a copy can be
	/// changed without touching the original.
	/// </summary>
	public struct UserMessage
	{
		public uint Product;
		public uint PluginID;
		public string Description;
		public byte[] Data;
	}

	public struct MouseState
	{
		public Point Location;
	}

	public struct Intersection
	{
		public HitType HitType;
		public Vector3 Position;
		public int ObjectIndex;
		public int VertexIndex;
		public int LineIndex;
		public int FaceIndex;
	}
}
