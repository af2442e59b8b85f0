/*
 * Fills in the wrapper members that call straight into native functions through Module1. Strings
 * go out as zero-terminated system-code-page bytes from AnsiBytes, with their full length; colors
 * go through ToNativeColor; arrays stay pinned with fixed for the length of each call. The station
 * and command services hand visual objects to Module1 helpers, and the command service's hit test
 * fills an Intersection from the native result.
 */
using System;
using System.Drawing;
using RALRORIO.Framework;

namespace RALRORIO.Metasequoia.Plugins
{
	public partial class Object
	{
		public virtual unsafe string Name
		{
			set
			{
				// The length passed includes the terminator, so "Box" goes out as 4 bytes.
				byte[] text = Module1.AnsiBytes(value);
				fixed (byte* p = text) Module1.ObjectSetName(nativeObject, (sbyte*)p, text.Length);
			}
		}

		public virtual unsafe Color Color
		{
			set { Module1.ObjectSetColor(nativeObject, Module1.ToNativeColor(value)); }
		}
	}

	public partial class Vertices
	{
		/// <summary>Returns the index of the new vertex.</summary>
		public virtual unsafe int Add(Vector3 point)
		{
			return Module1.ObjectAddVertex(obj.nativeObject, new MQPoint { x = point.X, y = point.Y, z = point.Z });
		}
	}

	public partial class Faces
	{
		/// <summary>Adds a face of the given vertices; two make a line. Returns its index.</summary>
		public virtual int Add(int[] points) { return Add(points, 0, points.Length); }

		public virtual unsafe int Add(int[] points, int start, int count)
		{
			// start must index an element of points, so an empty array throws
			// IndexOutOfRangeException before anything reaches the native side.
			fixed (int* p = &points[start]) return Module1.ObjectAddFace(nativeObject, count, p);
		}

		/// <summary>One coordinate for each point of the face, in its order.</summary>
		public virtual unsafe void SetFaceTextureCoordinates(int face, Vector2[] coordinates)
		{
			// The pinned Vector2 array is read as MQCoordinate entries, and a null or empty array
			// pins to a null pointer.
			fixed (Vector2* p = coordinates) Module1.ObjectSetCoordinate(nativeObject, face, (MQCoordinate*)p);
		}

		/// <summary>Fills the array with the face's vertex indices, as many as it holds.</summary>
		public virtual unsafe void GetFacePointArray(int face, int[] points)
		{
			// The native call writes every index of the face into a buffer of the exact count, and
			// only then is the result cut to fit. For a four-point face and a three-element array,
			// the fourth index is dropped; a larger array keeps its extra elements as they were.
			var all = new int[GetFacePointCount(face)];
			fixed (int* p = all) Module1.ObjectGetFaceVertices(nativeObject, face, p);
			Array.Copy(all, points, Math.Min(all.Length, points.Length));
		}
	}

	public partial class Material
	{
		public virtual unsafe Color Color
		{
			set { Module1.MaterialSetColor(nativeMaterial, Module1.ToNativeColor(value)); }
		}

		public virtual unsafe string TextureFileName
		{
			set
			{
				byte[] text = Module1.AnsiBytes(value);
				fixed (byte* p = text) Module1.MaterialSetTexture(nativeMaterial, (sbyte*)p, text.Length);
			}
		}
	}

	public partial class Core
	{
		/// <summary>An object of no document yet; Objects.Add hands it to one.</summary>
		public virtual unsafe IObject CreateObject() { return new Object(null, Module1.ObjectCreate()); }

		public virtual unsafe IMaterial CreateMaterial() { return new Material(null, Module1.MaterialCreate()); }

		public virtual unsafe IntPtr WindowHandle { get { return new IntPtr(Module1.GetMainWindowHandle()); } }

		public virtual unsafe int SendUserMessage(IDocument document, UserMessage message)
		{
			byte[] description = Module1.AnsiBytes(message.Description);
			// A null or empty Data array pins to a null pointer.
			fixed (byte* text = description)
			fixed (byte* data = message.Data)
				return Module1.BasePluginSendUserMessage((MQBasePlugin*)proxy, ((Document)document).nativeDocument, message.Product, message.PluginID, (sbyte*)text, data);
		}
	}

	public partial class MQStationPluginService
	{
		public virtual unsafe IObject CreateVisualObject(IDocument document, VisualStyle style, bool instant)
		{
			return Module1.CreateStationVisualObject(proxy, document, style, instant);
		}

		public virtual unsafe void DeleteVisualObject(IDocument document, IObject visual)
		{
			Module1.RemoveStationVisualObject(proxy, document, visual);
		}
	}

	public partial class MQCommandPluginService
	{
		public virtual unsafe IObject CreateVisualObject(IDocument document, VisualStyle style, bool instant)
		{
			return Module1.CreateCommandVisualObject(proxy, document, style, instant);
		}

		public virtual unsafe void DeleteVisualObject(IDocument document, IObject visual)
		{
			Module1.RemoveCommandVisualObject(proxy, document, visual);
		}

		/// <summary>
		/// Tests what of the scene's document lies under the screen point; false where nothing does.
		/// </summary>
		public virtual unsafe bool HitTest(IScene scene, Point location, VisualStyle style, out Intersection intersection)
		{
			MQCommandPlugin.HIT_TEST_PARAM param;
			// HitTestPluginParam prepares param before the native test fills it.
			Module1.HitTestPluginParam(&param);
			bool hit = Module1.CommandPluginHitTest((MQCommandPlugin*)proxy, ((Scene)scene).nativeScene, location.X, location.Y, &param) != 0;
			// The intersection is filled from param whether or not the test hit, so on a miss it
			// carries whatever param holds after the call.
			intersection = new Intersection
			{
				HitType = (HitType)param.HitType,
				Position = new Vector3(param.HitPos.x, param.HitPos.y, param.HitPos.z),
				ObjectIndex = param.ObjectIndex,
				VertexIndex = param.VertexIndex,
				LineIndex = param.LineIndex,
				FaceIndex = param.FaceIndex,
			};
			return hit;
		}
	}
}
