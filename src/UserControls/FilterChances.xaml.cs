/*
 * Narrows results by recovery chance through a list box whose items carry a RecoveryChanceFilter
 * member name in their Tag. Showing the control selects the item for the current filter, a new
 * selection parses the tag into ChanceFilter and applies the filter at once, and reset goes back
 * to the first item. The selection handler is detached whenever the index is set from code.
 */
using System;
using System.Windows.Controls;
using DD.Views;
using DDCore;

namespace DD.UserControls
{
    /// <summary>
    /// The filter by recovery chance: picking a level applies it at once; the first entry shows
    /// every chance and makes the filter inactive.
    /// </summary>
    public partial class FilterChances : FilterBaseView
    {
        public FilterChances(FilterObject obj)
        {
            InitializeComponent();
            FilterProperties = obj;
        }

        public override void ShowingControl(object sender, EventArgs args)
        {
            base.ShowingControl(sender, args);
            lbChances.SelectionChanged -= lbChances_SelectionChanged;
            // The enum's numeric value is used as the list index, so the order of the list items
            // must match the enum's values.
            lbChances.SelectedIndex = (int)FilterProperties.ChanceFilter;
            lbChances.SelectionChanged += lbChances_SelectionChanged;
        }

        public override void ClosingControl(object sender, EventArgs args)
        {
            base.ClosingControl(sender, args);
            lbChances.SelectionChanged -= lbChances_SelectionChanged;
        }

        public override void ApplyAction(object sender, EventArgs args)
        {
            // Only RecoveryChanceFilter.None counts as inactive. The title is taken from the
            // selected item's content, and is left as it was when the filter is inactive.
            FilterProperties.isActive = FilterProperties.ChanceFilter != RecoveryChanceFilter.None;
            if (FilterProperties.isActive)
                FilterProperties.FilterTitle = ((ListBoxItem)lbChances.SelectedItem).Content.ToString();
            base.ApplyAction(sender, args);
        }

        public override void ResetControl(object sender, EventArgs args)
        {
            FilterProperties.ChanceFilter = RecoveryChanceFilter.None;
            FilterProperties.isActive = false;
            // The handler stays detached after reset; ShowingControl attaches it again the next
            // time the control is shown.
            lbChances.SelectionChanged -= lbChances_SelectionChanged;
            lbChances.SelectedIndex = 0;
            base.ResetControl(sender, args);
        }

        private void lbChances_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxItem item = lbChances.SelectedItem as ListBoxItem;
            if (item == null)
                return;
            // Enum.Parse throws if the Tag is not a member name of RecoveryChanceFilter, and the
            // cast fails if the Tag is not a string.
            FilterProperties.ChanceFilter = (RecoveryChanceFilter)Enum.Parse(typeof(RecoveryChanceFilter), (string)item.Tag);
            ApplyAction(this, e);
        }
    }
}
