/*
 * Describes one file-type entry with a label, count, group, extension, icon and an optional nested
 * list of extension entries.
 */
using System.Windows.Controls;
using DD.Resources.Strings;
using DD.Views;
using DDCore;
using System.Windows.Media;
using System.Windows;


namespace DD.UserControls;

public class FTypeItem : FilterBaseView
{
    #region Properties


    public string Label { get; set; }

    public string CountLabel => Count.ToString();

    public static DependencyProperty CountProperty =
        DependencyProperty.Register("Count", typeof(ulong), typeof(FTypeItem));

    public ulong Count
    {
        get => (ulong)GetValue(CountProperty);
        set
        {
            SetValue(CountProperty, value);
            // CountLabel is computed from Count, so its change is announced here for bindings that
            // display it.
            OnPropertyChanged("CountLabel");
        }
    }

    public FileGroupType GroupType { get; set; }
    public string Extension { get; set; }
    public ImageSource Icon { get; set; }
    public System.Collections.ObjectModel.ObservableCollection<FTypeItem> Extensions { get; set; }

    #endregion
}
