#region using directives

using System;
using System.Collections;
using System.Windows.Forms;
using BaseFileSystem; 
using Util;
#endregion


namespace WindowForms
{
    /// <summary>
    /// Class obtains regularised information from S3 or File System by using SortOrder
    /// </summary>
    public class FolderItemComparer : IComparer
    {
        /// <summary>
        /// Specifies the column to be sorted
        /// </summary>
        private int ColumnToSort;
        /// <summary>
        /// Specifies the order in which to sort (i.e. 'Ascending').
        /// </summary>
        private SortOrder OrderOfSort;
        /// <summary>
        /// Case insensitive comparer object
        /// </summary>
        private CaseInsensitiveComparer ObjectCompare;

        /// <summary>
        /// Class constructor.  Initializes various elements
        /// </summary>
        public FolderItemComparer()
        {
            // Initialize the column to '0'
            ColumnToSort = 0;

            // Initialize the sort order to 'none'
            OrderOfSort = SortOrder.None;

            // Initialize the CaseInsensitiveComparer object
            ObjectCompare = new CaseInsensitiveComparer();
        }

        /// <summary>
        /// This method is inherited from the IComparer interface.  
        /// It compares the two objects passed using a case insensitive comparison.
        /// </summary>
        /// <param name="x">First object to be compared</param>
        /// <param name="y">Second object to be compared</param>
        /// <returns>The result of the comparison.</returns>
        public int Compare(object x, object y)
        {
            int compareResult=0;
            BaseFileSystem.IBaseFolderItem listviewX, listviewY;
            listviewX = (BaseFileSystem.IBaseFolderItem)x;
            listviewY = (BaseFileSystem.IBaseFolderItem)y;
            // Compare the two items            
            switch (ColumnToSort)
            {
                // Name and type columns both compare by Name.
                case 0:					//name
                case 2:					//type
                    compareResult = CompareString(listviewX, listviewY);
                    break;
                case 1:					//size
                    compareResult = CompareLong(listviewX, listviewY);
                    break;
                case 3:				//date
                    compareResult = CompareDateTime(listviewX, listviewY);
                    break;
            }
            
            // Calculate correct return value based on object comparison
            if (OrderOfSort == SortOrder.Ascending)
            {
                // Ascending sort is selected, return normal result of compare operation
                return compareResult;
            }
            else if (OrderOfSort == SortOrder.Descending)
            {
                // Descending sort is selected, return negative result of compare operation
                return (-compareResult);
            }
            else
            {
                // Return '0' to indicate that they are equal				
                return 0;
            }
        } /// eo Compare 

        public int CompareDateTime(BaseFileSystem.IBaseFolderItem listviewX, BaseFileSystem.IBaseFolderItem listviewY)
        {
            DateTime d1, d2;
            try
            {
                d1 = listviewX.ModifyDate;
            }
            catch (Exception exc)
            {
                string error = exc.Message;
                // If a date cannot be read, the item sorts as the minimum value.
                d1 = Ut.MyMinValue();
            }
            try
            {
                d2 = listviewY.ModifyDate;
            }
            catch (Exception exc)
            {
                string error = exc.Message;
                d2 = Ut.MyMinValue();
            }
            int compareResult = DateTime.Compare(d1, d2);
            return compareResult;
        } /// eo CompareDateTime

        public int CompareLong(BaseFileSystem.IBaseFolderItem bf1,
            BaseFileSystem.IBaseFolderItem bf2)
        {
            // In a size sort, folders always come before files, and descending order negates this
            // too. Folders are compared with each other by name.
            if (bf1.IsFolder && bf2.IsFolder)
            {
                return CompareString(bf1, bf2);
            }
            else if (bf1.IsFolder) // && !bf2.IsFolder
            {
                return -1;
            }
            else if (bf2.IsFolder) // && !bf1.IsFolder
            {
                return 1;
            }
            long l1 = bf1.Size;
            long l2 = bf2.Size;
            // Compared explicitly rather than by subtraction, because a long difference can
            // overflow int.
            int compareResult = l1 == l2 ? 0 : l1 > l2 ? 1 : -1;

            return compareResult;
        } /// eo CompareLong

        /// <summary>
        /// Performs case insensitive comparison of two ListViewItem text strings
        /// </summary>
        /// <param name="listviewX"></param>
        /// <param name="listviewY"></param>
        /// <returns></returns>
        public int CompareString(BaseFileSystem.IBaseFolderItem listviewX, BaseFileSystem.IBaseFolderItem listviewY)
        {
            // Perform the comparison and return the result
            int compareResult = ObjectCompare.Compare(listviewX.Name, listviewY.Name);
            return compareResult;
        } /// eo CompareString

        /// <summary>
        /// Gets and sets the column to be sorted
        /// </summary>
        public int SortColumn
        {
            set
            {
                ColumnToSort = value;
            }
            get
            {
                return ColumnToSort;
            }
        } /// eo SortColumn property

        /// <summary>
        /// Gets and sets the order of sorting to use
        /// </summary>
        public SortOrder Order
        {
            set
            {
                OrderOfSort = value;
            }
            get
            {
                return OrderOfSort;
            }
        } /// eo Order property
    }// eo class FolderItemComparer : IComparer
}// eo namespace WindowForms
