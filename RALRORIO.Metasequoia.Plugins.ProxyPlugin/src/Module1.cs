/*
 * Connects the host application's native plugin interface to managed plugin classes. It declares
 * the native entry points it relies on: document, object, material and scene calls of the host
 * SDK, runtime support routines, and Win32 profile and library functions. It also keeps start-up
 * and shut-down state: a module reference count, two encoded exit lists, a facet list, and a lock
 * object that is created on first use and counted. The per-kind handlers each read a managed
 * plugin from a GCHandle slot at a fixed offset in the native core object and wrap host pointers
 * in fresh Document or Scene objects. They call the plugin and return bools as 1 or 0 and strings
 * as ANSI text copied into buffers owned by that core object. Plugin types are found by scanning
 * DLLs in a dotnet folder beside the server assembly, and settings go through private profile
 * functions using section and file strings stored in the setting object.
 */
#pragma warning disable 1591

using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using System.Threading;
using CrtImplementationDetails;
using std;
using RALRORIO.Metasequoia.Plugins;

internal partial class Module1
{
	/// <summary>
	/// Statics marked FixedAddressValueType keep one address for their whole lifetime, so native
	/// code can hold pointers to them. This one is swapped from 0 to 1 with Interlocked.Exchange so
	/// the unload path in OnAppDomainUnload runs at most once.
	/// </summary>
	[FixedAddressValueType]
	internal static int appExitGuard;

	/// <summary>
	/// One of four progress markers, along with startupProgress, loadProgress and shutdownProgress.
	/// ResetExitProgress puts this one back to NotStarted.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State exitProgress;

	/// <summary>
	/// Set back to false by ResetInitialized, which touches no other state.
	/// </summary>
	[FixedAddressValueType]
	internal static bool isInitialized;

	/// <summary>
	/// Returned to NotStarted by ResetStartupProgress.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State startupProgress;

	/// <summary>
	/// OnAppDomainUnload does nothing while this is zero.
	/// </summary>
	[FixedAddressValueType]
	internal static int isExitHooked;

	/// <summary>
	/// Returned to NotStarted by ResetLoadProgress.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State loadProgress;

	/// <summary>
	/// Returned to NotStarted by ResetShutdownProgress.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress.State shutdownProgress;

	/// <summary>
	/// Holds a GCHandle as a raw pointer. Null means no lock object exists yet.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static void* managedObjectHandle;

	/// <summary>
	/// Nesting count for EnsureManagedObject. The lock object is freed when ReleaseLock or
	/// ReleaseLockCounter brings it back to zero.
	/// </summary>
	[FixedAddressValueType]
	internal static int lockDepth;

	/// <summary>
	/// Capacity of the appdomain exit list counted in entries, not bytes. _initatexit_app_domain
	/// sets it to 32 to match its 128-byte block of 4-byte pointers.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;

	/// <summary>
	/// The start of the appdomain exit list, stored encoded as written by _initatexit_app_domain.
	/// Begin equal to end means the list is empty.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitbegin_app_domain;

	/// <summary>
	/// End of the used part of the appdomain exit list, encoded the same way as the begin pointer.
	/// _initatexit_app_domain sets it equal to begin, which is how the empty state is written.
	/// </summary>
	[FixedAddressValueType]
	internal unsafe static delegate*<void>* __onexitend_app_domain;

	[FixedAddressValueType]
	internal static _aexit_rtn_t appExitRoutine;

	[FixedAddressValueType]
	internal static _purecall_handler purecallHandler1;

	[FixedAddressValueType]
	internal static _purecall_handler purecallHandler2;

	[FixedAddressValueType]
	internal static _purecall_handler purecallHandler3;

	[FixedAddressValueType]
	internal static _purecall_handler purecallHandler4;

	[FixedAddressValueType]
	internal static _purecall_handler purecallHandler5;

	[FixedAddressValueType]
	internal static _crt_debugger_hook_t debuggerHook;

	[FixedAddressValueType]
	internal static _purecall_handler purecallHandler6;

	[FixedAddressValueType]
	internal static _purecall_handler purecallHandler7;

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* _getFiberPtrId();

	/// <summary>
	/// Imports that name mqsdk with SetLastError = true save the native error code after each call,
	/// so Marshal.GetLastWin32Error can read it afterwards.
	/// </summary>
	[DllImport("mqsdk", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void _amsg_exit(int code);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void __security_init_cookie();

	/// <summary>
	/// Declared StdCall like the library and profile imports further down, while the runtime
	/// helpers use Cdecl. On 32-bit x86 the declared convention has to match the export, or the
	/// stack is left unbalanced after the call.
	/// </summary>
	[DllImport("mqsdk", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void Sleep(uint milliseconds);

	/// <summary>
	/// InitializeRuntime calls this with the stage message held in the support block and the
	/// start-up exception, or with null when a non-CLS exception was caught.
	/// </summary>
	[DllImport("mqsdk", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ReportFailure(string message, Exception innerException);

	[DllImport("mqsdk", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ReportMessage(string message);

	[DllImport("mqsdk", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ResetRuntime();

	/// <summary>
	/// ExitOnException passes the original start-up exception first and the exception thrown during
	/// cleanup second, so neither is lost.
	/// </summary>
	[DllImport("mqsdk", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ReportNestedException(Exception outerException, Exception innerException);

	/// <summary>
	/// RegisterUnloadEvents hands OnAppDomainUnload to this import.
	/// </summary>
	[DllImport("mqsdk", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void RegisterUnloadHandler(EventHandler handler);

	/// <summary>
	/// Called only from RunExitCleanup, and only while isNativeInitialized is set.
	/// </summary>
	[DllImport("mqsdk", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void _cexit();

	[DllImport("mqsdk", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void terminate();

	/// <summary>
	/// With ThisCall the first argument is the native object the member acts on.
	/// </summary>
	[DllImport("mqsdk", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern locale.facet* LocaleFacetRelease(locale.facet* facet);

	/// <summary>
	/// ThisCall import, so the target string pointer is passed as the object the native member acts
	/// on, ahead of the source.
	/// </summary>
	[DllImport("mqsdk", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeString* StringAssign(NativeString* target, NativeString* source);

	/// <summary>
	/// StringBufferDestroy calls this on a core object's text buffer in place.
	/// </summary>
	[DllImport("mqsdk", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void StringDestroy(NativeString* text);

	/// <summary>
	/// LogicErrorWhat, RuntimeErrorWhat, CopyStringToBuffer and all of the setting helpers read
	/// their C strings through this import.
	/// </summary>
	[DllImport("mqsdk", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern sbyte* StringGetCStr(NativeString* text);

	/// <summary>
	/// RegisterFacet asks for 8 bytes here, one facet node, and tests the result for null before
	/// writing to it.
	/// </summary>
	[DllImport("mqsdk", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* Allocate(uint size);

	/// <summary>
	/// DestroyFacetNode uses this to free a node when bit 0 of its flag is set. RegisterFacet uses
	/// it when building a node throws.
	/// </summary>
	[DllImport("mqsdk", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void delete(void* pointer);

	[DllImport("mqsdk", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void FreeMemory(void* pointer);

	/// <summary>
	/// _Fac_tidy_m takes lock id 0 through this and releases the same id through LeaveFacetLock in
	/// its finally block.
	/// </summary>
	[DllImport("mqsdk", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void EnterFacetLock(int lockId);

	[DllImport("mqsdk", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void LeaveFacetLock(int lockId);

	[DllImport("mqsdk", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern exception* ExceptionAssign(exception* target, exception* source);

	[DllImport("mqsdk", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ExceptionDestroy(exception* error);

	/// <summary>
	/// _AtModuleExit_m calls this when registering an exit routine reports failure, so that failure
	/// ends the process and never returns to the caller.
	/// </summary>
	[DllImport("mqsdk", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void abort();

	/// <summary>
	/// _initatexit_m and _initatexit_app_domain store their list pointers through this. The stored
	/// fields hold encoded values, and _decode_pointer is needed to get a usable address back.
	/// </summary>
	[DllImport("mqsdk", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* _encode_pointer(void* pointer);

	[DllImport("mqsdk", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* _decode_pointer(void* pointer);

	[DllImport("mqsdk", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* _encoded_null();

	[DllImport("mqsdk", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* pointers);

	/// <summary>
	/// The Document, Scene, Object and Material imports all take the host's native pointer as their
	/// first argument. The Document, Scene, Object and Material wrappers hold those pointers in
	/// fields such as nativeDocument.
	/// </summary>
	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int DocumentGetObjectCount(MQCDocument* document);

	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern MQCObject* DocumentGetObject(MQCDocument* document, int index);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int DocumentGetCurrentObjectIndex(MQCDocument* document);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void DocumentSetCurrentObjectIndex(MQCDocument* document, int index);

	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int DocumentAddObject(MQCDocument* document, MQCObject* obj);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void DocumentRemoveObject(MQCDocument* document, int index);

	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int DocumentGetObjectIndex(MQCDocument* document, MQCObject* obj);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int DocumentGetMaterialCount(MQCDocument* document);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern MQCMaterial* DocumentGetMaterial(MQCDocument* document, int index);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int DocumentGetCurrentMaterialIndex(MQCDocument* document);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void DocumentSetCurrentMaterialIndex(MQCDocument* document, int index);

	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int DocumentAddMaterial(MQCDocument* document, MQCMaterial* material);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void DocumentRemoveMaterial(MQCDocument* document, int index);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void DocumentCompact(MQCDocument* document);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int DocumentSelectVertex(MQCDocument* document, int objectIndex, int vertexIndex);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int DocumentDeselectVertex(MQCDocument* document, int objectIndex, int vertexIndex);

	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int DocumentIsVertexSelected(MQCDocument* document, int objectIndex, int vertexIndex);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern MQCScene* DocumentGetScene(MQCDocument* document, int index);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void SceneGetMatrix(MQCScene* scene, float* matrix);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void SceneSetMatrix(MQCScene* scene, float* matrix);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern MQPoint* SceneGetPoint(MQCScene* scene, MQPoint* result);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern MQPoint* SceneGetPointAt(MQCScene* scene, MQPoint* result);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void SceneSetPoint(MQCScene* scene, MQPoint* point);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void SceneAddPoint(MQCScene* scene, MQPoint* point);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern MQPoint* SceneProjectPoint(MQCScene* scene, MQPoint* result, MQPoint* point, float* weight);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern MQPoint* SceneTransformPoint(MQCScene* scene, MQPoint* result, MQPoint* point);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ObjectDestroy(MQCObject* obj);

	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ObjectSetName(MQCObject* obj, sbyte* buffer, int size);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int ObjectGetVertexCount(MQCObject* obj);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern MQPoint* ObjectGetVertex(MQCObject* obj, MQPoint* result, int index);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ObjectSetVertex(MQCObject* obj, int index, MQPoint point);

	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int ObjectAddVertex(MQCObject* obj, MQPoint point);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int ObjectRemoveVertex(MQCObject* obj, int index);

	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int ObjectGetFaceCount(MQCObject* obj);

	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int ObjectGetFacePointCount(MQCObject* obj, int index);

	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ObjectGetFaceVertices(MQCObject* obj, int index, int* vertices);

	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ObjectSetCoordinate(MQCObject* obj, int index, MQCoordinate* coordinates);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int ObjectGetFaceMaterial(MQCObject* obj, int index);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint ObjectGetFaceUniqueID(MQCObject* obj, int index);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int ObjectFindFace(MQCObject* obj, uint id);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ObjectSetTag(MQCObject* obj, sbyte* tag);

	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int ObjectAddFace(MQCObject* obj, int count, int* points);

	/// <summary>
	/// MarshalAs U1 passes the bool as a single byte, which is the size a native bool has, rather
	/// than the 4-byte BOOL that default bool marshalling would use.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int ObjectDeleteFace(MQCObject* obj, int index, [MarshalAs(UnmanagedType.U1)] bool removeVertices);

	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ObjectSetMaterialIndex(MQCObject* obj, int index, int material);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ObjectGetCoordinate(MQCObject* obj, int index, MQCoordinate* coordinates);

	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ObjectSetFaceVertexColor(MQCObject* obj, int face, int vertex, uint color);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint ObjectGetVisible(MQCObject* obj);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ObjectSetVisible(MQCObject* obj, uint visible);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int ObjectGetLocking(MQCObject* obj);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ObjectSetLocking(MQCObject* obj, int locking);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern MQColor* ObjectGetColor(MQCObject* obj, MQColor* result);

	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ObjectSetColor(MQCObject* obj, MQColor color);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int ObjectGetColorEnabled(MQCObject* obj);

	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void ObjectSetColorEnabled(MQCObject* obj, int value);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void MaterialDestroy(MQCMaterial* material);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void MaterialSetName(MQCMaterial* material, sbyte* buffer, int size);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint MaterialGetUniqueID(MQCMaterial* material);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern MQColor* MaterialGetColor(MQCMaterial* material, MQColor* result);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern float MaterialGetAlpha(MQCMaterial* material);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern float MaterialGetDiffuse(MQCMaterial* material);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern float MaterialGetAmbient(MQCMaterial* material);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern float MaterialGetEmission(MQCMaterial* material);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern float MaterialGetSpecular(MQCMaterial* material);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern float MaterialGetPower(MQCMaterial* material);

	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void MaterialSetTexture(MQCMaterial* material, sbyte* buffer, int size);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void MaterialSetBumpMap(MQCMaterial* material, sbyte* buffer, int size);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void MaterialSetAlphaMap(MQCMaterial* material, sbyte* buffer, int size);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void MaterialSetPath(MQCMaterial* material, sbyte* path);

	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void MaterialSetColor(MQCMaterial* material, MQColor color);

	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void MaterialSetAlpha(MQCMaterial* material, float value);

	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void MaterialSetDiffuse(MQCMaterial* material, float value);

	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void MaterialSetAmbient(MQCMaterial* material, float value);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void MaterialSetEmission(MQCMaterial* material, float value);

	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void MaterialSetSpecular(MQCMaterial* material, float value);

	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void MaterialSetPower(MQCMaterial* material, float value);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void MaterialSetDescription(MQCMaterial* material, sbyte* text);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void MaterialSetShader(MQCMaterial* material, sbyte* text);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void MaterialSetComment(MQCMaterial* material, sbyte* text);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int ImportPluginGetVersion(MQImportPlugin* plugin);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int CreatePluginGetVersion(MQCreatePlugin* plugin);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int SelectPluginGetVersion(MQSelectPlugin* plugin);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int ObjectPluginGetVersion(MQObjectPlugin* plugin);

	[DllImport("mqsdk")]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern MQCommandPlugin.HIT_TEST_PARAM* HitTestPluginParam(MQCommandPlugin.HIT_TEST_PARAM* param);

	[DllImport("mqsdk", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeString* StringInit(NativeString* text);

	[DllImport("mqsdk", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeString* StringAssignCStr(NativeString* text, sbyte* value);

	[DllImport("mqsdk", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern NativeCopy* VectorAssign(NativeCopy* target, NativeCopy* source);

	[DllImport("mqsdk", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int __CxxQueryExceptionSize();

	[DllImport("mqsdk", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int __CxxDetectRethrow(void* exceptionObject);

	[DllImport("mqsdk", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void __CxxUnregisterExceptionObject(void* storage, int rethrow);

	[DllImport("mqsdk", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int _purecall();

	[DllImport("mqsdk", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int __CxxExceptionFilter(void* exceptionObject, void* type, int flags, void* copy);

	[DllImport("mqsdk", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int __CxxRegisterExceptionObject(void* exceptionObject, void* storage);

	[DllImport("mqsdk", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* __RTDynamicCast(void* source, int offset, void* sourceType, void* targetType, int isReference);

	[DllImport("mqsdk", CallingConvention = CallingConvention.ThisCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern sbyte* ExceptionWhat(exception* error);

	[DllImport("mqsdk", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int CompareStrings(sbyte* left, sbyte* right);

	[DllImport("mqsdk", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern void* memset(void* destination, int value, uint size);

	/// <summary>
	/// The A suffix means the file name is read as ANSI text in the system code page, not as
	/// UTF-16.
	/// </summary>
	[DllImport("mqsdk", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern HINSTANCE__* LoadLibraryA(sbyte* fileName);

	[DllImport("mqsdk", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int FreeLibrary(HINSTANCE__* module);

	/// <summary>
	/// WriteSettingString reaches the profile file through this import, using the same section and
	/// file strings that the readers use.
	/// </summary>
	[DllImport("mqsdk", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern int WritePrivateProfileStringA(sbyte* section, sbyte* key, sbyte* value, sbyte* fileName);

	[DllImport("mqsdk", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint GetPrivateProfileStringA(sbyte* section, sbyte* key, sbyte* defaultValue, sbyte* buffer, uint size, sbyte* fileName);

	/// <summary>
	/// ReadSettingBool, ReadSettingInt and ReadSettingUInt all go through this import, so all three
	/// read the same section of the same file. Only the key and default differ between them.
	/// </summary>
	[DllImport("mqsdk", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public unsafe static extern uint GetPrivateProfileIntA(sbyte* section, sbyte* key, int defaultValue, sbyte* fileName);

	/// <summary>
	/// True whenever the native DllMain reason holds any value other than uint.MaxValue.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsProcessDetaching()
	{
		return Module1.__native_dllmain_reason != uint.MaxValue;
	}

	/// <summary>
	/// Reason 1 counts as attaching. Reason 0 is the case tested by IsProcessAttachingFirst.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsProcessAttaching()
	{
		return Module1.__native_dllmain_reason == 1;
	}

	/// <summary>
	/// True only for DllMain reason 0. Together with IsProcessAttaching it separates reasons 0 and
	/// 1, and any other reason makes both of them false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsProcessAttachingFirst()
	{
		return Module1.__native_dllmain_reason == 0;
	}

	/// <summary>
	/// Same test as IsProcessDetaching, applied to the runtime-init reason instead of the DllMain
	/// reason.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsRuntimeShuttingDown()
	{
		return Module1.__native_vcclrit_reason != uint.MaxValue;
	}

	/// <summary>
	/// True when the DllMain reason is uint.MaxValue. Otherwise it is true when the runtime-init
	/// reason isn't uint.MaxValue, or when the DllMain reason is neither 0 nor 1. So only a DllMain
	/// reason of 0 or 1 combined with a runtime-init reason of uint.MaxValue gives false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsRuntimeActive()
	{
		return Module1.__native_dllmain_reason == uint.MaxValue || Module1.__native_vcclrit_reason != uint.MaxValue || (Module1.__native_dllmain_reason != 1 && Module1.__native_dllmain_reason != 0);
	}

	/// <summary>
	/// Always returns 0 and changes no module state.
	/// </summary>
	internal unsafe static int NoOpCallback(void* cookie)
	{
		// The cookie is ignored. GC.KeepAlive here only boxes a constant and keeps no module
		// object alive.
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	/// <summary>
	/// True when an appdomain exit list exists but the appdomain isn't initialized. Also true when
	/// a process exit list exists while neither the process nor native start-up has been
	/// initialized.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ShouldRunExitHandlers()
	{
		return (HasAppDomainExitList() && !Module1.isAppDomainInitialized) || (HasProcessExitList() && !Module1.isProcessInitialized && Module1.__native_startup_state == __enative_startup_state.uninitialized);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsExitRegistered()
	{
		return Module1.isExitRegistered;
	}

	/// <summary>
	/// With isExitHooked at 0, a later OnAppDomainUnload skips its whole body, even while
	/// appExitGuard is still 0.
	/// </summary>
	internal static void ResetExitHookFlag()
	{
		Module1.isExitHooked = 0;
	}

	/// <summary>
	/// Putting the guard back to 0 lets the next hooked OnAppDomainUnload win the exchange again,
	/// so the reference decrement and the exit callback can run a second time.
	/// </summary>
	internal static void ResetAppExitGuard()
	{
		Module1.appExitGuard = 0;
	}

	/// <summary>
	/// Only the flag is cleared. No native or managed state is undone here.
	/// </summary>
	internal static void ResetInitialized()
	{
		Module1.isInitialized = false;
	}

	internal static void ResetLoadProgress()
	{
		Module1.loadProgress = Progress.State.NotStarted;
	}

	internal static void ResetStartupProgress()
	{
		Module1.startupProgress = Progress.State.NotStarted;
	}

	internal static void ResetShutdownProgress()
	{
		Module1.shutdownProgress = Progress.State.NotStarted;
	}

	internal static void ResetExitProgress()
	{
		Module1.exitProgress = Progress.State.NotStarted;
	}

	/// <summary>
	/// The stage message is stored before the call, so a failure reported afterwards from this
	/// support block carries this text.
	/// </summary>
	internal unsafe static void ReportInitFailure(LanguageSupport* p)
	{
		// The cast reuses the first 4 bytes of the support block as the GCHandle slot that
		// SetGCHandleMessage writes and GetGCHandleMessage reads.
		SetGCHandleMessage((StringRoot*)p, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		InitializeDefaultAppDomain();
	}

	/// <summary>
	/// Stores this stage's message before handing OnAppDomainUnload to the native registration. If
	/// the registration throws, this text is the one a later failure report shows.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void RegisterUnloadEvents(LanguageSupport* p)
	{
		SetGCHandleMessage((StringRoot*)p, "The C++ module failed to load during registration for the unload events.\n");
		RegisterUnloadHandler(new EventHandler(Module1.OnAppDomainUnload));
	}

	/// <summary>
	/// ExitOnException reaches _app_exit_callback through this wrapper, while OnAppDomainUnload
	/// calls it directly.
	/// </summary>
	internal static void RunAppExitCallback()
	{
		Module1._app_exit_callback();
	}

	/// <summary>
	/// Order matters here. Managed exit callbacks run first, then _cexit shuts the native runtime
	/// down, but only if it was initialized. The flags are cleared last so the module reads as
	/// uninitialized. Always returns 0.
	/// </summary>
	internal unsafe static int RunExitCleanup(void* cookie)
	{
		// _exit_callback runs before any flag is cleared, so the callbacks still see the module as
		// initialized while they run.
		Module1._exit_callback();
		Module1.isAppDomainInitialized = false;
		if (Module1.isNativeInitialized)
		{
			Module1._cexit();
			// The start-up state is reset only after _cexit returns. If _cexit throws, both this
			// state and isNativeInitialized stay set.
			Module1.__native_startup_state = __enative_startup_state.uninitialized;
			Module1.isNativeInitialized = false;
		}
		// Cleared whether or not native start-up had run, so after this the process flag always
		// reads false.
		Module1.isProcessInitialized = false;
		return 0;
	}

	/// <summary>
	/// Runs its body only when the exit hook is set, and only for the first caller to swap
	/// appExitGuard from 0 to 1. The app exit callback always runs, and the module unloads only
	/// when this call dropped the last reference.
	/// </summary>
	[PrePrepareMethod]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void OnAppDomainUnload(object source, EventArgs arguments)
	{
		// The hook test comes before the exchange. When isExitHooked is 0 the guard is never
		// touched, so a later call made after the hook is set can still win it.
		if (Module1.isExitHooked != 0 && Interlocked.Exchange(ref Module1.appExitGuard, 1) == 0)
		{
			// The decremented count is captured here, and the unload decision below uses this
			// value rather than a fresh read.
			int remaining = Interlocked.Decrement(ref Module1.moduleRefCount);
			Module1._app_exit_callback();
			if (remaining == 0)
			{
				// For example, with moduleRefCount at 2 the decrement leaves 1 and the module
				// stays loaded. At 1 it leaves 0, and only this caller unloads.
				Module1.UnloadModule();
			}
		}
	}

	/// <summary>
	/// Undoes the reference taken in InitializeRuntime after a failed start-up. An exception thrown
	/// during this cleanup is reported together with the start-up exception rather than replacing
	/// it.
	/// </summary>
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void ExitOnException(LanguageSupport* p, Exception innerException)
	{
		// Same decrement, callback and unload sequence as OnAppDomainUnload, but without the hook
		// flag or appExitGuard checks, so it runs on every call.
		try
		{
			int remaining = Interlocked.Decrement(ref Module1.moduleRefCount);
			Module1.RunAppExitCallback();
			if (remaining == 0)
			{
				Module1.UnloadModule();
			}
		}
		catch (Exception ex)
		{
			// innerException is null here when InitializeRuntime caught a non-CLS exception, and
			// the native report receives it that way.
			ReportNestedException(innerException, ex);
		}
		catch
		{
			// A cleanup throw that isn't an Exception has no object to pass, so null goes in as
			// the second argument next to the original exception.
			ReportNestedException(innerException, null);
		}
	}

	/// <summary>
	/// The reference count is raised inside the finally of an empty constrained try. This keeps the
	/// increment and the flag from being split by an asynchronous exception. The catch blocks then
	/// use the flag to undo the increment only if it actually happened.
	/// </summary>
	[DebuggerStepThrough]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void InitializeRuntime(LanguageSupport* p)
	{
		// Records whether this call has raised moduleRefCount, so the catch blocks never decrement
		// a count that this call didn't increment.
		bool flag = false;
		// PrepareConstrainedRegions prepares the finally blocks ahead of time, so they aren't cut
		// short by conditions such as a thread abort once the constrained region has begun.
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			// Each start-up stage overwrites this message, so ReportFailure below names the last
			// stage that set one.
			SetGCHandleMessage((StringRoot*)p, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref Module1.moduleRefCount);
				flag = true;
			}
			// Runs only after the reference has been taken. Any exception it throws therefore
			// leads to ExitOnException, which gives that reference back.
			Module1.InitializeModule(p);
		}
		catch (Exception ex)
		{
			// Cleanup runs before the report, and the report uses the stored stage message with
			// the original exception. A non-CLS exception is reported with null instead.
			if (flag)
			{
				Module1.ExitOnException(p, ex);
			}
			Module1.ReportFailure(Module1.GetGCHandleMessage((StringRoot*)p), ex);
		}
		catch
		{
			if (flag)
			{
				Module1.ExitOnException(p, null);
			}
			// The non-CLS branch mirrors the one above it, with null in place of the exception
			// object for both cleanup and report.
			Module1.ReportFailure(Module1.GetGCHandleMessage((StringRoot*)p), null);
		}
	}

	/// <summary>
	/// Puts a fresh GCHandle into the first 4 bytes of the support block. FreeLanguageSupport has
	/// to be called later, or that handle stays allocated.
	/// </summary>
	internal unsafe static LanguageSupport* AllocateLanguageSupport(LanguageSupport* p)
	{
		Module1.AllocateGCHandleSlot((StringRoot*)p);
		return p;
	}

	/// <summary>
	/// After this the slot holds 0. A later GetGCHandleMessage on the same block would try to
	/// convert a zero handle and throw.
	/// </summary>
	internal unsafe static void FreeLanguageSupport(LanguageSupport* p)
	{
		Module1.FreeGCHandleSlot((StringRoot*)p);
	}

	/// <summary>
	/// The slot's first 4 bytes hold a GCHandle that starts with a null target. Set changes the
	/// target without making a new handle, and Free releases the handle and zeroes the slot. Every
	/// other *Slot helper below uses the same layout.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static StringRoot* AllocateGCHandleSlot(StringRoot* p)
	{
		*(int*)p = (int)(IntPtr)GCHandle.Alloc(null);
		return p;
	}

	/// <summary>
	/// A slot that already holds 0 can't be freed again, because converting a zero IntPtr to
	/// GCHandle throws InvalidOperationException.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void FreeGCHandleSlot(StringRoot* p)
	{
		((GCHandle)new IntPtr(*(int*)p)).Free();
		*(int*)p = 0;
	}

	[DebuggerStepThrough]
	internal unsafe static StringRoot* SetGCHandleMessage(StringRoot* p, string message)
	{
		// The GCHandle is a copy of a struct, but setting Target changes the shared handle entry,
		// so later reads through the slot see the new message.
		GCHandle handle = (GCHandle)new IntPtr(*(int*)p);
		handle.Target = message;
		return p;
	}

	/// <summary>
	/// A slot fresh from AllocateGCHandleSlot returns null. Anything other than a string in the
	/// target makes the cast throw InvalidCastException.
	/// </summary>
	internal unsafe static string GetGCHandleMessage(StringRoot* p)
	{
		return (string)((GCHandle)new IntPtr(*(int*)p)).Target;
	}

	[SpecialName]
	internal unsafe static _Container_base_aux* ContainerBaseAssign(_Container_base_aux* rt, _Container_base_aux* value)
	{
		return rt;
	}

	/// <summary>
	/// The message string sits 12 bytes into the error object, and what() reads it from there.
	/// </summary>
	internal unsafe static sbyte* LogicErrorWhat(logic_error* p)
	{
		NativeString* ptr = (NativeString*)((IntPtr)p + 12);
		return Module1.StringGetCStr(ptr);
	}

	/// <summary>
	/// Uses the same 12-byte offset as LogicErrorWhat, so both error types keep their message
	/// string at the same place inside the object.
	/// </summary>
	internal unsafe static sbyte* RuntimeErrorWhat(runtime_error* p)
	{
		NativeString* ptr = (NativeString*)((IntPtr)p + 12);
		return Module1.StringGetCStr(ptr);
	}

	/// <summary>
	/// A failed registration ends the process through abort rather than returning an error.
	/// </summary>
	internal unsafe static void _AtModuleExit_m(delegate*<void> pf)
	{
		if (Module1._atexit_m_appdomain(pf) != 0)
		{
			Module1.abort();
		}
	}

	/// <summary>
	/// Node layout is a next pointer at offset 0 and a facet pointer at offset 4, 8 bytes in all,
	/// matching Allocate(8u) in RegisterFacet.
	/// </summary>
	internal unsafe static _Fac_node* InitFacetNode(_Fac_node* rt, _Fac_node* _Nextarg, locale.facet* _Facptrarg)
	{
		*(int*)rt = (int)_Nextarg;
		*(int*)((IntPtr)rt + 4) = (int)_Facptrarg;
		return rt;
	}

	/// <summary>
	/// Pops and frees every facet node under facet lock 0. The lock is taken inside the finally of
	/// an empty constrained try, so the flag is set only once the lock is held. The outer finally
	/// leaves the lock only in that case.
	/// </summary>
	internal unsafe static void _Fac_tidy_m()
	{
		// Lock id 0 is also the id that LeaveFacetLock releases in the finally block below.
		int lockId = 0;
		bool flag = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				Module1.EnterFacetLock(lockId);
				flag = true;
			}
			// An empty list skips the loop, and the routine then only takes and releases the lock.
			while (Module1.facetListHead != null)
			{
				_Fac_node* node = Module1.facetListHead;
				// The head moves on before the node is destroyed, because destroying it frees the
				// memory that holds the next pointer.
				Module1.facetListHead = (_Fac_node*)(*(int*)Module1.facetListHead);
				// Flag bit 1 makes DestroyFacetNode free the node memory after running its
				// destructor.
				Module1.DestroyFacetNode(node, 1u);
			}
		}
		finally
		{
			if (flag)
			{
				Module1.LeaveFacetLock(lockId);
			}
		}
	}

	/// <summary>
	/// Bit 0 of the second argument decides whether the node memory is freed after the destructor.
	/// The pointer is returned either way.
	/// </summary>
	internal unsafe static void* DestroyFacetNode(_Fac_node* _Pnodearg, uint _Pandarg)
	{
		// The destructor runs before the optional delete, so the node is still valid memory while
		// it is torn down.
		Module1.FacetNodeDestructor(_Pnodearg);
		if ((_Pandarg & 1) != 0)
		{
			Module1.delete(_Pnodearg);
		}
		return _Pnodearg;
	}

	/// <summary>
	/// Pushes the facet onto the head of the list. The tidy routine is registered whenever the list
	/// is empty at call time, which on a fresh module is the first facet.
	/// </summary>
	internal unsafe static void RegisterFacet(locale.facet* p)
	{
		// Registration happens before the node is built. _Fac_tidy_m is therefore registered even
		// if the allocation or the node set-up below fails.
		if (Module1.facetListHead == null)
		{
			Module1._AtModuleExit_m((delegate*<void>)(&Module1._Fac_tidy_m));
		}
		_Fac_node* ptr = (_Fac_node*)Module1.Allocate(8u);
		bool flag = false;
		_Fac_node* head;
		try
		{
			if (ptr != null)
			{
				*(int*)ptr = (int)Module1.facetListHead;
				*(int*)((IntPtr)ptr + 4) = (int)p;
				head = ptr;
			}
			else
			{
				head = null;
			}
			flag = true;
		}
		finally
		{
			// The node is freed here only if building it threw before the flag was set.
			if (!flag)
			{
				Module1.delete(ptr);
			}
		}
		// The head changes only after the try block completes without throwing, so a failed build
		// leaves the list as it was.
		Module1.facetListHead = head;
	}

	[SpecialName]
	internal unsafe static NativeTransfer* NativeTransferAssign(NativeTransfer* rt, NativeTransfer* value)
	{
		return rt;
	}

	/// <summary>
	/// Returns the stored handle boxed as a ValueType, or null when none is stored.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static ValueType GetManagedObject()
	{
		if (Module1.managedObjectHandle != null)
		{
			IntPtr ptr = new IntPtr(Module1.managedObjectHandle);
			return (ValueType)GCHandle.FromIntPtr(ptr);
		}
		return null;
	}

	[DebuggerStepThrough]
	internal unsafe static void SetManagedObject(object value)
	{
		// StoreManagedObject always receives an empty field, whether or not a handle was stored
		// before this call.
		Module1.managedObjectHandle = null;
		Module1.StoreManagedObject(value);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	[DebuggerStepThrough]
	internal static bool HasManagedObject()
	{
		return Module1.GetManagedObjectTarget() != null;
	}

	/// <summary>
	/// Creates the lock object on first use and resets the count, so the first caller leaves
	/// lockDepth at 1. Each later call only adds one. Every call needs one matching ReleaseLock or
	/// ReleaseLockCounter.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void EnsureManagedObject()
	{
		if (!Module1.HasManagedObject())
		{
			// A plain object is enough here. In this class it is used only as the Monitor target
			// for EnterMonitor, ExitMonitor and their Try forms.
			object value = new object();
			Module1.managedObjectHandle = null;
			Module1.StoreManagedObject(value);
			// The count is reset before the increment, so a count left over from an earlier lock
			// object never carries into the new one.
			Module1.lockDepth = 0;
		}
		Module1.lockDepth++;
	}

	/// <summary>
	/// The lock object is freed only when this release brings the count to exactly zero.
	/// </summary>
	[DebuggerStepThrough]
	internal static void ReleaseLock()
	{
		// For example, after two EnsureManagedObject calls the first release leaves 1 and keeps
		// the object, and the second leaves 0 and frees it.
		Module1.lockDepth--;
		if (Module1.lockDepth == 0)
		{
			Module1.FreeManagedObject();
		}
	}

	/// <summary>
	/// Monitor.Enter throws on a null object, so the lock object must already exist here.
	/// </summary>
	[DebuggerStepThrough]
	internal static void EnterMonitor()
	{
		Monitor.Enter(Module1.GetManagedObjectTarget());
	}

	[DebuggerStepThrough]
	internal static void ExitMonitor()
	{
		// Must follow an EnterMonitor, or a TryEnterMonitor that returned true, on the same
		// thread. Monitor.Exit throws SynchronizationLockException when the thread doesn't hold
		// the lock.
		Monitor.Exit(Module1.GetManagedObjectTarget());
	}

	/// <summary>
	/// Returns false without locking when there is no lock object. Call TryExitMonitor or
	/// ExitMonitor only after this has returned true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	[DebuggerStepThrough]
	internal static bool TryEnterMonitor()
	{
		bool result = false;
		if (Module1.HasManagedObject())
		{
			Monitor.Enter(Module1.GetManagedObjectTarget());
			result = true;
		}
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	[DebuggerStepThrough]
	internal static bool TryExitMonitor()
	{
		// The lock object is looked up again rather than remembered. It must still be the same
		// object that was entered, or Monitor.Exit throws.
		bool result = false;
		if (Module1.HasManagedObject())
		{
			Monitor.Exit(Module1.GetManagedObjectTarget());
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Always adds one to lockDepth, even when it then returns false, so each call still needs its
	/// matching release.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	[DebuggerStepThrough]
	internal static bool EnsureAndCheckObject()
	{
		Module1.EnsureManagedObject();
		return Module1.HasManagedObject();
	}

	/// <summary>
	/// Same decrement and free-at-zero step as ReleaseLock.
	/// </summary>
	[DebuggerStepThrough]
	internal static void ReleaseLockCounter()
	{
		Module1.lockDepth--;
		if (Module1.lockDepth == 0)
		{
			Module1.FreeManagedObject();
		}
	}

	/// <summary>
	/// 128 bytes give room for 32 four-byte function pointers (32 × 4 = 128). The list pointer is
	/// stored encoded, and begin equal to end marks the list as empty. Returns 1 only if the lock
	/// object exists.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		// result stays 0 when EnsureAndCheckObject returns false, even though that call has
		// already raised lockDepth.
		int result = 0;
		if (Module1.EnsureAndCheckObject())
		{
			// AllocHGlobal throws OutOfMemoryException instead of returning zero, so what gets
			// encoded is always the address of a real block.
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			Module1.onExitBegin = (delegate*<void>*)((nint)Module1._encode_pointer(intPtr.ToPointer()));
			Module1.onExitEnd = Module1.onExitBegin;
			Module1.exitListSize = 32u;
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Same set-up for the appdomain list, but this returns 1 even when the lock object couldn't be
	/// ensured.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		// The block is allocated only when the lock object exists. Otherwise the three appdomain
		// list fields keep whatever values they held before.
		if (Module1.EnsureAndCheckObject())
		{
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			Module1.__onexitbegin_app_domain = (delegate*<void>*)((nint)Module1._encode_pointer(intPtr.ToPointer()));
			Module1.__onexitend_app_domain = Module1.__onexitbegin_app_domain;
			Module1.__exit_list_size_app_domain = 32u;
		}
		return 1;
	}

	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		// ThisModule is used only as a type defined in this module. Its Module property therefore
		// gives the handle of the module holding this code.
		return typeof(ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// The pointer value is read as a metadata token of this module and resolved to that method's
	/// native entry.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
	{
		ModuleHandle moduleHandle = Module1.GetThisModuleHandle();
		// The pointer value is narrowed to an int token. ResolveMethodHandle throws if that value
		// isn't a valid method token in this module.
		RuntimeMethodHandle methodHandle = moduleHandle.ResolveMethodHandle((int)methodToken);
		IntPtr functionPointer = methodHandle.GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}

	/// <summary>
	/// A null source returns null and leaves the buffer untouched. The temporary ANSI copy uses the
	/// system code page and is freed right after the assignment, so the returned pointer points
	/// into the buffer, not into the freed temporary.
	/// </summary>
	internal unsafe static sbyte* CopyStringToBuffer(StringBuffer* p, string source)
	{
		// An empty string isn't null. It is still copied, and the result points to an empty C
		// string inside the buffer.
		if (source == null)
		{
			return null;
		}
		IntPtr intPtr = Marshal.StringToHGlobalAnsi(source);
		Module1.StringAssignCStr((NativeString*)p, (sbyte*)intPtr.ToPointer());
		Marshal.FreeHGlobal(intPtr);
		return Module1.StringGetCStr((NativeString*)p);
	}

	/// <summary>
	/// Builds the native string in place. It has to run before CopyStringToBuffer or
	/// StringBufferDestroy touches the same memory.
	/// </summary>
	internal unsafe static StringBuffer* StringBufferInit(StringBuffer* p)
	{
		Module1.StringInit((NativeString*)p);
		return p;
	}

	/// <summary>
	/// Destroys only the native string. The buffer's memory belongs to the enclosing core object
	/// and isn't freed here.
	/// </summary>
	internal unsafe static void StringBufferDestroy(StringBuffer* p)
	{
		Module1.StringDestroy((NativeString*)p);
	}

	/// <summary>
	/// The cast throws InvalidCastException when obj is not a CreatePlugin, while a null obj passes
	/// through.
	/// </summary>
	internal unsafe static void SetCreatePlugin(MQCreatePluginCore* p, Plugin obj)
	{
		Module1.SetCreatePluginSlot((CreatePluginRoot*)((IntPtr)p - 4 + 8), (CreatePlugin)obj);
	}

	internal unsafe static IPluginService GetCreatePluginService(MQCreatePluginCore* p)
	{
		return Module1.GetPluginServiceSlot((PluginServiceRoot*)((IntPtr)p - 4 + 12));
	}

	/// <summary>
	/// The product and ID reach the host through the two out pointers, and both are read from the
	/// plugin on every call.
	/// </summary>
	internal unsafe static void GetCreatePluginIds(MQCreatePluginCore* p, uint* Product, uint* ID)
	{
		*Product = Module1.GetCreatePluginSlotValue((CreatePluginRoot*)((IntPtr)p + 8)).Product;
		*ID = Module1.GetCreatePluginSlotValue((CreatePluginRoot*)((IntPtr)p + 8)).ID;
	}

	/// <summary>
	/// Name, menu text, import file-type text and extension each have their own buffer in the core
	/// object, at offsets 16, 44, 72 and 100. The buffers are 28 bytes apart, so one kind of string
	/// never overwrites another. Each call replaces only the previous text of its own kind.
	/// </summary>
	internal unsafe static sbyte* GetCreatePluginName(MQCreatePluginCore* p)
	{
		StringBuffer* ptr = (StringBuffer*)((IntPtr)p + 16);
		return Module1.CopyStringToBuffer(ptr, Module1.GetCreatePluginSlotValue((CreatePluginRoot*)((IntPtr)p + 8)).Name);
	}

	/// <summary>
	/// The plugin's PluginType is cast straight to int, so its numeric value reaches the host
	/// unchanged.
	/// </summary>
	internal unsafe static int GetCreatePluginType(MQCreatePluginCore* p)
	{
		return (int)Module1.GetCreatePluginSlotValue((CreatePluginRoot*)((IntPtr)p + 8)).PluginType;
	}

	/// <summary>
	/// The buffer at offset 44 is reused for every index. The host has to copy the text for one
	/// index before it asks for the next.
	/// </summary>
	internal unsafe static sbyte* GetCreatePluginMenuText(MQCreatePluginCore* p, int index)
	{
		StringBuffer* ptr = (StringBuffer*)((IntPtr)p + 44);
		return Module1.CopyStringToBuffer(ptr, Module1.GetCreatePluginSlotValue((CreatePluginRoot*)((IntPtr)p + 8)).GetMenuText(index));
	}

	/// <summary>
	/// Each call wraps the host document in a new Document and maps the plugin's bool to 1 or 0.
	/// </summary>
	internal unsafe static int ExecuteCreatePlugin(MQCreatePluginCore* p, int index, MQCDocument* doc)
	{
		return Module1.GetCreatePluginSlotValue((CreatePluginRoot*)((IntPtr)p + 8)).Execute(index, new Document(doc)) ? 1 : 0;
	}

	/// <summary>
	/// The release chain works as follows. Create, select and object plugins go through the
	/// menu-base release. Import and station plugins go straight to the base release, and command
	/// plugins go through the station release.
	/// </summary>
	internal unsafe static void ReleaseCreatePlugin(MQCreatePlugin* p)
	{
		Module1.ReleaseMenuBasePlugin((MQMenuBasePlugin*)p);
	}

	/// <summary>
	/// Adds nothing of its own and passes the pointer on to ReleaseBasePlugin.
	/// </summary>
	internal unsafe static void ReleaseMenuBasePlugin(MQMenuBasePlugin* p)
	{
		Module1.ReleaseBasePlugin((MQBasePlugin*)p);
	}

	/// <summary>
	/// The select-plugin handlers repeat the create-plugin ones with SelectPlugin slots: the same
	/// offsets 8, 16 and 44, and the same 1-or-0 mapping of results.
	/// </summary>
	internal unsafe static void SetSelectPlugin(MQSelectPluginCore* p, Plugin obj)
	{
		Module1.SetSelectPluginSlot((SelectPluginRoot*)((IntPtr)p - 4 + 8), (SelectPlugin)obj);
	}

	/// <summary>
	/// Select plugins read their service from the shared PluginServiceRoot slot, as create, object
	/// and import plugins do.
	/// </summary>
	internal unsafe static IPluginService GetSelectPluginService(MQSelectPluginCore* p)
	{
		return Module1.GetPluginServiceSlot((PluginServiceRoot*)((IntPtr)p - 4 + 12));
	}

	internal unsafe static void GetSelectPluginIds(MQSelectPluginCore* p, uint* Product, uint* ID)
	{
		*Product = Module1.GetSelectPluginSlotValue((SelectPluginRoot*)((IntPtr)p + 8)).Product;
		*ID = Module1.GetSelectPluginSlotValue((SelectPluginRoot*)((IntPtr)p + 8)).ID;
	}

	internal unsafe static sbyte* GetSelectPluginName(MQSelectPluginCore* p)
	{
		StringBuffer* ptr = (StringBuffer*)((IntPtr)p + 16);
		return Module1.CopyStringToBuffer(ptr, Module1.GetSelectPluginSlotValue((SelectPluginRoot*)((IntPtr)p + 8)).Name);
	}

	internal unsafe static int GetSelectPluginType(MQSelectPluginCore* p)
	{
		return (int)Module1.GetSelectPluginSlotValue((SelectPluginRoot*)((IntPtr)p + 8)).PluginType;
	}

	/// <summary>
	/// Menu text for each index overwrites the previous text at offset 44, as for create plugins.
	/// </summary>
	internal unsafe static sbyte* GetSelectPluginMenuText(MQSelectPluginCore* p, int index)
	{
		StringBuffer* ptr = (StringBuffer*)((IntPtr)p + 44);
		return Module1.CopyStringToBuffer(ptr, Module1.GetSelectPluginSlotValue((SelectPluginRoot*)((IntPtr)p + 8)).GetMenuText(index));
	}

	/// <summary>
	/// A new Document wrapper is built on every call, so a plugin can't count on getting the same
	/// wrapper instance twice.
	/// </summary>
	internal unsafe static int ExecuteSelectPlugin(MQSelectPluginCore* p, int index, MQCDocument* doc)
	{
		return Module1.GetSelectPluginSlotValue((SelectPluginRoot*)((IntPtr)p + 8)).Execute(index, new Document(doc)) ? 1 : 0;
	}

	internal unsafe static void ReleaseSelectPlugin(MQSelectPlugin* p)
	{
		Module1.ReleaseMenuBasePlugin((MQMenuBasePlugin*)p);
	}

	/// <summary>
	/// The object-plugin handlers repeat the same pattern with ObjectPlugin slots, the same buffer
	/// offsets, and bools returned as 1 or 0.
	/// </summary>
	internal unsafe static void SetObjectPlugin(MQObjectPluginCore* p, Plugin obj)
	{
		Module1.SetObjectPluginSlot((ObjectPluginRoot*)((IntPtr)p - 4 + 8), (ObjectPlugin)obj);
	}

	internal unsafe static IPluginService GetObjectPluginService(MQObjectPluginCore* p)
	{
		return Module1.GetPluginServiceSlot((PluginServiceRoot*)((IntPtr)p - 4 + 12));
	}

	internal unsafe static void GetObjectPluginIds(MQObjectPluginCore* p, uint* Product, uint* ID)
	{
		*Product = Module1.GetObjectPluginSlotValue((ObjectPluginRoot*)((IntPtr)p + 8)).Product;
		*ID = Module1.GetObjectPluginSlotValue((ObjectPluginRoot*)((IntPtr)p + 8)).ID;
	}

	internal unsafe static sbyte* GetObjectPluginName(MQObjectPluginCore* p)
	{
		StringBuffer* ptr = (StringBuffer*)((IntPtr)p + 16);
		return Module1.CopyStringToBuffer(ptr, Module1.GetObjectPluginSlotValue((ObjectPluginRoot*)((IntPtr)p + 8)).Name);
	}

	internal unsafe static int GetObjectPluginType(MQObjectPluginCore* p)
	{
		return (int)Module1.GetObjectPluginSlotValue((ObjectPluginRoot*)((IntPtr)p + 8)).PluginType;
	}

	internal unsafe static sbyte* GetObjectPluginMenuText(MQObjectPluginCore* p, int index)
	{
		StringBuffer* ptr = (StringBuffer*)((IntPtr)p + 44);
		return Module1.CopyStringToBuffer(ptr, Module1.GetObjectPluginSlotValue((ObjectPluginRoot*)((IntPtr)p + 8)).GetMenuText(index));
	}

	/// <summary>
	/// Execute's bool becomes 1 or 0, and the index passes through unchecked.
	/// </summary>
	internal unsafe static int ExecuteObjectPlugin(MQObjectPluginCore* p, int index, MQCDocument* doc)
	{
		return Module1.GetObjectPluginSlotValue((ObjectPluginRoot*)((IntPtr)p + 8)).Execute(index, new Document(doc)) ? 1 : 0;
	}

	/// <summary>
	/// Station handlers use the same plugin slot offsets. Their service comes from a
	/// StationServiceRoot slot instead of the shared PluginServiceRoot slot.
	/// </summary>
	internal unsafe static void SetStationPlugin(MQStationPluginCore* p, Plugin obj)
	{
		Module1.SetStationPluginSlot((StationPluginRoot*)((IntPtr)p - 4 + 8), (StationPlugin)obj);
	}

	/// <summary>
	/// The service is read as IStationPluginService and returned through the IPluginService type.
	/// </summary>
	internal unsafe static IPluginService GetStationPluginService(MQStationPluginCore* p)
	{
		return Module1.GetStationServiceSlot((StationServiceRoot*)((IntPtr)p - 4 + 12));
	}

	internal unsafe static void GetStationPluginIds(MQStationPluginCore* p, uint* Product, uint* ID)
	{
		*Product = Module1.GetStationPluginSlotValue((StationPluginRoot*)((IntPtr)p + 8)).Product;
		*ID = Module1.GetStationPluginSlotValue((StationPluginRoot*)((IntPtr)p + 8)).ID;
	}

	internal unsafe static sbyte* GetStationPluginName(MQStationPluginCore* p)
	{
		StringBuffer* ptr = (StringBuffer*)((IntPtr)p + 16);
		return Module1.CopyStringToBuffer(ptr, Module1.GetStationPluginSlotValue((StationPluginRoot*)((IntPtr)p + 8)).Name);
	}

	internal unsafe static int GetStationPluginType(MQStationPluginCore* p)
	{
		return (int)Module1.GetStationPluginSlotValue((StationPluginRoot*)((IntPtr)p + 8)).PluginType;
	}

	/// <summary>
	/// Station menu text takes no index, unlike the create, select and object versions, and still
	/// uses the buffer at offset 44.
	/// </summary>
	internal unsafe static sbyte* GetStationPluginMenuText(MQStationPluginCore* p)
	{
		StringBuffer* ptr = (StringBuffer*)((IntPtr)p + 44);
		return Module1.CopyStringToBuffer(ptr, Module1.GetStationPluginSlotValue((StationPluginRoot*)((IntPtr)p + 8)).GetMenuText());
	}

	/// <summary>
	/// A false from Initialize comes back to the host as 0.
	/// </summary>
	internal unsafe static int InitializeStationPlugin(MQStationPluginCore* p)
	{
		return Module1.GetStationPluginSlotValue((StationPluginRoot*)((IntPtr)p + 8)).Initialize() ? 1 : 0;
	}

	internal unsafe static void ExitStationPlugin(MQStationPluginCore* p)
	{
		Module1.GetStationPluginSlotValue((StationPluginRoot*)((IntPtr)p + 8)).Exit();
	}

	/// <summary>
	/// A nonzero flag means activation and calls OnActivating, while zero calls OnDeactivating. The
	/// plugin's bool comes back as 1 or 0.
	/// </summary>
	internal unsafe static int OnStationActivating(MQStationPluginCore* p, MQCDocument* document, int flag)
	{
		int result;
		if (flag != 0)
		{
			result = Module1.GetStationPluginSlotValue((StationPluginRoot*)((IntPtr)p + 8)).OnActivating(new Document(document)) ? 1 : 0;
		}
		else
		{
			result = Module1.GetStationPluginSlotValue((StationPluginRoot*)((IntPtr)p + 8)).OnDeactivating(new Document(document)) ? 1 : 0;
		}
		return result;
	}

	/// <summary>
	/// Called with a fresh Document wrapper each time. The plugin's answer comes back as 1 or 0.
	/// </summary>
	internal unsafe static int IsStationDocumentActivated(MQStationPluginCore* p, MQCDocument* document)
	{
		return Module1.GetStationPluginSlotValue((StationPluginRoot*)((IntPtr)p + 8)).IsActivated(new Document(document)) ? 1 : 0;
	}

	/// <summary>
	/// The draw object is made by the native station plugin and then wrapped, with instant passed
	/// as 1 or 0. The document must be a Document instance, or the cast throws.
	/// </summary>
	internal unsafe static IObject CreateStationVisualObject(MQStationPluginCore* p, IDocument document, VisualStyle style, [MarshalAs(UnmanagedType.U1)] bool instant)
	{
		return RALRORIO.Metasequoia.Plugins.Object.CreateVisualObject(Module1.CreateDrawObject((MQStationPlugin*)p, ((Document)document).nativeDocument, style, instant ? 1 : 0));
	}

	/// <summary>
	/// The visual must be the Object class from this library. Any other IObject implementation
	/// makes the cast throw InvalidCastException.
	/// </summary>
	internal unsafe static void RemoveStationVisualObject(MQStationPluginCore* p, IDocument document, IObject visual)
	{
		Module1.DeleteDrawObject((MQStationPlugin*)p, ((Document)document).nativeDocument, ((RALRORIO.Metasequoia.Plugins.Object)visual).nativeObject);
	}

	internal unsafe static void AddStationMaterial(MQStationPluginCore* p, IDocument document, IMaterial material)
	{
		// Both casts must succeed: the document has to be a Document and the material a Material
		// from this library. Otherwise InvalidCastException is thrown before the native call.
		Module1.AddDrawMaterial((MQStationPlugin*)p, ((Document)document).nativeDocument, ((Material)material).nativeMaterial);
	}

	internal unsafe static int GetStationMaterialCount(MQStationPluginCore* p, IDocument document)
	{
		// The count comes from the native station plugin's draw materials, not from the document's
		// own material list.
		return Module1.GetDrawMaterialCount((MQStationPlugin*)p, ((Document)document).nativeDocument);
	}

	internal unsafe static void OnStationDraw(MQStationPluginCore* p, MQCDocument* document, MQCScene* scene, int width, int height)
	{
		// Width and height are passed on unchanged, together with new Document and Scene wrappers
		// built for this call.
		Module1.GetStationPluginSlotValue((StationPluginRoot*)((IntPtr)p + 8)).OnDraw(new Document(document), new Scene(scene), width, height);
	}

	/// <summary>
	/// Any nonzero flag counts as activated.
	/// </summary>
	internal unsafe static void OnStationWindowStateChanged(MQStationPluginCore* p, MQCDocument* document, int flag)
	{
		Module1.GetStationPluginSlotValue((StationPluginRoot*)((IntPtr)p + 8)).OnWindowStateChanged(new Document(document), flag != 0);
	}

	/// <summary>
	/// The message pointer is handed on as an IntPtr without being read. The description is
	/// converted with the system ANSI code page. The plugin's return value goes back to the host
	/// unchanged.
	/// </summary>
	internal unsafe static int OnStationReceiveUserMessage(MQStationPluginCore* p, MQCDocument* document, uint src_product, uint src_id, sbyte* description, void* message)
	{
		// A null description becomes an empty string, because the sbyte* string constructor
		// returns String.Empty for a null pointer.
		return Module1.GetStationPluginSlotValue((StationPluginRoot*)((IntPtr)p + 8)).OnReceiveUserMessage(new Document(document), src_product, src_id, new string(description), new IntPtr(message));
	}

	internal unsafe static void OnStationNewDocument(MQStationPluginCore* p, MQCDocument* document, sbyte* filename, MQStationPlugin.NEW_DOCUMENT_PARAM* param)
	{
	}

	internal unsafe static void OnStationCloseDocument(MQStationPluginCore* p, MQCDocument* document)
	{
		Module1.GetStationPluginSlotValue((StationPluginRoot*)((IntPtr)p + 8)).OnCloseDocument(new Document(document));
	}

	internal unsafe static void OnStationSaveDocument(MQStationPluginCore* p, MQCDocument* document, sbyte* filename, MQStationPlugin.SAVE_DOCUMENT_PARAM* param)
	{
	}

	internal unsafe static int OnStationUndo(MQStationPluginCore* p, MQCDocument* document, int undo_state)
	{
		// The undo state is handed to the plugin as a plain int, with no check on its range.
		return Module1.GetStationPluginSlotValue((StationPluginRoot*)((IntPtr)p + 8)).OnUndo(new Document(document), undo_state) ? 1 : 0;
	}

	internal unsafe static int OnStationRedo(MQStationPluginCore* p, MQCDocument* document, int redo_state)
	{
		return Module1.GetStationPluginSlotValue((StationPluginRoot*)((IntPtr)p + 8)).OnRedo(new Document(document), redo_state) ? 1 : 0;
	}

	/// <summary>
	/// Both the undo state and the undo size go to the plugin unchanged.
	/// </summary>
	internal unsafe static void OnStationUpdateUndo(MQStationPluginCore* p, MQCDocument* document, int undo_state, int undo_size)
	{
		Module1.GetStationPluginSlotValue((StationPluginRoot*)((IntPtr)p + 8)).OnUpdateUndo(new Document(document), undo_state, undo_size);
	}

	internal unsafe static void OnStationObjectModified(MQStationPluginCore* p, MQCDocument* document)
	{
		Module1.GetStationPluginSlotValue((StationPluginRoot*)((IntPtr)p + 8)).OnObjectModified(new Document(document));
	}

	internal unsafe static void OnStationObjectSelected(MQStationPluginCore* p, MQCDocument* document)
	{
		Module1.GetStationPluginSlotValue((StationPluginRoot*)((IntPtr)p + 8)).OnObjectSelected(new Document(document));
	}

	internal unsafe static void OnStationUpdateObjects(MQStationPluginCore* p, MQCDocument* document)
	{
		Module1.GetStationPluginSlotValue((StationPluginRoot*)((IntPtr)p + 8)).OnUpdateObjects(new Document(document));
	}

	internal unsafe static void OnStationMaterialModified(MQStationPluginCore* p, MQCDocument* document)
	{
		Module1.GetStationPluginSlotValue((StationPluginRoot*)((IntPtr)p + 8)).OnMaterialModified(new Document(document));
	}

	internal unsafe static void OnStationUpdateMaterials(MQStationPluginCore* p, MQCDocument* document)
	{
		Module1.GetStationPluginSlotValue((StationPluginRoot*)((IntPtr)p + 8)).OnUpdateMaterials(new Document(document));
	}

	internal unsafe static void OnStationSceneUpdated(MQStationPluginCore* p, MQCDocument* document, MQCScene* scene)
	{
		// The plugin gets new Document and Scene wrappers, so it can't keep identity between two
		// events.
		Module1.GetStationPluginSlotValue((StationPluginRoot*)((IntPtr)p + 8)).OnSceneUpdated(new Document(document), new Scene(scene));
	}

	/// <summary>
	/// Always lets the document close, and the plugin is not asked.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool CanStationCloseDocument(MQStationPluginCore* p, MQCDocument* document, void* option)
	{
		return true;
	}

	/// <summary>
	/// The command handlers repeat the station ones with CommandPlugin slots at the same offsets
	/// and the same 1-or-0 result mapping.
	/// </summary>
	internal unsafe static void SetCommandPlugin(MQCommandPluginCore* p, Plugin obj)
	{
		Module1.SetCommandPluginSlot((CommandPluginRoot*)((IntPtr)p - 4 + 8), (CommandPlugin)obj);
	}

	internal unsafe static IPluginService GetCommandPluginService(MQCommandPluginCore* p)
	{
		// The command service is read as ICommandPluginService and returned through the
		// IPluginService type.
		return Module1.GetCommandServiceSlot((CommandServiceRoot*)((IntPtr)p - 4 + 12));
	}

	internal unsafe static void GetCommandPluginIds(MQCommandPluginCore* p, uint* Product, uint* ID)
	{
		*Product = Module1.GetCommandPluginSlotValue((CommandPluginRoot*)((IntPtr)p + 8)).Product;
		*ID = Module1.GetCommandPluginSlotValue((CommandPluginRoot*)((IntPtr)p + 8)).ID;
	}

	internal unsafe static sbyte* GetCommandPluginName(MQCommandPluginCore* p)
	{
		StringBuffer* ptr = (StringBuffer*)((IntPtr)p + 16);
		return Module1.CopyStringToBuffer(ptr, Module1.GetCommandPluginSlotValue((CommandPluginRoot*)((IntPtr)p + 8)).Name);
	}

	internal unsafe static int GetCommandPluginType(MQCommandPluginCore* p)
	{
		return (int)Module1.GetCommandPluginSlotValue((CommandPluginRoot*)((IntPtr)p + 8)).PluginType;
	}

	internal unsafe static sbyte* GetCommandPluginMenuText(MQCommandPluginCore* p)
	{
		StringBuffer* ptr = (StringBuffer*)((IntPtr)p + 44);
		return Module1.CopyStringToBuffer(ptr, Module1.GetCommandPluginSlotValue((CommandPluginRoot*)((IntPtr)p + 8)).GetMenuText());
	}

	internal unsafe static int InitializeCommandPlugin(MQCommandPluginCore* p)
	{
		return Module1.GetCommandPluginSlotValue((CommandPluginRoot*)((IntPtr)p + 8)).Initialize() ? 1 : 0;
	}

	internal unsafe static void ExitCommandPlugin(MQCommandPluginCore* p)
	{
		Module1.GetCommandPluginSlotValue((CommandPluginRoot*)((IntPtr)p + 8)).Exit();
	}

	/// <summary>
	/// A nonzero flag calls OnActivating and zero calls OnDeactivating, the same split the station
	/// version uses.
	/// </summary>
	internal unsafe static int OnCommandActivating(MQCommandPluginCore* p, MQCDocument* document, int flag)
	{
		int result;
		if (flag != 0)
		{
			result = Module1.GetCommandPluginSlotValue((CommandPluginRoot*)((IntPtr)p + 8)).OnActivating(new Document(document)) ? 1 : 0;
		}
		else
		{
			result = Module1.GetCommandPluginSlotValue((CommandPluginRoot*)((IntPtr)p + 8)).OnDeactivating(new Document(document)) ? 1 : 0;
		}
		return result;
	}

	internal unsafe static int IsCommandDocumentActivated(MQCommandPluginCore* p, MQCDocument* document)
	{
		return Module1.GetCommandPluginSlotValue((CommandPluginRoot*)((IntPtr)p + 8)).IsActivated(new Document(document)) ? 1 : 0;
	}

	/// <summary>
	/// Command plugins use the station-plugin drawing calls, just as ReleaseCommandPlugin treats a
	/// command plugin as a station plugin.
	/// </summary>
	internal unsafe static IObject CreateCommandVisualObject(MQCommandPluginCore* p, IDocument document, VisualStyle style, [MarshalAs(UnmanagedType.U1)] bool instant)
	{
		return RALRORIO.Metasequoia.Plugins.Object.CreateVisualObject(Module1.CreateDrawObject((MQStationPlugin*)p, ((Document)document).nativeDocument, style, instant ? 1 : 0));
	}

	internal unsafe static void RemoveCommandVisualObject(MQCommandPluginCore* p, IDocument document, IObject visual)
	{
		// The document must be a Document and the visual this library's Object, or the casts throw
		// before the native delete runs.
		Module1.DeleteDrawObject((MQStationPlugin*)p, ((Document)document).nativeDocument, ((RALRORIO.Metasequoia.Plugins.Object)visual).nativeObject);
	}

	internal unsafe static void AddCommandMaterial(MQCommandPluginCore* p, IDocument document, IMaterial material)
	{
		Module1.AddDrawMaterial((MQStationPlugin*)p, ((Document)document).nativeDocument, ((Material)material).nativeMaterial);
	}

	internal unsafe static int GetCommandMaterialCount(MQCommandPluginCore* p, IDocument document)
	{
		return Module1.GetDrawMaterialCount((MQStationPlugin*)p, ((Document)document).nativeDocument);
	}

	internal unsafe static void OnCommandDraw(MQCommandPluginCore* p, MQCDocument* document, MQCScene* scene, int width, int height)
	{
		Module1.GetCommandPluginSlotValue((CommandPluginRoot*)((IntPtr)p + 8)).OnDraw(new Document(document), new Scene(scene), width, height);
	}

	internal unsafe static void OnCommandWindowStateChanged(MQCommandPluginCore* p, MQCDocument* document, int flag)
	{
		Module1.GetCommandPluginSlotValue((CommandPluginRoot*)((IntPtr)p + 8)).OnWindowStateChanged(new Document(document), flag != 0);
	}

	internal unsafe static int OnCommandReceiveUserMessage(MQCommandPluginCore* p, MQCDocument* document, uint src_product, uint src_id, sbyte* description, void* message)
	{
		// As in the station version, a null description arrives as an empty string and the message
		// pointer is passed on without being read.
		return Module1.GetCommandPluginSlotValue((CommandPluginRoot*)((IntPtr)p + 8)).OnReceiveUserMessage(new Document(document), src_product, src_id, new string(description), new IntPtr(message));
	}

	internal unsafe static void OnCommandNewDocument(MQCommandPluginCore* p, MQCDocument* document, sbyte* filename, MQStationPlugin.NEW_DOCUMENT_PARAM* param)
	{
	}

	internal unsafe static void OnCommandCloseDocument(MQCommandPluginCore* p, MQCDocument* document)
	{
		Module1.GetCommandPluginSlotValue((CommandPluginRoot*)((IntPtr)p + 8)).OnCloseDocument(new Document(document));
	}

	internal unsafe static void OnCommandSaveDocument(MQCommandPluginCore* p, MQCDocument* document, sbyte* filename, MQStationPlugin.SAVE_DOCUMENT_PARAM* param)
	{
	}

	internal unsafe static int OnCommandUndo(MQCommandPluginCore* p, MQCDocument* document, int undo_state)
	{
		return Module1.GetCommandPluginSlotValue((CommandPluginRoot*)((IntPtr)p + 8)).OnUndo(new Document(document), undo_state) ? 1 : 0;
	}

	internal unsafe static int OnCommandRedo(MQCommandPluginCore* p, MQCDocument* document, int redo_state)
	{
		return Module1.GetCommandPluginSlotValue((CommandPluginRoot*)((IntPtr)p + 8)).OnRedo(new Document(document), redo_state) ? 1 : 0;
	}

	internal unsafe static void OnCommandUpdateUndo(MQCommandPluginCore* p, MQCDocument* document, int undo_state, int undo_size)
	{
		Module1.GetCommandPluginSlotValue((CommandPluginRoot*)((IntPtr)p + 8)).OnUpdateUndo(new Document(document), undo_state, undo_size);
	}

	internal unsafe static void OnCommandObjectModified(MQCommandPluginCore* p, MQCDocument* document)
	{
		Module1.GetCommandPluginSlotValue((CommandPluginRoot*)((IntPtr)p + 8)).OnObjectModified(new Document(document));
	}

	internal unsafe static void OnCommandObjectSelected(MQCommandPluginCore* p, MQCDocument* document)
	{
		Module1.GetCommandPluginSlotValue((CommandPluginRoot*)((IntPtr)p + 8)).OnObjectSelected(new Document(document));
	}

	internal unsafe static void OnCommandUpdateObjects(MQCommandPluginCore* p, MQCDocument* document)
	{
		Module1.GetCommandPluginSlotValue((CommandPluginRoot*)((IntPtr)p + 8)).OnUpdateObjects(new Document(document));
	}

	internal unsafe static void OnCommandMaterialModified(MQCommandPluginCore* p, MQCDocument* document)
	{
		Module1.GetCommandPluginSlotValue((CommandPluginRoot*)((IntPtr)p + 8)).OnMaterialModified(new Document(document));
	}

	internal unsafe static void OnCommandUpdateMaterials(MQCommandPluginCore* p, MQCDocument* document)
	{
		Module1.GetCommandPluginSlotValue((CommandPluginRoot*)((IntPtr)p + 8)).OnUpdateMaterials(new Document(document));
	}

	internal unsafe static void OnCommandSceneUpdated(MQCommandPluginCore* p, MQCDocument* document, MQCScene* scene)
	{
		Module1.GetCommandPluginSlotValue((CommandPluginRoot*)((IntPtr)p + 8)).OnSceneUpdated(new Document(document), new Scene(scene));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool CanCommandCloseDocument(MQCommandPluginCore* p, MQCDocument* document, void* option)
	{
		// Like the station version, the plugin isn't asked and closing is always allowed.
		return true;
	}

	/// <summary>
	/// A null scene refreshes every scene. Otherwise only the given scene is refreshed.
	/// </summary>
	internal unsafe static void SetCommandScene(MQCommandPluginCore* p, IScene scene)
	{
		if (scene != null)
		{
			// The scene must be this library's Scene class, or the cast throws
			// InvalidCastException before anything is refreshed.
			Module1.UpdateScene((MQCommandPlugin*)p, ((Scene)scene).nativeScene);
		}
		else
		{
			Module1.UpdateAllScenes((MQCommandPlugin*)p);
		}
	}

	/// <summary>
	/// Import plugins use the shared PluginServiceRoot slot like create, select and object plugins.
	/// Their text goes to the buffers at offsets 16, 72 and 100.
	/// </summary>
	internal unsafe static void SetImportPlugin(MQImportPluginCore* p, Plugin obj)
	{
		Module1.SetImportPluginSlot((ImportPluginRoot*)((IntPtr)p - 4 + 8), (ImportPlugin)obj);
	}

	internal unsafe static IPluginService GetImportPluginService(MQImportPluginCore* p)
	{
		return Module1.GetPluginServiceSlot((PluginServiceRoot*)((IntPtr)p - 4 + 12));
	}

	internal unsafe static void GetImportPluginIds(MQImportPluginCore* p, uint* Product, uint* ID)
	{
		*Product = Module1.GetImportPluginSlotValue((ImportPluginRoot*)((IntPtr)p + 8)).Product;
		*ID = Module1.GetImportPluginSlotValue((ImportPluginRoot*)((IntPtr)p + 8)).ID;
	}

	internal unsafe static sbyte* GetImportPluginName(MQImportPluginCore* p)
	{
		StringBuffer* ptr = (StringBuffer*)((IntPtr)p + 16);
		return Module1.CopyStringToBuffer(ptr, Module1.GetImportPluginSlotValue((ImportPluginRoot*)((IntPtr)p + 8)).Name);
	}

	internal unsafe static int GetImportPluginType(MQImportPluginCore* p)
	{
		return (int)Module1.GetImportPluginSlotValue((ImportPluginRoot*)((IntPtr)p + 8)).PluginType;
	}

	internal unsafe static sbyte* GetImportFileTypeText(MQImportPluginCore* p, int index)
	{
		// The text for each index replaces the previous file-type text at offset 72, so the host
		// has to copy it before asking for another index.
		StringBuffer* ptr = (StringBuffer*)((IntPtr)p + 72);
		return Module1.CopyStringToBuffer(ptr, Module1.GetImportPluginSlotValue((ImportPluginRoot*)((IntPtr)p + 8)).GetFileTypeText(index));
	}

	internal unsafe static sbyte* GetImportFileExtension(MQImportPluginCore* p, int index)
	{
		StringBuffer* ptr = (StringBuffer*)((IntPtr)p + 100);
		// Extensions have their own buffer at offset 100, so fetching an extension leaves the
		// file-type text at offset 72 intact.
		return Module1.CopyStringToBuffer(ptr, Module1.GetImportPluginSlotValue((ImportPluginRoot*)((IntPtr)p + 8)).GetFileExtension(index));
	}

	/// <summary>
	/// The file name is converted with the system ANSI code page.
	/// </summary>
	internal unsafe static int ExecuteImportPlugin(MQImportPluginCore* p, int index, sbyte* filename, MQCDocument* doc)
	{
		// A null filename reaches the plugin as an empty string rather than null.
		return Module1.GetImportPluginSlotValue((ImportPluginRoot*)((IntPtr)p + 8)).Execute(index, new string(filename), new Document(doc)) ? 1 : 0;
	}

	internal unsafe static void ReleaseImportPlugin(MQImportPlugin* p)
	{
		Module1.ReleaseBasePlugin((MQBasePlugin*)p);
	}

	internal unsafe static void ReleaseObjectPlugin(MQObjectPlugin* p)
	{
		Module1.ReleaseMenuBasePlugin((MQMenuBasePlugin*)p);
	}

	internal unsafe static void ReleaseStationPlugin(MQStationPlugin* p)
	{
		Module1.ReleaseBasePlugin((MQBasePlugin*)p);
	}

	internal unsafe static void ReleaseCommandPlugin(MQCommandPlugin* p)
	{
		Module1.ReleaseStationPlugin((MQStationPlugin*)p);
	}

	/// <summary>
	/// The base plugin kept at offset 4 is created on first request and reused after that. A zero
	/// in that field means it hasn't been created yet.
	/// </summary>
	internal unsafe static MQBasePlugin* GetBasePluginInstance(DotNetPluginServer* p)
	{
		if (*(nint*)((byte*)p + 4) == 0)
		{
			*(nint*)((byte*)p + 4) = (nint)Module1.CreateBasePlugin(p);
		}
		// If CreateBasePlugin returns null, the field stays zero and the next call tries to create
		// the plugin again.
		return (MQBasePlugin*)(*(nint*)((byte*)p + 4));
	}

	/// <summary>
	/// Tries the files in the given order and returns the first public, non-abstract class that
	/// implements the interface with this full name. Any exception, such as a file that won't load
	/// or types that can't all be read, skips the whole file. An empty list or no match returns
	/// null.
	/// </summary>
	internal static Type FindPluginType(string[] fileNames, string pluginTypeName)
	{
		// Files are tried strictly in array order. Directory.GetFiles promises no particular
		// order, so when several DLLs match, the result depends on the order it returns.
		foreach (string fileName in fileNames)
		{
			try
			{
				// LoadFrom loads the file into the current appdomain. A file that loads but
				// contains no match stays loaded while the search moves on.
				Assembly assembly = Assembly.LoadFrom(fileName);
				// GetTypes throws ReflectionTypeLoadException if any type in the file can't be
				// loaded. That skips the whole file, even when the wanted type itself is fine.
				foreach (Type type in assembly.GetTypes())
				{
					// IsPublic is false for nested types, so only top-level public classes
					// qualify. GetInterface matches the interface by its full name, not by type
					// identity.
					if (type.IsClass && type.IsPublic && !type.IsAbstract && type.GetInterface(pluginTypeName) != null)
					{
						return type;
					}
				}
			}
			catch (Exception)
			{
			}
		}
		return null;
	}

	/// <summary>
	/// The search runs in two passes. First it tries the file in the dotnet subfolder whose name
	/// matches this server's assembly, then every DLL there. For a server assembly named
	/// Bridge.dll, the first pass looks only at dotnet\Bridge.dll. A missing dotnet subfolder
	/// throws ApplicationException naming it.
	/// </summary>
	internal static Type FindPluginTypeInFolder()
	{
		// The namespace-qualified name that FindPluginType hands to GetInterface for each
		// candidate class.
		string pluginTypeName = typeof(IPlugin).FullName;
		// The folder is the directory of the executing assembly, the file that holds this code.
		string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		string pathName = folder + "\\dotnet";
		if (!Directory.Exists(pathName))
		{
			// The message names the folder that wasn't found.
			throw new ApplicationException("プラグインフォルダ\"" + pathName + "\"が見つかりませんでした。");
		}
		// The first-pass file name comes from the assembly that defines DotNetPluginServer, which
		// isn't necessarily the one used for the folder above.
		string location = Assembly.GetAssembly(typeof(DotNetPluginServer)).Location;
		string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(location);
		// A pattern without wildcards returns that single file or an empty array. In the empty
		// case the first pass returns null and the second pass runs.
		Type type = Module1.FindPluginType(Directory.GetFiles(pathName, fileNameWithoutExtension + ".dll"), pluginTypeName);
		// The second pass includes the file already tried in the first.
		return type ?? Module1.FindPluginType(Directory.GetFiles(pathName, "*.dll"), pluginTypeName);
	}

	[DebuggerStepThrough]
	internal unsafe static CreatePluginRoot* AllocateCreatePluginSlot(CreatePluginRoot* p)
	{
		*(int*)p = (int)(IntPtr)GCHandle.Alloc(null);
		return p;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeCreatePluginSlot(CreatePluginRoot* p)
	{
		((GCHandle)new IntPtr(*(int*)p)).Free();
		*(int*)p = 0;
	}

	[DebuggerStepThrough]
	internal unsafe static CreatePluginRoot* SetCreatePluginSlot(CreatePluginRoot* p, CreatePlugin value)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)p);
		handle.Target = value;
		return p;
	}

	/// <summary>
	/// Same read as GetCreatePluginSlotValue. Both cast the handle target to CreatePlugin and
	/// return null for a slot whose target was never set.
	/// </summary>
	internal unsafe static CreatePlugin GetCreatePluginSlot(CreatePluginRoot* p)
	{
		return (CreatePlugin)((GCHandle)new IntPtr(*(int*)p)).Target;
	}

	internal unsafe static CreatePlugin GetCreatePluginSlotValue(CreatePluginRoot* p)
	{
		return (CreatePlugin)((GCHandle)new IntPtr(*(int*)p)).Target;
	}

	[DebuggerStepThrough]
	internal unsafe static PluginServiceRoot* AllocatePluginServiceSlot(PluginServiceRoot* p)
	{
		*(int*)p = (int)(IntPtr)GCHandle.Alloc(null);
		return p;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreePluginServiceSlot(PluginServiceRoot* p)
	{
		((GCHandle)new IntPtr(*(int*)p)).Free();
		*(int*)p = 0;
	}

	[DebuggerStepThrough]
	internal unsafe static PluginServiceRoot* SetPluginServiceSlot(PluginServiceRoot* p, IPluginService value)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)p);
		handle.Target = value;
		return p;
	}

	internal unsafe static IPluginService GetPluginServiceSlot(PluginServiceRoot* p)
	{
		// Returns null until SetPluginServiceSlot has stored a service, since the handle starts
		// with a null target.
		return (IPluginService)((GCHandle)new IntPtr(*(int*)p)).Target;
	}

	[DebuggerStepThrough]
	internal unsafe static SelectPluginRoot* AllocateSelectPluginSlot(SelectPluginRoot* p)
	{
		*(int*)p = (int)(IntPtr)GCHandle.Alloc(null);
		return p;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeSelectPluginSlot(SelectPluginRoot* p)
	{
		((GCHandle)new IntPtr(*(int*)p)).Free();
		*(int*)p = 0;
	}

	[DebuggerStepThrough]
	internal unsafe static SelectPluginRoot* SetSelectPluginSlot(SelectPluginRoot* p, SelectPlugin value)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)p);
		handle.Target = value;
		return p;
	}

	/// <summary>
	/// Same read as GetSelectPluginSlotValue, giving null for a slot that has no target yet.
	/// </summary>
	internal unsafe static SelectPlugin GetSelectPluginSlot(SelectPluginRoot* p)
	{
		return (SelectPlugin)((GCHandle)new IntPtr(*(int*)p)).Target;
	}

	internal unsafe static SelectPlugin GetSelectPluginSlotValue(SelectPluginRoot* p)
	{
		return (SelectPlugin)((GCHandle)new IntPtr(*(int*)p)).Target;
	}

	[DebuggerStepThrough]
	internal unsafe static ObjectPluginRoot* AllocateObjectPluginSlot(ObjectPluginRoot* p)
	{
		*(int*)p = (int)(IntPtr)GCHandle.Alloc(null);
		return p;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeObjectPluginSlot(ObjectPluginRoot* p)
	{
		((GCHandle)new IntPtr(*(int*)p)).Free();
		*(int*)p = 0;
	}

	[DebuggerStepThrough]
	internal unsafe static ObjectPluginRoot* SetObjectPluginSlot(ObjectPluginRoot* p, ObjectPlugin value)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)p);
		handle.Target = value;
		return p;
	}

	/// <summary>
	/// Throws InvalidCastException if the slot's target isn't an ObjectPlugin. An empty slot gives
	/// null.
	/// </summary>
	internal unsafe static ObjectPlugin GetObjectPluginSlotValue(ObjectPluginRoot* p)
	{
		return (ObjectPlugin)((GCHandle)new IntPtr(*(int*)p)).Target;
	}

	[DebuggerStepThrough]
	internal unsafe static StationPluginRoot* AllocateStationPluginSlot(StationPluginRoot* p)
	{
		*(int*)p = (int)(IntPtr)GCHandle.Alloc(null);
		return p;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeStationPluginSlot(StationPluginRoot* p)
	{
		((GCHandle)new IntPtr(*(int*)p)).Free();
		*(int*)p = 0;
	}

	[DebuggerStepThrough]
	internal unsafe static StationPluginRoot* SetStationPluginSlot(StationPluginRoot* p, StationPlugin value)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)p);
		handle.Target = value;
		return p;
	}

	internal unsafe static StationPlugin GetStationPluginSlotValue(StationPluginRoot* p)
	{
		// Each station handler reads the plugin through this on every call, so a new target set in
		// the slot takes effect on the next event.
		return (StationPlugin)((GCHandle)new IntPtr(*(int*)p)).Target;
	}

	[DebuggerStepThrough]
	internal unsafe static StationServiceRoot* AllocateStationServiceSlot(StationServiceRoot* p)
	{
		*(int*)p = (int)(IntPtr)GCHandle.Alloc(null);
		return p;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeStationServiceSlot(StationServiceRoot* p)
	{
		((GCHandle)new IntPtr(*(int*)p)).Free();
		*(int*)p = 0;
	}

	[DebuggerStepThrough]
	internal unsafe static StationServiceRoot* SetStationServiceSlot(StationServiceRoot* p, IStationPluginService value)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)p);
		handle.Target = value;
		return p;
	}

	internal unsafe static IStationPluginService GetStationServiceSlot(StationServiceRoot* p)
	{
		// Returns null until SetStationServiceSlot has stored a service.
		return (IStationPluginService)((GCHandle)new IntPtr(*(int*)p)).Target;
	}

	[DebuggerStepThrough]
	internal unsafe static CommandPluginRoot* AllocateCommandPluginSlot(CommandPluginRoot* p)
	{
		*(int*)p = (int)(IntPtr)GCHandle.Alloc(null);
		return p;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeCommandPluginSlot(CommandPluginRoot* p)
	{
		((GCHandle)new IntPtr(*(int*)p)).Free();
		*(int*)p = 0;
	}

	[DebuggerStepThrough]
	internal unsafe static CommandPluginRoot* SetCommandPluginSlot(CommandPluginRoot* p, CommandPlugin value)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)p);
		handle.Target = value;
		return p;
	}

	internal unsafe static CommandPlugin GetCommandPluginSlotValue(CommandPluginRoot* p)
	{
		// Each command handler reads through this on every call, the same way the station handlers
		// do.
		return (CommandPlugin)((GCHandle)new IntPtr(*(int*)p)).Target;
	}

	[DebuggerStepThrough]
	internal unsafe static CommandServiceRoot* AllocateCommandServiceSlot(CommandServiceRoot* p)
	{
		*(int*)p = (int)(IntPtr)GCHandle.Alloc(null);
		return p;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeCommandServiceSlot(CommandServiceRoot* p)
	{
		((GCHandle)new IntPtr(*(int*)p)).Free();
		*(int*)p = 0;
	}

	[DebuggerStepThrough]
	internal unsafe static CommandServiceRoot* SetCommandServiceSlot(CommandServiceRoot* p, ICommandPluginService value)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)p);
		handle.Target = value;
		return p;
	}

	internal unsafe static ICommandPluginService GetCommandServiceSlot(CommandServiceRoot* p)
	{
		return (ICommandPluginService)((GCHandle)new IntPtr(*(int*)p)).Target;
	}

	[DebuggerStepThrough]
	internal unsafe static ImportPluginRoot* AllocateImportPluginSlot(ImportPluginRoot* p)
	{
		*(int*)p = (int)(IntPtr)GCHandle.Alloc(null);
		return p;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeImportPluginSlot(ImportPluginRoot* p)
	{
		((GCHandle)new IntPtr(*(int*)p)).Free();
		*(int*)p = 0;
	}

	[DebuggerStepThrough]
	internal unsafe static ImportPluginRoot* SetImportPluginSlot(ImportPluginRoot* p, ImportPlugin value)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)p);
		handle.Target = value;
		return p;
	}

	internal unsafe static ImportPlugin GetImportPluginSlotValue(ImportPluginRoot* p)
	{
		return (ImportPlugin)((GCHandle)new IntPtr(*(int*)p)).Target;
	}

	[DebuggerStepThrough]
	internal unsafe static CoreRoot* AllocateCoreSlot(CoreRoot* p)
	{
		*(int*)p = (int)(IntPtr)GCHandle.Alloc(null);
		return p;
	}

	[DebuggerStepThrough]
	internal unsafe static void FreeCoreSlot(CoreRoot* p)
	{
		((GCHandle)new IntPtr(*(int*)p)).Free();
		*(int*)p = 0;
	}

	[DebuggerStepThrough]
	internal unsafe static CoreRoot* SetCoreSlot(CoreRoot* p, Core value)
	{
		GCHandle handle = (GCHandle)new IntPtr(*(int*)p);
		handle.Target = value;
		return p;
	}

	/// <summary>
	/// Same read as GetCoreSlotValue. The target is cast to Core, or null is returned when it
	/// hasn't been set.
	/// </summary>
	internal unsafe static Core GetCoreSlot(CoreRoot* p)
	{
		return (Core)((GCHandle)new IntPtr(*(int*)p)).Target;
	}

	internal unsafe static Core GetCoreSlotValue(CoreRoot* p)
	{
		return (Core)((GCHandle)new IntPtr(*(int*)p)).Target;
	}

	/// <summary>
	/// Writes x, y and z as floats at offsets 0, 4 and 8.
	/// </summary>
	internal unsafe static MQPoint* SetPointCoordinates(MQPoint* p, float nx, float ny, float nz)
	{
		*(float*)p = nx;
		*(float*)((IntPtr)p + 4) = ny;
		*(float*)((IntPtr)p + 8) = nz;
		return p;
	}

	/// <summary>
	/// Zeroes four 32-bit fields, 16 bytes in all.
	/// </summary>
	internal unsafe static MQSendMessageInfo* ClearSendMessageInfo(MQSendMessageInfo* p)
	{
		*(int*)p = 0;
		*(int*)((IntPtr)p + 4) = 0;
		*(int*)((IntPtr)p + 8) = 0;
		*(int*)((IntPtr)p + 12) = 0;
		return p;
	}

	/// <summary>
	/// The plugin pointer is ignored, and every station plugin reports 6.
	/// </summary>
	internal unsafe static int GetStationPluginVersion(MQStationPlugin* p)
	{
		return 6;
	}

	/// <summary>
	/// The plugin pointer is ignored, and every command plugin reports 7.
	/// </summary>
	internal unsafe static int GetCommandPluginVersion(MQCommandPlugin* p)
	{
		return 7;
	}

	/// <summary>
	/// The option is a zero-terminated array of 32-bit pointer pairs: name, value, name, value, and
	/// so on, ending in 0. For example, given [ "a", &amp;x, "b", &amp;y, 0 ] and the name "b", it
	/// returns &amp;y after one step of 2. A null option or a name that isn't found gives null, and
	/// the first matching name wins.
	/// </summary>
	internal unsafe static void* FindOptionValue(void* option, sbyte* name)
	{
		void* result;
		if (option == null)
		{
			result = null;
		}
		else
		{
			int num = 0;
			int* ptr = (int*)option;
			while (true)
			{
				// Only a zero name pointer ends the list. A matching name whose value is 0 also
				// returns null, which looks the same as a miss.
				if (*(int*)((IntPtr)ptr + num * 4) == 0)
				{
					result = null;
					break;
				}
				// A zero result from CompareStrings counts as a match, so names are matched by
				// content and not by pointer.
				if (Module1.CompareStrings((sbyte*)(*(int*)((IntPtr)ptr + num * 4)), name) == 0)
				{
					result = (void*)(*(int*)((IntPtr)ptr + (num + 1) * 4));
					break;
				}
				// Stepping by 2 means only the even slots are ever compared as names, and num * 4
				// treats each entry as 4 bytes.
				num += 2;
			}
		}
		return result;
	}

	/// <summary>
	/// The found value pointer is read as an int. A missing entry gives defval.
	/// </summary>
	internal unsafe static int GetOptionInt(void* option, sbyte* name, int defval)
	{
		int* ptr = (int*)Module1.FindOptionValue(option, name);
		// For example, a missing name with defval 5 returns 5. A name whose value pointer is null
		// also returns 5.
		return ptr != null ? *ptr : defval;
	}

	/// <summary>
	/// The Default handlers below do nothing, or return 0 where the host expects an int.
	/// </summary>
	internal unsafe static void DefaultStationWindowStateChanged(MQStationPlugin* p, MQCDocument* doc, int flag)
	{
	}

	internal unsafe static int DefaultStationReceiveUserMessage(MQStationPlugin* p, MQCDocument* doc, uint src_product, uint src_id, sbyte* description, void* message)
	{
		return 0;
	}

	internal unsafe static void DefaultStationDraw(MQStationPlugin* p, MQCDocument* doc, MQCScene* scene, int width, int height)
	{
	}

	internal unsafe static void DefaultStationNewDocument(MQStationPlugin* p, MQCDocument* doc, sbyte* filename, MQStationPlugin.NEW_DOCUMENT_PARAM* param)
	{
	}

	internal unsafe static void DefaultStationCloseDocument(MQStationPlugin* p, MQCDocument* doc)
	{
	}

	internal unsafe static void DefaultStationSaveDocument(MQStationPlugin* p, MQCDocument* doc, sbyte* filename, MQStationPlugin.SAVE_DOCUMENT_PARAM* param)
	{
	}

	internal unsafe static int DefaultStationUndo(MQStationPlugin* p, MQCDocument* doc, int undo_state)
	{
		return 0;
	}

	internal unsafe static int DefaultStationRedo(MQStationPlugin* p, MQCDocument* doc, int redo_state)
	{
		return 0;
	}

	internal unsafe static void DefaultStationUpdateUndo(MQStationPlugin* p, MQCDocument* doc, int undo_state, int undo_size)
	{
	}

	internal unsafe static void DefaultStationObjectModified(MQStationPlugin* p, MQCDocument* doc)
	{
	}

	internal unsafe static void DefaultStationObjectSelected(MQStationPlugin* p, MQCDocument* doc)
	{
	}

	internal unsafe static void DefaultStationUpdateObjects(MQStationPlugin* p, MQCDocument* doc)
	{
	}

	internal unsafe static void DefaultStationMaterialModified(MQStationPlugin* p, MQCDocument* doc)
	{
	}

	internal unsafe static void DefaultStationUpdateMaterials(MQStationPlugin* p, MQCDocument* doc)
	{
	}

	internal unsafe static void DefaultStationSceneUpdated(MQStationPlugin* p, MQCDocument* doc, MQCScene* scene)
	{
	}

	/// <summary>
	/// Returns 1 whatever the document is.
	/// </summary>
	internal unsafe static int GetCommandPluginFlags(MQCommandPlugin* p, MQCDocument* doc)
	{
		return 1;
	}

	/// <summary>
	/// Always true, matching CanCommandCloseDocument, so closing is never refused.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool CanCommandPluginClose(MQCommandPlugin* p, MQCDocument* doc, void* option)
	{
		return true;
	}

	/// <summary>
	/// Among the default handlers, left down, left up and right down return 1. Every other default
	/// mouse and key handler returns 0.
	/// </summary>
	internal unsafe static int OnCommandLeftButtonDown(MQCommandPlugin* p, MQCDocument* doc, MQCScene* scene, MQCommandPlugin.MOUSE_BUTTON_STATE* state)
	{
		return 1;
	}

	internal unsafe static int OnCommandLeftButtonUp(MQCommandPlugin* p, MQCDocument* doc, MQCScene* scene, MQCommandPlugin.MOUSE_BUTTON_STATE* state)
	{
		return 1;
	}

	internal unsafe static int OnCommandRightButtonDown(MQCommandPlugin* p, MQCDocument* doc, MQCScene* scene, MQCommandPlugin.MOUSE_BUTTON_STATE* state)
	{
		return 1;
	}

	internal unsafe static int OnCommandRightButtonUp(MQCommandPlugin* p, MQCDocument* doc, MQCScene* scene, MQCommandPlugin.MOUSE_BUTTON_STATE* state)
	{
		// Returns 0 even though the right-button-down default returns 1.
		return 0;
	}

	internal unsafe static int OnCommandMiddleButtonDown(MQCommandPlugin* p, MQCDocument* doc, MQCScene* scene, MQCommandPlugin.MOUSE_BUTTON_STATE* state)
	{
		return 0;
	}

	internal unsafe static int OnCommandMiddleButtonUp(MQCommandPlugin* p, MQCDocument* doc, MQCScene* scene, MQCommandPlugin.MOUSE_BUTTON_STATE* state)
	{
		return 0;
	}

	internal unsafe static int OnCommandMouseMove(MQCommandPlugin* p, MQCDocument* doc, MQCScene* scene, MQCommandPlugin.MOUSE_BUTTON_STATE* state)
	{
		return 0;
	}

	internal unsafe static int OnCommandMouseDoubleClick(MQCommandPlugin* p, MQCDocument* doc, MQCScene* scene, MQCommandPlugin.MOUSE_BUTTON_STATE* state)
	{
		return 0;
	}

	internal unsafe static int OnCommandMouseWheel(MQCommandPlugin* p, MQCDocument* doc, MQCScene* scene, MQCommandPlugin.MOUSE_BUTTON_STATE* state)
	{
		return 0;
	}

	internal unsafe static int OnCommandMouseLeave(MQCommandPlugin* p, MQCDocument* doc, MQCScene* scene, MQCommandPlugin.MOUSE_BUTTON_STATE* state)
	{
		return 0;
	}

	internal unsafe static int OnCommandMouseEnter(MQCommandPlugin* p, MQCDocument* doc, MQCScene* scene, MQCommandPlugin.MOUSE_BUTTON_STATE* state)
	{
		return 0;
	}

	internal unsafe static int OnCommandKeyDown(MQCommandPlugin* p, MQCDocument* doc, MQCScene* scene, int key, MQCommandPlugin.MOUSE_BUTTON_STATE* state)
	{
		return 0;
	}

	internal unsafe static int OnCommandKeyUp(MQCommandPlugin* p, MQCDocument* doc, MQCScene* scene, int key, MQCommandPlugin.MOUSE_BUTTON_STATE* state)
	{
		return 0;
	}

	/// <summary>
	/// Host versions below 9360 get 0, and any other version gets 585.
	/// </summary>
	internal static uint MQCheckVersion(uint exe_version)
	{
		// For example, 9359 gives 0, while 9360 and anything higher give 585.
		return exe_version < 9360 ? 0u : 585u;
	}

	/// <summary>
	/// The section name comes from the string at offset 32 and the file name from the string at
	/// offset 4. A missing key yields the default as 1 or 0. Any nonzero number reads as true, for
	/// example 2. Text that isn't a number reads as 0, and so as false.
	/// </summary>
	internal unsafe static void ReadSettingBool(MQSetting* p, sbyte* name, bool* value, [MarshalAs(UnmanagedType.U1)] bool default_value)
	{
		*value = Module1.GetPrivateProfileIntA(Module1.StringGetCStr((NativeString*)((IntPtr)p + 32)), name, default_value ? 1 : 0, Module1.StringGetCStr((NativeString*)((IntPtr)p + 4))) != 0;
	}

	/// <summary>
	/// The default -1 goes in as -1. If the key is missing it comes back as 4294967295, and the int
	/// cast turns that back into -1.
	/// </summary>
	internal unsafe static void ReadSettingInt(MQSetting* p, sbyte* name, int* value, int default_value)
	{
		*value = (int)Module1.GetPrivateProfileIntA(Module1.StringGetCStr((NativeString*)((IntPtr)p + 32)), name, default_value, Module1.StringGetCStr((NativeString*)((IntPtr)p + 4)));
	}

	/// <summary>
	/// The default is cast to int, so the bits pass through unchanged. For example, 4294967295 goes
	/// in as -1 and comes back as 4294967295.
	/// </summary>
	internal unsafe static void ReadSettingUInt(MQSetting* p, sbyte* name, uint* value, uint default_value)
	{
		*value = Module1.GetPrivateProfileIntA(Module1.StringGetCStr((NativeString*)((IntPtr)p + 32)), name, (int)default_value, Module1.StringGetCStr((NativeString*)((IntPtr)p + 4)));
	}

	/// <summary>
	/// Uses the same section and file strings as the readers, at offsets 32 and 4.
	/// </summary>
	internal unsafe static void WriteSettingString(MQSetting* p, sbyte* name, NativeString* value)
	{
		// The name pointer is passed as the key without conversion, and the value is read through
		// StringGetCStr at call time.
		Module1.WritePrivateProfileStringA(Module1.StringGetCStr((NativeString*)((IntPtr)p + 32)), name, Module1.StringGetCStr(value), Module1.StringGetCStr((NativeString*)((IntPtr)p + 4)));
	}
}
