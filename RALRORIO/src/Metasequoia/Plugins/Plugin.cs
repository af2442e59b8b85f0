using RALRORIO.Framework;

namespace RALRORIO.Metasequoia.Plugins
{
	/// <summary>
	/// The base of every plugin; the proxy creates it with its core and the service of its kind.
	/// </summary>
	public abstract class Plugin : IPlugin
	{
		private readonly ICore core;
		private readonly IPluginService service;

		protected Plugin(ICore core, IPluginService service)
		{
			this.core = core;
			this.service = service;
		}

		public ICore Core { get { return core; } }
		public IPluginService Service { get { return service; } }
		public abstract uint Product { get; }
		public abstract uint ID { get; }
		public abstract string Name { get; }
		public abstract PluginType PluginType { get; }

		public ISettings OpenSettings()
		{
			return core.OpenCurrentPluginSettings();
		}

		/// <summary>
		/// Sends the message to the plugin it names and returns that plugin's answer.
		/// </summary>
		public int SendUserMessage(IDocument document, UserMessage message)
		{
			return core.SendUserMessage(document, message);
		}
	}

	/// <summary>
	/// A plugin run from a menu: each index has a text and an action.
	/// </summary>
	public abstract class MenuPlugin : Plugin
	{
		protected MenuPlugin(ICore core, IPluginService service) : base(core, service) { }

		public abstract string GetMenuText(int index);
		public abstract bool Execute(int index, IDocument document);
	}

	public abstract class CreatePlugin : MenuPlugin
	{
		protected CreatePlugin(ICore core, IPluginService service) : base(core, service) { }
		public override PluginType PluginType { get { return PluginType.Create; } }
	}

	public abstract class SelectPlugin : MenuPlugin
	{
		protected SelectPlugin(ICore core, IPluginService service) : base(core, service) { }
		public override PluginType PluginType { get { return PluginType.Select; } }
	}

	public abstract class ObjectPlugin : MenuPlugin
	{
		protected ObjectPlugin(ICore core, IPluginService service) : base(core, service) { }
		public override PluginType PluginType { get { return PluginType.Object; } }
	}

	public abstract class ImportPlugin : Plugin
	{
		protected ImportPlugin(ICore core, IPluginService service) : base(core, service) { }
		public override PluginType PluginType { get { return PluginType.Import; } }

		public abstract string GetFileTypeText(int index);
		public abstract string GetFileExtension(int index);
		public abstract bool Execute(int fileTypeIndex, string fileName, IDocument document);
	}

	/// <summary>
	/// A plugin that stays open beside the document and hears its events.
	/// </summary>
	public abstract class StationPlugin : Plugin
	{
		private bool activated;

		protected StationPlugin(ICore core, IStationPluginService service) : base(core, service) { }
		public override PluginType PluginType { get { return PluginType.Station; } }

		public abstract string GetMenuText();
		public virtual bool Initialize() { return true; }
		public virtual void Exit() { }

		/// <summary>
		/// Returns the state the plugin is in afterwards: true once activated, false once
		/// deactivated.
		/// </summary>
		public virtual bool OnActivating(IDocument document) { activated = true; return true; }
		public virtual bool OnDeactivating(IDocument document) { activated = false; return false; }
		public virtual bool IsActivated(IDocument document) { return activated; }
		public virtual void WindowClose() { }
		public virtual void OnDraw(IDocument document, IScene scene, int width, int height) { }
		public virtual void OnWindowStateChanged(IDocument document, bool flag) { }
		public virtual int OnReceiveUserMessage(IDocument document, uint product, uint id, string description, nint message) { return 0; }
		public virtual void OnCloseDocument(IDocument document) { }
		public virtual bool OnUndo(IDocument document, int undoState) { return false; }
		public virtual bool OnRedo(IDocument document, int redoState) { return false; }
		public virtual void OnUpdateUndo(IDocument document, int undoState, int undoSize) { }
		public virtual void OnObjectModified(IDocument document) { }
		public virtual void OnObjectSelected(IDocument document) { }
		public virtual void OnUpdateObjects(IDocument document) { }
		public virtual void OnMaterialModified(IDocument document) { }
		public virtual void OnUpdateMaterials(IDocument document) { }
		public virtual void OnSceneUpdated(IDocument document, IScene scene) { }
	}

	/// <summary>
	/// A station plugin that also takes the mouse while it is active.
	/// </summary>
	public abstract class CommandPlugin : StationPlugin
	{
		protected CommandPlugin(ICore core, ICommandPluginService service) : base(core, service) { }
		public override PluginType PluginType { get { return PluginType.Command; } }
		public new ICommandPluginService Service { get { return (ICommandPluginService)base.Service; } }

		public virtual bool OnMouseMove(IDocument document, IScene scene, MouseState state) { return false; }
		public virtual bool OnMouseLeftButtonDown(IDocument document, IScene scene, MouseState state) { return true; }
		public virtual bool OnMouseLeftButtonUp(IDocument document, IScene scene, MouseState state) { return true; }
	}
}
