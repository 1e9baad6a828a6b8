/*
 * Row container for TreeList that carries the TreeNode it displays and raises PropertyChanged when
 * that node is assigned. Its key handling gives the flat list tree navigation: Space toggles a
 * file item's mark, Right and Add expand, and Left and Subtract collapse. Right and Left also move
 * focus to the first child or to the parent. Moving focus uses the node's existing container when
 * there is one; otherwise it scrolls the node into view and leaves it in the tree's
 * PendingFocusNode.
 */
using DD.classes;
using DDCore;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DD.UserControls
{
    public class TreeListItem : ListViewItem, INotifyPropertyChanged
    {
        private TreeNode _node;

        public TreeNode Node
        {
            get => _node;
            internal set
            {
                _node = value;
                OnPropertyChanged();
            }
        }

        public TreeListItem() { }

        protected override void OnKeyDown(KeyEventArgs e)
        {

            if (Node != null)
            {
                switch (e.Key)
                {
                    // Space toggles Mark on file-system items: true becomes false and any other
                    // value becomes true. In ReadOnlyMode the key is swallowed; on
                    // DiskInfoTreeItem rows it is left unhandled and reaches the base
                    // ListViewItem.
                    case Key.Space:
                        if (Node.Tree.ReadOnlyMode)
                        {
                            e.Handled = true;
                            break;
                        }
                        if (Node.Tag is DiskInfoTreeItem)
                        {
                            break;
                        }
                        AbstractFSObject item = (AbstractFSObject)Node.Tag;
                        if (item.Mark == true)
                        {
                            item.Mark = false;
                        }
                        else
                        {
                            item.Mark = true;
                        }
                        ChangeFocus(Node);
                        e.Handled = true;
                        break;
                    // Right expands a collapsed expandable node, or moves focus to the first child
                    // of an expanded one; in any other case the key is still consumed.
                    case Key.Right:
                        e.Handled = true;

                        if (Node.IsExpandable)
                        {
                            if (!Node.IsExpanded)
                            {
                                Node.IsExpanded = true;
                                ChangeFocus(Node);
                            }
                            else if (Node.Children.Count > 0)
                            {
                                ChangeFocus(Node.Children[0]);
                            }
                        }
                        break;
                    // Left collapses an expanded node; on a collapsed or non-expandable node it
                    // moves focus to the parent.
                    case Key.Left:
                        e.Handled = true;

                        if (Node.IsExpanded && Node.IsExpandable)
                        {
                            Node.IsExpanded = false;
                            ChangeFocus(Node);
                        }
                        else
                        {
                            ChangeFocus(Node.Parent);
                        }
                        break;
                    // Subtract and Add set IsExpanded without checking IsExpandable.
                    case Key.Subtract:
                        e.Handled = true;
                        Node.IsExpanded = false;
                        ChangeFocus(Node);
                        break;
                    case Key.Add:
                        e.Handled = true;
                        Node.IsExpanded = true;
                        ChangeFocus(Node);
                        break;
                }
            }

            // Only keys not handled above get the ListViewItem defaults, so Left and Right never
            // use the base handling.
            if (!e.Handled)
            {
                base.OnKeyDown(e);
            }
        }

        private void ChangeFocus(TreeNode node)
        {
            TreeList tree = node.Tree as TreeList;

            if (tree != null)
            {
                TreeListItem item = tree.ItemContainerGenerator.ContainerFromItem(node) as TreeListItem;

                if (item != null)
                {
                    item.Focus();
                }
                else
                {
                    tree.ScrollIntoView(node);
                    tree.PendingFocusNode = node;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in "Node" when called from the Node setter.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string name = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
