/*
 * Three item models adapt different tree node types (side-menu items, disk-info items and
 * file-system objects) to the ItemModel contract. In each, GetChildren turns a parent, or the root
 * when the parent is null, into a provider object, and HasChildren reports whether that node has
 * any children. FileItemModel can also copy the shared FSObjectBase.CurrentSort onto a folder
 * before wrapping it. RowExpander is a bare control whose default style key points at its own
 * type, so its look comes from a theme style.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;

using DataVirtualization;
using DD.classes;
using DDCore;

namespace DD.UserControls
{
    public class SideMenuItemModel : ItemModel
    {
        public SideMenuItem RootNode { get; set; }

        public SideMenuItemModel(SideMenuItem root)
        {
            RootNode = root;
        }

        /// <summary>
        /// A null parent means the top level, so the root stands in; with no root either, null is
        /// returned. Any other object is cast to SideMenuItem, so a wrong type throws
        /// InvalidCastException.
        /// </summary>
        public IEnumerable GetChildren(object parent)
        {
            if (parent == null && RootNode != null)
                parent = RootNode;

            if (parent != null)
                return new SideMenuItemProvider((SideMenuItem)parent);

            return null;
        }

        /// <summary>
        /// Only direct Children are counted. A null parent answers false here instead of falling
        /// back to RootNode as GetChildren does.
        /// </summary>
        public bool HasChildren(object parent)
        {
            if (parent == null)
                return false;

            if (((SideMenuItem)parent).Children.Count > 0)
                return true;

            return false;
        }
    }

    public class DriveItemModel : ItemModel
    {
        public DiskInfoTreeItem RootNode { get; set; }

        public DriveItemModel(DiskInfoTreeItem root)
        {
            RootNode = root;
        }

        /// <summary>
        /// Same root fallback as the side-menu model, but the parent is cast to DiskInfoTreeItem.
        /// </summary>
        public IEnumerable GetChildren(object parent)
        {
            if (parent == null && RootNode != null)
                parent = RootNode;

            if (parent != null)
                return new DriveObjectProvider((DiskInfoTreeItem)parent);

            return null;
        }

        public bool HasChildren(object parent)
        {
            if (parent == null)
                return false;

            if (((DiskInfoTreeItem)parent).Children.Count > 0)
                return true;

            return false;
        }
    }    
    
    public class FileItemModel : ItemModel
    {
        public AbstractFSObject RootNode { get; set; }
        /// <summary>
        /// When true, every GetChildren call overwrites the folder's sort with
        /// FSObjectBase.CurrentSort before wrapping it.
        /// </summary>
        public bool isNeedReSort { get; set; }

        public FileItemModel(AbstractFSObject root)
        {
            RootNode = root;
            isNeedReSort = false;
        }

        public FileItemModel(AbstractFSObject root, bool resort)
        {
            RootNode = root;
            isNeedReSort = resort;
        }

        public IEnumerable GetChildren(object parent)
        {
            if (parent == null && RootNode != null)
                parent = RootNode;

            // A parent that is not a folder, including a file given as root, yields null instead
            // of a provider, and the is-check means it throws no cast exception here.
            if (parent is AbstractFolder)
            {
                if (isNeedReSort)
                {
                    ((AbstractFolder)parent).sort = FSObjectBase.CurrentSort;
                }

                return new FSObjectProvider((AbstractFolder)parent);
            }

            return null;
        }

        public bool HasChildren(object parent)
        {
            if (parent == null)
                return false;

            AbstractFSObject item = (AbstractFSObject)parent;

            // Files answer false before Count() is called, so Count() only runs on folders.
            if (!item.IsFolder)
                return false;

            return item.Count() > 0;
        }
    }

    public class RowExpander : Control
    {
        static RowExpander()
        {
            // WPF looks up the implicit theme style keyed by typeof(RowExpander); with no such
            // style the control has no template and draws nothing.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RowExpander),
                new FrameworkPropertyMetadata(typeof(RowExpander)));
        }

        public RowExpander()
        {
        }
    }
}
