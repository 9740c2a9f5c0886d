using System.Collections;

namespace BaseFileSystem
{
    /// <summary>
    /// The items of a folder, in listing order.
    /// </summary>
    public class BaseFolderItems : IBaseFolderItems
    {
        ArrayList items = new ArrayList();

        public int Count
        {
            get { return items.Count; }
        }

        public void FolderItemsAdd(IBaseFolderItem item)
        {
            items.Add(item);
        }

        /// <summary>
        /// By position (int) or by name (string); null when there is none.
        /// </summary>
        public IBaseFolderItem Item(object index)
        {
            if (index is int)
                return (IBaseFolderItem)items[(int)index];
            foreach (IBaseFolderItem item in items)
                if (item.Name == (string)index)
                    return item;
            return null;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
