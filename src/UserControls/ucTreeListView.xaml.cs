/*
 * Hosts a tree-style file list (lvFileList, laid out by gvFileList) that shows file-system objects
 * under RootNode, which defaults to the session's structured files. ReloadData and MarkChanged
 * rebuild or reset the rows and wrap the rebuild in SaveSelectedState and RestoreSelectedState.
 * Those two methods share selectedItem and selectedPath, so the selection survives the rebuild. A
 * header checkbox mirrors RootNode.Mark, and clicking it writes the mark back to the root. Sorting
 * is read from the view model, which is cached from DataContext, and the host is told about
 * previews, column changes and selection through public delegates and an event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Linq;
using DD.Views;
using DD.classes;
using DDCore;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using DD.ViewModels;
using DD.Commands;

namespace DD.UserControls {
	/// <inheritdoc cref="System.Windows.Controls.ListView" />
	public partial class ucTreeListView : BaseView
  {

    public System.EventHandler OnSortChanged;
    /// <summary>
    /// Invoked with two kinds of sender: the selected node's Tag from ShowPreview, and the row's
    /// ListViewItem from imgPreview_Click, so handlers must accept both.
    /// </summary>
    public System.EventHandler OnShowPreview;
    /// <summary>
    /// Invoked with null sender and args when the item selected before a reload is no longer found
    /// in the rebuilt tree.
    /// </summary>
    public System.EventHandler OnResetPreview;
    /// <summary>
    /// Invoked with this control as sender each time a column-resize thumb drag completes.
    /// </summary>
    public System.EventHandler OnColumnChanged;

    /// <summary>
    /// Filled on the first ViewModel read and never cleared, so a later DataContext change is not
    /// picked up.
    /// </summary>
    StorageResultViewModel _viewModel;
    #region ReadOnlyModeProperty 
    /// <summary>
    /// Bindings set the value without the CLR setter, so only code that assigns ReadOnlyMode
    /// directly also raises OnPropertyChanged.
    /// </summary>
    public static DependencyProperty ReadOnlyModeProperty =
      DependencyProperty.Register("ReadOnlyMode", typeof(bool), typeof(ucTreeListView),
      new PropertyMetadata(OnReadOnlyModeChanged));

    public bool ReadOnlyMode
    {
      get { return (bool)GetValue(ReadOnlyModeProperty); }
      set
      {
        SetValue(ReadOnlyModeProperty, value);
        OnPropertyChanged("ReadOnlyMode");
      }
    }

    private static void OnReadOnlyModeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
    {
      ucTreeListView uc = (ucTreeListView)obj;
      bool bVal = (bool)e.NewValue;
      // The comparison must run before the assignment below; after it, the two values would always
      // match and ReadOnlyModeChanged would never run.
      if (bVal != uc.lvFileList.ReadOnlyMode)
      {
        uc.ReadOnlyModeChanged();
      }
      uc.lvFileList.ReadOnlyMode = bVal;

    }

    #endregion
    private StorageResultViewModel ViewModel
    {
      get
      {
        // A null DataContext leaves the cache null, so the cast is retried on the next read; a
        // DataContext of another type throws InvalidCastException.
        if (_viewModel == null)
        {
          _viewModel = ((StorageResultViewModel)DataContext);
        }
        return _viewModel;
      }
    }
    public void ReadOnlyModeChanged()
    {
      if (this.ContextMenu != null && this.ContextMenu.IsOpen)
      {
        this.ContextMenu.IsOpen = false;
      }
      this.prevSelected = null;
    }

    #region properties

    public bool PlainFiles { get; set; } = false;
    /// <summary>
    /// Passed to the FileItemModel that ReloadData builds.
    /// </summary>
    public bool isNeedSort { get; set; } = false;
    public bool isFirstSelect { get; set; }
    public bool isFirstResize { get; set; }
    public bool isFirstExpand { get; set; }
    public bool isFirstShowResults { get; set; }
    /// <summary>
    /// When true, lvFileList_SizeChanged skips the column-resizing logic.
    /// </summary>
    public bool NoResizeColums { get; set; }
    /// <summary>
    /// Корневой каталог
    /// </summary>
    public AbstractFSObject RootFolder
    {
      // Queried from the session every time and not cached here, unlike RootNode.
      get { return SessionManager.shared.structuredFiles(); }
    }
    AbstractFSObject _rootNode;
    /// <summary>
    /// Текущий корневой каталог, те может быть изменен, те отличается от RootFolder
    /// </summary>
    public AbstractFSObject RootNode
    {
      get
      {
        // Assigning null to RootNode makes the next read fall back to RootFolder again.
        if (_rootNode == null) _rootNode = RootFolder; 
        return _rootNode;
      }
      set
      {
        _rootNode = value;
        if (value != null) {
           UpdateHeaderCheckBoxState();
        }
     }
    }

    double vOffset { get; set; } 
    /// <summary>
    /// Обновление данных в списке - для обновления вида
    /// </summary> 
    public void ReloadData()
    {
      // Order matters: keep the scroll offset and selection, replace the model, rebuild the tree,
      // then restore both, because the node lookup searches the rebuilt lvFileList.Root.
      if (lvFileList.scrollViewer != null)
        vOffset = lvFileList.scrollViewer.VerticalOffset;
      SaveSelectedState();
      lvFileList.Model = new FileItemModel(RootNode, isNeedSort);
      lvFileList.ReloadTree();
      if (lvFileList.scrollViewer != null)
      {
        lvFileList.scrollViewer.ScrollToVerticalOffset(vOffset);
      }
      RestoreSelectedState();
    }
    
     void CompleteCreatingNodes()
    {
    }

    #endregion

    public void SaveSelectedState()
    {
      // Cleared first so that an empty selection leaves nothing to restore; selectedPath keeps its
      // old value, but RestoreSelectedState is gated on selectedItem alone.
      selectedItem = null;
      if (lvFileList.SelectedItem == null) return;
      // Expects the selected item to be a TreeNode whose Tag is an AbstractFSObject; otherwise the
      // cast throws.
      var aObject = (AbstractFSObject)((TreeNode)lvFileList.SelectedItem).Tag;
      selectedItem = aObject;
      selectedPath = aObject.fileName;
    }
    string selectedPath = "";
    /// <summary>
    /// Если селек уже был попробовать вернуться к нему в обновленом дереве (если его нет то ничего)
    /// </summary>
     public void RestoreSelectedState()
    {
      if (selectedItem == null) return;  
      // Searches from the new root using both the saved path and the saved object.
      TreeNode node = lvFileList.FindFSNode(  lvFileList.Root, selectedPath, selectedItem);
      if ((node == null)) { 
        OnResetPreview?.Invoke(null, null);
        return;  
      }
      lvFileList.SelectedItem = node;
      lvFileList.PendingFocusNode = node;  // попросить скрол просмотра прокручиваться к этому узлу после обновления всего представления
    }


    private AbstractFSObject selectedItem;
          public ucTreeListView()
    {
      InitializeComponent();
      // Passing true receives thumb drag events even after column headers have marked them
      // handled.
      lvFileList.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(Thumb_DragDelta), true);
      lvFileList.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(Thumb_DragCompletedEvent), true);

			isFirstSelect = false;
			isFirstExpand = false;
			isFirstShowResults = false;
      lvFileList.OnExpandNode += OnExpandNode;
			isFirstResize = true;
		}

    #region events 
 
    private void Gripper_MouseDoubleClick(object sender, RoutedEventArgs e)
    {
      Console.WriteLine("Gripper_MouseDoubleClick");
      object aOrSource = e.OriginalSource;
      // Marking the event handled keeps the gripper double-click from reaching other handlers
      // further up.
      e.Handled = true;
    }
    private void ShowPreview()
    {
      OnShowPreview?.Invoke(lvFileList.SelectedNode?.Tag, EventArgs.Empty);
    }

    /// <summary>
    /// Найти и перейти к указанному узлу
    /// </summary>
    /// <param name="path"></param>
    public void GoToNode(String path)
    {
      // Only when the path is found: the top-level nodes are collapsed, expandedPath is replaced
      // with this single path, the tree is rebuilt, and the node is selected and scrolled to;
      // otherwise nothing changes.
      var node = lvFileList.FindFSNode(lvFileList.Root,   path, null);
      if (node != null)
      {
        foreach (TreeNode child in lvFileList.Root.Children)
        {
          lvFileList.SetIsExpanded(child, false);
        }
        lvFileList.expandedPath.Clear();
        lvFileList.expandedPath.Add(path);
        lvFileList.ReloadTree();
        lvFileList.SelectedItem = node;
        lvFileList.PendingFocusNode = node;
      }
    } 

    private void OnExpandNode(object sender, System.EventArgs e)
    {
      var t = lvFileList.IsVisible;
    }

			private void ChkHeader_Click(object sender, RoutedEventArgs e)
			{
        if (RootNode == null)
        {
          return;
        }
        // A checked box gives marked; unchecked or indeterminate (false or null) gives none.
        FSObjectMark newState = (((CheckBox)sender).IsChecked == true ? FSObjectMark.marked : FSObjectMark.none);
        RootNode.mark = newState;
			}

    public CheckBox chkAllHeader;
    private void chkHeader_Loaded(object sender, RoutedEventArgs e)
    {
      try
      {
        // The checkbox lives in a header template, so a reference is kept here for later
        // refreshes; any exception while syncing it is swallowed.
        chkAllHeader = (CheckBox)sender;
        if (RootNode != null)
        {
          chkAllHeader.IsChecked = RootNode.Mark;
        }
      }
      catch
      {
      }
    }

    public void UpdateHeaderCheckBoxState()
    {
      // Does nothing until chkHeader_Loaded has stored the header checkbox.
      if (chkAllHeader == null)
      {
        return;
      }
      try
      {
        chkAllHeader.IsChecked = RootNode.Mark;
      }
      catch
      {
      }
    }

    public void SetCurrentSort()
    {
      FolderObjectSort fsort = ViewModel.Sort;
      // A true SortDirection in the view model means ascending.
      ListSortDirection direct = (ViewModel.SortDirection ? ListSortDirection.Ascending : ListSortDirection.Descending);
      SetCurrentSort(fsort, direct);
    }

    public void SetCurrentSort(FolderObjectSort sort, ListSortDirection direct)
    {
      // Sort values above UserPreferences.SortCount are folded back by subtracting it. With
      // SortCount 5, sort 7 gives column index 2 and sort 3 stays 3; a value equal to SortCount is
      // not folded.
      var isort = ((int)sort > UserPreferences.SortCount ? (int)sort - UserPreferences.SortCount : (int)sort);
      lvFileList.SortDirection = direct;
      lvFileList.SetSort(gvFileList, isort);
    }

    private void GridViewColumnHeader_Click(object sender, RoutedEventArgs e)
    {
      GridViewColumnHeader gvHeader = e.OriginalSource as GridViewColumnHeader;
      if (gvHeader == null) return;
      // Saves the value returned by the list's own header-click handling under "LastSort" before
      // the main sort command runs.
      RegistryHelper.SaveIntValue(lvFileList.GridViewColumnHeaderClick(gvHeader), "LastSort");
      Global.Instance.MainCommand.Execute(MainCommands.cmdSort);
    }
    private void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      // Runs the size-change logic once on load with null args so the columns are laid out before
      // any real resize.
      lvFileList_SizeChanged(lvFileList, null);
    }


    /// <summary>
    /// Нужно для отлавливания изменений размеров колонок при их тяне курсором -- вызывается не из тимбсов колонок
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void Thumb_DragDelta(object sender, RoutedEventArgs e)
    {
      lvFileList.Thumb_DragDelta(sender, e, ColumnSize);
    }
    private void Thumb_DragCompletedEvent(object sender, RoutedEventArgs e)
    {
      OnColumnChanged.Invoke(this, e);
    }

    bool showChances;
    public bool ShowChances
    {
      get { return this.showChances;}

      set
      {
        this.showChances = value;
        if (!showChances)
        {
          // ActualWidth is read while the chance column is still present, and its width is added
          // to the column at index 1, so the total column width is kept.
          if (gvFileList.Columns.Contains(ColumnChance))
          {
             gvFileList.Columns[1].Width += ColumnChance.ActualWidth;
            gvFileList.Columns.Remove(ColumnChance);
          }
        }
        else
        {
          if (!gvFileList.Columns.Contains(ColumnChance))
          {
            // Re-inserted at index 2 with a fixed width of 130; if the column is already shown,
            // nothing changes.
            gvFileList.Columns.Insert(2, ColumnChance);
            ColumnChance.Width = 130;
          }
        }
    }
  }

		private void lvFileList_Loaded(object sender, RoutedEventArgs e)
		{
			// Applies the view model's sort once the list exists, since SetSort needs gvFileList.
			SetCurrentSort();
		}

		private void lvFileList_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
      var ap = System.Windows.Input.Mouse.GetPosition(sender as System.Windows.Controls.ListView);
      var gv = (sender as ListView).View as GridView;
      // Double-clicks inside the first column's width are left to the list, and only clicks to its
      // right are handled here.
      if (ap.X > gv.Columns[0].ActualWidth )
      {
        FrameworkElement r = (FrameworkElement) e.OriginalSource;
        DependencyObject p = VisualTreeHelper.GetParent((DependencyObject)e.OriginalSource);
        // Ignores clicks whose visual parent is neither a TreeListItem nor a Grid, and clicks on
        // the ScrollViewer itself, so only row content reacts.
        if (p != null && ((p.GetType() != typeof(TreeListItem) && p.GetType() != typeof(System.Windows.Controls.Grid))))  return;

        if (r is System.Windows.Controls.ScrollViewer)
        {
					return;
				}
       
        var listView = (TreeList)sender;
        e.Handled = true;
        var node = listView.SelectedNode;
        if (node == null) return;
  
        // A leaf shows its preview, and an expandable node toggles its expansion instead.
        if (!node.IsExpandable)    { 
          ShowPreview();
				}
				else
        {
          listView.SetIsExpanded(node, !node.IsExpanded);
        } 
			}
		}

    public event EventHandler OnFileListSelectionChanged;

    private void lvFileList_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Selection changes are not forwarded while the list is hidden.
      if (!lvFileList.IsVisible) return;
      if (OnFileListSelectionChanged != null) OnFileListSelectionChanged(sender, System.EventArgs.Empty);
		}

    private void lvFileList_SizeChanged(object sender, SizeChangedEventArgs e)
    {
      if (NoResizeColums) return;
      lvFileList.OnSizeChanged(sender, e, gvFileList);
    }

    /// <summary>
    /// Сбросить  состовпление выбранной ноды при скрытии/отображении панели просмотра
    /// </summary>
    public void ResetPreviewItem()
    {
      prevSelected = null;
    }
    public TreeNode prevSelected { get; set; }

        private void imgPreview_Click(object sender, RoutedEventArgs e)
		{
			var o = sender as Button;
			// Resolves the row that contains the clicked button, and that container becomes the
			// sender of OnShowPreview.
			var rr = (ListViewItem)lvFileList.ContainerFromElement(o);
      OnShowPreview?.Invoke(rr, e);
    }

    /// <summary>
    /// Отобразить hex вариант выбранного файла
    /// </summary>
    private void imgHexview_Click(object sender, RoutedEventArgs e)
    {
      var o = sender as Button;
      var c = (ListViewItem)lvFileList.ContainerFromElement(o);
      // Selects the clicked row before the view model's hex action runs.
      c.IsSelected = true;
      ViewModel.ShowHexAction(sender, new System.ComponentModel.HandledEventArgs());
    }

    private void GridViewColumnHeader_PreviewMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      // Prevent column resizing
      e.Handled = true;
    }

    private void GridViewColumnHeader_SizeChanged(object sender, SizeChangedEventArgs e)
    {
    }

    private void gvFileList_MouseDoubleClick(object sender, RoutedEventArgs e)
    {
      Console.WriteLine("gvFileList_MouseDoubleClick");
    }

    private void gvFileList_PreviewCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
    {
    }

		private void Exp_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
      var btnExpander = sender as RowExpander;
      // Holding Left Alt while pressing the expander of a collapsed node expands its whole
      // subtree; the event is not marked handled, so the normal expander press still follows.
      if (Keyboard.IsKeyDown(Key.LeftAlt))
      {
        var node = (TreeNode)btnExpander.Tag;
        if (node.IsExpanded) return;
				lvFileList.ExpandAllNodes(node);
			}
		}

    /// <summary>
    /// Обновить состояние Mark для выбранных  объектов
    /// </summary>
    public void MarkChanged()
    {
      // Refreshes the header checkbox, then keeps the selection across the row reset so that it
      // can be found again in the reset rows.
      if (chkAllHeader != null && RootNode != null)
      {
        chkAllHeader.IsChecked = RootNode.Mark;  
      }
      SaveSelectedState();
      lvFileList.Rows.OnReset();
      RestoreSelectedState();
		}
    #endregion
  }
}
