using System;
using System.Windows.Forms;

namespace WindowForms
{
	/// <summary>
	/// Base ListViewItem class that subclasses ListViewItem. 
	/// This class serves as the base class for our subclasses, aside from providing us
	/// with nice properties to access listview subitems, it also takes care of creating 
	/// our listview items w/ subitems.
	/// </summary>
	public class BaseExplorerListViewItem : ListViewItem
	{
		/// <summary>
		/// These indexes must match the column order the view's headers use, and Compare's column
		/// switch assumes the same order.
		/// </summary>
		private const int NameColumnIndex = 0;
		private const int SizeColumnIndex=1;
		private const int TypeColumnIndex=2;
		private const int DateColumnIndex=3;
	
		/// <summary>
		/// Initializes a new instance of BaseExplorerListViewItem
		/// </summary>
		/// <param name="name">Item name</param>
        /// <param name="typeName"></param>
		public BaseExplorerListViewItem(string name, string typeName) : 
			base(new string[] { name, "", typeName, ""}, -1)
		{
			
		}
        /// <summary>
        /// Fills the date column, for example with the date followed by a space and the long time
        /// in the current culture.
        /// </summary>
        public BaseExplorerListViewItem(string name, string typeName,DateTime date) :
            base(new string[] { name, "", typeName,  
                        date.ToShortDateString() + " " + date.ToLongTimeString()}, -1)//3
        {
           
        }

        /// <summary>
		/// Returns/sets subitem size value
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public string SubItemSize
		{
			get
			{
				return SubItems[SizeColumnIndex].Text;
			}
			set
			{
				SubItems[SizeColumnIndex].Text = value;
			}
		}
		/// <summary>
		/// Returns/sets subitem name value
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public string SubItemName
		{
			get
			{
				return SubItems[NameColumnIndex].Text;
			}
			set
			{
				SubItems[NameColumnIndex].Text = value;
			}
		}
		/// <summary>
		/// Returns/sets subitem modified date.  We store it as a string because
		/// this is the easiest way of storing and converting the value back and forth.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public string SubItemModifiedDate
		{
			get
			{
				return SubItems[DateColumnIndex].Text;
			}
			set
			{
				SubItems[DateColumnIndex].Text = value;
			}
		}
		
		/// <summary>
		/// Returns/sets the subitem type value
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		public string SubItemTypeName
		{
			get
			{
				return SubItems[TypeColumnIndex].Text;
			}
			set
			{
				SubItems[TypeColumnIndex].Text = value;
			}
		}
	}
}
