/*
 * Declares the contracts a plugin is written against: ICore for host-wide services, a service
 * interface for each plugin kind, and a document model of objects, vertices, faces and materials.
 * Many object and material properties are set-only, so a plugin can write them but not read them
 * back. IPlugin, IPluginService, IScene and IScenes carry no members.
 */
using System;
using System.Drawing;
using RALRORIO.Framework;

namespace RALRORIO.Metasequoia.Plugins
{
	/// <summary>
	/// Marks a plugin class; the proxy looks for public classes that implement it.
	/// </summary>
	public interface IPlugin
	{
	}

	/// <summary>
	/// The host as a plugin sees it; the proxy implements it.
	/// </summary>
	public interface ICore
	{
		ISettings OpenCurrentPluginSettings();
		IObject CreateObject();
		IMaterial CreateMaterial();
		IntPtr WindowHandle { get; }
		int SendUserMessage(IDocument document, UserMessage message);
	}

	public interface IPluginService
	{
	}

	public interface IStationPluginService : IPluginService
	{
		IObject CreateVisualObject(IDocument document, VisualStyle style, bool instant);
		void DeleteVisualObject(IDocument document, IObject visual);
	}

	/// <summary>
	/// Extends the station service, so a command plugin can also create and delete visual objects.
	/// </summary>
	public interface ICommandPluginService : IStationPluginService
	{
		void SetStatusText(string text);
		void RedrawScene(IScene scene);
		/// <summary>
		/// As an out parameter, intersection is assigned on every return, whether the test hits or
		/// misses.
		/// </summary>
		bool HitTest(IScene scene, Point location, VisualStyle style, out Intersection intersection);
	}

	public interface ISettings : IDisposable
	{
	}

	public interface IDocument
	{
		IObjects Objects { get; }
		IMaterials Materials { get; }
	}

	public interface IObjects
	{
		int Count { get; }
		IObject this[int index] { get; }
		int Add(IObject value);
	}

	public interface IObject
	{
		IVertices Vertices { get; }
		IFaces Faces { get; }
		string Name { set; }
		Color Color { set; }
		bool ColorEnabled { set; }
	}

	public interface IVertices
	{
		int Add(Vector3 point);
		bool IsSelected(int index);
	}

	public interface IFaces
	{
		int Count { get; }
		int GetFacePointCount(int face);
		/// <summary>
		/// In the proxy, points receives at most as many indices as it has room for, and any extra
		/// elements are left untouched.
		/// </summary>
		void GetFacePointArray(int face, int[] points);
		void SetFaceVertexColor(int face, int vertex, uint color);
		int Add(int[] points);
		/// <summary>
		/// Takes count indices starting at start as one face; Add(points) passes start 0 and the
		/// whole length.
		/// </summary>
		int Add(int[] points, int start, int count);
		void SetFaceTextureCoordinates(int face, Vector2[] coordinates);
		void SetFaceMaterial(int face, int material);
	}

	public interface IMaterials
	{
		int Add(IMaterial value);
	}

	public interface IMaterial
	{
		float Ambient { set; }
		float Diffuse { set; }
		float Alpha { set; }
		float Specular { set; }
		float SpecularPower { set; }
		Color Color { set; }
		string TextureFileName { set; }
	}

	public interface IScene
	{
	}

	public interface IScenes
	{
	}
}
