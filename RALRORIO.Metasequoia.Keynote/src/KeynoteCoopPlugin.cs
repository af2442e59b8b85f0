/*
 * Adds menu commands that query and drive another plugin by sending it user messages through the
 * host. Each menu index in GetMenuText has a matching case in Execute, which calls a public
 * wrapper and shows the result in a message box. Each wrapper sends one of the prebuilt
 * UserMessage values, all addressed by the same product and plugin ID, and turns the integer reply
 * into a typed result. Descriptions that contain a {0} placeholder are filled with an argument
 * before sending.
 */
using System;
using RALRORIO.Metasequoia.Plugins;

namespace RALRORIO.Metasequoia.Keynote {
    public class KeynoteCoopPlugin : ObjectPlugin {

        /// <summary>
        /// These two values address every outgoing message to the other plugin. They are separate
        /// from the Product and ID this plugin reports about itself.
        /// </summary>
        const uint KeynoteProduct = 3172082907;
        const uint KeynotePluginID = 44;

        /// <summary>
        /// The version number that menu command 4 passes to CheckVersion.
        /// </summary>
        const int XSVersion = 512;

        public KeynoteCoopPlugin(ICore core, IPluginService service) : base(core, service) {
            
}

        public override uint Product { get { return 1179403608; } }
        public override uint ID { get { return 4032199366; } }
        public override string Name { get { return "Keynote Co-op .NET       Copyright (C) 2010 RALRORIO"; } }

        /// <summary>
        /// Indices 0 to 4 match the cases in Execute. Any other index returns null.
        /// </summary>
        public override string GetMenuText(int index) {
            switch (index) {
                case 0:
                    return "Keynote : アクティブか確認する";
                case 1:
                    return "Keynote : FPS設定を確認する";
                case 2:
                    return "Keynote : フレーム0に移動する";
                case 3:
                    return "Keynote : 現在フレームを確認する";
                case 4:
                    return "Keynote : ドキュメント形式のバージョンを確認する";
            }
            return null;
        }

        static readonly UserMessage IsActiveMessage = new UserMessage {
            Product = KeynoteProduct,
            PluginID = KeynotePluginID,
            Description = "IsActive",
            Data = null
        };

        static readonly UserMessage GetFPSMessage = new UserMessage {
            Product = KeynoteProduct,
            PluginID = KeynotePluginID,
            Description = "GetFPS",
            Data = null
        };

        static readonly UserMessage CreateXSDocumentMessage = new UserMessage {
            Product = KeynoteProduct,
            PluginID = KeynotePluginID,
            Description = "CreateXSDocument",
            Data = null
        };

        static readonly UserMessage DeleteXSDocumentMessage = new UserMessage {
            Product = KeynoteProduct,
            PluginID = KeynotePluginID,
            Description = "DeleteXSDocument",
            Data = null
        };

        /// <summary>
        /// SetFrame fills the {0} placeholder with the target frame before sending.
        /// </summary>
        static readonly UserMessage FrameMoveMessage = new UserMessage {
            Product = KeynoteProduct,
            PluginID = KeynotePluginID,
            Description = "FrameMove:{0}",
            Data = null
        };

        /// <summary>
        /// Sends the frame-move text with a fixed argument of -1. GetFrame returns the reply
        /// unchanged as the frame number.
        /// </summary>
        static readonly UserMessage GetFrameMessage = new UserMessage {
            Product = KeynoteProduct,
            PluginID = KeynotePluginID,
            Description = "FrameMove:-1",
            Data = null
        };

        static readonly UserMessage CheckVersionMessage = new UserMessage {
            Product = KeynoteProduct,
            PluginID = KeynotePluginID,
            Description = "CheckVersion:{0}",
            Data = null
        };

        /// <summary>
        /// Returns true for indices 0 to 4, the same ones GetMenuText names, and false for any
        /// other index.
        /// </summary>
        public override bool Execute(int index, IDocument document) {
            switch (index) {
                case 0:
                    System.Windows.Forms.MessageBox.Show(IsActive(document) ? "Keynoteはアクティブです。" : "Keynoteはアクティブではありません。");
                    return true;
                case 1:
                    System.Windows.Forms.MessageBox.Show(string.Format("{0} FPS", GetFPS(document)));
                    return true;
                case 2:
                    SetFrame(document, 0);
                    return true;
                case 3:
                    System.Windows.Forms.MessageBox.Show(string.Format("Frame {0}", GetFrame(document)));
                    return true;
                case 4:
                    System.Windows.Forms.MessageBox.Show(string.Format("Version {0:X0000}", CheckVersion(document, XSVersion)));
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Fills the placeholder with the requested version, so 512 gives "CheckVersion:512", and
        /// returns the raw integer reply.
        /// </summary>
        public int CheckVersion(IDocument document, int version) {
            UserMessage m = CheckVersionMessage;
            m.Description = string.Format(m.Description, version);

            return SendUserMessage(document, m);
        }

        /// <summary>
        /// Any nonzero reply counts as active, and zero counts as inactive.
        /// </summary>
        public bool IsActive(IDocument document) {
            int i = SendUserMessage(document, IsActiveMessage);
            return i != 0;
        }

        /// <summary>
        /// The reply is read as hundredths of a frame per second, so a reply of 3000 gives 30.0.
        /// </summary>
        public float GetFPS(IDocument document) {
            int i = SendUserMessage(document, GetFPSMessage);

            return i * 0.01f;
        }

        /// <summary>
        /// Wraps the integer reply as a pointer. DeleteXSDocument sends the matching delete
        /// message, and no menu command calls either method.
        /// </summary>
        public IntPtr CreateXSDocument(IDocument document) {
            return new IntPtr(SendUserMessage(document, CreateXSDocumentMessage));
        }

        public void DeleteXSDocument(IDocument document) {
            SendUserMessage(document, DeleteXSDocumentMessage);
        }

        /// <summary>
        /// A frame of 0 produces "FrameMove:0". The reply is discarded.
        /// </summary>
        public void SetFrame(IDocument document, int frame) {
            UserMessage m = FrameMoveMessage;
            m.Description = string.Format(m.Description, frame);

            SendUserMessage(document, m);
        }

        public int GetFrame(IDocument document) {
            int i = SendUserMessage(document, GetFrameMessage);
            return i;
        }
    }
}
