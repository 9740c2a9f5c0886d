using System.Net;
using System.Windows.Forms;

namespace WindowForms
{
    /// <summary>
    /// List view with the four columns every pane shows: name, size, type and date modified, in
    /// the order of BaseExplorerListViewItem's sub items.
    /// </summary>
    public class BaseExplorerListView : ListView
    {
        /// <summary>
        /// Created and started by the derived view.
        /// </summary>
        protected Timer timer1;

        private ColumnHeader columnHeaderName = new ColumnHeader();
        private ColumnHeader columnHeaderSize = new ColumnHeader();
        private ColumnHeader columnHeaderType = new ColumnHeader();
        private ColumnHeader columnHeaderDateModified = new ColumnHeader();
        private int[] shownWidths = new int[] { 150, 80, 80, 130 };

        public BaseExplorerListView()
        {
            columnHeaderName.Text = "Name";
            columnHeaderSize.Text = "Size";
            columnHeaderSize.TextAlign = HorizontalAlignment.Right;
            columnHeaderType.Text = "Type";
            columnHeaderDateModified.Text = "Date Modified";
            Columns.AddRange(new ColumnHeader[] { columnHeaderName, columnHeaderSize, columnHeaderType, columnHeaderDateModified });
            for (int i = 0; i < Columns.Count; i++)
            {
                Columns[i].Width = shownWidths[i];
            }
        }

        public ColumnHeader ColumnHeaderName
        {
            get { return columnHeaderName; }
        }

        public ColumnHeader ColumnHeaderSize
        {
            get { return columnHeaderSize; }
        }

        public ColumnHeader ColumnHeaderType
        {
            get { return columnHeaderType; }
        }

        public ColumnHeader ColumnHeaderDateModified
        {
            get { return columnHeaderDateModified; }
        }

        // A column switched off keeps its place, so sub items and the comparer's column numbers
        // still match; it is only narrowed to nothing.
        public bool DisplayNameColumn
        {
            get { return columnHeaderName.Width > 0; }
            set { Display(0, value); }
        }

        public bool DisplaySizeColumn
        {
            get { return columnHeaderSize.Width > 0; }
            set { Display(1, value); }
        }

        public bool DisplayTypeColumn
        {
            get { return columnHeaderType.Width > 0; }
            set { Display(2, value); }
        }

        public bool DisplayDateColumn
        {
            get { return columnHeaderDateModified.Width > 0; }
            set { Display(3, value); }
        }

        private void Display(int column, bool show)
        {
            Columns[column].Width = show ? shownWidths[column] : 0;
        }

        /// <summary>
        /// Items.Clear(). In virtual mode the collection holds no items and Mono refuses the call,
        /// so it is left out there.
        /// </summary>
        protected void ClearItems()
        {
            if (!VirtualMode)
            {
                Items.Clear();
            }
        }

        /// <summary>
        /// Logs a failed S3 request of a folder load.
        /// </summary>
        public void LogHandleWebException(WebException ex)
        {
            com.amazon.s3.AWSExcLogProc.LogHandleWebException(ex, "");
        }
    }
}
