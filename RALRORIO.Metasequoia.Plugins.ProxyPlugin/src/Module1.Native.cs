/*
 * Declares the native runtime's module state and entry points, together with the modeler functions
 * the proxy calls. Some of those functions are imported by name from mqsdk, and the rest are
 * declared as unmanaged methods without an import. The static fields record startup progress, a
 * module reference count, two exit lists held as begin/end pointer pairs, and the head of a facet
 * node list. The managed helpers read that state: the exit-list tests compare begin with end, and
 * the managed-object helpers keep one object alive through a GCHandle stored as a raw pointer,
 * which StoreManagedObject must set before FreeManagedObject releases it.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using RALRORIO.Metasequoia.Plugins;

/// <summary>
/// The C++ runtime's module state and functions that Module1.cs uses, and the modeler's natives
/// that the proxy calls beside those declared there. The modeler's side is the stand-in library
/// mqsdk (stubs/native).
/// </summary>
internal partial class Module1
{
	internal static uint __native_dllmain_reason = uint.MaxValue;
	internal static uint __native_vcclrit_reason = uint.MaxValue;
	internal static __enative_startup_state __native_startup_state;
	internal static bool isAppDomainInitialized;
	internal static bool isProcessInitialized;
	internal static bool isNativeInitialized;
	internal static bool isExitRegistered;
	internal static int moduleRefCount;
	/// <summary>
	/// onExitBegin and onExitEnd bound a list of function pointers, and HasProcessExitList treats
	/// equal pointers as an empty list.
	/// </summary>
	internal unsafe static delegate*<void>* onExitBegin;
	internal unsafe static delegate*<void>* onExitEnd;
	internal static uint exitListSize;
	internal unsafe static std._Fac_node* facetListHead;

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void _app_exit_callback();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void _exit_callback();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int _atexit_m_appdomain(delegate*<void> function);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void UnloadModule();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void InitializeModule(CrtImplementationDetails.LanguageSupport* p);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void InitializeDefaultAppDomain();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void FacetNodeDestructor(std._Fac_node* node);

	/// <summary>
	/// Begin equal to end means the list is empty.
	/// </summary>
	internal unsafe static bool HasAppDomainExitList()
	{
		return Module1.__onexitbegin_app_domain != Module1.__onexitend_app_domain;
	}

	/// <summary>
	/// Applies the same begin-versus-end test as HasAppDomainExitList to the process-wide list; two
	/// null pointers are equal, so an unset list also counts as empty.
	/// </summary>
	internal unsafe static bool HasProcessExitList()
	{
		return Module1.onExitBegin != Module1.onExitEnd;
	}

	/// <summary>
	/// Keeps the object in a new GCHandle held as managedObjectHandle.
	/// </summary>
	internal unsafe static void StoreManagedObject(object value)
	{
		// GCHandle.Alloc makes a Normal handle, which keeps the object from being collected
		// without pinning it. The handle's IntPtr form is kept as a raw pointer so it can live in
		// a pointer-typed field, and a second call replaces the stored pointer.
		Module1.managedObjectHandle = GCHandle.ToIntPtr(GCHandle.Alloc(value)).ToPointer();
	}

	internal unsafe static object GetManagedObjectTarget()
	{
		// A null pointer answers null directly, because GCHandle.FromIntPtr throws
		// InvalidOperationException on a zero handle.
		return Module1.managedObjectHandle == null ? null : GCHandle.FromIntPtr(new IntPtr(Module1.managedObjectHandle)).Target;
	}

	internal unsafe static void FreeManagedObject()
	{
		// Needs a handle stored by StoreManagedObject; with none stored, FromIntPtr throws.
		// Clearing the pointer after Free makes GetManagedObjectTarget answer null afterwards
		// instead of reading a freed handle.
		GCHandle.FromIntPtr(new IntPtr(Module1.managedObjectHandle)).Free();
		Module1.managedObjectHandle = null;
	}

	/// <summary>
	/// Creates a native object that belongs to no document yet; Core.CreateObject wraps it.
	/// </summary>
	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern MQCObject* ObjectCreate();

	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern MQCMaterial* MaterialCreate();

	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* GetMainWindowHandle();

	/// <summary>
	/// description is a zero-terminated string in the system code page, as AnsiBytes builds it, and
	/// message points at the raw user data; Core.SendUserMessage returns the int result unchanged.
	/// </summary>
	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int BasePluginSendUserMessage(MQBasePlugin* plugin, MQCDocument* document, uint product, uint id, sbyte* description, void* message);

	/// <summary>
	/// Opens the plugin's settings.
	/// </summary>
	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern MQSetting* BasePluginBeginSetting(MQBasePlugin* plugin);

	/// <summary>
	/// Takes back the MQSetting pointer that BasePluginBeginSetting returned for the same plugin,
	/// so each Begin call pairs with one End call.
	/// </summary>
	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void BasePluginEndSetting(MQBasePlugin* plugin, MQSetting* setting);

	/// <summary>
	/// Shows the text in the status bar.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void CommandPluginSetStatusText(MQCommandPluginCore* plugin, string text);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ReleaseBasePlugin(MQBasePlugin* plugin);

	/// <summary>
	/// instant travels as an int flag. An object made here is later handed to DeleteDrawObject with
	/// the same plugin and document.
	/// </summary>
	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern MQCObject* CreateDrawObject(MQStationPlugin* plugin, MQCDocument* document, VisualStyle style, int instant);

	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void DeleteDrawObject(MQStationPlugin* plugin, MQCDocument* document, MQCObject* obj);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void AddDrawMaterial(MQStationPlugin* plugin, MQCDocument* document, MQCMaterial* material);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int GetDrawMaterialCount(MQStationPlugin* plugin, MQCDocument* document);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void UpdateScene(MQCommandPlugin* plugin, MQCScene* scene);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void UpdateAllScenes(MQCommandPlugin* plugin);

	/// <summary>
	/// Hit-tests the screen point against the scene's document; answers nonzero on a hit.
	/// </summary>
	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int CommandPluginHitTest(MQCommandPlugin* plugin, MQCScene* scene, int x, int y, MQCommandPlugin.HIT_TEST_PARAM* param);
}
