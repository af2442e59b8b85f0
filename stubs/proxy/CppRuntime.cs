// Stand-in: the C++ runtime's types that the proxy's module code names. Only pointed at or held;
// no plug-in call runs through them.
public struct _EXCEPTION_POINTERS { }
public struct HINSTANCE__ { }
public struct _aexit_rtn_t { }
public struct _purecall_handler { }
public struct _crt_debugger_hook_t { }

public enum __enative_startup_state
{
	uninitialized,
	initializing,
	initialized,
}

namespace std
{
	public struct NativeString { }
	public struct exception { }
	public struct logic_error { }
	public struct runtime_error { }
	public struct _Fac_node { }
	public struct _Container_base_aux { }

	public struct locale
	{
		public struct facet { }
	}
}

namespace CrtImplementationDetails
{
	public struct LanguageSupport { }
	public struct StringRoot { }
	public class ThisModule { }

	public class Progress
	{
		public enum State
		{
			NotStarted,
			Started,
			Finished,
		}
	}
}
