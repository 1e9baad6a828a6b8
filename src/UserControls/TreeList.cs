/*
 * Presents a hierarchy as a flat ListView: Rows holds only the visible nodes in display order and
 * is the ItemsSource, while a hidden Root node owns the top-level TreeNodes. Children come from
 * the ItemModel assigned to Model. Expanding a node builds its children and splices them into Rows
 * right after the parent's row. Collapsing removes those rows and discards the children, so the
 * next expand asks the model again. Each expand or collapse of a file-system or disk-item node is
 * recorded on the dispatcher, and ReloadTree replays those records to restore expansion;
 * FindFSNode and FindNode walk the node tree, optionally expanding on the way.
 */
using DD.classes;
using DDCore;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace DD.UserControls
{
    public class TreeList : BaseListView
    {
        public System.Action CompleteCreatingNodes { get; set; }

        /// <summary>
        /// File names of expanded file-system nodes, appended as nodes expand. ReloadTree finds
        /// them with FindFSNode without expanding, so a path is found only once its ancestors are
        /// open, which the append order normally ensures.
        /// </summary>
        public List<string> expandedPath { get; set; }

        /// <summary>
        /// Tags of expanded DiskInfoTreeItem nodes, matched by reference; ReloadTree looks each up
        /// with FindNode, which opens ancestors while it searches.
        /// </summary>
        public List<object> expandedNodes { get; set; }

        public bool ChangeFirstLevelStyle { get; set; }
        /// <summary>
        /// Read by TreeListItem: when set, Space does not toggle a row's mark.
        /// </summary>
        public bool ReadOnlyMode { get; set; }

        public int SortType { get; set; }

        public bool SortAsc { get; set; }


        public TreeList()
        {
            SortAsc = true;
            SortType = 0;
            expandedPath = new List<string>();
            expandedNodes = new List<object>();

            // Each expanded node's children follow its row in Rows, each child followed by its own
            // visible descendants.
            Rows = new ObservableCollectionAdv<TreeNode>();

            // Root is never put into Rows, so Rows.IndexOf(Root) is -1; CreateChildrenNodes turns
            // that into insert position 0, and the row methods accept Root explicitly.
            _root = new TreeNode(this, null);
            _root.IsExpanded = true;

            ItemsSource = Rows;
            ItemContainerGenerator.StatusChanged += ItemContainerGeneratorStatusChanged;
        }

        internal ObservableCollectionAdv<TreeNode> Rows { get; private set; }

        /// <summary>
        /// Raised by SetIsExpanded only when its sendEvent argument is true, with the node as
        /// sender; searches that expand nodes on the way pass false.
        /// </summary>
        public event EventHandler OnExpandNode;
        public event EventHandler OnCollapseNode;

        #region Model

        private ItemModel _model;
        public ItemModel Model
        {
            get => _model;
            set
            {
                // Rebuilds only when a different model instance is assigned: old rows and
                // top-level nodes are discarded and the first level is fetched again. A null model
                // leaves the tree empty because GetChildren returns null. Recorded expansions are
                // not cleared here, so ReloadTree can restore them afterwards.
                if (_model != value)
                {
                    _model = value;

                    Root.Children.Clear();
                    Rows.Clear();

                    CreateChildrenNodes(Root);
                }
            }
        }

        #endregion

        #region Nodes

        private TreeNode _root;
        internal TreeNode Root => _root;

        public IList<TreeNode> Nodes => Root.Children;

        #endregion
        internal TreeNode PendingFocusNode { get; set; }

        #region Selected
        /// <summary>
        /// Returns a snapshot array, so later selection changes do not alter a collection already
        /// obtained.
        /// </summary>
        public System.Collections.Generic.ICollection<TreeNode> SelectedNodes => SelectedItems.Cast<TreeNode>().ToArray();

        /// <summary>
        /// The first selected item, or null when nothing is selected or that item is not a
        /// TreeNode.
        /// </summary>
        public TreeNode SelectedNode
        {
            get
            {
                if (SelectedItems.Count > 0)
                    return SelectedItems[0] as TreeNode;
                return null;
            }
        }
        #endregion

        #region Control overrides

        /// <summary>
        /// PendingFocusNode is set by TreeListItem when the node to focus has no container yet; it
        /// is cleared here once the generator reports that containers have been generated.
        /// </summary>
        private void ItemContainerGeneratorStatusChanged(object sender, EventArgs e)
        {
            if (ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated && PendingFocusNode != null)
                PendingFocusNode = null;
        }

        /// <summary>
        /// Forgets all recorded expansions, so a following ReloadTree expands nothing.
        /// </summary>
        public void ResetExpanded()
        {
            expandedPath.Clear();
            expandedNodes.Clear();
        }

        public void ScrollToSelectedNode()
        {
            ScrollToNode(SelectedNode);
        }

        public void ScrollToNode(TreeNode node)
        {
            base.ScrollIntoView(node);
        }
        #endregion
        #region Internal methods

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeListItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeListItem;
        }

        /// <summary>
        /// Hands node.Tag rather than the TreeNode to the base preparation, so the container's
        /// content and bindings see the model object while Node keeps the tree link; if either cast
        /// fails the base preparation is not run.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            TreeListItem treeListItem = element as TreeListItem;
            TreeNode node = item as TreeNode;
            if (treeListItem != null && node != null)
            {
                treeListItem.Node = item as TreeNode;
                base.PrepareContainerForItemOverride(element, node.Tag);
            }
        }

        /// <summary>
        /// Records an expand (value true) or collapse of node for ReloadTree, ignoring duplicates.
        /// The work is queued on the application dispatcher instead of running inline. On the UI
        /// thread the lists therefore change only after the current call chain ends, so
        /// ReloadTree's loops are not modified when the expansions they trigger call back here.
        /// </summary>
        private void UpdateExpandedNodes(TreeNode node, bool value)
        {
            Action a = () =>
            {
                try
                {
                    if (node.Tag is AbstractFSObject)
                    {
                        string path = ((AbstractFSObject)node.Tag).fileName;
                        if (value)
                        {
                            if (!expandedPath.Contains(path))
                            {
                                expandedPath.Add(path);
                            }
                        }
                        else
                        {
                            // Collapsing also drops every recorded path that begins with this one,
                            // e.g. collapsing C:\a removes C:\a\b too, because the collapse
                            // discards those child nodes.
                            expandedPath.Remove(path);

                            if (expandedPath.Count > 0 && expandedPath.FindAll(a => a.StartsWith(path)).Count > 0)
                            {
                                expandedPath.RemoveAll(a => a.StartsWith(path));
                            }
                        }
                    }

                    if (node.Tag is DiskInfoTreeItem)
                    {
                        if (value)
                        {
                            if (!expandedNodes.Contains((DiskInfoTreeItem)node.Tag))
                            {
                                expandedNodes.Add((DiskInfoTreeItem)node.Tag);
                            }
                        }
                        else
                        {
                            expandedNodes.Remove((DiskInfoTreeItem)node.Tag);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Failures are only written to the console and not rethrown.
                    Console.WriteLine("UpdateExpandedNodes - " + e.Message);
                }
            };
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, a);
        }

        public TreeNode FindFSNode(TreeNode startNode, string path, AbstractFSObject fo)
        {
            return FindFSNode(startNode, path, fo, false);
        }

        /// <summary>
        /// Searches below startNode (Root when null) for the child whose Tag is fo by reference or,
        /// when fo is null, whose fileName equals path; every child Tag is cast to
        /// AbstractFSObject. It descends into the first child where path starts with its fileName
        /// plus a backslash, e.g. path C:\a\b enters C:\a, and returns that search's result, found
        /// or not. With expand false an unexpanded child has no children, so the search below it
        /// yields null. Any exception yields null.
        /// </summary>
        public TreeNode FindFSNode(TreeNode startNode, string path, AbstractFSObject fo, bool expand)
        {
            try
            {
                if (path == null)
                    return null;

                TreeNode result = null;

                if (startNode == null)
                {
                    startNode = this.Root;
                }

                foreach (TreeNode cNode in startNode.Children)
                {
                    AbstractFSObject cFSO = (AbstractFSObject)cNode.Tag;

                    if (fo != null)
                    {
                        if (cFSO == fo)
                        {
                            result = cNode;
                            break;
                        }
                    }
                    else if (cFSO.fileName == path)
                    {
                        result = cNode;
                        break;
                    }

                    if (path.StartsWith(cFSO.fileName + "\\"))
                    {
                        result = cNode;

                        // Expands without raising OnExpandNode; the node stays expanded even if
                        // the path is not found below it.
                        if (!cNode.IsExpanded & expand)
                        {
                            SetIsExpanded(cNode, true, false);
                        }

                        result = FindFSNode(result, path, fo, expand);
                        break;
                    }
                }

                return result;
            }
            catch (Exception e)
            {
                Console.WriteLine("FindFSNode exception");
                Console.WriteLine(e.Message);
                return null;
            }
        }

        /// <summary>
        /// Expands startNode and, depth-first, every expandable descendant, raising OnExpandNode
        /// for each; nodes not yet expanded fetch their children from the model, so the whole
        /// subtree gets loaded.
        /// </summary>
        public void ExpandAllNodes(TreeNode startNode)
        {
            if (!startNode.IsExpanded)
            {
                SetIsExpanded(startNode, true);
            }

            foreach (TreeNode cNode in startNode.Children)
            {
                if (cNode.IsExpandable)
                {
                    SetIsExpanded(cNode, true);
                    ExpandAllNodes(cNode); //recursive
                }
            }
        }

        public TreeNode FindNode(TreeNode startNode, object obj)
        {
            return FindNode(startNode, obj, true);
        }

        /// <summary>
        /// Finds a node matching obj: a DiskInfoWrapper by its DiskInfo, a CustomFolder by
        /// Folder.FullPath, or a DiskInfoTreeItem by either; each child Tag is cast to
        /// DiskInfoTreeItem. The search is depth-first into children whose items report children.
        /// With expand true, collapsed nodes are opened silently to search them and collapsed
        /// again, raising OnCollapseNode, when nothing is found inside.
        /// </summary>
        public TreeNode FindNode(TreeNode startNode, object obj, bool expand)
        {
            TreeNode result = null;

            if (startNode == null)
            {
                startNode = this.Root;
            }

            foreach (TreeNode cNode in startNode.Children)
            {
                DiskInfo dInf = null;
                CustomFolder cFolder = null;
                
                if (obj is DiskInfoWrapper)
                {
                    dInf = ((DiskInfoWrapper)obj).dInfo;
                }
                else if (obj is CustomFolder)
                {
                    cFolder = (CustomFolder)obj;
                }
                else if (obj is DiskInfoTreeItem)
                {
                    dInf = ((DiskInfoTreeItem)obj).DInfo;
                    cFolder = ((DiskInfoTreeItem)obj).Folder;
                }

                if ((dInf != null && ((DiskInfoTreeItem)cNode.Tag).DInfo == dInf) || (cFolder != null && ((DiskInfoTreeItem)cNode.Tag).Folder != null && ((DiskInfoTreeItem)cNode.Tag).Folder.FullPath == cFolder.FullPath))
                {
                    result = cNode;
                    break;
                }
                else
                {
                    // A node that was already expanded stays expanded whatever the search below it
                    // finds.
                    if (result == null && ((DiskInfoTreeItem)cNode.Tag).Children.Count() > 0)
                    {
                        bool wasExpanded = false;
                        if (!cNode.IsExpanded & expand)
                        {
                            SetIsExpanded(cNode, true, false);
                            wasExpanded = true;
                        }

                        result = FindNode(cNode, obj, expand);

                        if (wasExpanded && result == null)
                        {
                            SetIsExpanded(cNode, false);
                        }
                    }
                }

                if (result != null)
                    break;
            }

            return result;
        }

        /// <summary>
        /// Calls FindFSNode without expanding, so the path is found only if all its ancestors are
        /// already expanded.
        /// </summary>
        private void ExpandPath(string path)
        {
            TreeNode startNode = Root;
            startNode = FindFSNode(startNode, path, null);
            if (startNode != null)
            {
                SetIsExpanded(startNode, true);
            }
        }

        /// <summary>
        /// Checks only the top-level nodes and expands the first whose AbstractFolder Label equals
        /// folderName; returns false when none matches.
        /// </summary>
        public bool ExpandFolder(string folderName)
        {
            foreach (TreeNode cNode in Root.Children)
            {
                AbstractFolder af = cNode.Tag as AbstractFolder;
                if (af != null && af.Label == folderName)
                {
                    SetIsExpanded(cNode, true);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Mirrors SideMenuItem state onto the tree: a node is expanded when its item says so, its
        /// subtree is visited when the item has children, and it is selected when the item is
        /// selected. The subtree is visited before the node's own selection, so the last selected
        /// item in this order wins and a selected parent overrides a selected child.
        /// </summary>
        public void ExpandAndSelectNodeIfNeed(TreeNode startNode)
        {
            if (startNode == null)
            {
                startNode = this.Root;
            }

            foreach (TreeNode cNode in startNode.Children)
            {
                if (cNode.Tag is SideMenuItem)
                {
                    SideMenuItem item = (SideMenuItem)cNode.Tag;
                    if (item.IsExpanded)
                    {
                        SetIsExpanded(cNode, true);
                    }
                    
                    if (item.Children.Count > 0)
                    {
                        ExpandAndSelectNodeIfNeed(cNode);
                    }
                    
                    if (item.IsSelected)
                    {
                        this.SelectedItem = cNode;
                    }
                }
            }
        }

        /// <summary>
        /// Replays recorded expansions after a rebuild: paths first, in recording order, then disk
        /// items. Entries whose node is not found are skipped and stay recorded.
        /// </summary>
        public void ReloadTree()
        {
            if (expandedPath.Count() > 0)
            {
                foreach (string path in expandedPath)
                {
                    ExpandPath(path);
                }
            }

            if (expandedNodes.Count() > 0)
            {
                foreach (object obj in expandedNodes)
                {
                    TreeNode startNode = Root;
                    startNode = FindNode(startNode, obj);
                    if (startNode != null)
                    {
                        SetIsExpanded(startNode, true);
                    }
                }
            }
        }

        internal void SetIsExpanded(TreeNode node, bool value)
        {
            SetIsExpanded(node, value, true);
        }
        
        /// <summary>
        /// Children are built from the model only on the first expand since the last collapse.
        /// Collapsing removes the descendant rows and discards the children, so the next expand
        /// queries the model again. sendEvent false suppresses OnExpandNode and OnCollapseNode.
        /// Root, whose Tag is null, is not recorded for ReloadTree.
        /// </summary>
        internal void SetIsExpanded(TreeNode node, bool value, bool sendEvent)
        {
            if (value)
            {
                // Children are built only on an expand with IsExpandedOnce unset. An expand with
                // it already set keeps the current children and the flag.
                if (!node.IsExpandedOnce)
                {
                    node.IsExpandedOnce = true;
                    node.AssignIsExpanded(value);
                    CreateChildrenNodes(node);
                }
                else
                {
                    node.AssignIsExpanded(value);
                }

                if (sendEvent)
                {
                    OnExpandNode?.Invoke(node, EventArgs.Empty);
                }
            }
            else
            {
                // Rows must be dropped before Children is cleared, because the number of rows
                // removed is computed from the node's visible children.
                DropChildrenRows(node, false);
               
                node.Children.Clear();
                node.AssignIsExpanded(value);
                node.IsExpandedOnce = false;

                if (sendEvent)
                {
                    OnCollapseNode?.Invoke(node, EventArgs.Empty);
                }
            }

            if (node.Tag != null)
            {
                UpdateExpandedNodes(node, value);
            }
        }

        internal void CreateChildrenNodes(TreeNode node)
        {
            CreateChildrenNodes(node, false);
        }

        /// <summary>
        /// Children are inserted right after node's row, e.g. a node at row 3 gets its children at
        /// rows 4, 5 and so on; for Root, IndexOf gives -1, so they start at row 0. Only the new
        /// children get rows, since their own children are not built here.
        /// </summary>
        internal void CreateChildrenNodes(TreeNode node, bool async)
        {
            if (!async)
            {
                IEnumerable children = GetChildren(node);
                if (children != null)
                {
                    int insertIndex = Rows.IndexOf(node);
                    
                    // The model's collection is kept on the node when it raises change
                    // notifications; otherwise ChildrenSource becomes null.
                    node.ChildrenSource = children as INotifyCollectionChanged;
                    
                    foreach (object item in children)
                    {
                        TreeNode child = new TreeNode(this, item);
                        child.HasChildren = HasChildren(child);
                        node.Children.Add(child);
                    }
                    
                    Rows.InsertRange(insertIndex + 1, node.Children.ToArray());
                }
            }
        }

        /// <summary>
        /// Inserts all of node's visible descendants after its row; for Root they start at row 0.
        /// </summary>
        private void CreateChildrenRows(TreeNode node)
        {
            int insertIndex = Rows.IndexOf(node);
            if (insertIndex >= 0 || node == _root)
            {
                TreeNode[] rows = node.AllVisibleChildren.ToArray();
                Rows.InsertRange(insertIndex + 1, rows);
            }
        }

        /// <summary>
        /// Removes node's visible descendant rows, and with removeParent its own row as well.
        /// Example: a node at row 4 with 3 visible descendants gives RemoveRange(5, 3) without the
        /// parent and RemoveRange(4, 4) with it. A node not in Rows, other than Root, is ignored.
        /// </summary>
        internal void DropChildrenRows(TreeNode node, bool removeParent)
        {
            int index = Rows.IndexOf(node);
            if (index >= 0 || node == _root)
            {
                int count = node.VisibleChildrenCount;
                if (removeParent)
                    count++;
                else
                    index++;
                Rows.RemoveRange(index, count);
            }
        }

        /// <summary>
        /// Null when no model is set, which CreateChildrenNodes treats as no children.
        /// </summary>
        private IEnumerable GetChildren(TreeNode parent)
        {
            if (Model != null)
                return Model.GetChildren(parent.Tag);
            return null;
        }

        /// <summary>
        /// Root always counts as having children; other nodes ask the model and report none when no
        /// model is set.
        /// </summary>
        private bool HasChildren(TreeNode parent)
        {
            if (parent == Root)
                return true;
            return (Model != null && Model.HasChildren(parent.Tag));
        }

        #endregion

        #region Public methods
        /// <summary>
        /// rowIndex is the parent's row. The new row goes after the parent's row and after each
        /// earlier sibling's row and visible descendant rows. An index outside the children appends.
        /// </summary>
        internal void InsertNewNode(TreeNode parent, object tag, int rowIndex, int index)
        {
            TreeNode node = new TreeNode(this, tag);

            if (index >= 0 && index < parent.Children.Count)
            {
                parent.Children.Insert(index, node);
            }
            else
            {
                // On the append path index becomes the old child count, so the row offset below
                // covers every earlier sibling and excludes the new node itself.
                index = parent.Children.Count;
                parent.Children.Add(node);
            }
            // Example: parent at row 10, new node at index 2, earlier siblings with 0 and 3
            // visible descendants gives row 10 + 1 + (1 + 0) + (1 + 3) = 16.
            Rows.Insert(rowIndex + 1 + parent.Children.Take(index).Sum(c => 1 + c.VisibleChildrenCount), node);
        }
        #endregion
    }
}
