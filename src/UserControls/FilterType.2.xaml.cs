/*
 * A filter panel that narrows files first by group (pictures, video, audio, documents, packages,
 * unknown) and then by extension, writing the choice into the shared FilterObject and applying it.
 * The constructor builds the six group entries and preselects the one matching the filter's
 * FileType. ShowingControl refreshes the group counts through UpdateControls, and ClosingControl
 * unhooks the list handlers. Picking a group fills FileExtCollection from SessionManager's
 * extension list; picking an extension sets the filter and calls ApplyAction. A search of two or
 * more characters replaces each group's extensions and count with only the matching ones.
 * ObservableCollectionAdv adds batch insert and remove that raise one Reset notification.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DD.Views;
using DD.classes;
using DDCore;

namespace DD.UserControls
{
    /// <summary>
    /// Interaction logic for FilterType.xaml
    /// </summary>
    /// 
    public partial class FilterType : FilterBaseView
    {
        /// <summary>
        /// Registered under the name "FileTypeCollection", which the CLR property of that name
        /// wraps, so bindings use that name rather than the field's.
        /// </summary>
        public static DependencyProperty ItemsCollectionProperty =                          
            DependencyProperty.Register("FileTypeCollection", typeof(ObservableCollection<FTypeItem>), typeof(FilterType));
        /// <summary>
        /// The default is an empty collection, so search() can call Clear on it before any group
        /// has been chosen.
        /// </summary>
        public static DependencyProperty FileExtCollectionProperty =                          
            DependencyProperty.Register("FileExtCollection", typeof(ObservableCollection<FTypeItem>), typeof(FilterType),
                new PropertyMetadata(new ObservableCollection<FTypeItem>())); 
        
        FTypeItem selectedType;
        FTypeItem selectedExt;

        public override void ShowingControl(object sender, System.EventArgs args)
        {
            base.ShowingControl(sender, args);

            UpdateControls();
        }

        public override void ClosingControl(object sender, System.EventArgs args)
        {
            base.ClosingControl(sender, args);

            ResetControls();
        }  
        
        public override void ApplyAction(object sender, System.EventArgs args)
        {
            base.ApplyAction(sender, args);
        }

        /// <summary>
        /// Clears both selections, sets the filter's FileType to NONE and Extension to null, swaps
        /// in a new empty extension list and empties the search text; isActive is left as it is.
        /// </summary>
        public override void ResetAction(object sender, System.EventArgs args)
        {
            SelectedExt = null;
            SelectedType = null;
            FilterProperties.FileType = FileGroupType.NONE;
            FilterProperties.Extension = null;
            FileExtCollection = new ObservableCollection<FTypeItem>();
            SearchControl.SearchTextValue = "";
        }

        public override void ResetControl(object sender, System.EventArgs args)
        {
            ResetAction(sender, args);
            base.ResetControl(sender, args);
        }

        public FTypeItem SelectedType
        {
            get { return selectedType; }
            set 
            { 
                selectedType = value;
                OnPropertyChanged("SelectedType");
            }
        }

        public FTypeItem SelectedExt
        {
            get { return selectedExt; }
            set 
            { 
                selectedExt = value;
                OnPropertyChanged("SelectedExt");
            }
        }


        public ObservableCollection<FTypeItem> FileTypeCollection
        {
            get { 
                return (ObservableCollection<FTypeItem>)GetValue(ItemsCollectionProperty); 
            }

            set { 
                SetValue(ItemsCollectionProperty, value);
                OnPropertyChanged("FileTypeCollection");
            }
        }

        public ObservableCollection<FTypeItem> FileExtCollection
        {
            get { return (ObservableCollection<FTypeItem>)GetValue(FileExtCollectionProperty); }

            set { 
                SetValue(FileExtCollectionProperty, value);
                OnPropertyChanged("FileExtCollection");
            }
        }

        /// <summary>
        /// Builds the six groups in fixed order and selects the one whose GroupType equals the
        /// filter's FileType. After a reset the FileType is NONE, which is none of the six groups,
        /// so nothing is preselected.
        /// </summary>
        public FilterType(FilterObject obj)
        {
            InitializeComponent();

            // Set before the groups are built, because each group is compared against
            // FilterProperties.FileType.
            this.FilterProperties = obj;

            // build up type pane             
            FTypeItem fTypeItem;

            FileTypeCollection = new ObservableCollection<FTypeItem>();

            // picture group
            fTypeItem = new FTypeItem();
            fTypeItem.Label = Utils.FileGroupTypeToString(FileGroupType.PICTURE);
            fTypeItem.GroupType = FileGroupType.PICTURE;
            fTypeItem.Icon = Utils.FindImageByName("FileIconPictures");
            FileTypeCollection.Add(fTypeItem);

            if (FilterProperties.FileType == fTypeItem.GroupType)
            {
                SelectedType = fTypeItem;
            }

            // video group            
            fTypeItem = new FTypeItem();
            fTypeItem.Label = Utils.FileGroupTypeToString(FileGroupType.VIDEO);
            fTypeItem.GroupType = FileGroupType.VIDEO;
            fTypeItem.Icon = Utils.FindImageByName("FileIconVideo");
            FileTypeCollection.Add(fTypeItem);

            if (FilterProperties.FileType == fTypeItem.GroupType)
            {
                SelectedType = fTypeItem;
            }  
            
            // audio group            
            fTypeItem = new FTypeItem();
            fTypeItem.Label = Utils.FileGroupTypeToString(FileGroupType.AUDIO);
            fTypeItem.GroupType = FileGroupType.AUDIO;
            fTypeItem.Icon = Utils.FindImageByName("FileIconAudio");
            FileTypeCollection.Add(fTypeItem);

            if (FilterProperties.FileType == fTypeItem.GroupType)
            {
                SelectedType = fTypeItem;
            }

            // document group            
            fTypeItem = new FTypeItem();
            fTypeItem.Label = Utils.FileGroupTypeToString(FileGroupType.DOCUMENT);
            fTypeItem.GroupType = FileGroupType.DOCUMENT;
            fTypeItem.Icon = Utils.FindImageByName("FileIconDocument");
            FileTypeCollection.Add(fTypeItem);

            if (FilterProperties.FileType == fTypeItem.GroupType)
            {
                SelectedType = fTypeItem;
            }

            // package group            
            fTypeItem = new FTypeItem();
            fTypeItem.Label = Utils.FileGroupTypeToString(FileGroupType.PACKAGE);
            fTypeItem.GroupType = FileGroupType.PACKAGE;
            fTypeItem.Icon = Utils.FindImageByName("FileIconArchive");
            FileTypeCollection.Add(fTypeItem);

            if (FilterProperties.FileType == fTypeItem.GroupType)
            {
                SelectedType = fTypeItem;
            }

            // unknown group            
            fTypeItem = new FTypeItem();
            fTypeItem.Label = Utils.FileGroupTypeToString(FileGroupType.UNKNOWN);
            fTypeItem.GroupType = FileGroupType.UNKNOWN;
            fTypeItem.Icon = Utils.FindImageByName("FileIconOther");
            FileTypeCollection.Add(fTypeItem);

            if (FilterProperties.FileType == fTypeItem.GroupType)
            {
                SelectedType = fTypeItem;
            }
        }

        /// <summary>
        /// Refreshes the group counts and reselects the active group. It is skipped while a search
        /// of two or more characters is present, because the counts then hold search-filtered sums.
        /// </summary>
        void UpdateControls()
        {
            // a search text is entered so do nothing
            if ((SearchControl.SearchTextValue != null) && (SearchControl.SearchTextValue.Length > 1))            
            {
                return;
            }

           // Both handlers are detached so that swapping the collection and setting SelectedType
           // run no selection logic. Only lvType is reattached below; lvExt is reattached at the
           // end of lvType_SelectionChanged.
           lvExt.SelectionChanged -= lvExt_SelectionChanged;
           lvType.SelectionChanged -= lvType_SelectionChanged;

           ObservableCollection<FTypeItem> tmpCollection = FileTypeCollection;

           // Setting the dependency property to null and back to the same instance changes its
           // value twice, so bindings re-read every item's Count.
           FileTypeCollection = null;

            foreach (var item in tmpCollection)
            {       
                // clean Extensions
                if (SearchControl.txtSearch.Text.Length == 0)
                {
                    item.Extensions = null;
                }

                // Session totals replace any search-filtered sum left in Count by searchExt.
                item.Count = SessionManager.shared.countForFileGroup(item.GroupType);

               // Only an active filter reselects its group; otherwise SelectedType keeps its
               // earlier value.
               if (FilterProperties.isActive && item.GroupType == FilterProperties.FileType)
                {
                    SelectedType = item;
                }    
            }

            FileTypeCollection = tmpCollection;
            OnPropertyChanged("FileTypeCollection"); 

            lvType.SelectionChanged += lvType_SelectionChanged;

            // The handler is called directly, with null args, to rebuild the extension list and
            // reattach lvExt. It reads lvType.SelectedItem, not SelectedType, so it does nothing
            // while the list has no selection.
            if (SelectedType != null) 
            {
               lvType_SelectionChanged(lvType, null);
            }
        }

        /// <summary>
        /// Unhooks both handlers on close so that selection changes made while hidden do not touch
        /// the filter; UpdateControls reattaches them on the next show.
        /// </summary>
        void ResetControls()
        {
            lvExt.SelectionChanged -= lvExt_SelectionChanged;
            lvType.SelectionChanged -= lvType_SelectionChanged;
        }

        private void SearchTextView_TextChanged(object sender, RoutedEventArgs e)
        {
            TextBox txtSearch = (TextBox)sender;

            // One character counts as no search. For example, "m" clears the cached extensions and
            // calls UpdateControls, while "mp" calls search("mp").
            if (txtSearch.Text.Length > 1)
            {
                search(((TextBox)sender).Text);
            }
            else
            {
                foreach (var item in FileTypeCollection)
                {
                    item.Extensions = null;
                }

                UpdateControls();
            }
        }

        /// <summary>
        /// Empties the visible extension list, then for each group stores the matching extensions
        /// and their summed count in item.Extensions; only the selected group's list becomes
        /// FileExtCollection, so with no group selected the list stays empty.
        /// </summary>
        void search(string s)
        {   
            lvExt.SelectionChanged -= lvExt_SelectionChanged;
            lvType.SelectionChanged -= lvType_SelectionChanged;

            FileExtCollection.Clear();
            foreach (var item in FileTypeCollection)
            {   
                item.Extensions = searchExt(item, s);

                if (SelectedType == item)
                {
                    FileExtCollection = item.Extensions;
                }

            }

            lvExt.SelectionChanged += lvExt_SelectionChanged;
            lvType.SelectionChanged += lvType_SelectionChanged;
        }  

        /// <summary>
        /// A case-insensitive substring match over the group's extensions. The group's Count is
        /// reset and summed only when the group has extensions; otherwise it is left as it is and
        /// an empty collection comes back. For example, jpg (10), jpeg (4) and png (3) with "jp"
        /// give JPG and JPEG and a Count of 14.
        /// </summary>
        ObservableCollection<FTypeItem> searchExt(FTypeItem ft, string s)
        {
            ObservableCollection<FTypeItem> _coll = new ObservableCollection<FTypeItem>();

            string[] arr = SessionManager.shared.extFor(ft.GroupType);
            if (arr != null && arr.Count() > 0)
            {
                ft.Count = 0;

                foreach (var item in arr)
                {
                    if (item.ToLower().Contains(s.ToLower()))
                    {
                        FTypeItem ft1 = new FTypeItem();
                        ft1.Label = ft1.Extension = item.ToUpper();
                        ft1.GroupType = ft.GroupType;
                        ft1.Count = SessionManager.shared.countForFileExt(item);
                        ft1.Icon = ft.Icon;

                        ft.Count += ft1.Count;

                        _coll.Add(ft1);
                    }
                }
            }

            return _coll;
        }


        /// <summary>
        /// A null selection, such as when the list is replaced or cleared, resets the whole filter
        /// instead of applying it. Otherwise SelectedType is dereferenced; it is set whenever the
        /// extension list was filled by lvType_SelectionChanged or search.
        /// </summary>
        private void lvExt_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectedExt = (FTypeItem)lvExt.SelectedItem;

            // Reset filter of no selection there 
            if (SelectedExt == null) 
            {
               ResetAction(sender, e);
               return;
            }

            FilterProperties.FilterTitle = SelectedExt.Extension.ToUpper();
            FilterProperties.FileType = SelectedType.GroupType;
            FilterProperties.Extension = SelectedExt.Extension;
            FilterProperties.ActiveIcon = Utils.GetFilterActiveIcon(SelectedType.GroupType);
            FilterProperties.isActive = true;

           ApplyAction(this, e);
        }

        /// <summary>
        /// lvExt's handler is detached while the extension list is replaced, so the list emptying
        /// does not trigger the reset in lvExt_SelectionChanged. Cached search results are reused;
        /// otherwise the full list is built and SelectedExt is chosen only in that branch.
        /// </summary>
        private void lvType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            lvExt.SelectionChanged -= lvExt_SelectionChanged;

            if (lvType.SelectedItem != null)
            {
                SelectedType = (FTypeItem)lvType.SelectedItem;

                if (SelectedType.Extensions != null)
                {
                    FileExtCollection = SelectedType.Extensions;
                }
                else
                {
                    // Build Extension
                    FileExtCollection = new ObservableCollection<FTypeItem>();
                    string[] arr = SessionManager.shared.extFor(SelectedType.GroupType);

                    SelectedExt = null;

                    if (arr != null && arr.Count() > 0)
                    {
                        foreach (var item in arr)
                        {
                            FTypeItem ft = new FTypeItem();

                            ft.Label = ft.Extension = item.ToUpper();
                            ft.GroupType = SelectedType.GroupType;
                            ft.Count = SessionManager.shared.countForFileExt(item);
                            ft.Icon = SelectedType.Icon;

                            FileExtCollection.Add(ft);

                            // For example, with FileType PICTURE and Extension "jpg", the entry
                            // "JPG" of the picture group becomes SelectedExt; the comparison
                            // ignores case.
                            if (FilterProperties.FileType == ft.GroupType &&
                                FilterProperties.Extension != null &&
                                FilterProperties.Extension.ToUpper() == ft.Extension.ToUpper()) // select if active 
                            {
                                SelectedExt = ft;
                            }
                        }
                    }
                }
            }        

            lvExt.SelectionChanged += lvExt_SelectionChanged;
        }
    }

    // --------------- support clasess ---------------
    // to notify about the insertations 

    public class ObservableCollectionAdv<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Changes the underlying list in one step and raises a single Reset in place of one event
        /// per item. CheckReentrancy throws if this is called from a CollectionChanged handler
        /// while other handlers are attached.
        /// </summary>
        public void RemoveRange(int index, int count)
        {
            CheckReentrancy();
            (this.Items as List<T>).RemoveRange(index, count);
            OnReset();
        }

        public void InsertRange(int index, IEnumerable<T> collection)
        {
            CheckReentrancy();
            (this.Items as List<T>).InsertRange(index, collection);
            OnReset();
        }

        /// <summary>
        /// Count and Item[] are the property names WPF bindings listen to for collection changes,
        /// and Reset makes views re-read every item.
        /// </summary>
        public void OnReset()
        {
            OnPropertyChanged("Count");
            OnPropertyChanged("Item[]");
            OnCollectionChanged(new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset));
        }

        private void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }

}
