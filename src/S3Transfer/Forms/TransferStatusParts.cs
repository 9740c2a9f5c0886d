using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ThreadMessagesSpace;

namespace S3Transfer.Forms
{
    /// <summary>
    /// The value of a ThreeStateTreeNode; the node shows it as state image 1, 2 or 3.
    /// </summary>
    public enum ThreeState
    {
        Unchecked,
        Checked,
        Indeterminate
    }

    /// <summary>
    /// user32 calls of the three-state tree. Declared here so that the name does not bind to the
    /// framework's own internal NativeMethods.
    /// </summary>
    internal static class NativeMethods
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct TVITEM
        {
            public int mask;
            public IntPtr hItem;
            public int state;
            public int stateMask;
            public IntPtr pszText;
            public int cchTextMax;
            public int iImage;
            public int iSelectedImage;
            public int cChildren;
            public IntPtr lParam;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(HandleRef hWnd, int msg, int wParam, ref TVITEM lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(HandleRef hWnd, int msg, int wParam, int lParam);
    }

    /// <summary>
    /// The operations list of TransferStatus: raises VScrollChanged with the old and new top row
    /// when it is scrolled vertically, so the window can load the next block of rows.
    /// </summary>
    public class ScrollListView : ListView
    {
        const int WM_KEYDOWN = 0x0100;
        const int WM_VSCROLL = 0x0115;
        const int WM_MOUSEWHEEL = 0x020A;
        const int WM_SETCURSOR = 0x0020;
        bool bCurse = false;
        ScrollEventType sec = ScrollEventType.EndScroll;

        /// <summary>
        /// The kind of the last vertical scroll (the SB_ code of WM_VSCROLL), passed in VScrollChanged.
        /// </summary>
        public ScrollEventType Sec
        {
            get { return sec; }
            set { sec = value; }
        }

        public event ScrollEventHandler VScrollChanged;

        /// <summary>
        /// While true, the list shows the wait cursor.
        /// </summary>
        public void WaitCurse(bool locks)
        {
            bCurse = locks;
        }

        int TopRow()
        {
            ListViewItem top = (Items.Count == 0) ? null : TopItem;
            return (top == null) ? 0 : top.Index;
        }

        protected override void WndProc(ref Message m)
        {
            bool scroll = m.Msg == WM_VSCROLL || m.Msg == WM_MOUSEWHEEL || m.Msg == WM_KEYDOWN;
            int before = scroll ? TopRow() : 0;
            base.WndProc(ref m);
            if (m.Msg == WM_SETCURSOR && bCurse)
                Cursor.Current = Cursors.WaitCursor;
            if (!scroll)
                return;
            if (m.Msg == WM_VSCROLL)
                sec = (ScrollEventType)(m.WParam.ToInt64() & 0xFFFF);
            int after = TopRow();
            if (after != before && VScrollChanged != null)
                VScrollChanged(this, new ScrollEventArgs(sec, before, after, ScrollOrientation.VerticalScroll));
        }
    }

    /// <summary>
    /// One row of the work sheet in TransferStatus: its list item, whether it is ticked to run,
    /// whether it is a folder, the source type and the order it runs.
    /// </summary>
    public class ExtrasItem
    {
        public ListViewItem item;
        public bool check;
        public bool folder;
        public int intType;
        public Order order;

        public ExtrasItem(ListViewItem item, bool check, bool folder, int intType, Order order)
        {
            this.item = item;
            this.check = check;
            this.folder = folder;
            this.intType = intType;
            this.order = order;
        }
    }

    /// <summary>
    /// A selected row remembered by its absolute line and its key while it is outside the loaded
    /// block.
    /// </summary>
    public class SelectId
    {
        public int line;
        public string name;

        public SelectId(int line, string name)
        {
            this.line = line;
            this.name = name;
        }
    }

    /// <summary>
    /// Orders remembered selections by ascending line.
    /// </summary>
    public class SelectComparer : IComparer<SelectId>
    {
        public int Compare(SelectId x, SelectId y)
        {
            return x.line.CompareTo(y.line);
        }
    }

    /// <summary>
    /// Sorts the rows of TransferStatus by a column: source, operation, folder or file,
    /// destination, size (the long in SubItems[4].Tag), date and time (the DateTime in
    /// SubItems[5].Tag).
    /// </summary>
    public class TFolderItemComparer : IComparer<ExtrasItem>
    {
        int sortColumn = 0;
        SortOrder order = SortOrder.None;

        public int SortColumn
        {
            get { return sortColumn; }
            set { sortColumn = value; }
        }

        public SortOrder Order
        {
            get { return order; }
            set { order = value; }
        }

        public int Compare(ExtrasItem x, ExtrasItem y)
        {
            int result;
            switch (sortColumn)
            {
                case 4:
                    result = ((long)x.item.SubItems[4].Tag).CompareTo((long)y.item.SubItems[4].Tag);
                    break;
                case 5:
                    result = ((DateTime)x.item.SubItems[5].Tag).Date.CompareTo(((DateTime)y.item.SubItems[5].Tag).Date);
                    break;
                case 6:
                    result = ((DateTime)x.item.SubItems[5].Tag).TimeOfDay.CompareTo(((DateTime)y.item.SubItems[5].Tag).TimeOfDay);
                    break;
                default:
                    result = string.Compare(x.item.SubItems[sortColumn].Text, y.item.SubItems[sortColumn].Text, StringComparison.OrdinalIgnoreCase);
                    break;
            }
            if (order == SortOrder.Descending)
                return -result;
            return (order == SortOrder.Ascending) ? result : 0;
        }
    }
}
