/*
 * Date-range filter panel: the user picks a range from a quick list of preset periods or from an
 * advanced view with last-N, exactly, before, after and between modes, and the result goes into
 * the shared FilterProperties object as a mode, from/to dates, a count, a unit index and a title.
 * The constructor builds the preset list and preselects the item whose range matches the stored
 * filter. InitProperties turns the stored mode back into view state, so it round-trips with
 * ApplyFilterProperties. A preset click applies at once through the list's SelectionChanged
 * handler, which is attached when the panel shows and detached on close, cancel and apply.
 * OK_Click validates the advanced inputs before applying.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;
using DDCore;
using DD.Resources.Strings;
using DD.Views;

namespace DD.UserControls {
    /// <summary>
    /// Interaction logic for FilterDate.xaml
    /// </summary>
    public partial class FilterDate : DD.Views.FilterBaseView {

        /// <summary>
        /// 0 shows the quick preset list and 1 the advanced view; ApplyFilterProperties treats any
        /// value other than 1 as the quick list.
        /// </summary>
        private int typeView = 0;
        /// <summary>
        /// Unit index for the last-N mode, matching cbDimension's index (0 days, 1 weeks, 2 months,
        /// 3 years in ApplyAdvancedFilterProperties); restored from FilterProperties.Tag.
        /// </summary>
        private int periodType = 0;
        /// <summary>
        /// Count for the last-N mode, restored from FilterProperties.IntValue.
        /// </summary>
        private int periodValue = 10;
        private DateItem selectedItem;

        /// <summary>
        /// End-of-day values use 23:59:59 of today and start values use today's midnight;
        /// InitProperties replaces all of these with today's midnight whenever it runs.
        /// </summary>
        private DateTime beforeDate = DateTime.Now.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
        private DateTime afterDate = DateTime.Now.Date;
        private DateTime minDate = new DateTime(1969, 12, 31);
        private DateTime exacDate = DateTime.Now.Date;

        private DateTime fromDate = DateTime.Now.Date.AddDays(-1);
        private DateTime toDate = DateTime.Now.Date.AddHours(23).AddMinutes(59).AddSeconds(59);

        #region Dependency Properties

        /// <summary>
        /// Backing store for the preset list, filled by UpdateControls in the constructor.
        /// </summary>
        public static DependencyProperty ItemsCollectionProperty =
         DependencyProperty.Register("ItemsCollection", typeof(ObservableCollection<DateItem>), typeof(FilterDate));

        #endregion

        #region Public Properties

        // TypeView: (0) -> Default ; (1) -> Advanced
        public int TypeView {
            get { return typeView; }
            set {
                typeView = value;
                OnPropertyChanged("TypeView");
            }
        }

        public int PeriodType {
            get { return periodType; }
            set {
                periodType = value;
                OnPropertyChanged("PeriodType");
            }
        }
        public int PeriodValue {
            get { return periodValue; }
            set {
                periodValue = value;
                OnPropertyChanged("PeriodValue");
            }
        }

        public DateItem SelectedItem {
            get { return selectedItem; }
            set {
                selectedItem = value;
                OnPropertyChanged("SelectedItem");
            }
        }

        public ObservableCollection<DateItem> ItemsCollection {
            get { return (ObservableCollection<DateItem>)GetValue(ItemsCollectionProperty); }
            set {
                SetValue(ItemsCollectionProperty, value);
                OnPropertyChanged("ItemsCollection");
            }
        }

        public DateTime BeforeDate {
            get { return beforeDate; }
            set {
                beforeDate = value;
                OnPropertyChanged("BeforeDate");
            }
        }
        public DateTime AfterDate {
            get { return afterDate; }
            set {
                afterDate = value;
                OnPropertyChanged("AfterDate");
            }
        }
        public DateTime MinDate {
            get { return minDate; }
            set {
                minDate = value;
                OnPropertyChanged("MinDate");
            }
        }
        public DateTime ExactlyDate {
            get { return exacDate; }
            set {
                exacDate = value;
                OnPropertyChanged("ExactlyDate");
            }
        }
        public DateTime FromDate {
            get { return fromDate; }
            set {
                fromDate = value;
                OnPropertyChanged("FromDate");
            }
        }
        public DateTime ToDate {
            get { return toDate; }
            set {
                toDate = value;
                OnPropertyChanged("ToDate");
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// FilterProperties must be assigned before UpdateControls, which compares each preset's
        /// range against the stored from/to dates to pick the initial selection.
        /// </summary>
        public FilterDate(FilterObject obj) {
            InitializeComponent();
            this.FilterProperties = obj;
            this.UpdateControls();
        }

        #endregion

        #region Abstract Methods

        public override void Init() {
            base.Init();
            this.InitProperties();
        }

        /// <summary>
        /// Rebuilds view state from FilterProperties: it first puts every input back to its
        /// default, then overrides the inputs that belong to the stored mode, so edits that were
        /// never applied are dropped.
        /// </summary>
        private void InitProperties() {

            //default
            TypeView = 0;
            PeriodValue = 10;
            PeriodType = 0;
            ((RadioButton)this.rbLast).IsChecked = true;
            // The chained assignment sets all five dates to today's midnight.
            this.ExactlyDate = this.AfterDate = this.BeforeDate = this.ToDate = this.FromDate = DateTime.Now.Date;

            //filter
            switch (this.FilterProperties.PeriodMode) {
                // Reads back the count and unit index that ApplyAdvancedFilterProperties stored
                // for the last-N mode.
                case FilterMode.fmCustom:
                    TypeView = 1;
                    ((RadioButton)this.rbLast).IsChecked = true;
                    PeriodValue = this.FilterProperties.IntValue;
                    PeriodType = this.FilterProperties.Tag;
                    break;
                case FilterMode.fmBetween:
                    TypeView = 1;
                    ((RadioButton)this.rbBetween).IsChecked = true;
                    this.FromDate = this.FilterProperties.FromDate;
                    this.ToDate = this.FilterProperties.ToDate;
                    break;
                case FilterMode.fmLess:
                    TypeView = 1;
                    ((RadioButton)this.rbBefore).IsChecked = true;
                    // The before mode keeps its boundary in ToDate, while the after and exactly
                    // modes keep theirs in FromDate.
                    this.BeforeDate = this.FilterProperties.ToDate;
                    break;
                case FilterMode.fmOver:
                    TypeView = 1;
                    ((RadioButton)this.rbAfter).IsChecked = true;
                    this.AfterDate = this.FilterProperties.FromDate;
                    break;
                case FilterMode.fmEquals:
                    TypeView = 1;
                    ((RadioButton)this.rbExactly).IsChecked = true;
                    this.ExactlyDate = this.FilterProperties.FromDate;
                    break;
                // Unknown modes fall through to the quick list, the same as fmDefault.
                case FilterMode.fmDefault:
                default:
                    TypeView = 0;
                    break;
            }
        }

        public override void ShowingControl(object sender, EventArgs args) {
            base.ShowingControl(sender, args);
            // Presets apply on click only while the panel is shown; every exit path below detaches
            // this handler.
            this.lvDefaultDates.SelectionChanged += ListView_SelectionChanged;
        }

        public override void ClosingControl(object sender, EventArgs args) {

            // Detaching first keeps the preset list from applying a filter while the panel closes
            // and resets its state.
            this.lvDefaultDates.SelectionChanged -= ListView_SelectionChanged;

            this.InitProperties();
            base.ClosingControl(sender, args);
        }

        public override void ApplyAction(object sender, EventArgs args) {

            // Removing a handler that is not attached does nothing, so the detach in OK_Click
            // followed by this one does no harm.
            this.lvDefaultDates.SelectionChanged -= ListView_SelectionChanged;

            // For the quick list this needs a non-null SelectedItem; OK_Click and
            // ListView_SelectionChanged both check for that before calling here.
            this.ApplyFilterProperties();

            base.ApplyAction(this, args);
        }

        public override void ResetControl(object sender, EventArgs args) {

            this.ResetAction(sender, args);
        }

        public override void ResetAction(object sender, EventArgs args) {

            // After the reset, the count 10, unit 0 and fmDefault written below match the field
            // defaults, so InitProperties shows the quick list.
            FilterProperties.Reset();
            SelectedItem = null;

            this.FromDate = DateTime.Now.Date.AddDays(-1);
            this.ToDate= DateTime.Now.Date.AddHours(23).AddMinutes(59).AddSeconds(59);

            FilterProperties.IntValue = 10;
            FilterProperties.Tag = 0;
            FilterProperties.PeriodMode = FilterMode.fmDefault;
            this.BeforeDate = DateTime.Now.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
            this.AfterDate = DateTime.Now.Date;

            this.InitProperties();
        }

        #endregion       

        #region Events

        public override void OK_Click(object sender, RoutedEventArgs e) {

            // Without a selected item the quick list has no range to apply, so the panel stays
            // open.
            if (TypeView != 1 && SelectedItem == null) {
                return;
            }

            if (TypeView == 1) {
                if (((RadioButton)this.rbLast).IsChecked == true) {
                    // The checks short-circuit from left to right, so Convert.ToInt32 runs only on
                    // digits that ValidateText has already capped at the number of days since
                    // DateTime.MinValue, which fits in an int. "0" is rejected here because
                    // ValidateText accepts it. For example, "200000" with months fails only in
                    // LastOutOfRange.
                    if (this.txtLast.Text.Length == 0 || ValidateText(this.txtLast.Text) || this.txtLast.Text == "0" || LastOutOfRange(Convert.ToInt32(this.txtLast.Text), this.cbDimension.SelectedIndex)) {
                        this.txtLast.Focus();
                        this.txtLast.SelectAll();
                        return;
                    }
                }

                if (((RadioButton)this.rbBetween).IsChecked == true) {
                    // Only the date parts are compared, so a same-day range passes whatever the
                    // picker times are.
                    if (fromDate.Date > toDate.Date) {
                        this.dtpFrom.Focus();
                        return;
                    }
                }
            }

            this.lvDefaultDates.SelectionChanged -= ListView_SelectionChanged;

            ApplyAction(this, e);
        }

        public override void Cancel_Click(object sender, RoutedEventArgs e) {
            this.lvDefaultDates.SelectionChanged -= ListView_SelectionChanged;
            CancelAction(this, e);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Marks the filter active in both views, after the mode, dates and title have been
        /// written.
        /// </summary>
        private void ApplyFilterProperties() {

            switch (TypeView) {
                default:

                    FilterProperties.PeriodMode = FilterMode.fmDefault;
                    // Copies the preset's own range and label, so reopening the panel the same day
                    // preselects the same preset in UpdateControls.
                    FilterProperties.FromDate = SelectedItem.FromDate;
                    FilterProperties.ToDate = SelectedItem.ToDate;
                    FilterProperties.FilterTitle = SelectedItem.Label;

                    break;

                case 1:
                    this.ApplyAdvancedFilterProperties();
                    break;
            }

            FilterProperties.isActive = true;
        }

        private void ApplyAdvancedFilterProperties() {


            // The mode blocks run in order, and each one that is checked overwrites the mode,
            // dates and title written before it.
            if (((RadioButton)this.rbLast).IsChecked == true) { //Last

                FilterProperties.PeriodMode = FilterMode.fmCustom;
                // Placeholder range for a unit index outside 0 to 3; each known unit overwrites it
                // below.
                FilterProperties.ToDate = DateTime.Now.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
                FilterProperties.FromDate = DateTime.Now.Date;

                // The text was validated in OK_Click before this runs.
                int v = Convert.ToInt32(this.txtLast.Text);
                FilterProperties.IntValue = v;
                FilterProperties.Tag = this.cbDimension.SelectedIndex;
                switch (this.cbDimension.SelectedIndex) {

                    case 0://Days
                        FilterProperties.FromDate = DateTime.Now.Date.AddDays(v * -1);
                        // Unlike FromDate, this end is the current time plus 23:59:59, not the end
                        // of today's date.
                        FilterProperties.ToDate = DateTime.Now.AddHours(23).AddMinutes(59).AddSeconds(59);
                        FilterProperties.FilterTitle = AT.MIN.Tools.sprintf(DDCore.Localizer.LocalizeString.Invoke("msg3561"), v, Default_aspx.msg1103);
                        break;
                    case 1://Weeks
                        // Weeks go back seven days each, so v = 2 starts the range 14 days before
                        // today's midnight.
                        FilterProperties.FromDate = DateTime.Now.Date.AddDays(v * 7 * -1);
                        FilterProperties.ToDate = DateTime.Now.AddHours(23).AddMinutes(59).AddSeconds(59);
                        FilterProperties.FilterTitle = AT.MIN.Tools.sprintf(DDCore.Localizer.LocalizeString.Invoke("msg3561"), v, Default_aspx.msg1106);
                        break;
                    case 2://Months
                        // AddMonths clamps the day to the target month's length, so a day past
                        // that month's end becomes its last day.
                        FilterProperties.FromDate = DateTime.Now.Date.AddMonths(v * -1);
                        FilterProperties.ToDate = DateTime.Now.AddHours(23).AddMinutes(59).AddSeconds(59);
                        FilterProperties.FilterTitle = AT.MIN.Tools.sprintf(DDCore.Localizer.LocalizeString.Invoke("msg3561"), v, Default_aspx.msg1108);
                        break;
                    case 3://Years
                        FilterProperties.FromDate = DateTime.Now.Date.AddYears(v * -1);
                        FilterProperties.ToDate = DateTime.Now.AddHours(23).AddMinutes(59).AddSeconds(59);
                        FilterProperties.FilterTitle = AT.MIN.Tools.sprintf(DDCore.Localizer.LocalizeString.Invoke("msg3561"), v, Default_aspx.msg1112);
                        break;
                }
            }

            if (((RadioButton)this.rbExactly).IsChecked == true) { //Exactly
                FilterProperties.PeriodMode = FilterMode.fmEquals;
                FilterProperties.FromDate = ExactlyDate.Date;
                // Covers the whole chosen day, from midnight to 23:59:59.
                FilterProperties.ToDate = ExactlyDate.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
                FilterProperties.FilterTitle = rbExactly.Content.ToString() + " - " + ExactlyDate.Date.ToString("MMMM dd, yyyy");
            }

            if (((RadioButton)this.rbBefore).IsChecked == true) { //Before
                FilterProperties.PeriodMode = FilterMode.fmLess;
                // The before mode has no lower bound, so the range starts at DateTime.MinValue.
                FilterProperties.FromDate = DateTime.MinValue;
                FilterProperties.ToDate = BeforeDate.Date.AddHours(23).AddMinutes(59).AddSeconds(59);

                FilterProperties.FilterTitle = AT.MIN.Tools.sprintf(DDCore.Localizer.LocalizeString.Invoke("msg3562"), FilterProperties.ToDate.ToString("MMMM dd, yyyy"));
            }

            if (((RadioButton)this.rbAfter).IsChecked == true) { //After
                FilterProperties.PeriodMode = FilterMode.fmOver;
                FilterProperties.FromDate = AfterDate.Date;
                // The after mode has no upper bound, so the range ends at DateTime.MaxValue.
                FilterProperties.ToDate = DateTime.MaxValue;
                FilterProperties.FilterTitle = AT.MIN.Tools.sprintf(DDCore.Localizer.LocalizeString.Invoke("msg3563"), FilterProperties.FromDate.ToString("MMMM dd, yyyy"));
            }

            if (((RadioButton)this.rbBetween).IsChecked == true) { //Between

                // Placeholder title; one of the two formatted titles below always replaces it.
                FilterProperties.FilterTitle = rbBetween.Content.ToString();
                FilterProperties.PeriodMode = FilterMode.fmBetween;
                FilterProperties.FromDate = FromDate.Date;
                FilterProperties.ToDate = ToDate.Date.AddHours(23).AddMinutes(59).AddSeconds(59);

                // When both ends fall in the same year, the start is printed without its year so
                // the year appears once.
                if (FilterProperties.FromDate.Year == FilterProperties.ToDate.Year) {
                    FilterProperties.FilterTitle = AT.MIN.Tools.sprintf(DDCore.Localizer.LocalizeString.Invoke("msg3544"), FilterProperties.FromDate.ToString("MMMM dd"), FilterProperties.ToDate.ToString("MMMM dd, yyyy"));
                }
                else {
                    FilterProperties.FilterTitle = AT.MIN.Tools.sprintf(DDCore.Localizer.LocalizeString.Invoke("msg3544"), FilterProperties.FromDate.ToString("MMMM dd, yyyy"), FilterProperties.ToDate.ToString("MMMM dd, yyyy"));
                }
            }
        }

        /// <summary>
        /// Builds five presets: today, yesterday, week-to-date, month-to-date and year-to-date.
        /// Each ends at 23:59:59 today, except yesterday, which ends at 23:59:59 that day. Each
        /// preset is selected if it equals the stored range exactly; a later match replaces an
        /// earlier one.
        /// </summary>
        private void UpdateControls() {

            this.ItemsCollection = new ObservableCollection<DateItem>();

            DateItem label = null;

            label = new DateItem();
            label.Label = Default_aspx.msg3556;
            label.FromDate = DateTime.Now.Date;
            label.ToDate = label.FromDate.AddHours(23).AddMinutes(59).AddSeconds(59);
            label.SubLabel = label.FromDate.ToString("MMMM dd, yyyy");
            this.ItemsCollection.Add(label);

            // Both ends must be equal, including the time of day, for the preset to count as the
            // current filter.
            if (label.FromDate == FilterProperties.FromDate && label.ToDate == FilterProperties.ToDate) {
                this.SelectedItem = label;
            }

            label = new DateItem();
            label.Label = Default_aspx.msg3557;
            label.FromDate = DateTime.Now.Date.AddDays(-1);
            label.ToDate = label.FromDate.AddHours(23).AddMinutes(59).AddSeconds(59);
            label.SubLabel = label.FromDate.ToString("MMMM dd, yyyy");
            this.ItemsCollection.Add(label);

            if (label.FromDate == FilterProperties.FromDate && label.ToDate == FilterProperties.ToDate) {
                this.SelectedItem = label;
            }

            label = new DateItem();
            label.Label = Default_aspx.msg3558;
            label.ToDate = DateTime.Now.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
            // DayOfWeek counts Sunday as 0, so on a Wednesday (3) the range starts three days
            // back, on Sunday.
            label.FromDate = DateTime.Now.Date.AddDays((int)DateTime.Now.Date.DayOfWeek * -1);
            label.SubLabel = AT.MIN.Tools.sprintf(DDCore.Localizer.LocalizeString.Invoke("msg3544"), label.FromDate.ToString("MMMM dd"), label.ToDate.ToString("MMMM dd, yyyy"));
            this.ItemsCollection.Add(label);

            if (label.FromDate == FilterProperties.FromDate && label.ToDate == FilterProperties.ToDate) {
                this.SelectedItem = label;
            }

            label = new DateItem();
            label.Label = Default_aspx.msg3559;
            label.ToDate = DateTime.Now.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
            // Going back Day - 1 days reaches the first of the month: on day 15 this adds -14.
            label.FromDate = DateTime.Now.Date.AddDays(DateTime.Now.Day * -1 + 1);
            label.SubLabel = AT.MIN.Tools.sprintf(DDCore.Localizer.LocalizeString.Invoke("msg3544"), label.FromDate.ToString("MMMM dd"), label.ToDate.ToString("MMMM dd, yyyy"));
            this.ItemsCollection.Add(label);

            if (label.FromDate == FilterProperties.FromDate && label.ToDate == FilterProperties.ToDate) {
                this.SelectedItem = label;
            }

            label = new DateItem();
            label.Label = Default_aspx.msg3560;
            // Going back DayOfYear - 1 days reaches the first of the year: on day 40 this adds
            // -39.
            label.FromDate = DateTime.Now.Date.AddDays(DateTime.Now.DayOfYear * -1 + 1);
            label.ToDate = DateTime.Now.Date.AddHours(23).AddMinutes(59).AddSeconds(59);
            label.SubLabel = label.ToDate.ToString("yyyy");
            this.ItemsCollection.Add(label);

            if (label.FromDate == FilterProperties.FromDate && label.ToDate == FilterProperties.ToDate) {
                this.SelectedItem = label;
            }
        }

        private void ComboBox_MouseEnter(object sender, MouseEventArgs e) {
            var wAnd = sender as ComboBox;

            // FindName returns null if the combo box's template has no element named Popup, which
            // the check below handles.
            var mainpop = (Popup)wAnd.Template.FindName("Popup", wAnd);

            // The null check attaches the placement callback only once, even though this handler
            // runs on every mouse enter.
            if (mainpop != null && mainpop.CustomPopupPlacementCallback == null)
                mainpop.CustomPopupPlacementCallback += popupFix;

        }

        private CustomPopupPlacement[] popupFix(Size popupSize, Size targetSize, Point p) {
            // Keeps the suggested X and sets Y to the target's height, so the popup's top edge
            // sits at the bottom of the combo box.
            p.Y = targetSize.Height;
            return new[] { new CustomPopupPlacement(p, PopupPrimaryAxis.Horizontal) };
        }

        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e) {
            // Setting Handled to true drops the typed text, so only accepted digits reach the box.
            e.Handled = ValidateText(e.Text);
        }

        /// <summary>
        /// Returns true when the text is invalid. That covers any non-digit, a number larger than
        /// the count of days since DateTime.MinValue, and text Convert.ToUInt64 rejects: an empty
        /// string throws FormatException, and too many digits throw OverflowException.
        /// </summary>
        private bool ValidateText(string str) {

            var regex = new System.Text.RegularExpressions.Regex("[^0-9]+");
            bool result = regex.IsMatch(str);

            if (!result) {
                try {
                    if (Convert.ToUInt64(str) > (ulong)(DateTime.Now - DateTime.MinValue).Days) {
                        return true;
                    }
                }
                catch (Exception) {
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns true when going back v units from today would leave the DateTime range. Only the
        /// exception matters, so the computed date is not kept. For example, AddMonths accepts at
        /// most 120000 months either way, so v = 200000 with unit 2 throws and returns true.
        /// </summary>
        private bool LastOutOfRange(int v, int unit) {
            try {
                DateTime start = DateTime.Now.Date;
                if (unit == 1) start.AddDays(v * 7 * -1);
                else if (unit == 2) start.AddMonths(v * -1);
                else if (unit == 3) start.AddYears(v * -1);
                else start.AddDays(v * -1);
            }
            catch (ArgumentOutOfRangeException) {
                return true;
            }
            return false;
        }

        #endregion

        #region User Events

        void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e) {

            // The list's selection is cast to DateItem; a cleared selection gives null and applies
            // nothing.
            this.SelectedItem = (DateItem)this.lvDefaultDates.SelectedItem;

            if (this.SelectedItem != null) {
                this.ApplyAction(this, e);
            }
        }
        #endregion
    }
}
