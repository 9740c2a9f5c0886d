using System;
using System.Drawing;
using System.Text;
using System.Runtime.InteropServices;

namespace FileSystems.Windows.Interop
{
    /// <summary>
    /// Win32 interop
    /// </summary>
    public class Win32API
    {
        public Win32API() { }

        // Reference : http://msdn2.microsoft.com/en-us/library/aa364268.aspx
        // File Attribute Constants
        //
        public const int FILE_ATTRIBUTE_NORMAL = 0x80;
        public const int FILE_ATTRIBUTE_READONLY = 0x1;
        public const int FILE_ATTRIBUTE_HIDDEN = 0x2;
        public const int FILE_ATTRIBUTE_SYSTEM = 0x4;
        public const int FILE_ATTRIBUTE_DIRECTORY = 0x10;

        // ImageList flags
        public const int ILD_TRANSPARENT = 0x00000001;

        // Reference: http://msdn.microsoft.com/en-us/library/bb762179.aspx
        // SHGetFileInfo Constants
        public const int SHGFI_ICON = 0x000000100;     // get icon
        public const int SHGFI_DISPLAYNAME = 0x000000200;     // get display name
        public const int SHGFI_TYPENAME = 0x000000400;     // get type name
        public const int SHGFI_ATTRIBUTES = 0x000000800;     // get attributes
        public const int SHGFI_SMALLICON = 0x000000001;     // get small icon
        /// <summary>
        /// Zero, so combining it changes nothing; large icons are the default when SHGFI_SMALLICON
        /// is absent.
        /// </summary>
        public const int SHGFI_LARGEICON = 0x000000000;     // get large icon
        public const int SHGFI_USEFILEATTRIBUTES = 0x000000010;     // use passed dwFileAttribute
        public const int SHGFI_SYSICONINDEX = 0x000004000;     // get system icon index
        public const int SHGFI_SHELLICONSIZE = 0x000000004;
        public const int SHGFI_EXETYPE = 0x000002000;     // This flag cannot be combined with any other SHGFI flags except SHGFI_EXETYPE
        public const int SHGFI_LINKOVERLAY = 0x000008000;     // Only for Icon Handle
        public const int SHGFI_ATTR_SPECIFIED = 0x000020000;
        public const int SHGFI_OPENICON = 0x000000002;

        /// <summary>
        /// Sequential layout with Auto charset must match the native SHFILEINFO, because the size
        /// passed as cbFileInfo comes from this struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct SHFILEINFO
        {
            /// <summary>
            /// Matches the fixed Windows path buffer size, so the marshalled struct layout equals
            /// the native one.
            /// </summary>
            const int MAX_PATH = 260;

            /// <summary>
            /// When SHGFI_ICON is requested, the caller owns this icon handle and must release it
            /// with DestroyIcon.
            /// </summary>
            public IntPtr hIcon;
            public int iIcon;
            public int dwAttributes;

            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string szDisplayName;

            /// <summary>
            /// 80 characters is the fixed native size of the type name field.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        // Reference : http://msdn.microsoft.com/en-us/library/bb762187.aspx
        // CSIDL Folder Constants
        public enum ShellFolder
        {
            Desktop = 0x0000,	        // <desktop>
            DesktopDirectory = 0x0010,	// <user name>\Desktop
            MyComputer = 0x0011,		// My Computer
            MyDocuments = 0x0005,	    // My Documents
            MyPictures = 0x0027,        // My Pictures
            History = 0x0022,	        // Local history of web pages
            Favorites = 0x0006,	        // <user name>\Favorites
            Fonts = 0x0014,	            // windows\fonts
            ControlPanel = 0x0003,      // Control Panel
            TemporaryInternetFiles = 0x0020,    // ie cache
            MyNetworkPlaces = 0x0013,   // My Network Places
            NetworkNeighborhood = 0x0012,// Network Neighborhood folder
            ProgramFiles = 0x0026,	    // C:\Program Files
            RecentFiles = 0x0008,	    // recent files
            StartMenu = 0x000b,	        // <user name>\Start Menu
            Windows = 0x0024,           // Installation folder
            Printers = 0x0004,          // Printers folder
            RecycleBin = 0x000a,        // Recycle bin
            Cookies = 0x0021,           // cookies
            ApplicationData = 0x001a,   // Aplication Data, new for XP
            SendTo = 0x0009,		    // <user name>\SendTo
            StartUp = 0x0007		    // <user name>\Start Menu\Programs\Start up
        }

        /// <summary>
        /// SHGetFileInfo API returns information about a file object. 
        /// </summary>
        /// <param name="pszPath">Filename to query. Set to the file or folder to get info about.</param>
        /// <param name="dwFileAttributes">One of the FileAttributeFlags values - Only used when uFlags contains the SHGFI_USEFILEATTRIBUTES flag. Otherwise set to zero.</param>
        /// <param name="psfi">A SHFILEINFO object that receives the file information.</param>
        /// <param name="cbFileInfo">The size, in bytes, of the SHFILEINFO object pointed to by the psfi parameter.</param>
        /// <param name="uFlags">One or more of the GetFileInfoFlags values that indicate which file information to retrieve.</param>
        /// <returns>A value whose meaning depends on the uFlag parameter.</returns>
        [DllImportAttribute("shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SHGetFileInfo(
                string pszPath,
                int dwFileAttributes,
                out SHFILEINFO psfi,
                int cbFileInfo,
                int uFlags);

        /// <summary>
        /// Overload for passing a PIDL instead of a path string; the call then needs SHGFI_PIDL in
        /// uFlags.
        /// </summary>
        [DllImportAttribute("shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SHGetFileInfo(
             IntPtr pszPath,
             int dwFileAttributes,
             out SHFILEINFO psfi,
             int cbFileInfo,
             int uFlags);

        /// <summary>
        /// The returned PIDL is allocated by the shell and must be freed by the caller with the
        /// shell allocator.
        /// </summary>
        [DllImport("Shell32.DLL")]
        public static extern int SHGetSpecialFolderLocation(
            IntPtr hwndOwner,
            int nFolder,
            out IntPtr ppidl);

        /// <summary>
        /// The buffer must hold at least MAX_PATH characters. The function returns false on
        /// failure, and Marshal.GetLastWin32Error then has details.
        /// </summary>
        [DllImport("Shell32.DLL", SetLastError = true)]
        public static extern bool SHGetSpecialFolderPath(
            int hwndOwner,
            System.Text.StringBuilder lpszPath,
            int nFolder,
            bool fCreate);

    }
}
