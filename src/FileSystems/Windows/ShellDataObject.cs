using System;
using System.Collections;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using BaseFileSystem;
using ThreadMessagesSpace;

namespace S3Transfer.FileSystems.Windows
{
    /// <summary>
    /// Drag data for S3 items dragged out of the remote pane: a file drop of their names in the
    /// temp folder. The files are downloaded there (into the local pane's folder, which the drag
    /// sets to the temp folder) only when the drop target asks for them after the drag loop.
    /// </summary>
    public class ShellDataObject : DataObject
    {
        Form owner;
        ArrayList items;
        bool inDragLoop;
        bool downloaded;

        public ShellDataObject(Form owner, ArrayList items)
        {
            this.owner = owner;
            this.items = new ArrayList(items);
        }

        public void SetDragLoopMode(bool inDragLoop)
        {
            this.inDragLoop = inDragLoop;
        }

        public string[] TempFileList()
        {
            string[] files = new string[items.Count];
            for (int i = 0; i < items.Count; i++)
                files[i] = Path.Combine(Util.Ut.GetTempPath(), ((IBaseFolderItem)items[i]).Name);
            return files;
        }

        public override object GetData(string format, bool autoConvert)
        {
            if (format == DataFormats.FileDrop && !downloaded && !InDragLoop())
            {
                downloaded = true;
                Download();
            }
            return base.GetData(format, autoConvert);
        }

        bool InDragLoop()
        {
            object loop = base.GetData("InShellDragLoop", false);
            return inDragLoop && loop is int && (int)loop != 0;
        }

        /// <summary>
        /// Runs the download as the form does and waits for it, keeping the window's messages
        /// going meanwhile (the operation calls back into the window).
        /// </summary>
        void Download()
        {
            S3Transfer.Forms.IAST ast = (S3Transfer.Forms.IAST)owner;
            AutoResetEvent done = new AutoResetEvent(false);
            ContextPWS ctx = new ContextPWS(Operations.OpRemoteToLocal, items,
                ast.LocalFileSystem, ast.S3RemoteFileSystem, ast);
            CentralCommMsg msg = new CentralCommMsg(CMType.GuiRequestsOperation, ctx);
            msg.procAre = done;
            Util.Ut.Tc.QueueMC.Produce(msg);
            while (!done.WaitOne(50, false))
                Application.DoEvents();
        }
    }
}
