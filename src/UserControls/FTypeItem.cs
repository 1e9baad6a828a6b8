/*
 * A filter-panel item with a label, icon, extension, file group type and a nested collection of
 * child items of the same type; its Count is a dependency property, and the CountLabel text is
 * derived from it.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DD.UserControls
{
    public class FTypeItem : DD.Views.FilterBaseView
    {
        public string Label
        {
            get;
            set;
        }
        /// <summary>
        /// CountLabel has no backing field and is recomputed from Count on every read, so "42" is
        /// returned when Count is 42.
        /// </summary>
        public string CountLabel
        {
            get { return Count.ToString(); }
        }
        public static readonly DependencyProperty CountProperty = DependencyProperty.Register("Count", typeof(UInt64), typeof(FTypeItem));
        public UInt64 Count
        {
            get { return (UInt64)GetValue(CountProperty); }
            set
            {
                SetValue(CountProperty, value);
                // Count's setter raises a change notice for CountLabel after storing the value, so
                // bindings to the text are refreshed.
                OnPropertyChanged("CountLabel");
            }
        }
        public DDCore.FileGroupType GroupType
        {
            get;
            set;
        }
        public string Extension
        {
            get;
            set;
        }
        public ImageSource Icon
        {
            get;
            set;
        }
        public ObservableCollection<FTypeItem> Extensions 
        {
            get;
            set;
        }
    }
}
