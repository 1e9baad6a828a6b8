/*
 * Turns a path string into a row of breadcrumb items in the list box. Setting SelectedItem, or
 * resizing the control, calls BuildFullPath. BuildFullPath splits the path, adds one anonymous
 * item per segment and then calls UpdateItemsWidth, which narrows or drops middle crumbs so the
 * row fits the available width. Picking a crumb writes its path back into SelectedItem, which
 * rebuilds the row, and then raises OnBreadCrumbClicked. The mouse handlers animate a shrunk
 * crumb's name between its stored natural width and its MinWidth.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DD.classes;

namespace DD.UserControls {
    public partial class ucBreadCrumbs : UserControl {
        /// <summary>
        /// Raised after a crumb is picked; the sender argument is the new SelectedItem path string,
        /// not this control.
        /// </summary>
        public event EventHandler? OnBreadCrumbClicked;
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            nameof(SelectedItem),
            typeof(string),
            typeof(ucBreadCrumbs),
            new PropertyMetadata((string?)null, OnSelectedItemChanged));

        /// <summary>
        /// When set, items also carry a FullPath and are selected by it, and crumbs at or above
        /// this root are disabled.
        /// </summary>
        public string? RootPath { get; set; }
        public string? RootFolderTitle { get; set; }
        public ImageSource? RootFolderIcon { get; set; }
        public ucBreadCrumbs() {
            InitializeComponent();
            this.RootFolderTitle = null;
            this.SizeChanged += UserControl_SizeChanged;
        }

        public string? SelectedItem {
            get => (string)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>
        /// Every change of the property's value rebuilds the whole crumb list from the new path.
        /// </summary>
        public static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((ucBreadCrumbs)d).BuildFullPath(e.NewValue as string);
        }

        private void BuildFullPath(string? path) {
            if (path == null) return;

            // Detached while the items are rebuilt so that clearing and refilling the list cannot
            // reach the selection handler and overwrite SelectedItem; it is reattached at the end.
            this.lbBreadCrumbs.SelectionChanged -= lbBreadCrumbs_SelectionChanged;

            this.lbBreadCrumbs.Items.Clear();

            // Both callers pass the current value, and SetValue with an equal value raises no
            // change callback, so this does not recurse.
            this.SelectedItem = path;

            string[] pathdirs = path.Split(Path.DirectorySeparatorChar);
            // A trailing separator leaves an empty last segment, e.g. "C:\Data\" splits to "C:",
            // "Data", "" and is trimmed to two segments.
            if (pathdirs.Count() > 1 && pathdirs[pathdirs.Count() - 1].Length == 0)
                pathdirs = pathdirs.Take(pathdirs.Count() - 1).ToArray();

            string[]? rootPathDirs = null;
            if (RootPath != null) {
                // UNC paths split with leading empty segments, e.g. "\\srv\share" gives "", "",
                // "srv", "share"; these are dropped here and the prefix is restored further down.
                pathdirs = FixNetDirs(pathdirs);
                rootPathDirs = RootPath.Split(Path.DirectorySeparatorChar);
                if (rootPathDirs.Count() > 1 && rootPathDirs[rootPathDirs.Count() - 1].Length == 0)
                    rootPathDirs = rootPathDirs.Take(rootPathDirs.Count() - 1).ToArray();
                rootPathDirs = FixNetDirs(rootPathDirs);
            }

            string localPath = "";
            string fullPath = "";
            for (int i = 0; i < pathdirs.Count(); i++) {
                var icon = IconReader.GetFolderIcon(IconReader.IconSize.Small,
                                                    IconReader.FolderType.Open, false).Icon2ImageSource();

                var title = pathdirs[i];
                if (i == 0) {
                    if (rootPathDirs != null && title.Length == 0 && rootPathDirs.Count() != 0)
                        title = rootPathDirs[i];
                    // Segment zero seeds fullPath with, for example, "C:\"; localPath starts as a
                    // lone separator. The shown title is replaced by RootFolderTitle, or
                    // "Recovered" when that is null.
                    fullPath = title + Path.DirectorySeparatorChar;
                    localPath = Path.DirectorySeparatorChar.ToString();
                    title = RootFolderTitle != null ? RootFolderTitle : "Recovered";
                    if (RootFolderIcon != null) icon = RootFolderIcon;
                }
                else {
                    fullPath += title + Path.DirectorySeparatorChar;
                    localPath += title + Path.DirectorySeparatorChar;
                    // The per-folder icon is read only for directories that exist; other crumbs
                    // keep the generic open-folder icon.
                    if (Path.Exists(fullPath)) {
                        icon = IconReader.GetJumboFolderIcon(fullPath, false).Icon2ImageSource();
                    }
                }
                bool isActive = i == pathdirs.Count() - 1;
                if (RootPath != null) {
                    // Restores the "\\" that FixNetDirs stripped, e.g. "srv\" becomes "\\srv\", so
                    // the prefix tests below can match a UNC root.
                    if (RootPath.StartsWith("\\\\") && !fullPath.StartsWith("\\\\")) {
                        fullPath = "\\\\" + fullPath;
                    }
                    // A crumb whose full path is a prefix of the root is disabled. For example,
                    // with RootPath "C:\Data\Sub", the crumbs "C:\" and "C:\Data\" are disabled.
                    // RootNetPath runs the same test without the UNC prefix.
                    bool enabled = !(RootPath.StartsWith(fullPath) || RootNetPath!.StartsWith(fullPath));
                    // If the root has a single segment, every crumb stays enabled.
                    if (rootPathDirs != null && rootPathDirs.Count() == 1) {
                        enabled = true;
                    }
                    this.lbBreadCrumbs.Items.Add(new {
                        Title = title,
                        LocalPath = localPath,
                        Icon = icon,
                        Active = isActive,
                        FullPath = fullPath,
                        IsEnabled = enabled
                    });
                }
                else {
                    this.lbBreadCrumbs.Items.Add(new {
                        Title = title,
                        LocalPath = localPath,
                        Icon = icon,
                        Active = isActive,
                        IsEnabled = true
                    });
                }
            }

            // Item containers must exist before widths can be measured; items without a container
            // are skipped inside.
            UpdateItemsWidth();
            this.lbBreadCrumbs.SelectionChanged += lbBreadCrumbs_SelectionChanged;
        }

        private string[] FixNetDirs(string[] dirs) {
            while (dirs.Count() > 0 && dirs[0].Length == 0) dirs = dirs[1..^0];
            return dirs;
        }

        /// <summary>
        /// RootPath with a leading "\\" removed; any other RootPath is returned unchanged.
        /// </summary>
        public string? RootNetPath => !RootPath!.StartsWith("\\\\") ? RootPath : RootPath.Remove(0, 2);

        /// <summary>
        /// Available width is the list's width minus a scrollbar width. Each name's natural width
        /// is saved in Tag for the hover animation, and the first name gets MinWidth 40 if it is
        /// wider. Any overflow is taken first from the inner crumbs in order, then from the first
        /// crumb down to its MinWidth, and finally by removing items. Example: an overflow of 70
        /// with inner names 50 and 60 wide sets the first to 0, leaving 20, and the second to 40.
        /// </summary>
        private void UpdateItemsWidth() {
            double totalWidth = this.lbBreadCrumbs.ActualWidth - SystemParameters.VerticalScrollBarWidth;
            var innerWidths = new Queue<TextBlock>();
            TextBlock? first = null, last = null;

            double[] widths = new double[lbBreadCrumbs.Items.Count];
            for (int i = 0; i < lbBreadCrumbs.Items.Count; i++) {
                ListBoxItem? itContainer = lbBreadCrumbs.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                // A container may not have been generated yet; such items add nothing to the width
                // total.
                if (itContainer == null) continue;
                itContainer.UpdateLayout();

                StackPanel? itType = TryFindChild<StackPanel>(itContainer, string.Empty);
                TextBlock? itName = TryFindChild<TextBlock>(itContainer, "txtName");
                if (itName == null || itType == null)
                    continue;

                widths[i] = itContainer.ActualWidth;
                itName.Tag = itName.ActualWidth;

                if (i == 0) {
                    first = itName;
                    if (itName.ActualWidth > 40)
                        itName.MinWidth = 40;
                }
                else if (i > 0 && i < lbBreadCrumbs.Items.Count - 1) {
                    innerWidths.Enqueue(itName);
                }
                else if (i == lbBreadCrumbs.Items.Count - 1)
                    last = itName;
            }

            // Fitting needs both end crumbs measured; without them nothing is resized.
            if (first == null || last == null) return;

            double widthsTotal = widths.Sum(i => i);
            if (widthsTotal > totalWidth && lbBreadCrumbs.Items.Count > 2) {
                double toDecrement = widthsTotal - totalWidth;
                while (innerWidths.Count > 0 && toDecrement > 0) {
                    var lastItemElement = innerWidths.Dequeue();
                    if (toDecrement < lastItemElement.ActualWidth) {
                        // The crumb absorbs the rest of the overflow; MinWidth is set as well so
                        // the mouse-leave animation returns it to this width.
                        lastItemElement.MinWidth = lastItemElement.Width = lastItemElement.ActualWidth - toDecrement;
                        toDecrement = 0;
                        break;
                    }
                    toDecrement -= lastItemElement.ActualWidth;
                    lastItemElement.MinWidth = lastItemElement.Width = 0;
                }
                if (toDecrement > 0)
                    if (first.MinWidth > 0) {
                        double diff = first.ActualWidth - first.MinWidth;
                        if (toDecrement > diff) {
                            toDecrement -= diff;
                            first.Width = first.MinWidth;
                        }
                        else {
                            first.MinWidth = first.Width = first.ActualWidth - toDecrement;
                            toDecrement = 0;
                        }
                    }

                if (toDecrement > 0) {
                    // Widths are measured again because the shrinking above has changed them.
                    widths = new double[lbBreadCrumbs.Items.Count];
                    for (int i = 0; i < widths.Length; i++) {
                        ListBoxItem? itContainer = lbBreadCrumbs.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                        itContainer!.UpdateLayout();
                        widths[i] = itContainer.ActualWidth;
                    }
                    widthsTotal = widths.Sum();
                    toDecrement = widthsTotal - totalWidth;

                    // Removes items starting at index 2, so the first two and the last crumb
                    // remain. Each RemoveAt(2) moves the next item into slot 2, while widths[i]
                    // moves forward to the width of that same item.
                    for (int i = 2; i < widths.Count() - 1; i++) {
                        toDecrement -= widths[i];
                        this.lbBreadCrumbs.Items.RemoveAt(2);
                        if (toDecrement <= 0) break;
                    }
                }
            }

        }

        /// <summary>
        /// Items are anonymous types, so their properties are read through reflection. Any failure
        /// while reading them sets SelectedItem to null. Assigning SelectedItem rebuilds the list
        /// before the event is raised.
        /// </summary>
        private void lbBreadCrumbs_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if ((sender as ListBox)!.Items.Count == 0) return;
            var item = (sender as ListBox)!.SelectedValue;
            if (item == null) return;
            try {
                if (RootPath != null) {
                    // In root mode a disabled crumb is ignored, and no event is raised for it.
                    if (!(bool)item.GetType().GetProperty("IsEnabled")!.GetValue(item, null)!)
                        return;
                    SelectedItem = item.GetType().GetProperty("FullPath")!.GetValue(item, null) as string;
                }
                else {
                    SelectedItem = item.GetType().GetProperty("LocalPath")!.GetValue(item, null) as string;
                }
            }
            catch {
                SelectedItem = null;
            }

            if (OnBreadCrumbClicked != null)
                OnBreadCrumbClicked(this.SelectedItem, EventArgs.Empty);
        }

        /// <summary>
        /// Tag holds the name's unshrunk width. If the name is currently narrower, it widens to
        /// that width plus 5 over 0.2 seconds.
        /// </summary>
        private void PathToTarget_ListBoxItem_MouseEnter(object sender, MouseEventArgs e) {
            var textBlock = TryFindChild<TextBlock>(sender as ListBoxItem, "txtName");
            if (textBlock!.Tag is double odlWidth) {
                if (odlWidth > textBlock.ActualWidth) {
                    var da = new DoubleAnimation();
                    da.Duration = new Duration(TimeSpan.FromSeconds(0.2));
                    da.To = odlWidth + 5;
                    da.DecelerationRatio = 0.6;
                    textBlock.BeginAnimation(WidthProperty, da);
                }
            }
        }

        private void PathToTarget_ListBoxItem_MouseLeave(object sender, MouseEventArgs e) {
            var textBlock = TryFindChild<TextBlock>(sender as ListBoxItem, "txtName");
            // Double.Equals treats NaN as equal to itself, unlike ==. Width stays NaN unless a
            // crumb was given an explicit width, so names that were never sized are left alone.
            if (textBlock!.MinWidth.Equals(double.NaN)) return;
            if (textBlock.Width.Equals(double.NaN)) return;
            // Animates the name back to the MinWidth set during fitting.
            if (textBlock.MinWidth < textBlock.ActualWidth) {
                var da = new DoubleAnimation();
                da.Duration = new Duration(TimeSpan.FromSeconds(0.2));
                da.To = textBlock.MinWidth;
                da.DecelerationRatio = 0.6;
                textBlock.BeginAnimation(WidthProperty, da);
            }
        }

        /// <summary>
        /// Searches the visual tree depth-first. Children that are not T are searched recursively.
        /// A T child is returned when childName is empty or equals the child's Name. A T child
        /// whose name differs is not searched further.
        /// </summary>
        public static T? TryFindChild<T>(DependencyObject? parent, string childName)
    where T : DependencyObject {
            if (parent == null) return null;

            T? foundChild = null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++) {
                var child = VisualTreeHelper.GetChild(parent, i);

                if (child is not T) {
                    foundChild = TryFindChild<T>(child, childName);
                    if (foundChild != null) break;
                }
                else if (!string.IsNullOrEmpty(childName)) {
                    var frameworkElement = child as FrameworkElement;
                    if (frameworkElement?.Name == childName) {
                        foundChild = (T)child;
                        break;
                    }
                }
                else {
                    foundChild = (T)child;
                    break;
                }
            }

            return foundChild;
        }

        /// <summary>
        /// Rebuilds the crumbs on every resize because the fitting depends on the list's current
        /// ActualWidth.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e) {
            BuildFullPath(this.SelectedItem);
        }

    }
}
