/*
 * While active, this command plugin draws three colored unit-length lines along the X, Y and Z
 * axes from the origin. It also shows a small always-on-top window reporting what lies under the
 * mouse. OnActivating builds the line objects and the window, OnMouseMove hit-tests the scene and
 * writes the result into the text box, and OnDeactivating disposes the window and deletes the
 * objects. The mouse handlers use fields that only activation creates.
 */
using System.Windows.Forms;
using System.Drawing;
using RALRORIO.Framework;
using RALRORIO.Metasequoia.Plugins;
using EMColor = RALRORIO.Metasequoia.Plugins.Color;

namespace CommandPluginDotNet
{
	public class CommandSample : CommandPlugin
	{
		public override string GetMenuText() { return "Sample"; }
		public override uint Product { get { return 1179403608u; } }
		public override uint ID { get { return 0xFFFF0000u; } }
		/// <summary>
		/// Name is also used as the window title in CreateWindow.
		/// </summary>
		public override string Name { get { return ".NET Command Plugin Sample (C)2009 Plugin Author"; } }
		public CommandSample(ICore core, ICommandPluginService service) : base(core, service) { }
		/// <summary>
		/// window and textBox are replaced with new instances by CreateWindow on each activation.
		/// </summary>
		private Form window = null;
		private TextBox textBox = null;
		private IObject axisXVisual = null;
		private IObject axisYVisual = null;
		private IObject axisZVisual = null;
		public override bool OnActivating(IDocument document)
		{
			// The cast requires the service object to also implement IStationPluginService; each
			// axis becomes its own visual object in the document.
			axisXVisual = ((IStationPluginService)Service).CreateVisualObject(document, VisualStyle.DefaultStyle, false);
			axisYVisual = ((IStationPluginService)Service).CreateVisualObject(document, VisualStyle.DefaultStyle, false);
			axisZVisual = ((IStationPluginService)Service).CreateVisualObject(document, VisualStyle.DefaultStyle, false);
			axisXVisual.Vertices.Add(new Vector3(0, 0, 0));
			axisXVisual.Vertices.Add(new Vector3(1, 0, 0));
			axisYVisual.Vertices.Add(new Vector3(0, 0, 0));
			axisYVisual.Vertices.Add(new Vector3(0, 1, 0));
			axisZVisual.Vertices.Add(new Vector3(0, 0, 0));
			axisZVisual.Vertices.Add(new Vector3(0, 0, 1));
			// Each face here holds two indices, joining vertex 0 at the origin to vertex 1 at the
			// axis tip, so every object draws as a single segment.
			axisXVisual.Faces.Add(new int[2] { 0, 1 });
			axisYVisual.Faces.Add(new int[2] { 0, 1 });
			axisZVisual.Faces.Add(new int[2] { 0, 1 });
			axisXVisual.Color = new EMColor(1, 0, 0);
			axisYVisual.Color = new EMColor(0, 1, 0);
			axisZVisual.Color = new EMColor(0, 0, 1);
			axisXVisual.ColorEnabled = true;
			axisYVisual.ColorEnabled = true;
			axisZVisual.ColorEnabled = true;
			// CreateWindow assigns window, so it must run before Show.
			CreateWindow();
			window.Show();
			return base.OnActivating(document);
		}
		public override bool OnDeactivating(IDocument document)
		{
			// The window is hidden and released here; the next activation makes a new one.
			window.Hide();
			window.Dispose();
			((IStationPluginService)Service).DeleteVisualObject(document, axisXVisual);
			((IStationPluginService)Service).DeleteVisualObject(document, axisYVisual);
			((IStationPluginService)Service).DeleteVisualObject(document, axisZVisual);
			// OnActivating builds fresh objects, so the deleted ones are not kept.
			axisXVisual = null;
			axisYVisual = null;
			axisZVisual = null;
			return base.OnDeactivating(document);
		}
		public override void WindowClose()
		{
			base.WindowClose();
		}
		public override void OnDraw(IDocument document, IScene scene, int width, int height)
		{
			base.OnDraw(document, scene, width, height);
		}
		private void CreateWindow()
		{
			window = new Form();
			window.TopMost = true;
			window.ClientSize = new System.Drawing.Size(256, 128);
			window.Text = Name;
			// The host's window handle is wrapped through Form.FromHandle to parent the tool
			// window.
			window.Parent = Form.FromHandle(Core.WindowHandle);
			textBox = new TextBox();
			textBox.Multiline = true;
			textBox.Dock = DockStyle.Fill;
			window.Controls.Add(textBox);
		}
		public override bool Initialize()
		{
			return base.Initialize();
		}
		public override bool OnMouseMove(IDocument document, IScene scene, MouseState state)
		{
			Intersection intersection;
			Service.HitTest(scene, state.Location, VisualStyle.DefaultStyle, out intersection);
			// The text shows the hit type, then the position, then the indices; a hit at (1,0,0)
			// gives a second line of "(1,0,0)".
			textBox.Text = string.Format("{0},\r\n({1},{2},{3})\r\nO:{4}, V:{5}, L:{6}, F:{7}",
				intersection.HitType,
				intersection.Position.X, intersection.Position.Y, intersection.Position.Z,
				intersection.ObjectIndex,
				intersection.VertexIndex,
				intersection.LineIndex,
				intersection.FaceIndex
				);
			return base.OnMouseMove(document, scene, state);
		}
		public override bool OnMouseLeftButtonDown(IDocument document, IScene scene, MouseState state)
		{
			Intersection intersection;
			// The hit test runs on press, but the event still passes to the base class.
			Service.HitTest(scene, state.Location, VisualStyle.DefaultStyle, out intersection);
			return base.OnMouseLeftButtonDown(document, scene, state);

		}
		public override bool OnMouseLeftButtonUp(IDocument document, IScene scene, MouseState state)
		{
			return base.OnMouseLeftButtonUp(document, scene, state);
		}
	}
}
