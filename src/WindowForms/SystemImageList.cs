using System.Drawing;
using System.Windows.Forms;

namespace WindowForms
{
    public enum SystemImageListSize
    {
        SmallIcons,
        LargeIcons
    }

    /// <summary>
    /// The icons a pane shows, one per kind of item. Windows' shell icon list is not available
    /// here, so the images are blank placeholders made in code.
    /// </summary>
    public class SystemImageList
    {
        private const int FileIcon = 0;
        private const int FolderIcon = 1;
        private const int SpecialFolderIcon = 2;

        private ImageList imageList = new ImageList();

        public SystemImageList(SystemImageListSize size)
        {
            Size = size;
            int side = size == SystemImageListSize.SmallIcons ? 16 : 32;
            imageList.ImageSize = new Size(side, side);
            imageList.ColorDepth = ColorDepth.Depth32Bit;
            for (int i = 0; i <= SpecialFolderIcon; i++)
            {
                imageList.Images.Add(new Bitmap(side, side));
            }
        }

        public SystemImageListSize Size { get; private set; }

        public ImageList ImageList
        {
            get { return imageList; }
        }

        /// <summary>
        /// Index of the icon for fileName. forceLoadFromDisk is set for folders: an empty name is
        /// a folder, a "::" path a shell namespace folder; anything else is a file.
        /// </summary>
        public int IconIndex(string fileName, bool forceLoadFromDisk)
        {
            if (!forceLoadFromDisk)
            {
                return FileIcon;
            }
            return fileName.StartsWith("::") ? SpecialFolderIcon : FolderIcon;
        }
    }

    public static class SystemImageListHelper
    {
        /// <summary>
        /// Gives listView the icons of sysImageList: its state images, or its small or large
        /// images by the list's size.
        /// </summary>
        public static void SetListViewImageList(ListView listView, SystemImageList sysImageList, bool forStateImages)
        {
            if (forStateImages)
            {
                listView.StateImageList = sysImageList.ImageList;
            }
            else if (sysImageList.Size == SystemImageListSize.SmallIcons)
            {
                listView.SmallImageList = sysImageList.ImageList;
            }
            else
            {
                listView.LargeImageList = sysImageList.ImageList;
            }
        }
    }
}
