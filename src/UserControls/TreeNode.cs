// One node of a TreeList: wraps a model object (Tag), keeps its child nodes and mirrors the
// changes of the children source into the tree's rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace DD.UserControls
{
    /// <summary>
    /// The IsExpanded setter never stores the value itself: _isExpanded changes only through
    /// AssignIsExpanded, so a change takes effect only if TreeList.SetIsExpanded calls back into
    /// it. Child nodes are added and removed through Children, which keeps each child's Parent in
    /// step.
    /// </summary>
    public sealed class TreeNode : INotifyPropertyChanged
    {
        /// <summary>
        /// Sets Parent on insert and clears it on remove.
        /// </summary>
        private class NodeCollection : Collection<TreeNode>
        {
            /// <summary>
            /// The node whose Children this collection is; it becomes the Parent of every inserted
            /// node.
            /// </summary>
            private readonly TreeNode _owner;

            public NodeCollection(TreeNode owner)
            {
                _owner = owner;
            }

            protected override void ClearItems()
            {
                // Items are removed one by one from the end so RemoveItem runs for each and clears
                // its _parent; the base ClearItems would empty the list without calling
                // RemoveItem.
                while (Count != 0)
                    RemoveAt(Count - 1);
            }

            protected override void InsertItem(int index, TreeNode item)
            {
                // The parent is set before the item enters the list, so Level and the row walks
                // see the right ancestor as soon as the node is visible in Children.
                item._parent = _owner;
                base.InsertItem(index, item);
            }

            protected override void RemoveItem(int index)
            {
                // The node is read while it is still at index, because base.RemoveItem shifts the
                // later items down.
                this[index]._parent = null;
                base.RemoveItem(index);
            }
        }

        /// <summary>
        /// Every expand, row insert and row drop goes through this tree, so a node is bound to one
        /// TreeList for life.
        /// </summary>
        private readonly TreeList _tree;
        private TreeNode _parent;
        private bool _isExpanded;
        private bool _isSelected;
        /// <summary>
        /// Kept so the handler can be unsubscribed when the source is replaced or cleared.
        /// </summary>
        private INotifyCollectionChanged _childrenSource;

        public TreeNode(TreeList tree, object tag)
        {
            // A null tree would fail later on the first expand or change notice, so it is rejected
            // here.
            _tree = tree ?? throw new ArgumentNullException("tree");
            Tag = tag;
            Children = new NodeCollection(this);
        }

        public object Tag { get; private set; }

        public TreeList Tree => _tree;

        public TreeNode Parent => _parent;

        /// <summary>
        /// The property is typed as Collection, but the instance is always a NodeCollection, so
        /// Add, Remove and Clear on it keep Parent correct.
        /// </summary>
        public Collection<TreeNode> Children { get; private set; }

        /// <summary>
        /// The root has level -1, so the top-level rows have level 0.
        /// </summary>
        public int Level => _parent == null ? -1 : _parent.Level + 1;

        /// <summary>
        /// Set from outside, or from ChildrenChanged, before any child nodes exist, so a collapsed
        /// node can show an expander.
        /// </summary>
        public bool HasChildren { get; set; }

        public bool IsExpandedOnce { get; set; }

        /// <summary>
        /// For example, HasChildren true and never expanded gives true; once expanded with no child
        /// nodes built, IsExpandedOnce true and Count 0 give false.
        /// </summary>
        public bool IsExpandable => (HasChildren && !IsExpandedOnce) || Children.Count > 0;

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (value != _isExpanded)
                {
                    // The tree decides whether the node opens and is expected to call
                    // AssignIsExpanded; both notices are raised either way.
                    _tree.SetIsExpanded(this, value);
                    OnPropertyChanged("IsExpanded");
                    OnPropertyChanged("IsExpandable");
                }
            }
        }

        internal void AssignIsExpanded(bool value)
        {
            _isExpanded = value;
            OnPropertyChanged("IsExpanded");
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (value != _isSelected)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// The next row below this one: the first child of an expanded node, else the next sibling
        /// of the nearest ancestor that has one.
        /// </summary>
        private TreeNode NextVisibleNode
        {
            get
            {
                // Only an expanded node shows its children, so a collapsed one falls through to
                // the sibling search.
                if (IsExpanded && Children.Count > 0)
                    return Children[0];
                // Walks upward from this node; the root has no parent and no siblings, so reaching
                // it means there is no next row.
                for (TreeNode node = this; node._parent != null; node = node._parent)
                {
                    int index = node._parent.Children.IndexOf(node);
                    // For a last child, index + 1 equals the count, so the search moves up to the
                    // parent's next sibling.
                    if (index + 1 < node._parent.Children.Count)
                        return node._parent.Children[index + 1];
                }
                return null;
            }
        }

        /// <summary>
        /// Every descendant that is shown as a row, in row order.
        /// </summary>
        public IEnumerable<TreeNode> AllVisibleChildren
        {
            get
            {
                // For a node at level 0, its expanded children at level 1 are yielded, and its
                // next sibling at level 0 ends the walk.
                int level = Level;
                TreeNode node = this;
                while (true)
                {
                    node = node.NextVisibleNode;
                    if (node != null && node.Level > level)
                        yield return node;
                    else
                        break;
                }
            }
        }

        /// <summary>
        /// Recounts by walking every visible descendant, so each read costs time in proportion to
        /// the expanded subtree.
        /// </summary>
        public int VisibleChildrenCount => AllVisibleChildren.Count();

        /// <summary>
        /// The collection the children were built from; its changes are applied to Children and to
        /// the tree's rows.
        /// </summary>
        public INotifyCollectionChanged ChildrenSource
        {
            get => _childrenSource;
            set
            {
                // The old source is unsubscribed first, so it no longer changes this node's rows
                // after being replaced.
                if (_childrenSource != null)
                    _childrenSource.CollectionChanged -= ChildrenChanged;
                _childrenSource = value;
                if (_childrenSource != null)
                    _childrenSource.CollectionChanged += ChildrenChanged;
            }
        }

        private void ChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A collapsed node has no child rows; it only learns whether it can be expanded.
            if (!_isExpanded)
            {
                // A sender that is not an ICollection always counts as having no children.
                HasChildren = sender is ICollection && ((ICollection)sender).Count > 0;
                OnPropertyChanged("IsExpandable");
                return;
            }
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        int index = e.NewStartingIndex;
                        // The row of this node, passed to the tree so new child rows are placed
                        // beneath it.
                        int rowIndex = _tree.Rows.IndexOf(this);
                        foreach (object obj in e.NewItems)
                        {
                            _tree.InsertNewNode(this, obj, rowIndex, index);
                            // Several added items keep their order: the child index grows by one
                            // per item.
                            index++;
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // An index of -1, or one past the last built child, removes nothing.
                    if (Children.Count > e.OldStartingIndex && e.OldStartingIndex >= 0)
                        RemoveAt(e.OldStartingIndex);
                    break;
                default:
                    // Every other action, Reset among them, drops all child nodes and their rows
                    // and builds the children again from the source.
                    while (Children.Count > 0)
                        RemoveAt(0);
                    _tree.CreateChildrenNodes(this);
                    break;
            }
            // Recomputed after every change, so removing the last child makes the node lose its
            // expander.
            HasChildren = Children.Count > 0;
            OnPropertyChanged("IsExpandable");
        }

        private void RemoveAt(int index)
        {
            TreeNode node = Children[index];
            // The rows of the node's subtree are dropped while the node is still in Children, then
            // its sources are cut and only then is it removed.
            _tree.DropChildrenRows(node, true);
            ClearChildrenSource(node);
            Children.RemoveAt(index);
        }

        private static void ClearChildrenSource(TreeNode node)
        {
            // Clears the whole subtree so no detached node keeps reacting to its old source.
            node.ChildrenSource = null;
            foreach (TreeNode n in node.Children)
                ClearChildrenSource(n);
        }

        public override string ToString()
        {
            // A node with no Tag shows as an empty string.
            return Tag != null ? Tag.ToString() : string.Empty;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
