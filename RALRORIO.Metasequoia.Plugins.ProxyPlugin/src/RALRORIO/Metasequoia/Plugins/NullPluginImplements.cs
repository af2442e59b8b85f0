/*
 * Stands in as a select plugin with one menu entry, a message that no plugin for the .NET Proxy
 * Plugin could be found. Every other menu index returns null, and executing any entry does nothing
 * and returns false.
 */
using System.Runtime.InteropServices;

namespace RALRORIO.Metasequoia.Plugins
{
	class NullPluginImplements : SelectPlugin
	{
		private Core core;

		public NullPluginImplements(Core core, IPluginService service)
			: base(core, service)
		{
		}

		public override uint Product { get { return 0x464C4558; } }
		public override uint ID { get { return uint.MaxValue; } }
		public override string Name { get { return "Null Plugin / .NET Proxy Plugin / Copyright(C) 2009 RALRORIO"; } }

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Execute(int index, IDocument doc) { return false; }
		public override string GetMenuText(int index)
		{
			switch (index)
			{
			case 0: return ".NET Proxy Plugin用のプラグインを見つけられませんでした。";
			default: return null;
			}
		}
	}
}
