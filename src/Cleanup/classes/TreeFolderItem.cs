using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DDCore;
using static DDCore.Localizer;
namespace DD.Cleanup.classes
{
    /// <summary>
    /// A folder node in the cleanup tree. It keeps passing and non-passing totals apart, and stores
    /// its non-passing contents in a child grouped node.
    /// </summary>
    public class TreeFolderItem : TreeItem
    {
        // 'NotFilteredNode' has property 'IsNotFilteredNode' to query it
        // Only one node in a path at each level can be in non-filtered state and has a link to 'NotFilteredNode' if it != null
        // The name of a node with a link to 'NotFilteredNode' reflects the content of the link
        public TreeFolderItem _notFilteredNode; // used for storing data for descendants which not pass the filters. The time taken from _childrenCollection in FolderSynced()
        public TreeComparer CurrentComparer; // used in IsNodeVisibleInView to add entry in proper place of _childrenCollection. Updated at each call of SortDataForListViewDataBinding()

        public List<TreeItem> _childrenCollection;

        public bool _isSynced;                
        public bool _isEnumerated;            // flag indicates is the folder enumerated for current view or not
        public bool _isEnumerating;
        public bool _isExpanded;               // is it expanded in current view or not - used to save state
        public long _fileCount;               // the # of files in this node and descendants which pass filters
        public long _directoryCount;          // the # of folders in this node and descendants which pass filters
        public long _notFilteredLength;            // The size of files which not pass the filters and those of their descendants
        public long _notFilteredAllocated;         // The Size on disk of files which not pass the filters and those of their descendants
        public long _notFilteredFileCount;         // The quantity of files which not pass the filters and those of their descendants
        public long _maxLength;                    // max(filtered and not filtered sizes)
        public long _maxFileCount;                 // max(filtered and not filtered)
        public long _maxFilteredLength;            // max(filtered sizes)
        public long _maxFilteredFileCount;         // max(filtered)

        public static readonly string FilteredObjectsName = LocalizeString("msg0902");
        public static readonly string HiddenFilteredObjectsName = LocalizeString("msg2408");
        //*******************************************************************************

        protected TreeFolderItem()
        {
            _isSynced = false;  // this flag indicates is the folder completely enumerated and all its descendants constructed
            _isEnumerated = false;
        }
        //********************************************************************************************************

        public TreeFolderItem(string fullPath):
            this()
        {
            #region audit
            if (String.IsNullOrWhiteSpace(fullPath)) { throw new ArgumentException("Invalid directory path", nameof(fullPath));}
            #endregion
            try
            {
                DirectoryInfo directoryInfo = new DirectoryInfo(fullPath);
                if (!directoryInfo.Exists) { throw new DirectoryNotFoundException(directoryInfo.FullName);}
                // A root folder keeps its short name, and every other folder uses its full path.
                _name = (directoryInfo.Parent == null) ? directoryInfo.Name : directoryInfo.FullName;
                _fileEntry = new FileEntry
                {
                    ModifiedDate = directoryInfo.LastWriteTime.ToFileTime(),
                    Attributes = directoryInfo.Attributes
                };
                _isFiltered = true;
                _childrenCollection = new List<TreeItem>();
            }
            catch (Exception exception) { throw exception; }
        }
        //********************************************************************************************************

        public TreeFolderItem(FileEntry entry, TreeFolderItem parent):
            this()
        {
            #region audit
            if (parent == null) { throw new ArgumentNullException(nameof(parent));}
            if (parent._tree == null) { throw new ArgumentNullException(nameof(parent._tree));}
            if (entry == null) { throw new ArgumentNullException(nameof(entry));}
            #endregion
            _parent = parent;
            _tree = parent._tree;
            _fileEntry = entry;
            // A symbolic link gets no children collection, so code that adds children must not be
            // called on one.
            if (! IsSymLink) { _childrenCollection = new List<TreeItem>(); }
        }
        //********************************************************************************************************

        public TreeFolderItem(TreeFolderItem parent)
        {
            _isFiltered = false;  // For UI we don't open nodes which doesn't pass the filters, but ....
            _isEnumerated = true;
            _childrenCollection = new List<TreeItem>();
            _tree = parent._tree;
            _parent = parent;
            _fileEntry = new FileEntry
            {
                Attributes = FileAttributes.Directory,
            };
            CurrentComparer = null;
            if (!_tree.BuilderParameters.ShowFilteredObjects) { _name = HiddenFilteredObjectsName; }
            else { _name = FilteredObjectsName; }

            // Name from resource
        }
        // Properties
        //*******************************************************************************
        public TreeFolderItem NotFilteredNode
        {
            get { return _notFilteredNode;}
        }
        public List<TreeItem> NotFilteredCollection
        {
            get
            {
                if (_notFilteredNode == null) { return null;}
                return _notFilteredNode._childrenCollection;
            }
        }
        public List<TreeItem> ChildrenCollection => _childrenCollection;
        //**************************************************************************

        public void SetExpandedWithOutPropertyChanged(bool isExpanded)
        {
            _isExpanded = isExpanded;
        }
        // Methods
        //*******************************************************************************

        public void ProcessingChildFile(TreeFileItem fileItem)
        {
            // The file type is found, and the per-filter statistics updated, before filtering.
            // IsFileItemFiltered compares against fileItem._fileType, which this call sets.
            DetectFileTypeAndUpdateFilteringStat(fileItem);
            if (IsFileItemFiltered(fileItem))
            {
                fileItem._isFiltered = true;
                _isFiltered = true;
                _length += fileItem._length;
                _allocated += fileItem._allocated;
                _fileCount++;
                _maxLength = Math.Max(_maxLength, fileItem._length);
                _maxFilteredLength = Math.Max(_maxFilteredLength, fileItem._length);
                _childrenCollection.Add(fileItem);
            }
            else
            {
                fileItem._isFiltered = false;
                // The grouped node is created on the first file that fails the filters and is
                // added to the children like any other child, so it is listed next to the real
                // entries.
                if (_notFilteredNode == null)
                {
                    _notFilteredNode = new TreeFolderItem(this);
                    _childrenCollection.Add(_notFilteredNode);
                }
                // A file that fails the filters is parented to the grouped node, not to this
                // folder, and its size is also added to this folder's non-passing totals.
                fileItem._parent = _notFilteredNode;
                _notFilteredNode._childrenCollection.Add(fileItem);
                _notFilteredNode._length += fileItem._length;
                _notFilteredNode._allocated += fileItem._allocated;
                _notFilteredNode._fileCount++;
                _notFilteredNode._maxLength = Math.Max(_notFilteredNode._maxLength, fileItem._length);
                _notFilteredLength += fileItem._length;
                _notFilteredAllocated += fileItem._allocated;
                _notFilteredFileCount++;
            }
        }
        //************************************************************************************************

        public void FolderSynced()
        {
            // Deleting of unused nodes and recalculating and sorting and setting ALL filters flags
            // Allocation of collection, adding items to it and monitoring of item's state is resource consuming.
            // However, constructing of nodes depending on 'Filtered' state is also resource consuming.
            // So this is a planned time penalty (in fact the time is not lost because it extrapolates the time
            // with which the program is waiting for each file and folder to enumerate).
            if (Level == 1) { IsEnumerating = false; }
            // A folder whose only child is its grouped node, and which itself sits inside a
            // grouped node, takes in that node's contents. This flattens nested grouped nodes into
            // one level.
            if ((_childrenCollection.Count == 1) && (_notFilteredNode != null) && (_parent != null) && (_parent.IsNotFilteredNode))
            {   
                // compression of nodes always should be from downside otherwise it could create contradiction (there is a lot such situations)
                _childrenCollection = _notFilteredNode._childrenCollection;
                // The adopted children have to point back to this folder, because the grouped node
                // they pointed to is dropped below.
                foreach (var child in _childrenCollection) { child._parent = this; }
                _length += _notFilteredNode._length;
                _fileCount += _notFilteredNode._fileCount;
                _allocated += _notFilteredNode._allocated;
                _directoryCount += _notFilteredNode._directoryCount;
                // The moved amounts leave the non-passing counters as they join the passing
                // totals, so each file stays counted exactly once.
                _notFilteredLength -= _notFilteredNode._length;
                _notFilteredAllocated -= _notFilteredNode._allocated;
                _notFilteredFileCount -= _notFilteredNode._fileCount;
                _notFilteredNode = null;
            }
        }
        //************************************************************************
        
        public void NextChildFolderEnumerated(bool recalculate = false, bool isUpdateTreeUI = true)
        {
            CheckTreeRequestedAction();
            // Making UI animated to distinguish the processing is in progress
            // The time interval limit for enumerating of top level folders
            // It sometime e.g. if our current root is at 'C:' and we have got 'Mount Point' as one of the folders in the root
            // the time interval can be big and Sleep will help to have a correct diagnostics of elapsed time
            _tree._ucCleanupView.WaitingToProceedEnumerating(1000);
            // We update UI for this tree item
            // The main update comes from processing UI nodes above and relies on the properties below
            TreeFolderItem uiNode = this;
            // If folder is a root then we are done
            if (uiNode == _tree.Root) { return; }
            // If folder passes the UI view filter at this level (the filter by size and ext)
            // we will move/update it position in parent node collection
            if (uiNode._parent.IsNodeVisibleInListView()) { _tree.MoveNodeInSiblingsForLengthSort(uiNode, isUpdateTreeUI); }
            // Else if the folder is not filtered out the part of its data not passed the filters will be summarised and shown in UI 
            // if the setting is "to show" otherwise the data will be saved in _notFilteredNode with the node naming "..."
            
            TreeFolderItem parent = uiNode._parent;
            // the first node in path which we update
            // in other words if parent is a 'Collapsed' node or not displayed in view for any reason we should not implement
            // the code bellow because it will modify data directly not caring about what is visible to user and what isn't
            // so if parent is not visible in a view we don't change its length and quantity properties
            // numerating part is done and we just move folder/file into a temp node to be sorted as whole together with the rest 'not filtered out' items
            if (parent.IsNotFilteredNode)
            {
                // We should update:
                // "last node along path" (1) if not visible in view  - local node not fitted the filters,
                // "last node along path" (2) if     visible in view  - local node fitted the filters,
                // All the parents above until hit: 
                // (3) a node which don't pass filters not visible in UI (on each level above the node visible node not passing the filters collapeses in 1 node);
                // (4) a node which don't pass filters BUT is visible in UI
                // (5) a node which passes the filter and visible in view IF it is 'isUpdateTreeUI == false' in the method argument list

                TreeFolderItem child = uiNode;
                while (parent != null)
                {
                    // If node don't pass filters not visible in UI - pseudonode (1)
                    if (parent.IsNotFilteredNode)  
                    {
                        // While climbing through the grouped node of files and folders that fail
                        // the filters, both the passing and the non-passing totals of the finished
                        // folder count as plain totals, because everything inside that node is
                        // shown as one block.
                        parent._length += uiNode._length;
                        parent._length += uiNode._notFilteredLength;
                        parent._fileCount += uiNode._fileCount;
                        parent._fileCount += uiNode._notFilteredFileCount;
                        parent._allocated += uiNode._allocated;
                        parent._allocated += uiNode._notFilteredAllocated;
                        parent._directoryCount += uiNode._directoryCount;
                    }
                    else
                    {   // If node don't pass filters which ARE visible in UI - in decendants out of (4) - pseudonode (2)
                        // The first ancestor that is not a grouped node keeps the whole amount
                        // apart as non-passing. For example, 100 bytes passing plus 20 bytes not
                        // passing add 120 to _notFilteredLength and nothing to _length.
                        parent._notFilteredLength += uiNode._length;
                        parent._notFilteredLength += uiNode._notFilteredLength;
                        parent._notFilteredAllocated += uiNode._allocated;
                        parent._notFilteredAllocated += uiNode._notFilteredAllocated;
                        parent._notFilteredFileCount += uiNode._fileCount;
                        parent._notFilteredFileCount += uiNode._notFilteredFileCount;
                    }
                    // Length of filtered out files
                    if (parent.IsNotFilteredNode) 
                    {
                        parent._maxLength =  Math.Max(parent._maxLength, child._length + child._notFilteredLength);
                        parent._maxFileCount = Math.Max(parent._maxFileCount, child._fileCount + child._notFilteredFileCount);
                    }
                    else  if (child.IsNotFilteredNode /*child != this IS CATCHED BY THE PREVIOUS 'IF'*/  )
                    {
                        parent._maxLength = Math.Max(parent._maxLength, child._length);
                        parent._maxFileCount = Math.Max(parent._maxFileCount, child._fileCount);
                    }
                    else
                    {
                        // If not filtered out then shown length are also changed - (3)+(4) - the visible node which don't pass filters, (5) - filtered in visible node
                        parent._maxLength = Math.Max(parent._maxLength, child._length + child._notFilteredLength);
                        parent._maxFileCount = Math.Max(parent._maxFileCount, child._fileCount + child._notFilteredFileCount);
                        // Length of filtered files
                        parent._maxFilteredLength = Math.Max(parent._maxFilteredLength, child._length + child._notFilteredLength);
                        parent._maxFilteredFileCount = Math.Max(parent._maxFilteredFileCount, child._fileCount + child._notFilteredFileCount);
                    }
                    // Moving node in its collection for length sort (it is done only if its parent is not collapsed - i.e. it is visible in view)
                    if (parent._parent != null && parent._parent.IsNodeVisibleInListView())
                    {
                        _tree.MoveNodeInSiblingsForLengthSort(parent, isUpdateTreeUI);
                    }
                    child = parent;
                    parent = parent._parent;
                    
                }
            }
            else
            { 
                // If folder passes filters and visible in UI
                TreeFolderItem child = uiNode;
                while (parent != null)
                {
                    parent._length += uiNode._length;
                    parent._notFilteredLength += uiNode._notFilteredLength;
                    parent._fileCount += uiNode._fileCount;
                    parent._notFilteredFileCount += uiNode._notFilteredFileCount;
                    parent._allocated += uiNode._allocated;
                    parent._notFilteredAllocated += uiNode._notFilteredAllocated;
                    parent._directoryCount += uiNode._directoryCount;
                    // Length of filtered out files
                    parent._maxLength = Math.Max(parent._maxLength, child._length + child._notFilteredLength);
                    parent._maxFileCount = Math.Max(parent._maxFileCount, child._fileCount + child._notFilteredFileCount);
                    // If not filtered out then shown length are also changed
                    // Length of filtered files
                    parent._maxFilteredLength = Math.Max(parent._maxFilteredLength, child._length + child._notFilteredLength);
                    parent._maxFilteredFileCount = Math.Max(parent._maxFilteredFileCount, child._fileCount + child._notFilteredFileCount);
                    // Moving node in its collection for length sort (it is done only if its parent is not collapsed - i.e. it is visible in view)
                    if (parent._parent != null && parent._parent.IsNodeVisibleInListView())
                    {
                        _tree.MoveNodeInSiblingsForLengthSort(parent, isUpdateTreeUI);
                    }
                    child = parent;
                    parent = parent._parent;
                }
            }
            // Processing data of 'unfiltered out' nodes not displayed in view and removement of unused nodes

            // If the child is already removed from tree._Root Tree then we DONT NEED TO REMOVE ANYTHING VISUAL in ListView and Node.Control
            // - ControlHierarchy.cs, LengthList.cs, NameList.cs
            parent = uiNode._parent;
            // A folder that passes the filters but was first placed under a grouped node is moved
            // up to its real parent here. Its totals are then shifted from the non-passing
            // counters to the passing ones at each level.
            if (parent.IsNotFilteredNode && uiNode._isFiltered)
            {
                TreeFolderItem currentChild = uiNode;
                TreeFolderItem currentParent = parent._parent; // the first node to change
                TreeFolderItem currentChildFullySynced = null;

                // The loop runs only while the parent is a grouped node. When it stops, parent is
                // the first ordinary ancestor, and the loop after it carries on from that point.
                while (parent != null && parent.IsNotFilteredNode) // != null if filter by size is '0'
                {
                    List<TreeItem> collection = parent._childrenCollection;
                    // Remove node
                    if (isUpdateTreeUI && currentChild._parent.IsNodeVisibleInListView() && currentChild._parent.IsExpanded)
                    {
                        // The list view entry is removed before the item leaves the collection, so
                        // the view never holds an item that is missing from the model.
                        _tree.RemoveItemFromListView((TreeItem)currentChild);
                    }
                    collection.Remove(currentChild);
                    TreeFolderItem tempNode;
                    // A grouped node left empty is unlinked from its owner and _notFilteredNode is
                    // cleared, so the next file that fails the filters creates a new grouped node.
                    if (collection.Count == 0) 
                    {
                        if (isUpdateTreeUI && parent._parent != null && parent._parent.IsNodeVisibleInListView() && parent._parent.IsExpanded)
                        {
                            _tree.RemoveItemFromListView((TreeItem)parent);
                        }
                        currentParent._childrenCollection.Remove(parent);
                        currentParent._notFilteredNode = null;
                    }
                    else if (collection.Count > 0)
                    {
                        // During each update we increased the counters, now we are subtracting all counted (more prorerly would be keep counts but something could be already changed)
                        // because some not filtered (out) nodes could collapes to one or stayed unchanged
                        parent._length -= currentChild._length;
                        parent._length -= currentChild._notFilteredLength;
                        parent._fileCount -= currentChild._fileCount;
                        parent._fileCount -= currentChild._notFilteredFileCount;
                        parent._allocated -= currentChild._allocated;
                        parent._allocated -= currentChild._notFilteredAllocated;
                        parent._directoryCount -= currentChild._directoryCount;
                        parent._directoryCount--;

                        // The max length is found again only when the moved child held the current
                        // maximum. When nothing is left, it is set to zero instead of scanning an
                        // empty collection.
                        if (parent._length == 0) { parent._maxLength = 0; }
                        // Assumption! We rely on the fact that in folder child folders could be only with 'HasChildren == true'
                        // if a folder without files (but with folders) has 'HasChildren == false' then the 'max' would not be correct w/o workarounding
                        // Otherwise we would have to find max recalculating it on each folder change but it is a very heavy load.
                        else if (currentChild._length + currentChild._notFilteredLength == parent._maxLength) { parent._maxLength = collection.Max(item => item._length); }
                        // maxFile count is important when files prevail among folders
                        if (parent._fileCount == 0) { parent._maxFileCount = 0;}
                        else if (currentChild._fileCount + currentChild._notFilteredFileCount == parent._maxFileCount)
                        {
                            // Files are skipped when looking for the max file count, so only child
                            // folders take part in it.
                            var enumerator = collection.GetEnumerator();
                            long max = 0;
                            while (enumerator.MoveNext())
                            {
                                var item = enumerator.Current;
                                if (item is TreeFileItem) { continue; }
                                if (item is TreeFolderItem folder) 
                                {
                                    // If we got to file count = 'media maximum' we dont need to loop further
                                    if (folder._fileCount == parent._maxFileCount - 1) 
                                    {
                                        max = parent._maxFileCount - 1;
                                        break;
                                    } 
                                    max = Math.Max(max, folder._fileCount);
                                } 
                            }
                            parent._maxFileCount = max;
                        }
                        // Moving node in its collection for length sort (it is done only if its parent is not collapsed - i.e. it is visible in view)
                        if (parent._parent != null && parent._parent.IsNodeVisibleInListView())
                        {
                            _tree.MoveNodeInSiblingsForLengthSort(parent, isUpdateTreeUI);
                        }
                    }

                    // If the folder control is expanded
                    if (currentParent._isExpanded)
                    {
                        // When the parent is expanded, the child is inserted before the first
                        // sibling that the parent's current sort order ranks higher, so the shown
                        // order stays sorted. This needs CurrentComparer to be set whenever
                        // _isExpanded is true.
                        bool isInserted = false;
                        for (int i = 0; i < currentParent._childrenCollection.Count; i++)
                        {
                            if (currentParent.CurrentComparer.Compare(currentParent._childrenCollection[i], currentChild) > 0)
                            {
                                currentParent._childrenCollection.Insert(i, currentChild);
                                isInserted = true;
                                break;
                            }
                        }
                        // If item is not inserted it means it's a 'max item in collection' - we can insert folder/files but not a root collapse node (all parents along the path)
                        // So root is respected separately out of the loops
                        if (!isInserted) {currentParent._childrenCollection.Add(currentChild);}
                    }
                    else
                    {
                        currentParent._childrenCollection.Add(currentChild);
                    }
                    // Once a child that passes the filters sits directly in this folder, the
                    // folder itself counts as passing.
                    currentParent._isFiltered = true;
                    // The child's size moves from the non-passing bucket to the passing one. The
                    // sum of the two counters stays the same, so only the split changes.
                    currentParent._notFilteredLength -= currentChild._length;
                    currentParent._length += currentChild._length;
                    currentParent._notFilteredFileCount -= currentChild._fileCount;
                    currentParent._fileCount += currentChild._fileCount;
                    currentParent._notFilteredAllocated -= currentChild._allocated;
                    currentParent._allocated += currentChild._allocated;
                    currentParent._directoryCount += currentChild._directoryCount;
                    currentParent._directoryCount++;

                    currentParent._maxFilteredLength = Math.Max(currentParent._maxFilteredLength, currentChild._length + currentChild._notFilteredLength);
                    currentParent._maxFilteredFileCount = Math.Max(currentParent._maxFilteredFileCount, currentChild._fileCount + currentChild._notFilteredFileCount);
                    
                    tempNode = currentParent._notFilteredNode;
                    // _maxLength is rebuilt from the passing maximum and the size of the remaining
                    // grouped node, because the node that held the old maximum may have just been
                    // removed.
                    currentParent._maxLength = Math.Max(currentParent._maxFilteredLength, tempNode == null ? 0 : tempNode._length);
                    currentParent._maxFileCount = Math.Max(currentParent._maxFilteredFileCount, tempNode == null ? 0 : tempNode._fileCount);

                    // For 'last child processing'
                    currentChildFullySynced = currentChild;
                    // The parent link is changed before the list view insert, because the insert
                    // checks the visibility of the new parent.
                    currentChild._parent = currentParent;
                    if (isUpdateTreeUI && currentChild._parent != null && currentChild._parent.IsNodeVisibleInListView() && currentChild._parent.IsExpanded)
                    {
                        _tree.InsertItemToListView(currentChild);
                    }
                    
                    // To go to next 'parent of parent' after '_ParentSync'
                    parent = currentParent._parent;
                    currentChild = currentParent;
                    currentParent = parent != null ? parent._parent : null;
                }
                // last child with shifting data in sizes 
                TreeFolderItem lastChild = currentChildFullySynced;
                // Above the last grouped node, the ancestors only need the moved folder's totals
                // shifted from non-passing to passing. Their combined totals do not change.
                while (parent != null)
                {
                    parent._notFilteredLength -= currentChildFullySynced._length;
                    parent._length += currentChildFullySynced._length;
                    parent._notFilteredFileCount -= currentChildFullySynced._fileCount;
                    parent._fileCount += currentChildFullySynced._fileCount;
                    parent._notFilteredAllocated -= currentChildFullySynced._allocated;
                    parent._allocated += currentChildFullySynced._allocated;
                    parent._directoryCount += currentChildFullySynced._directoryCount;

                    parent._maxLength = Math.Max(parent._maxLength, lastChild._length + lastChild._notFilteredLength);
                    parent._maxFileCount = Math.Max(parent._maxFileCount, lastChild._fileCount + lastChild._notFilteredFileCount);

                    parent._maxFilteredLength = Math.Max(parent._maxFilteredLength, lastChild._length + lastChild._notFilteredLength);
                    parent._maxFilteredFileCount = Math.Max(parent._maxFilteredFileCount, lastChild._fileCount + lastChild._notFilteredFileCount);

                    if (parent._parent != null && parent._parent.IsNodeVisibleInListView())
                    {
                        _tree.MoveNodeInSiblingsForLengthSort(parent, isUpdateTreeUI);
                    }
                    lastChild = parent;
                    parent = parent._parent;
                }
            }
            // ***************************************
            // Sizes updated - now we are ready to recalculate sizes and percent in progress bars
            // In the treeview control updated nodes passed the filters will be moved with the purpose of maintaining descending sort order
            _tree.BuilderParameters.CurrentАccumulatedSize += uiNode._length + uiNode._notFilteredLength;
            _tree.BuilderParameters.CurrentАccumulatedFileCount += uiNode._fileCount + uiNode._notFilteredFileCount;
            if ((_tree.BuilderParameters.CurrentАccumulatedSize >= _tree.BuilderParameters.AccumulatedSizeForRecalculate * (recalculate ? 10 : 1)) || (_tree.BuilderParameters.CurrentАccumulatedFileCount >= _tree.BuilderParameters.AccumulatedFilesCountForRecalculate * (recalculate ? 10 : 1)))
            {
                _tree.BuilderParameters.CurrentАccumulatedSize = 0;
                _tree.BuilderParameters.CurrentАccumulatedFileCount = 0;
                // Call 'RecalculateSizeBar'
                // (1) Updating  ProgressBars with sizes of children in the root node to which the child belongs
                _tree.RecalculateSizeBar(this, isUpdateTreeUI);
                // (2) FileTypeListAndFilters is included in UI and added on its visibility
                _tree._ucCleanupView.ViewUpdateFileTypeListAndFilters(false);
            }
        }
        private void ResetFolderItemInfoForUpdate()
        {
            // The expanded state is kept across updates only when the builder parameters ask for
            // it.
            if (! _tree.BuilderParameters.KeepStateOfExpanding) { _isExpanded = false; }
            IsSynced = false; 
            _isChecked = false;
            _isFiltered = false;
            _length = 0;
            _allocated = 0;
            _fileCount = 0;
            _directoryCount = 0;
            _maxLength = 0;
            _maxFilteredLength = 0;
            _maxFileCount = 0;
            _maxFilteredFileCount = 0;
            _notFilteredLength = 0;
            _notFilteredAllocated = 0;
            _notFilteredFileCount = 0;
            CurrentComparer = null;
        }
        //****************************************************************************

        public void ResetForRescan()
        {
            // Unlike the update reset, this one drops every child and the grouped node, and marks
            // the folder as passing again until its contents are enumerated anew.
            _childrenCollection.Clear();
            _notFilteredNode = null; 
            _isExpanded = false;
            _isChecked = false;
            _isFiltered = true;
            _isSynced = false;  // this flag indicates is the folder completely enumerated and all its descendants constructed
            _isEnumerated = false;
            _length = 0; _allocated = 0; _fileCount = 0; _directoryCount = 0; _maxLength = 0; _maxFileCount = 0;
            _maxFilteredLength = 0; _maxFilteredFileCount = 0; _notFilteredLength = 0;  _notFilteredAllocated = 0;
            _notFilteredFileCount = 0; _exception = null;
        }
        //********************************************************************************************************

        public bool IsFileItemFiltered(TreeFileItem fileItem)
        {
            bool isFilteredOutByFileType = _tree.BuilderParameters.FilteredFileType == FileGroupType.All;
            bool isNoSizeFilters = (_tree.BuilderParameters.FilterBySize.min == 0 && _tree.BuilderParameters.FilterBySize.max == 0);
            bool isShowHiddenFiles = _tree.BuilderParameters.ShowHiddenFiles;
            bool isShowSystemFiles = _tree.BuilderParameters.ShowSystemFiles;
            bool isFilteredInByFileType = _tree.BuilderParameters.FilteredFileType == fileItem._fileType;
            // A size range with a maximum of 0 has no upper bound. For example, min 1000 and max 0
            // accepts every file of 1000 bytes or more.
            bool isNotHiddenBySizeFilterOut = !isNoSizeFilters && (fileItem._length >= _tree.BuilderParameters.FilterBySize.min && (_tree.BuilderParameters.FilterBySize.max == 0 || fileItem._length < _tree.BuilderParameters.FilterBySize.max));
            bool isFilteredInByHiddenFile = fileItem.IsHidden;
            bool isFilteredInBySystemFile = fileItem.IsSystem;
            bool isFilteredOutByName = _tree.BuilderParameters.FilterFileNameRegex == null || _tree.BuilderParameters.FilterFileNameRegex.IsMatch(fileItem._name);

            bool isNoModifiedDateFilter = _tree.BuilderParameters.FilterByModifiedDate == 0;
            // A date filter of 0 means no date filter. Otherwise only files modified at or after
            // the stored value pass.
            bool isHiddenByModifiedDate = !isNoModifiedDateFilter && (fileItem.ModifiedDate >= _tree.BuilderParameters.FilterByModifiedDate);
            // A file inside a hidden or system folder is treated like a hidden or system file
            // unless those are shown.
            bool isHiddenInHiddenFolder = false; if (!isShowHiddenFiles) { isHiddenInHiddenFolder = IsInHiddenParent; }
            bool isHiddenInSystemFolder = false; if (!isShowSystemFiles) { isHiddenInSystemFolder = IsInSystemParent; }
            var res = 
                ((isFilteredOutByFileType || (!isFilteredOutByFileType && isFilteredInByFileType)) &&
                (isNoSizeFilters || isNotHiddenBySizeFilterOut) && 
                (isShowHiddenFiles || (!isShowHiddenFiles && !isFilteredInByHiddenFile && !isHiddenInHiddenFolder)) && 
                (isShowSystemFiles || (!isShowSystemFiles && !isFilteredInBySystemFile && !isHiddenInSystemFolder))  && 
                 isFilteredOutByName && (isNoModifiedDateFilter || isHiddenByModifiedDate)  );
            return res;
        }

        /// <summary>
        /// A folder passes only when no file type, size, hidden, system or date filter is active
        /// and its name matches the name filter, if there is one.
        /// </summary>
        public bool IsFolderFiltered(TreeFolderItem folderItem)
        {
            bool isFilteredOutByFileType = _tree.BuilderParameters.FilteredFileType == FileGroupType.All;
            bool isNoSizeFilters = (_tree.BuilderParameters.FilterBySize.min == 0 && _tree.BuilderParameters.FilterBySize.max == 0);
            bool isShowHiddenFiles = _tree.BuilderParameters.ShowHiddenFiles;  
            bool isShowSystemFiles = _tree.BuilderParameters.ShowSystemFiles;
            bool isFilteredOutByName = _tree.BuilderParameters.FilterFileNameRegex == null || _tree.BuilderParameters.FilterFileNameRegex.IsMatch(folderItem._name);
            bool isNoModifiedDateFilter = _tree.BuilderParameters.FilterByModifiedDate == 0;
            return isFilteredOutByFileType && isNoSizeFilters && isShowHiddenFiles && isShowSystemFiles && isFilteredOutByName && isNoModifiedDateFilter;
        }
        //****************************************************************************

        public void DetectFileTypeAndUpdateFilteringStat(TreeFileItem fileItem, bool add = true, bool fileTypeDetected = false)
        {
            string fileExt;
            FileGroupType fileGroup;
            if (! fileTypeDetected)
            {
                // The extension is lower-cased and stripped of its dot, so it can be looked up in
                // each filter's extension set.
                fileExt = Path.GetExtension(fileItem.Path).TrimStart('.').ToLower();
                fileGroup = FileGroupType.All; // means the file doesn't belong to any group and we should look/compare file's Ext with all sets of Ext in FilterList
                if (String.IsNullOrEmpty(fileExt)) { fileGroup = FileGroupType.Unknown;}
            }
            else
            {
                fileGroup = fileItem._fileType;
                fileExt = string.Empty; // given type has been determined already and fileExt will not be used
            }
            
            
            foreach (CleanupFileTypeItem fileTypeFilter in _tree.FileTypeListAndFilters)
            {
                if (fileTypeFilter.Role == CleanupFileTypeItemRole.Type)
                {
                    // The All entry always counts every file's size.
                    if (fileTypeFilter.FileTypeValue == (int)FileGroupType.All)
                    {
                        // When add is false the same amount is taken away, so an update can undo
                        // an earlier count. The cast to ulong means the result wraps if more is
                        // taken away than was added.
                        if (add) { fileTypeFilter.FileSize += (ulong)fileItem._length; }
                        else { fileTypeFilter.FileSize -= (ulong)fileItem._length; }
                    }
                    else
                    {
                        if (!fileTypeDetected)
                        {
                            if (fileTypeFilter.FileTypeValue == (int)FileGroupType.Unknown)
                            {   // If a file doesn't have ext and it's the listfilter with ID == Unknown
                                if (fileGroup == FileGroupType.Unknown)
                                {
                                    if (add) { fileTypeFilter.FileSize += (ulong)fileItem._length; }
                                    else { fileTypeFilter.FileSize -= (ulong)fileItem._length;  }
                                    fileTypeDetected = true;
                                }
                                else if (fileGroup == FileGroupType.All)
                                {
                                    // A file with an extension that no filter listed before the
                                    // Unknown entry is counted as Unknown. Its type therefore
                                    // depends on the order of FileTypeListAndFilters.
                                    fileGroup = FileGroupType.Unknown;
                                    if (add) { fileTypeFilter.FileSize += (ulong)fileItem._length; }
                                    else { fileTypeFilter.FileSize -= (ulong)fileItem._length; }
                                    fileTypeDetected = true;
                                }
                            } // If a file has ext and it doesn't belongs to 'Unknown' group
                            else if (fileGroup != FileGroupType.Unknown && fileTypeFilter.FileExtensionsHash.Contains(fileExt))
                            {
                                fileGroup = fileTypeFilter.FileType;
                                if (add) { fileTypeFilter.FileSize += (ulong)fileItem._length; }
                                else { fileTypeFilter.FileSize -= (ulong)fileItem._length; }
                                fileTypeDetected = true;
                            }
                        }
                        else if (fileTypeFilter.FileTypeValue == (int)fileItem._fileType)
                        {
                            if (add) { fileTypeFilter.FileSize += (ulong)fileItem._length; }
                            else { fileTypeFilter.FileSize -= (ulong)fileItem._length; }
                        }
                    }
                }
                else if (fileTypeFilter.Role == CleanupFileTypeItemRole.SizeFilter)
                {
                    (long min, long max) rng = fileTypeFilter.FilterMinMaxValue;
                    if (fileItem._length >= rng.min && (rng.max == 0 || fileItem._length < rng.max))
                    {
                        if (add) { fileTypeFilter.FileSize += (ulong)fileItem._length; }
                        else { fileTypeFilter.FileSize -= (ulong)fileItem._length; }
                    }
                }
                else if (fileTypeFilter.Role == CleanupFileTypeItemRole.ModifiedDateFilter)
                {
                    // For the date filter, the lower date bound is stored in the max field of the
                    // range.
                    long minDate = fileTypeFilter.FilterMinMaxValue.max;
                    if (fileItem.ModifiedDate >= minDate)
                    {
                        if (add) { fileTypeFilter.FileSize += (ulong)fileItem._length; }
                        else { fileTypeFilter.FileSize -= (ulong)fileItem._length; }
                    }
                }
            }
            // The detected group is written back to the file only after all filters have been
            // checked, so IsFileItemFiltered sees the final type.
            if (fileItem._fileType != fileGroup) { fileItem._fileType = fileGroup; }           
        }
    }
}
