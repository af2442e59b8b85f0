/*
 * Wraps native document, object, face, vertex, material, scene and settings pointers in managed
 * classes whose members forward straight to Module1 calls and keep no cached values. Document
 * creates one Objects, one Materials and one Scenes collection over the same document pointer.
 * Those collections' indexers build a new wrapper on every access. Object and Material track
 * whether a document holds their native handle. Dispose destroys the handle only when no document
 * holds it, and a successful AddToDocument hands it to the document. Settings ends its native
 * setting session through the proxy on the first Dispose.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace RALRORIO.Metasequoia.Plugins
{
	public partial class Object : IObject, IDisposable
	{
		/// <summary>
		/// Null means no document holds the native object, so doFinalize destroys it. The
		/// constructor or a successful AddToDocument sets it.
		/// </summary>
		internal unsafe MQCDocument* document;
		internal unsafe MQCObject* nativeObject;

		/// <summary>
		/// Created once in the constructor and returned by the Vertices and Faces properties, so
		/// each Object keeps a single pair of helpers.
		/// </summary>
		internal IVertices vertices;
		internal IFaces faces;
		/// <summary>
		/// Set only by CreateVisualObject. While true, doFinalize returns before any destroy call.
		/// </summary>
		internal bool asVisual = false;

		/// <summary>
		/// A null document gives a wrapper that owns its native object. Vertices receives this
		/// wrapper, so it reads Index at call time, while Faces keeps only the native pointer.
		/// </summary>
		public unsafe Object(MQCDocument* document, MQCObject* nativeObject)
		{
			this.document = document;
			this.nativeObject = nativeObject;
			this.vertices = new Vertices(document, this);
			this.faces = new Faces(nativeObject);
		}

		public static unsafe Object CreateVisualObject(MQCObject* nativeObject)
		{
			// The document is null here, so asVisual is the only thing that keeps Dispose from
			// destroying the native object.
			return new Object(null, nativeObject) { asVisual = true };
		}

		/// <summary>
		/// Asked of the native document on every read and never stored.
		/// </summary>
		public virtual unsafe int Index { get { return Module1.DocumentGetObjectIndex(document, nativeObject); } }
		public virtual IVertices Vertices { get { return vertices; } }
		public virtual IFaces Faces { get { return faces; } }

		/// <summary>
		/// Destroys only when the wrapper is neither visual nor held by a document. For example, a
		/// wrapper returned by the Objects indexer has its document set, so disposing it leaves the
		/// native object in place.
		/// </summary>
		private unsafe void doFinalize()
		{
			if (asVisual) return;
			if (document == null)
				Module1.ObjectDestroy(nativeObject);
		}

		/// <summary>ドキュメントに追加したオブジェクトのインデックスを返す。</summary>
		public unsafe int AddToDocument(MQCDocument* document)
		{
			int result = Module1.DocumentAddObject(document, nativeObject);
			// Only a successful add hands ownership over; a negative result leaves no document set,
			// so Dispose still destroys the native object.
			if (result >= 0) this.document = document;
			// The native result is returned unchanged, including a negative value when the add
			// fails.
			return result;
		}

		public virtual unsafe bool IsLocked
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return Module1.ObjectGetLocking(nativeObject) != 0; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { Module1.ObjectSetLocking(nativeObject, value ? 1 : 0); }
		}

		public virtual unsafe bool Visible
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return Module1.ObjectGetVisible(nativeObject) != 0; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { Module1.ObjectSetVisible(nativeObject, value ? uint.MaxValue : 0); }
		}

		public virtual unsafe bool ColorEnabled
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return Module1.ObjectGetColorEnabled(nativeObject) != 0; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { Module1.ObjectSetColorEnabled(nativeObject, value ? 1 : 0); }
		}

		/// <summary>
		/// Only explicit disposal (disposing is true) releases native state; the false path does nothing.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
				doFinalize();
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	/// <summary>
	/// Holds only the document pointer. Count, the current index and the lookups are asked of the
	/// native document on each use.
	/// </summary>
	public class Objects : IObjects
	{
		private unsafe MQCDocument* document;

		internal unsafe Objects(MQCDocument* document)
		{
			this.document = document;
		}

		public virtual unsafe int Count { get { return Module1.DocumentGetObjectCount(document); } }

		public virtual unsafe IObject this[int index]
		{
			get
			{
				var obj = Module1.DocumentGetObject(document, index);
				// Each read builds a fresh Object with its document set, so disposing it never
				// destroys the native object. A null native pointer becomes null.
				return obj == null ? null : new Object(document, obj);
			}
		}

		public virtual unsafe int CurrentIndex
		{
			get { return Module1.DocumentGetCurrentObjectIndex(document); }
			set { Module1.DocumentSetCurrentObjectIndex(document, value); }
		}

		public virtual unsafe IObject Current
		{
			// Goes through CurrentIndex and the indexer, so each read returns a new wrapper.
			get { return this[CurrentIndex]; }
			set
			{
				if (value == null)
				{
					Module1.DocumentSetCurrentMaterialIndex(document, -1);
					return;
				}
				// The value is cast to Object, so an IObject of any other type throws
				// InvalidCastException. The native index is then looked up and assigned through
				// CurrentIndex.
				CurrentIndex = Module1.DocumentGetObjectIndex(document, ((Object)value).nativeObject);
			}
		}

		/// <summary>指定したオブジェクトを Document に追加する。
		/// 戻り値は追加されたオブジェクトのインデックス</summary>
		public virtual unsafe int Add(IObject value) { return ((Object)value).AddToDocument(document); }

		/// <summary>指定したインデックスのオブジェクトを削除する。</summary>
		public virtual unsafe void RemoveAt(int index) { Module1.DocumentRemoveObject(document, index); }

		/// <summary>指定したオブジェクトの Document 中でのインデックスを返す。</summary>
		public virtual unsafe int IndexOf(MQCObject* obj) { return Module1.DocumentGetObjectIndex(document, obj); }
	}
	public partial class Faces : IFaces
	{
		private unsafe MQCDocument* document;
		private unsafe MQCObject* nativeObject;

		/// <summary>
		/// Only the native object pointer is kept, so every face call acts on the object directly.
		/// </summary>
		internal unsafe Faces(MQCObject* nativeObject) { this.nativeObject = nativeObject; }

		public virtual unsafe int Count { get { return Module1.ObjectGetFaceCount(nativeObject); } }
		public virtual unsafe int GetFacePointCount(int face) { return Module1.ObjectGetFacePointCount(nativeObject, face); }
		public virtual unsafe void SetFaceVertexColor(int face, int vertex, uint color) { Module1.ObjectSetFaceVertexColor(nativeObject, face, vertex, color); }
		public virtual unsafe uint GetFaceUniqueID(int face) { return Module1.ObjectGetFaceUniqueID(nativeObject, face); }

		/// <summary>
		/// Looks up the face index that carries the given unique ID, the value GetFaceUniqueID
		/// returns.
		/// </summary>
		public virtual unsafe int GetFaceIndexFromUniqueID(uint uniqueID) { return Module1.ObjectFindFace(nativeObject, uniqueID); }

		/// <summary>指定したインデックスの面を削除する。</summary>
		/// <param name="index">削除する面のインデックス</param>
		/// <param name="removeVertices">面に含まれない頂点を削除するかどうか</param>
		public virtual unsafe void RemoveAt(int index, [MarshalAs(UnmanagedType.U1)] bool removeVertices)
		{ Module1.ObjectDeleteFace(nativeObject, index, removeVertices); }
		/// <summary>面に材質を設定する。</summary>
		public virtual unsafe void SetFaceMaterial(int face, int material) { Module1.ObjectSetMaterialIndex(nativeObject, face, material); }
		/// <summary>面に割り当てられた材質を返す。</summary>
		public virtual unsafe int GetFaceMaterial(int face) { return Module1.ObjectGetFaceMaterial(nativeObject, face); }
	}

	public partial class Vertices : IVertices
	{
		private unsafe MQCDocument* document;
		/// <summary>
		/// The Object wrapper is kept rather than its pointer, so each selection call reads
		/// obj.Index fresh from the document.
		/// </summary>
		private Object obj;

		internal unsafe Vertices(MQCDocument* document, Object obj)
		{
			this.document = document;
			this.obj = obj;
		}

		public virtual unsafe int Count { get { return Module1.ObjectGetVertexCount(obj.nativeObject); } }
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool IsSelected(int index) { return Module1.DocumentIsVertexSelected(document, obj.Index, index) != 0; }
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool Deselect(int index) { return Module1.DocumentDeselectVertex(document, obj.Index, index) != 0; }
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool Select(int index) { return Module1.DocumentSelectVertex(document, obj.Index, index) != 0; }
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual unsafe bool Erase(int index) { return Module1.ObjectRemoveVertex(obj.nativeObject, index) != 0; }
	}

	public partial class Material : IMaterial
	{
		internal unsafe MQCMaterial* nativeMaterial;
		/// <summary>
		/// Starts false, so a newly built wrapper owns its native material. It becomes true after a
		/// successful AddToDocument or when the Materials indexer creates the wrapper, and Dispose
		/// then leaves the material in place.
		/// </summary>
		private bool isAdded = false;

		/// <summary>
		/// The document argument is not stored. Ownership is tracked only through IsAdded.
		/// </summary>
		internal unsafe Material(MQCDocument* document, MQCMaterial* nativeMaterial)
		{
			this.nativeMaterial = nativeMaterial;
		}

		internal virtual bool IsAdded
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return isAdded; }
			[param: MarshalAs(UnmanagedType.U1)]
			set { isAdded = value; }
		}

		/// <summary>
		/// Destroys the native material only while no document holds it.
		/// </summary>
		private unsafe void doFinalize()
		{
			if (!isAdded)
				Module1.MaterialDestroy(nativeMaterial);
		}


		public virtual unsafe uint UniqueID { get { return Module1.MaterialGetUniqueID(nativeMaterial); } }

		public virtual unsafe float Alpha
		{
			get { return Module1.MaterialGetAlpha(nativeMaterial); }
			set { Module1.MaterialSetAlpha(nativeMaterial, value); }
		}
		public virtual unsafe float Ambient
		{
			get { return Module1.MaterialGetAmbient(nativeMaterial); }
			set { Module1.MaterialSetAmbient(nativeMaterial, value); }
		}
		public virtual unsafe float Diffuse
		{
			get { return Module1.MaterialGetDiffuse(nativeMaterial); }
			set { Module1.MaterialSetDiffuse(nativeMaterial, value); }
		}
		/// <summary>
		/// Emissive forwards to the native Emission calls, and SpecularPower below forwards to
		/// Power.
		/// </summary>
		public virtual unsafe float Emissive
		{
			get { return Module1.MaterialGetEmission(nativeMaterial); }
			set { Module1.MaterialSetEmission(nativeMaterial, value); }
		}
		public virtual unsafe float Specular
		{
			get { return Module1.MaterialGetSpecular(nativeMaterial); }
			set { Module1.MaterialSetSpecular(nativeMaterial, value); }
		}
		public virtual unsafe float SpecularPower
		{
			get { return Module1.MaterialGetPower(nativeMaterial); }
			set { Module1.MaterialSetPower(nativeMaterial, value); }
		}

		/// <summary>ドキュメントに追加したオブジェクトのインデックスを返す。</summary>
		public unsafe int AddToDocument(MQCDocument* document)
		{
			int result = Module1.DocumentAddMaterial(document, nativeMaterial);
			// Only a non-negative index marks the material as added. After a failed add, Dispose
			// still destroys the material.
			if (result >= 0) isAdded = true;
			return result;
		}

		/// <summary>
		/// Only disposing set to true releases the native material. The false path does nothing.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
				doFinalize();
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}

	public class Materials : IMaterials
	{
		private unsafe MQCDocument* document;

		internal unsafe Materials(MQCDocument* document) { this.document = document; }

		public virtual unsafe int Count { get { return Module1.DocumentGetMaterialCount(document); } }
		public virtual unsafe int CurrentIndex
		{
			get { return Module1.DocumentGetCurrentMaterialIndex(document); }
			set { Module1.DocumentSetCurrentMaterialIndex(document, value); }
		}

		/// <summary>
		/// Each read builds a new wrapper marked as added, so disposing it leaves the document's
		/// material alone. Unlike the Objects indexer, there is no null check.
		/// </summary>
		public virtual unsafe IMaterial this[int index] { get { return new Material(document, Module1.DocumentGetMaterial(document, index)) { IsAdded = true }; } }
		/// <summary>マテリアルを Document に追加する。
		/// 戻り値は追加された Material のインデックス</summary>
		public virtual unsafe int Add(IMaterial value) { return ((Material)value).AddToDocument(document); }

		/// <summary>指定したインデックスのオブジェクトを削除する。</summary>
		public virtual unsafe void RemoveAt(int index) { Module1.DocumentRemoveMaterial(document, index); }
	}


	/// <summary>
	/// Holds a native scene pointer and exposes no members of its own.
	/// </summary>
	public class Scene : IScene
	{
		internal unsafe MQCScene* nativeScene;

		internal unsafe Scene(MQCScene* scene) { this.nativeScene = scene; }
	}
	public class Scenes : IScenes
	{
		private unsafe MQCDocument* document;

		internal unsafe Scenes(MQCDocument* document) { this.document = document; }

		public virtual unsafe IScene this[int index]
		{
			// A new Scene is built on every access with whatever pointer the document returns,
			// without a null check.
			get { return new Scene(Module1.DocumentGetScene(document, index)); }
		}
	}

	/// <summary>
	/// The three collections are created once here and all share the same native document pointer.
	/// </summary>
	public class Document : IDocument
	{
		internal unsafe MQCDocument* nativeDocument;
		private IObjects objects;
		private Materials materials;
		private IScenes scenes;

		internal unsafe Document(MQCDocument* document)
		{
			this.nativeDocument = document;
			this.objects = new Objects(document);
			this.materials = new Materials(document);
			this.scenes = new Scenes(document);
		}

		public virtual IObjects Objects { get { return objects; } }
		public virtual IMaterials Materials { get { return materials; } }
		public virtual IScenes Scenes { get { return scenes; } }

		public virtual unsafe void Compact() { Module1.DocumentCompact(nativeDocument); }
	}

	public class Settings : ISettings
	{
		/// <summary>
		/// Passed as a base plugin pointer when the setting session is ended.
		/// </summary>
		internal unsafe PluginProxy* proxy;
		internal unsafe MQSetting* nativeSettings;

		internal unsafe Settings(MQSetting* settings, PluginProxy* proxy)
		{
			this.nativeSettings = settings;
			this.proxy = proxy;
		}

		private unsafe void doFinalize()
		{
			// The null check together with clearing the pointer makes the release run once, so a
			// second Dispose does nothing.
			if(nativeSettings != null)
			{
				Module1.BasePluginEndSetting((MQBasePlugin*)proxy, nativeSettings);
				nativeSettings = null;
			}
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Like Object and Material, only explicit disposal ends the session.
			if (disposing)
				doFinalize();
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
