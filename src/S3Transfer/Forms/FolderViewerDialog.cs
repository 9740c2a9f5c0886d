using System;
using System.Windows.Forms;
using AmazonFileSystem;
using BaseFileSystem;

namespace S3Transfer.Forms
{
    /// <summary>
    /// The tree of buckets and remote folders, read from S3 a level at a time as nodes open. Each
    /// folder node has its path ("/$/bucket/folder/") as tag; the placeholder child of a node not
    /// yet read has an empty tag. Shown, it opens the path given in Start.
    /// </summary>
    public class FolderViewerDialog : Form
    {
        TreeView folderTreeView = new TreeView { Name = "folderTreeView", Left = 8, Top = 8, Width = 440, Height = 360, HideSelection = false };
        string start = "/$/";

        public FolderViewerDialog()
        {
            Text = "Remote Folders";
            folderTreeView.BeforeExpand += delegate(object sender, TreeViewCancelEventArgs e) { ReadLevel(e.Node); };
            Controls.Add(folderTreeView);
            DlgLayout.Buttons(this, 368, "OK", true);
            VisibleChanged += delegate { if (Visible) Open(); };
        }

        public TreeView FolderTreeView
        {
            get { return folderTreeView; }
        }

        public string Start
        {
            get { return start; }
            set { start = value; }
        }

        /// <summary>
        /// Under Mono a closed dialog loses its handles, and a tree without one gives the node
        /// set while it had none: the chosen node is set again, for the caller to read.
        /// </summary>
        protected override void DestroyHandle()
        {
            TreeNode chosen = folderTreeView.SelectedNode;
            base.DestroyHandle();
            folderTreeView.SelectedNode = chosen;
        }

        static TreeNode FolderNode(string name, string path)
        {
            TreeNode node = new TreeNode(name);
            node.Tag = path;
            node.Nodes.Add(new TreeNode("") { Tag = "" });
            return node;
        }

        /// <summary>
        /// Replaces the placeholder of a node by its folders (at the root: its buckets).
        /// </summary>
        void ReadLevel(TreeNode node)
        {
            if (node.Nodes.Count != 1 || (string)node.Nodes[0].Tag != "")
                return;
            node.Nodes.Clear();
            string path = (string)node.Tag;
            Cursor = Cursors.WaitCursor;
            try
            {
                foreach (IBaseFolderItem item in new S3Folder(path).Items())
                    if (path == "/$/" || item.IsFolder)
                        node.Nodes.Add(FolderNode(item.Name, item.Path));
            }
            catch (Exception ex)
            {
                node.Nodes.Add(new TreeNode(ex.Message) { Tag = "" });
            }
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Builds the root and opens the nodes down to Start.
        /// </summary>
        void Open()
        {
            folderTreeView.Nodes.Clear();
            TreeNode node = FolderNode("S3", "/$/");
            folderTreeView.Nodes.Add(node);
            node.Expand();
            string path = "/$/";
            foreach (string part in (start ?? "").Substring(Math.Min(3, (start ?? "").Length)).Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                path += part + "/";
                TreeNode next = null;
                foreach (TreeNode child in node.Nodes)
                    if (((string)child.Tag).TrimEnd('/') == path.TrimEnd('/'))
                        next = child;
                if (next == null)
                    break;
                node = next;
                node.Expand();
            }
            folderTreeView.SelectedNode = node;
        }
    }
}
