// Read-only observable lists over the children of a found-files folder, a disk-list node and a side
// menu item; TreeList and the result lists use them as children sources and ItemsSource.
using System;
using System.Collections;
using System.Collections.Specialized;
using DD.classes;
using DDCore;

namespace DataVirtualization
{
    /// <summary>
    /// Items are read by index on demand; Count and GetAt are supplied by the subclass.
    /// </summary>
    public abstract class ObjectProvider : IList, INotifyCollectionChanged
    {
        private readonly object syncRoot = new object();

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public abstract int Count { get; }

        protected abstract object GetAt(int index);

        /// <summary>
        /// Tells the views to read every item again.
        /// </summary>
        public void Refresh()
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        public object this[int index]
        {
            get { return GetAt(index); }
            set { throw new NotSupportedException(); }
        }

        public int IndexOf(object value)
        {
            for (int i = 0; i < Count; i++)
            {
                if (Equals(GetAt(i), value))
                    return i;
            }
            return -1;
        }

        public bool Contains(object value) => IndexOf(value) >= 0;

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return GetAt(i);
        }

        public void CopyTo(Array array, int index)
        {
            for (int i = 0; i < Count; i++)
                array.SetValue(GetAt(i), index + i);
        }

        public object SyncRoot => syncRoot;
        public bool IsSynchronized => false;
        public bool IsReadOnly => true;
        public bool IsFixedSize => false;
        public int Add(object value) { throw new NotSupportedException(); }
        public void Clear() { throw new NotSupportedException(); }
        public void Insert(int index, object value) { throw new NotSupportedException(); }
        public void Remove(object value) { throw new NotSupportedException(); }
        public void RemoveAt(int index) { throw new NotSupportedException(); }
    }

    /// <summary>
    /// The children of a folder in the folder's current sort order.
    /// </summary>
    public class FSObjectProvider : ObjectProvider
    {
        public FSObjectProvider(AbstractFolder folder)
        {
            Folder = folder;
        }

        public AbstractFolder Folder { get; set; }

        public override int Count => Folder == null ? 0 : Folder.childrenCount;

        protected override object GetAt(int index) => Folder.childAtIndex(index);
    }

    /// <summary>
    /// The child rows of a disk-list node.
    /// </summary>
    public class DriveObjectProvider : ObjectProvider
    {
        private readonly DiskInfoTreeItem item;

        public DriveObjectProvider(DiskInfoTreeItem item)
        {
            this.item = item;
        }

        public override int Count => item.Children.Count;

        protected override object GetAt(int index) => item.Children[index];
    }

    /// <summary>
    /// The children of a side menu item; changes of the item's Children are passed on.
    /// </summary>
    public class SideMenuItemProvider : ObjectProvider
    {
        private readonly SideMenuItem item;

        public SideMenuItemProvider(SideMenuItem item)
        {
            this.item = item;
            item.Children.CollectionChanged += (s, e) => OnCollectionChanged(e);
        }

        public override int Count => item.Children.Count;

        protected override object GetAt(int index) => item.Children[index];
    }
}
