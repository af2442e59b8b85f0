/*
 * Wraps native Metasequoia plugin objects in managed types by holding raw pointers and forwarding
 * calls to Module1 routines. Core keeps a plugin proxy pointer and an MQ proxy pointer, set
 * through internal properties and read back when settings are opened. Each plugin service stores
 * the core pointer it is constructed with. The command service passes that pointer to Module1
 * along with status text or a scene. Two std structs pass a pair of struct pointers to Module1
 * assignment routines.
 */
#pragma warning disable 109

using System.Runtime.CompilerServices;
using System.Security;
using System.Runtime.Versioning;
using Microsoft.VisualC;
namespace std
{
  [NativeCppClass]
  [MiscellaneousBits(64)]
  [DebugInfoInPDB]
  internal struct NativeTransfer
  {
    [SpecialName]
    public static unsafe void Transfer(NativeTransfer* P0, NativeTransfer* P1)
    {
      Module1.NativeTransferAssign(P0, P1);
    }
  }
}
namespace RALRORIO.Metasequoia.Plugins
{
  public partial class Core : ICore
  {
    /// <summary>
    /// Raw native pointer that stays null until the Proxy setter runs; nothing in this class frees
    /// it.
    /// </summary>
    unsafe PluginProxy* proxy;
    unsafe MQPluginProxy* mqproxy;

    internal Core()
    {
    }

    internal unsafe virtual PluginProxy* Proxy
    {
      get
      {
        return this.proxy;
      }
      set
      {
        this.proxy = value;
      }
    }

    internal unsafe virtual MQPluginProxy* MQProxy
    {
      get
      {
        return this.mqproxy;
      }
      set
      {
        this.mqproxy = value;
      }
    }

    /// <summary>
    /// The stored proxy pointer is cast to MQBasePlugin* for BasePluginBeginSetting and is also
    /// handed to Settings, so Proxy must be set before this call.
    /// </summary>
    public unsafe virtual ISettings OpenCurrentPluginSettings()
    {
      return new Settings(Module1.BasePluginBeginSetting((MQBasePlugin*) this.proxy), this.proxy);
    }
  }
}
namespace RALRORIO.Metasequoia.Plugins
{
  public class MQImportPluginService : IPluginService
  {
    unsafe MQImportPluginCore* proxy;

    /// <summary>
    /// Keeps the caller's pointer as given; the core it points to is not copied.
    /// </summary>
    public unsafe MQImportPluginService(MQImportPluginCore* proxy)
    {
      this.proxy = proxy;
    }
  }
}
namespace RALRORIO.Metasequoia.Plugins
{
  public class MQCreatePluginService : IPluginService
  {
    unsafe MQCreatePluginCore* proxy;

    public unsafe MQCreatePluginService(MQCreatePluginCore* proxy)
    {
      this.proxy = proxy;
    }
  }
}
namespace RALRORIO.Metasequoia.Plugins
{
  public class MQObjectPluginService : IPluginService
  {
    unsafe MQObjectPluginCore* proxy;

    public unsafe MQObjectPluginService(MQObjectPluginCore* proxy)
    {
      this.proxy = proxy;
    }
  }
}
namespace RALRORIO.Metasequoia.Plugins
{
  public class MQSelectPluginService : IPluginService
  {
    unsafe MQSelectPluginCore* proxy;

    public unsafe MQSelectPluginService(MQSelectPluginCore* proxy)
    {
      this.proxy = proxy;
    }
  }
}
namespace RALRORIO.Metasequoia.Plugins
{
  public partial class MQStationPluginService : IStationPluginService
  {
    unsafe MQStationPluginCore* proxy;

    public unsafe MQStationPluginService(MQStationPluginCore* proxy)
    {
      this.proxy = proxy;
    }
  }
}
namespace RALRORIO.Metasequoia.Plugins
{
  public partial class MQCommandPluginService : ICommandPluginService
  {
    unsafe MQCommandPluginCore* proxy;

    public unsafe MQCommandPluginService(MQCommandPluginCore* proxy)
    {
      this.proxy = proxy;
    }

    public unsafe virtual void SetStatusText(string text)
    {
      Module1.CommandPluginSetStatusText(this.proxy, text);
    }

    /// <summary>
    /// Only forwards the scene and stored core pointer to Module1.SetCommandScene.
    /// </summary>
    public unsafe virtual void RedrawScene(IScene scene)
    {
      Module1.SetCommandScene(this.proxy, scene);
    }
  }
}
namespace std
{
  [NativeCppClass]
  [MiscellaneousBits(64)]
  [DebugInfoInPDB]
  internal struct NativeCopy
  {
    [SpecialName]
    public static unsafe void Copy(NativeCopy* P0, NativeCopy* P1)
    {
      Module1.VectorAssign(P0, P1);
    }
  }
}
