using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using DD.Cleanup.classes;
using DD.classes;

namespace DD.UserControls
{
	public partial class ucCleanupView : UserControl
	{
		/// <summary>
		/// Splices the flattened subtree of an expanded node into lvFileSystemTree. treeAsList[0]
		/// is the expanded root, already in the list; elements from index 1 on are its visible
		/// descendants in display order. Nothing happens when the list is null, empty or its root
		/// is not expanded.
		/// </summary>
		private void ViewExpandTreeAsList(List<TreeItem> treeAsList, Action expandAsListCallback = null, bool clearTree = false)
		{
			if (treeAsList == null || treeAsList.Count == 0 || !treeAsList[0].IsExpanded) return;

			// Завбсимо від поточного стану дерева реалізуємо похід з трьома різними способами
			TreeItem expandRootNode = treeAsList[0];
			// Отримуємо індекс вставки дочірніх елементів
			// Векторна оптимізація 08.05.2022
			int insert_index = lvFileSystemTree.Items.IndexOf(expandRootNode) + 1;
			// Отримуємо проміжок між кінцем вставки і кінцем ListViewItem_collection
			int sourceLvItemTotalCnt = lvFileSystemTree.Items.Count;
			// Number of rows after the insertion point, which must stay after the inserted
			// subtree.
			int gapHeadPartCnt = sourceLvItemTotalCnt - insert_index;
			// The root itself is not inserted, so one less than the list length.
			int insertTotalCnt = treeAsList.Count - 1;

			/* Визначаємо мінімальну кількисть ітерацій для кожного випадку
			 * Использована формула k >= 2m + n for m > n and k = n for m = n and k = n + 8E-05(n*m) for m < n
			 * Проверка матлаба y = [x (2*x) (x + 8e-05*(x*x))]; brandwidth(y)
			*/
			int timeCase1 = gapHeadPartCnt + insertTotalCnt + gapHeadPartCnt;
			// Whole-list rebuild cost: current rows before the gap plus inserted rows plus the
			// gap, which is always sourceLvItemTotalCnt + insertTotalCnt.
			int timeCase2 = sourceLvItemTotalCnt - gapHeadPartCnt + insertTotalCnt + gapHeadPartCnt;
			// Direct insert cost grows with inserted count times trailing rows, since each Insert
			// shifts everything after it. Example: 1000 inserts with 200000 trailing rows gives
			// 1000 + 16000 = 17000.
			int timeCase3 = insertTotalCnt + (int)((insertTotalCnt * 0.00008) * gapHeadPartCnt);
			// The strategy whose estimate equals this minimum is taken below; on ties the earlier
			// case wins.
			int minTime = Math.Min(timeCase1, Math.Min(timeCase2, timeCase3));
			bool showProgress = false;

			// Async lambda so the long loops can yield to the dispatcher. Invoke returns at the
			// first await, so the caller can continue before the splice ends.
			var d = new Action(async () =>
			{
				// Only estimated work above 50000 operations shows the waiting overlay; the yield
				// lets it render before the loops start.
				if (minTime > 50_000)
				{
					ViewSetWaitingStateWithOverlay(true);
					showProgress = true;
					await Dispatcher.Yield(DispatcherPriority.Background);
				}

				// When clearTree is set the list is emptied first, so the counts taken above
				// describe the old contents.
				if (clearTree) lvFileSystemTree.Items.Clear();

				// Виконуємо операції в укладанні дерева
				if (timeCase1 == minTime)
				{
					// Snapshot of the rows after the insertion point, taken before they are
					// removed so they can be re-added after the subtree.
					TreeItem[] trailingItems = lvFileSystemTree.Items.Cast<TreeItem>().Skip(sourceLvItemTotalCnt - gapHeadPartCnt).ToArray();
					// (2*timeCase1)-1 - загальна кількість операцій
					int totalOpersCnt = (sourceLvItemTotalCnt - 1) + treeAsList.Count + trailingItems.Count();
					float progressCurrent = 0f;
					float lastProgressReported = 0f;
					float progressIncrement = 100f / totalOpersCnt;
					// With more than 10000 operations the loops yield roughly every 7 percent;
					// otherwise cntForUiUpdate stays 0 and the loops never yield.
					int cntForUiUpdate = totalOpersCnt > 10000 ? (int)(totalOpersCnt * 0.07) : 0;

					int uiUpdateCnt = 0;
					// Removes from the end backwards so each RemoveAt shifts no remaining rows.
					for (int i = sourceLvItemTotalCnt - 1; i >= insert_index; i--)
					{
						lvFileSystemTree.Items.RemoveAt(i);

						// The post-increment makes the yield happen once every cntForUiUpdate + 1
						// items.
						if (cntForUiUpdate > 0 && uiUpdateCnt++ == cntForUiUpdate)
						{
							uiUpdateCnt = 0;
							await Dispatcher.Yield(DispatcherPriority.Background);
						}

						// Update progress
						if (showProgress)
						{
							progressCurrent += progressIncrement;
							// Progress is only recorded in steps larger than one percent.
							if (lastProgressReported + 1.0f < progressCurrent)
								lastProgressReported = progressCurrent;
						}
					}

					uiUpdateCnt = 0;
					// Добав. в колекцію все з дерева від імені index_start+1
					for (int i = 1; i < treeAsList.Count; i++)
					{
						lvFileSystemTree.Items.Add(treeAsList[i]);
						if (cntForUiUpdate > 0 && uiUpdateCnt++ == cntForUiUpdate)
						{
							uiUpdateCnt = 0;
							await Dispatcher.Yield(DispatcherPriority.Background);
						}

						// Update progress
						if (showProgress)
						{
							progressCurrent += progressIncrement;
							if (lastProgressReported + 1.0f < progressCurrent)
								lastProgressReported = progressCurrent;
						}
					}
					
					uiUpdateCnt = 0;
					foreach (TreeItem node in trailingItems)
					{
						lvFileSystemTree.Items.Add(node);
						if (cntForUiUpdate > 0 && uiUpdateCnt++ == cntForUiUpdate)
						{
							uiUpdateCnt = 0;
							await Dispatcher.Yield(DispatcherPriority.Background);
						}

						// Update progress
						if (showProgress)
						{
							progressCurrent += progressIncrement;
							if (lastProgressReported + 1.0f < progressCurrent)
								lastProgressReported = progressCurrent;
						}
					}
				}
				else if (timeCase2 == minTime)
				{
					// Проміжок розташовано в кінець сторони
					TreeItem[] preceding_items = lvFileSystemTree.Items.Cast<TreeItem>().Take(sourceLvItemTotalCnt - gapHeadPartCnt).ToArray();
					// Both slices are copied before clearing, because Clear would otherwise empty
					// the source they are read from.
					TreeItem[] trailingItems = lvFileSystemTree.Items.Cast<TreeItem>().Skip(sourceLvItemTotalCnt - gapHeadPartCnt).ToArray();

					// Skipped when clearTree already emptied the list.
					if (!clearTree) lvFileSystemTree.Items.Clear();

					// Реалізуємо метод переносу всіх елементів у дерево включаючи цільової елемент з розгортанням предків
					// (2*timeCase2)-1
					int totalOpers = preceding_items.Count() + treeAsList.Count + trailingItems.Count();
					float progressIncrement = 0f, lastProgressReported = 0f;
					// Here progressCurrent holds the per-step increment and progressIncrement the
					// running total, the reverse of the other branches.
					float progressCurrent = 100f / totalOpers;
					int cntForUiUpdate = totalOpers > 10_000 ? (int)(totalOpers * 0.07) : 0;

					// Переносимо тільки попередні цільового елемента
					int uiUpdateCnt = 0;
					foreach (TreeItem s in preceding_items)
					{
						lvFileSystemTree.Items.Add(s);
						if (cntForUiUpdate > 0 && uiUpdateCnt++ == cntForUiUpdate)
						{
							uiUpdateCnt = 0;
							await Dispatcher.Yield(DispatcherPriority.Background);
						}
						// Update progress
						if (showProgress)
						{
							progressIncrement += progressCurrent;
							if (lastProgressReported + 1.0f < progressIncrement)
								lastProgressReported = progressIncrement;
						}
					}

					// Переносимо всі елементи дерева
					uiUpdateCnt = 0;
					for (int i = 1; i < treeAsList.Count; i++)
					{
						lvFileSystemTree.Items.Add(treeAsList[i]);
						if (cntForUiUpdate > 0 && uiUpdateCnt++ == cntForUiUpdate)
						{
							uiUpdateCnt = 0;
							await Dispatcher.Yield(DispatcherPriority.Background);
						}

						// Update progress
						if (showProgress)
						{
							progressIncrement += progressCurrent;
							if (lastProgressReported + 1.0f < progressIncrement)
								lastProgressReported = progressIncrement;
						}
					}

					// Переносимо все що після цільового елемента
					uiUpdateCnt = 0;
					foreach (TreeItem s in trailingItems)
					{
						lvFileSystemTree.Items.Add(s);
						if (cntForUiUpdate > 0 && uiUpdateCnt++ == cntForUiUpdate)
						{
							uiUpdateCnt = 0;
							await Dispatcher.Yield(DispatcherPriority.Background);
						}
						// Update progress
						if (showProgress)
						{
							progressIncrement += progressCurrent;
							if (lastProgressReported + 1.0f < progressIncrement)
								lastProgressReported = progressIncrement;
						}
					}
				}
				else
				{
					// Проміжок розташовано посередині - 4*m + n
					// 2m - видалення збереження елементів для переносу
					// n - переміщення елементів дерево на проміжок
					// 2m - пермщення елементів проміжку, що булии забрані і збережені раніше
					int insertCnt = treeAsList.Count;
					float progressCurrent = 0f;
					float lastProgressReported = 0f;
					float progressIncrement = 100f / insertCnt;
					int cntForUiUpdate = insertCnt > 10_000 ? (int)(insertCnt * 0.07) : 0;

					// Переносимо ВСІ дочірні елементи на проміжок
					int uiUpdateCnt = 0;
					for (int i = 1; i < treeAsList.Count; i++)
					{
						// With no trailing rows, Add appends in order; otherwise each child goes
						// to the next slot after the previous one so the subtree keeps its order.
						if (gapHeadPartCnt == 0) lvFileSystemTree.Items.Add(treeAsList[i]);
						else lvFileSystemTree.Items.Insert(insert_index++, treeAsList[i]);

						if (cntForUiUpdate > 0 && uiUpdateCnt++ == cntForUiUpdate)
						{
							uiUpdateCnt = 0;
							await Dispatcher.Yield(DispatcherPriority.Background);
						}
						// Update progress
						if (showProgress)
						{
							progressCurrent += progressIncrement;
							if (lastProgressReported + 1.0f < progressCurrent)
								lastProgressReported = progressCurrent;
						}
					}
				}

				// Виконуємо операція розгортання дочірнього елемента - виконується в будь якому випадку (для первого ітема всегда true)
				if (expandAsListCallback != null) expandAsListCallback();

				// Empties the caller's list; the caller must not reuse it after this call.
				treeAsList.Clear();
				treeAsList = null;

				// Keeps the cached row count in step with the list after any of the three
				// strategies.
				_treeListViewItemsCount = lvFileSystemTree.Items.Count;
			});

			Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, d);

		}

		/// <summary>
		/// Removes one node's row, collapsing it first so its visible descendants are removed too.
		/// </summary>
		private void ViewRemoveListViewItem(object sender)
		{
			var d = new Action(() =>
			{
				TreeItem rootItem = sender as TreeItem;

				// Проверяем наличие в колекции, потому як вызов происходит рекурсиею
				if (lvFileSystemTree.Items.IndexOf(rootItem) != -1)
				{
					// Collapsing before removal takes the child rows out while the parent's index
					// is still valid.
					if (rootItem.IsExpanded)
						ViewCollapseFolderInHierarchy(rootItem);
					lvFileSystemTree.Items.Remove(rootItem);
					// The cached count only tracks the node's own row; collapsed children are
					// counted by the collapse path.
					_treeListViewItemsCount--;
				}
			});

			// Проверяем является ли делегат доступным
			if (lvFileSystemTree.Dispatcher.CheckAccess()) d();
			else Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, d);
		}

		/// <summary>
		/// Places a new folder row right after its previous sibling and that sibling's visible
		/// descendants, or before the next sibling when it is the first child.
		/// </summary>
		private void ViewInsertListViewItem(TreeFolderItem nodeToInsert)
		{
			var d = new Action(() =>
			{
				int index = -255;
				int insert_index = nodeToInsert._parent.ChildrenCollection.IndexOf(nodeToInsert);

				if (insert_index == 0)
				{
					// For a first child, the row of the second sibling is the insertion point;
					// with no siblings the row goes right after its parent's row.
					if (nodeToInsert._parent.ChildrenCollection.Count > 1)
						index = lvFileSystemTree.Items.IndexOf(nodeToInsert._parent.ChildrenCollection[1]);
					else
						index = lvFileSystemTree.Items.IndexOf(nodeToInsert._parent) + 1;
				}
				else
				{
					index = lvFileSystemTree.Items.IndexOf(nodeToInsert._parent.ChildrenCollection[insert_index - 1]);
					index++;

					// Skips rows deeper than the new node, which are the previous sibling's
					// expanded children, so the node lands after that subtree.
					while (index < lvFileSystemTree.Items.Count &&
						   (lvFileSystemTree.Items[index] as TreeItem).Level > nodeToInsert.Level)
						index++;
				}

				lvFileSystemTree.Items.Insert(index, nodeToInsert);
				_treeListViewItemsCount++;
			});

			// Проверяем является ли делегат доступным
			if (lvFileSystemTree.Dispatcher.CheckAccess()) d();
			else Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, d);
		}

		/// <summary>
		/// Moves an existing row to match its new position nodeIndex among its parent's children
		/// after a re-sort.
		/// </summary>
		private void ViewMoveListViewItem(object sender, TreeComparer curComparer, int nodeIndex)
		{
			var d = new Action(() =>
			{
				TreeItem nodeToMove = sender as TreeItem;

				// In descending order an expanded node's descendant rows are lifted out and
				// re-inserted after it, so the subtree moves as a block.
				if (curComparer.SortDirection == ListSortDirection.Descending)
				{
					if (nodeToMove.IsNotFilteredNode) return;

					List<TreeItem> childs = nodeToMove._parent.ChildrenCollection;
					int _currentIndex = nodeIndex;
					// node is first
					TreeItem nodeNextOrNull = null;
					TreeItem nodePrevious = null;

					// A node at index 0 is placed before its new next sibling; any other index is
					// placed after its new previous sibling.
					if (_currentIndex == 0 && childs.Count > 1)
					{
						nodeNextOrNull = childs[1];
					}
					else
					{
						nodePrevious = childs[_currentIndex - 1];
					}

					if (nodeNextOrNull != null)
					{
						int _index_old = lvFileSystemTree.Items.IndexOf(nodeToMove);

						if (_index_old == -1) return;

						int _index_new = lvFileSystemTree.Items.IndexOf(nodeNextOrNull);
						lvFileSystemTree.Items.RemoveAt(_index_old);

						// Removing a row before the target shifts the target up by one.
						if (_index_old < _index_new) _index_new--;

						bool _isExpanded = nodeToMove.IsExpanded;
						Queue<TreeItem> _trailingItems = null;

						if (_isExpanded)
						{
							_trailingItems = new Queue<TreeItem>();
							// Удаляем все ноды детей, так как при вставке, корень будет вставлен в развернутом виде
							// Удаляем до его следующего элемента того же уровня - 
							// т.к. иначе либо дерево нарушат элементы и вставка будет неверной или же будет ошибка
							while (_index_old < lvFileSystemTree.Items.Count)
							{
								TreeItem _item = lvFileSystemTree.Items[_index_old] as TreeItem;
								// Descendant rows end at the first row at or above the node's own level.
								if (_item.Level <= nodeToMove.Level) break;

								_trailingItems.Enqueue(_item);
								lvFileSystemTree.Items.RemoveAt(_index_old);
								// Each removed descendant before the target also shifts the target
								// up.
								if (_index_old < _index_new) _index_new--;
							}
						}

						lvFileSystemTree.Items.Insert(_index_new++, sender);
						// Прежде чем вставить в лист, мы должны получить все дочерние элементы и перед всеми ними отсортировать по алфавиту
						if (_isExpanded)
							foreach (TreeItem node in _trailingItems)
								lvFileSystemTree.Items.Insert(_index_new++, node);
					}
					else
					{
						// Action Remove node
						int _index_old = lvFileSystemTree.Items.IndexOf(nodeToMove);
						if (_index_old == -1) return;

						int _index_new = lvFileSystemTree.Items.IndexOf(nodePrevious) + 1;

						lvFileSystemTree.Items.RemoveAt(_index_old);

						if (_index_old < _index_new) _index_new--;

						bool _isNodeExpanded = nodeToMove.IsExpanded;
						Queue<TreeItem> _trailingItems = null;

						if (_isNodeExpanded)
						{
							_trailingItems = new Queue<TreeItem>();
							// Удаляем все ноды детей, так как при вставке, корень будет вставлен в развернутом виде
							while (_index_old < lvFileSystemTree.Items.Count)
							{
								TreeItem _item = lvFileSystemTree.Items[_index_old] as TreeItem;
								if (_item.Level <= nodeToMove.Level) break;

								_trailingItems.Enqueue(_item);
								lvFileSystemTree.Items.RemoveAt(_index_old);
								if (_index_old < _index_new) _index_new--;
							}
						}

						// Проверяем что предыдущая нода является видимой - развернута и родительские разверинуты
						if (nodePrevious.IsNodeVisibleInListView())
						{
							// Правило сортировки детей - все дети следуют за родителем
							// Мы должны определить место для node (ищем что либо ближе верхнему родителю) поиск
							while (_index_new < lvFileSystemTree.Items.Count &&
								   (lvFileSystemTree.Items[_index_new] as TreeItem).Level > nodePrevious.Level)
								_index_new++;
						}

						// The node was removed above, so it is always reinserted at the computed index.
						{
							lvFileSystemTree.Items.Insert(_index_new++, sender);
							// if we was trying to insert the parent with childs and we will meet any visible item after the parent
							// -  it should be displayed inside parent, if the parent was expanded
							//     to add children before such element with lvl of the parent
							if (_isNodeExpanded)
								foreach (TreeItem node in _trailingItems)
									lvFileSystemTree.Items.Insert(_index_new++, node);
						}
					}
				}
				else
				{
					// This branch moves only the node's own row; expanded children are not
					// carried.
					if (nodeToMove.IsNotFilteredNode) return;

					List<TreeItem> childs = nodeToMove._parent.ChildrenCollection;
					int _currentIndex = nodeIndex;
					// node is first
					TreeItem nodeNextOrNull = null;
					TreeItem nodePrevious = null;

					if (_currentIndex == 0 && childs.Count > 1)
					{
						nodeNextOrNull = childs[1];
					}
					else
					{
						nodePrevious = childs[_currentIndex - 1];
					}

					if (nodeNextOrNull != null)
					{
						int _index_old = lvFileSystemTree.Items.IndexOf(nodeToMove);
						if (_index_old == -1) return;

						int _index_new = lvFileSystemTree.Items.IndexOf(nodeNextOrNull);

						lvFileSystemTree.Items.RemoveAt(_index_old);
						if (_index_old < _index_new) _index_new--;

						lvFileSystemTree.Items.Insert(_index_new, sender);
					}
					else
					{
						int _index_old = lvFileSystemTree.Items.IndexOf(nodeToMove);
						if (_index_old == -1) return;

						int _index_new = lvFileSystemTree.Items.IndexOf(nodePrevious) + 1;

						// Nothing to do when the node already sits right after its previous
						// sibling.
						if (_index_new != _index_old)
						{
							lvFileSystemTree.Items.RemoveAt(_index_old);
							if (_index_old < _index_new) _index_new--;

							lvFileSystemTree.Items.Insert(_index_new, sender);
						}
					}
				}
			});


			if (lvFileSystemTree.Dispatcher.CheckAccess()) d();
			else Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, d);
		}

		/// <summary>
		/// Syncs the expander arrow of a node's row with its IsExpanded state; rows without a
		/// realised container are skipped.
		/// </summary>
		public void ViewUpdateItemExpander(TreeItem node)
		{
			Action d = () =>
			{
				DependencyObject viewContainer = lvFileSystemTree.ItemContainerGenerator.ContainerFromItem(node);

				if (viewContainer != null)
				{
					
					// Set expander state
					FrameworkElement wrappedNode = ucBreadCrumbs.TryFindChild<Grid>(viewContainer as ListViewItem, String.Empty);
					ToggleButton expander = ucBreadCrumbs.TryFindChild<ToggleButton>(wrappedNode, "Expander");
					// Tag drives the expander look in the template for first-level rows.
					expander.Tag = node.IsExpanded; // Костыль для првильного отображения первого уровня, т.к. он составной

					if (node.IsExpanded)
					{
						// Storyboard start is wrapped because the container may be unloaded at
						// this point; failures are ignored.
						try
						{
							(expander.Resources["sbExpanderArrow_Expand"] as Storyboard).Begin(expander);
						}
						// When collapse, unloaded component, so it can has highlight animation
						catch { }
					}
					else
					{
						try
						{
							(expander.Resources["sbExpanderArrow_Collapse"] as Storyboard).Begin(expander);
						}
						// When expand, unloaded component, so it can has highlight animation
						catch { }
					}
				}
			};


			if (lvFileSystemTree.Dispatcher.CheckAccess()) d();
			else  Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, d);
		}

		/// <summary>
		/// Builds the breadcrumb from the disk root to the target folder and shrinks or hides parts
		/// to fit the list width.
		/// </summary>
		private void ViewSetTargetPath()
		{
			var d = new Action(() =>
			{
				if (_nodesTree == null || _nodesTree.Target == null) return;
				// A Tag of 1 on the first container marks a build already in progress, which stops
				// re-entry from layout updates.
				if (lstbxPathToTarget.Items.Count > 0 &&
					(int)(lstbxPathToTarget.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem).Tag == 1) return;

				List<TreeFolderItem> target_path = new();
				TreeFolderItem parent = _nodesTree.Target;

				while (parent != null)
				{
					target_path.Add(parent);
					parent = parent._parent;
				}

				double _width = lstbxPathToTarget.ActualWidth - SystemParameters.VerticalScrollBarWidth;
				string _targetDriveLetter = Path.GetPathRoot(_nodesTree.Target.Path);

				// Detached while items are rebuilt so clearing and inserting raise no selection
				// handling.
				lstbxPathToTarget.SelectionChanged -= View_LstbxPathToTarget_SelectionChanged;
				lstbxPathToTarget.Items.Clear();

				bool isTarget = true;
				ImageSource folderIcon = IconReader.GetFolderIcon(IconReader.IconSize.Small, IconReader.FolderType.Closed, false).Icon2ImageSource();
				// Get info about the file
				ImageSource defautIcon = IconReader.GetPathIcon(_targetDriveLetter).Icon2ImageSource();

				// Add to begining
				foreach (TreeFolderItem item in target_path)
				{
					// Each part is inserted at index 0, so the walk from target up to root ends
					// with the root first; the first inserted part is the target.
					if (!item.IsNotFilteredNode)
					{
						// Only the part without a parent gets the drive icon; the others get the
						// folder icon.
						var listItem = new { Name = item._name, Icon = item._parent != null ? folderIcon : defautIcon, Item = item, IsTarget = isTarget };
						lstbxPathToTarget.Items.Insert(0, listItem);
						isTarget = false;
					}
				}

				Queue<TextBlock> middleItems = new Queue<TextBlock>();
				TextBlock firsItem = null;
				ListBoxItem _item = lstbxPathToTarget.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem;
				// Tag 1 is set while UpdateLayout measures the items, blocking re-entry, then
				// cleared.
				_item.Tag = 1;
				_item.UpdateLayout();
				_item.Tag = 0;

				double[] itemWidths = new double[lstbxPathToTarget.Items.Count];

				for (int i = 0; i < lstbxPathToTarget.Items.Count; i++)
				{
					ListBoxItem item = lstbxPathToTarget.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;

					StackPanel wrappedContent = ucBreadCrumbs.TryFindChild<StackPanel>(item, String.Empty);
					TextBlock itemnName = ucBreadCrumbs.TryFindChild<TextBlock>(item, "txtName");

					itemWidths[i] = item.ActualWidth;
					// The natural text width is saved in Tag before any shrinking.
					itemnName.Tag = itemnName.ActualWidth;

					// Реализация обработки всех элементов
					// First
					if (i == 0)
					{
						firsItem = itemnName;
						// The first part may shrink to 40 but no further.
						if (itemnName.ActualWidth > 40) itemnName.MinWidth = 40;
					}
					// Middle
					else if (i > 0 && i < lstbxPathToTarget.Items.Count - 1)
					{
						middleItems.Enqueue(itemnName);
					}
				}

				double _realWidth = itemWidths.Sum(i => { return i; });

				// Если ширина всех элементов превышает доступную ширину и кол-во элементов > 2
				if (_realWidth > _width && lstbxPathToTarget.Items.Count > 2)
				{
					double over_width = _realWidth - _width;

					// Сначала пытаемся обработать отметки между первым и последним
					// Если же они вызвали обработку last - то задаем приоритет
					while (middleItems.Count > 0 && over_width > 0)
					{
						var removedItem = middleItems.Dequeue();
						if (over_width < removedItem.ActualWidth)
						{
							removedItem.MinWidth = removedItem.Width = (removedItem.ActualWidth - over_width);
							over_width = 0;
							break;
						}
						else
						{
							over_width -= removedItem.ActualWidth;

							removedItem.MinWidth = removedItem.Width = 0;
						}
					}

					// Надо провести спарк между двух процессов
					if (over_width > 0 && firsItem.MinWidth > 0)
					{
						// Вычисляем оставшееся пространтсво
						double available_space = firsItem.ActualWidth - firsItem.MinWidth;
						// проверяем сможем ли мы уменьшить на оставшуюся величину
						if (over_width > available_space)
						{
							over_width -= available_space;
							// Делаем так, чтобы first partly hidden
							firsItem.Width = firsItem.MinWidth;
						}
						else
						{
							// Отнимаем последнее из возможного
							firsItem.MinWidth = firsItem.Width = firsItem.ActualWidth - (over_width);
							over_width = 0;
						}
					}

					// Обработка триггер элемента
					// Drive icon
					if (over_width > 0)
					{
						var item = new { Name = string.Empty, Icon = "../Resources/1-start/driveOptionsHoverIcon-200pct.png", Item = string.Empty, IsTarget = true };
						lstbxPathToTarget.Items.Insert(1, item);

						itemWidths = new double[lstbxPathToTarget.Items.Count];
						for (int i = 0; i < itemWidths.Length; i++)
						{
							ListBoxItem _lastItem = lstbxPathToTarget.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
							_lastItem.UpdateLayout();

							itemWidths[i] = _lastItem.ActualWidth;
						}
						_realWidth = itemWidths.Sum();

						// Снова проверяем, если не хватает места, удаляем элементы, которые ближе к Last Location
						over_width = _realWidth - _width;

						int i1 = 2;
						while (lstbxPathToTarget.Items.Count > 3)
						{
							over_width -= itemWidths[i1++];

							lstbxPathToTarget.Items.RemoveAt(2);

							if (over_width <= 0) break;
						}
					}
				}

				// Reattached only after the build is finished.
				lstbxPathToTarget.SelectionChanged += View_LstbxPathToTarget_SelectionChanged;
			});

			if (lvFileSystemTree.Dispatcher.CheckAccess()) d();
			else Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, d);
		}
	}
}
