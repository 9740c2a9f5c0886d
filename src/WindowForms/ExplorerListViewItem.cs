using System;
using System.IO;
using System.Security.Permissions;
using BaseFileSystem;

namespace WindowForms
{
	/// <summary>
	/// ExplorerListViewItem adds Shell specific file/folder
	/// info to our base listview item.
	/// </summary>
	public abstract class ExplorerListViewItem : BaseExplorerListViewItem, IExplorerListViewItem
	{
		#region class data members

        #region fields
        // Item type
        private ShellItemType _itemType;
		// Shell folder item associated with this listview item
		private IBaseFolderItem _folderItem;
        #endregion fields

        #region methods
        #region constructors
        /// <summary>
        /// Initializes a new instance of ExplorerListViewItem
        /// </summary>
        protected internal ExplorerListViewItem(IBaseFolderItem folderItem)
			: base(folderItem.Name, folderItem.Type, OptionsSpace.Options.TimeInUTC ? folderItem.ModifyDateUtc : folderItem.ModifyDate)
		{
			_folderItem = folderItem;
			
            // The base constructor fills the date column, but it is cleared here and only refilled
            // below for real dates.
            SubItemModifiedDate = "";

            // In flat mode the name column shows the full path.
            if (OptionsSpace.Options.FlatOperation)
            {
                SubItemName = folderItem.Path;
            }
            else
            {
                SubItemName = folderItem.Name;
            }
            SubItemTypeName = folderItem.Type;

            DateTime cvDate =
                OptionsSpace.Options.TimeInUTC ? folderItem.ModifyDateUtc : folderItem.ModifyDate;

			// The year 1899 is treated as meaning no date, so those items keep an empty date
			// column.
			if (folderItem.IsFolder && !folderItem.IsFileSystem)
			{
				_itemType = ShellItemType.SpecialFolder;
			}
			else if (folderItem.IsFolder && folderItem.IsFileSystem)
			{
                ///need this for control path which don't actually touch actual item
                if (cvDate.Year != 1899)
                {
                    SubItemModifiedDate = cvDate.ToShortDateString() + " " + cvDate.ToLongTimeString();
                }

				_itemType = ShellItemType.FileSystemFolder;
			}
			else
			{
				// We have a file.  Init other fields
				SubItemSize = Util.Ut.PrintSize(folderItem.Size);
                // Only files get a size column. Folders keep it empty.
                if (cvDate.Year != 1899)
				{
					SubItemModifiedDate = cvDate.ToShortDateString() + " " + cvDate.ToLongTimeString();
				}
				_itemType = ShellItemType.File;
			}

		}
        #endregion constructors

        #region properties
        /// <summary>
        /// Get item type
        /// </summary>
        public ShellItemType ShellItemType
		{
			get
			{
				return _itemType;
			}
		}
		/// <summary>
		/// Get associated Shell item folder
		/// </summary>
		public BaseFileSystem.IBaseFolderItem ShellFolderItem
		{
			get
			{
				return _folderItem;
			}
		}
        /// <summary>
        /// Get associated IBaseFolderItem
        /// </summary>
        public BaseFileSystem.IBaseFolderItem FolderItem
        {
            get
            {
                return _folderItem;
            }
        }
        #endregion properties
        #endregion methods
        #endregion class data members
    } // eo class ExplorerListViewItem
}
