/*
 * Data for one entry of the side menu tree: title, icon, item count and flags for expand, select,
 * enable and progress, plus child entries. Most state lives in WPF dependency properties, and each
 * CLR setter also raises PropertyChanged, so bindings refresh either way. CreateExt builds child
 * entries for file extensions, copying the parent's icon and group type, and GetChildExt finds
 * them by title. Setting CountItems also switches the count display and can enable the item.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DDCore;

namespace DD.classes
{
    /// <summary>
    /// Элемент бокового меню - владеет только данными
    /// </summary>
    public class SideMenuItem : DependencyObject, IEquatable<SideMenuItem>, System.ComponentModel.INotifyPropertyChanged
    {
        // Declare the event
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        // OnPropertyChanged method to raise event
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Typed as Object, so it can hold a FileGroupType or any other marker; it defaults to
        /// FileGroupType.None.
        /// </summary>
        public Object Type { get; set; } = FileGroupType.None;

        /// <summary>
        /// Every flag is assigned through its setter, so each raises PropertyChanged during
        /// construction. Setting CountItems to 0 here also sets CountStr and keeps the count
        /// hidden. Each item gets its own Children collection.
        /// </summary>
        public SideMenuItem()
        {
            this.Title = "NoNaMe";
            this.IsEnabled = true;
            this.IsExpanded = false;
            this.IsSelected = false;
            this.IsLostPartition = false;
            this.IsShowCount = false;
            this.IsExpandable = false;
            this.Children = new System.Collections.ObjectModel.ObservableCollection<SideMenuItem>();
            this.CountItems = 0;
            this.Icon = null;
            this.IsBoldItem = false;
            this.IsShowProgress = false;
            this.IsExtension = false;
            this.AllowExpand = true;
        }

        /// <summary>
        /// Returns the first child whose Title matches exactly and case-sensitively, or null if
        /// none does. CreateExt stores upper-case titles, so callers must pass the extension in
        /// upper case.
        /// </summary>
        public SideMenuItem GetChildExt(string ext)
        {
            foreach (SideMenuItem item in this.Children)
            {
                if (item.Title == ext) return item;
            }
            return null;
        }

        /// <summary>
        /// The child shows the title upper-cased while RepresentedObject keeps the original text,
        /// so "jpg" appears as "JPG". A count above zero enables the child and shows its count.
        /// Nothing checks for an existing child, so a repeated title adds a second entry and
        /// GetChildExt keeps returning the first.
        /// </summary>
        public void CreateExt(string title, UInt64 count)
        {
            var item = new SideMenuItem();
            item.Title = title.ToUpper();
            item.RepresentedObject = title;
            item.CountItems = count;
            item.Icon = this.Icon;
            item.IconKey = this.IconKey;
            item.IsExtension = true;
            item.IsShowCount = true;
            item.Type = Type;
            item.ActionType = SideMenuActionType.smExtension;
            Children.Add(item);
            // The parent becomes expandable once it has at least one extension child.
            this.IsExpandable = true;
        }

        /// <summary>
        /// Registered without metadata, so like the other flags here it defaults to false until the
        /// constructor assigns it.
        /// </summary>
        public static DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded",
            typeof(System.Boolean), typeof(SideMenuItem));

        /// <summary>
        /// A binding or SetValue that writes the dependency property directly bypasses this setter,
        /// so OnPropertyChanged does not run in that case.
        /// </summary>
        public bool IsExpanded
        {
            get { return (bool)this.GetValue(IsExpandedProperty); }
            set
            {
                this.SetValue(IsExpandedProperty, value);
                OnPropertyChanged("IsExpanded");
            }
        }

        public static DependencyProperty IsExpandableProperty =
            DependencyProperty.Register("IsExpandable",
            typeof(System.Boolean), typeof(SideMenuItem));

        public bool IsExpandable
        {
            get { return (bool)this.GetValue(IsExpandableProperty); }
            set
            {
                this.SetValue(IsExpandableProperty, value);
                OnPropertyChanged("IsExpandable");
            }
        }

        public static DependencyProperty AllowExpandProperty =
            DependencyProperty.Register("AllowExpand",
            typeof(System.Boolean), typeof(SideMenuItem));

        public bool AllowExpand
        {
            get { return (bool)this.GetValue(AllowExpandProperty); }
            set
            {
                this.SetValue(AllowExpandProperty, value);
                OnPropertyChanged("AllowExpand");
            }
        }

        public static DependencyProperty IsShowCountProperty =
            DependencyProperty.Register("IsShowCount",
            typeof(System.Boolean), typeof(SideMenuItem));

        public bool IsShowCount
        {
            get { return (bool)this.GetValue(IsShowCountProperty); }
            set
            {
                this.SetValue(IsShowCountProperty, value);
                OnPropertyChanged("IsShowCount");
            }
        }

        public bool IsBoldItem {get; set;}

        public bool IsGroupItem { get; set; }

        public bool IsExtension { get; set; }

        public SideMenuItem OtherItem { get; set; }

        public string[] exts { get; set; }

        public bool IsOther { get; set; }

        public bool IsLostPartition { get; set; }

        public static DependencyProperty IsShowProgressProperty =
            DependencyProperty.Register("IsShowProgress",
            typeof(System.Boolean), typeof(SideMenuItem));

        public bool IsShowProgress
        {
            get { return (bool)this.GetValue(IsShowProgressProperty); }
            set
            {
                this.SetValue(IsShowProgressProperty, value);
                OnPropertyChanged("IsShowProgress");
            }
        }

        public static DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected",
            typeof(System.Boolean), typeof(SideMenuItem));

        public bool IsSelected
        {
            get { return (bool)this.GetValue(IsSelectedProperty); }
            set {
                this.SetValue(IsSelectedProperty, value);
                OnPropertyChanged("IsSelected");
            }
        }

        public static DependencyProperty IsEnabledProperty =
            DependencyProperty.Register("IsEnabled",
            typeof(System.Boolean), typeof(SideMenuItem));

        public bool IsEnabled
        {
            get { return (bool)this.GetValue(IsEnabledProperty); }
            set {
                this.SetValue(IsEnabledProperty, value);
                OnPropertyChanged("IsEnabled");
            }
        }

        public SideMenuActionType ActionType { get; set; }

        public ImageSource Icon { get; set; }

        public string IconKey { get; set; }

        /// <summary>
        /// Computed from Icon on each read and never notified, so it only reflects a later Icon
        /// change when re-read.
        /// </summary>
        public bool ShowIcon {
            get
            {
                return Icon != null;
            }
        }

        public static DependencyProperty ChildrenProperty =
            DependencyProperty.Register("Children",
            typeof(ObservableCollection<SideMenuItem>), typeof(SideMenuItem));

        /// <summary>
        /// Each constructed item assigns its own collection; with no metadata the dependency
        /// property's default is null.
        /// </summary>
        public ObservableCollection<SideMenuItem> Children
        {
            get { return (ObservableCollection<SideMenuItem>)this.GetValue(ChildrenProperty); }
            set
            {
                this.SetValue(ChildrenProperty, value);
                OnPropertyChanged("Children");
            }
        }

        public static DependencyProperty CountItemsProperty =
                    DependencyProperty.Register("CountItems",
                    typeof(UInt64), typeof(SideMenuItem));

        /// <summary>
        /// A positive count enables the item and shows the count. Zero only hides the count and
        /// leaves IsEnabled as it was. CountStr is updated before the new value is stored.
        /// </summary>
        public UInt64 CountItems
        {
            get
            {
                return (UInt64)this.GetValue(CountItemsProperty);
            }
            set
            {
                if (value > 0)
                {
                    this.IsEnabled = true;
                    this.IsShowCount = true;
                }
                else
                {
                    this.IsShowCount = false;
                }

                this.CountStr = Utils.ToKMB(value);
                
                this.SetValue(CountItemsProperty, value);
                OnPropertyChanged("CountItems");
            }
        }

        public static DependencyProperty CountStrProperty =
                            DependencyProperty.Register("CountStrProperty",
                            typeof(string), typeof(SideMenuItem));

        public string CountStr
        {
            get
            {
                return (string)this.GetValue(CountStrProperty);
            }
            set
            {
                this.SetValue(CountStrProperty, value);
                OnPropertyChanged("CountStr");
            }
        }

        public static DependencyProperty TitleProperty =
                            DependencyProperty.Register("Title",
                            typeof(string), typeof(SideMenuItem));

        public string Title
        {
            get { return (string)this.GetValue(TitleProperty); }
            set
            {
                this.SetValue(TitleProperty, value);
                OnPropertyChanged("Title");
            }
        }

        public Object RepresentedObject { get; set; }

        public string FolderPath { get; set; }

        public string ToolTipLabel { get; set; }

        /// <summary>
        /// Equal only to the very same instance; items with identical titles and data are still
        /// different.
        /// </summary>
        public bool Equals(SideMenuItem other)
        {
            if (Object.ReferenceEquals(other, null)) return false;
            if (Object.ReferenceEquals(this, other)) return true;

            return false;
        }
    }
}
