/*
 * A size filter panel with three modes (over a size, under a size, between two sizes), each paired
 * with a unit index into a table of powers of 1024. InitProperties loads the panel from the shared
 * FilterObject by dividing its byte sizes by the unit multiplier; OK_Click validates the text
 * boxes, then ApplyFilterProperties multiplies the entered numbers back into bytes, builds a
 * localized title and marks the filter active. Closing or resetting reloads the panel, so edits
 * that were not confirmed are discarded. Text input is limited to digits that fit in a UInt64.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Resources;
using AT.MIN;
using DD.Views;
using DDCore;
using Microsoft.Win32;
using System.Text.RegularExpressions;

namespace DD.UserControls
{
    /// <summary>
    /// Логика взаимодействия для FilterSize.xaml
    /// </summary>
    public partial class FilterSize : FilterBaseView
    {
        /// <summary>
        /// Unit multipliers by index: 0 is 1, 1 is 1024, 2 is 1,048,576, 3 is 1024³ and 4 is 1024⁴;
        /// the last entry uses UL operands so its product is computed as ulong.
        /// </summary>
        private ulong[] dimm = new ulong[] { 1, 1024, 1024 * 1024, 1024 * 1024 * 1024, 1024UL * 1024UL * 1024UL * 1024UL };

        /// <summary>
        /// Unit index for the "over" mode; it defaults to 2 and is saved in FilterProperties.Tag
        /// when that mode is applied.
        /// </summary>
        private int overDimension = 2;
        public int OverDimension
        {
            get { return this.overDimension; }
            set 
            { 
                this.overDimension = value; 
                OnPropertyChanged("OverDimension");
            }
        }
        private ulong overValue = 0;
        public ulong OverValue
        {
            get { return this.overValue; }
            set 
            { 
                this.overValue = value; 
                OnPropertyChanged("OverValue");
            }
        }

        private int lessDimension = 2;
        public int LessDimension
        {
            get { return this.lessDimension; }
            set 
            { 
                this.lessDimension = value;
                OnPropertyChanged("LessDimension");
            }
        }
        private ulong lessValue = 0;
        public ulong LessValue
        {
            get { return this.lessValue; }
            set 
            {
                this.lessValue = value;
                OnPropertyChanged("LessValue");
            }
        }

        private int betweenDimension = 2;
        public int BetweenDimension
        {
            get { return this.betweenDimension; }
            set 
            { 
                this.betweenDimension = value;
                OnPropertyChanged("BetweenDimension");
            }
        }

        private string fromStrValue = "";
        public string FromStrValue
        {
            get { return this.fromStrValue; }
            set
            {
                this.fromStrValue = value;
                UInt64 oResult;
                // Empty, non-numeric, negative or out-of-range text sets FromValue to 0; "12"
                // gives 12, "-5" gives 0.
                if (!UInt64.TryParse(fromStrValue.ToString(), out oResult))
                {
                    FromValue = 0;
                }
                else
                {
                    FromValue = oResult;
                }
                OnPropertyChanged("FromStrValue");
            }
        }

        private string toStrValue = "";
        public string ToStrValue
        {
            get { return this.toStrValue; }
            set
            {
                this.toStrValue = value;
                UInt64 oResult;
                // Parsed the same way as FromStrValue: a bad entry makes ToValue 0, which then
                // fails the To > From check in ValidateData.
                if (!UInt64.TryParse(toStrValue.ToString(), out oResult))
                {
                    ToValue = 0;
                }
                else
                {
                    ToValue = oResult;
                }
                OnPropertyChanged("ToStrValue");
            }
        }
        /// <summary>
        /// FromValue and ToValue raise no change notices; they exist for the range comparison in
        /// ValidateData.
        /// </summary>
        public UInt64 FromValue
        {
            get;
            set;
        }

        public UInt64 ToValue
        {
            get;
            set;
        }

        public FilterSize(FilterObject obj) : base()
        {
            InitializeComponent();
            FilterProperties = obj;
        }

        public override void ShowingControl(object sender, EventArgs args)
        {
            base.ShowingControl(sender,args);
        }

        public override void ClosingControl(object sender, EventArgs args)
        {
            base.ClosingControl(sender,args);
            // Reloading from FilterProperties on close drops anything typed but not applied.
            InitProperties();
        }

        public override void ApplyAction(object sender, EventArgs args)
        {
            base.ApplyAction(sender, args);
        }

        public override void ResetAction(object sender, EventArgs args)
        {
            // Restores the default: "over" mode with unit index 2 and zero sizes, then refreshes
            // the controls to match.
            FilterProperties.Tag = 2;
            FilterProperties.ToSize = FilterProperties.FromSize = 0;
            FilterProperties.PeriodMode = FilterMode.fmOver;
            InitProperties();
        }

        public override void OK_Click(object sender, RoutedEventArgs e)
        {
            // On invalid input ValidateData has already focused and selected the offending box,
            // and nothing is applied.
            if (!ValidateData())
            {
                return;
            }

            ApplyFilterProperties();
            this.ApplyAction(this,e);
        }

        public override void Cancel_Click(object sender, RoutedEventArgs e)
        {
            CancelAction(this, e);
        }

        public override void Init()
        {
            base.Init();
            InitProperties();
        }

        private void InitProperties()
        {
            // Every field is cleared first, so only the fields of the stored mode end up filled.
            LessValue = OverValue = 0;
            OverDimension = LessDimension = BetweenDimension = 2;
            FromStrValue = ToStrValue = "";
            switch (FilterProperties.PeriodMode)
            {
                case FilterMode.fmOver:
                    {
                        rbOver.IsChecked = true;
                        // Tag must hold an int index from 0 to 4 for dimm. Sizes are stored in
                        // bytes and divided with integer division: FromSize 5,242,880 with Tag 2
                        // gives 5,242,880 / 1,048,576 = 5, while 1,500,000 would show as 1.
                        OverDimension = (int)FilterProperties.Tag;
                        OverValue = FilterProperties.FromSize / dimm[OverDimension];
                        break;
                    }
                case FilterMode.fmLess:
                    {
                        rbLess.IsChecked = true;
                        LessDimension = (int)FilterProperties.Tag;
                        LessValue = FilterProperties.ToSize / dimm[LessDimension];
                        break;
                    }
                case FilterMode.fmBetween:
                    {
                        rbBetween.IsChecked = true;
                        BetweenDimension = (int)FilterProperties.Tag;
                        // Between mode fills the string properties, whose setters also refresh
                        // FromValue and ToValue.
                        var oResult = FilterProperties.FromSize / dimm[BetweenDimension];
                        FromStrValue = oResult.ToString();

                        oResult = FilterProperties.ToSize / dimm[BetweenDimension];
                        ToStrValue = oResult.ToString();
                        break;
                    }
            }   
        }

        private UInt64 ConvertToUlong(string txt)
        {
            try
            {
                // Any conversion failure, such as empty text, letters or a value over
                // UInt64.MaxValue, falls through to return 0.
                return System.Convert.ToUInt64(txt);
            }
            catch (System.Exception)
            { }
            return 0;
        }

        private void ApplyFilterProperties()
        {
            // Each branch writes the mode, a localized title, the byte range, the active flag and
            // the unit index; the byte multiplier comes from the chosen combo item's Tag, not from
            // dimm.
            if ((bool)rbOver.IsChecked)
            {
                FilterProperties.PeriodMode = FilterMode.fmOver;
                ComboBoxItem selectedItem = (ComboBoxItem)cbOver.SelectedItem;
                FilterProperties.FilterTitle = Tools.sprintf(Localizer.LocalizeString("msg3542"), txtOver.Text ) + " " + selectedItem.Content?.ToString();
                var oValue = ConvertToUlong(txtOver.Text);
                // For example, "3" with an item Tag of 1024 gives FromSize 3072; the upper bound
                // is left open as UInt64.MaxValue.
                FilterProperties.FromSize = oValue * System.Convert.ToUInt64(selectedItem.Tag);
                FilterProperties.ToSize = UInt64.MaxValue;
                FilterProperties.isActive = true;
                FilterProperties.Tag = OverDimension;
            }
            if ((bool)rbLess.IsChecked)
            {
                FilterProperties.PeriodMode = FilterMode.fmLess;
                ComboBoxItem selectedItem = (ComboBoxItem)cbLess.SelectedItem;
                FilterProperties.FilterTitle = Tools.sprintf(Localizer.LocalizeString("msg3543"), txtLess.Text ) + " " + selectedItem.Content?.ToString();
                var oValue = ConvertToUlong(txtLess.Text);
                FilterProperties.ToSize = oValue * System.Convert.ToUInt64(selectedItem.Tag);
                // "Less" mode counts from zero bytes up to the entered size.
                FilterProperties.FromSize = 0;
                FilterProperties.isActive = true;
                FilterProperties.Tag = LessDimension;
            }
            if ((bool)rbBetween.IsChecked)
            {
                FilterProperties.PeriodMode = FilterMode.fmBetween;
                ComboBoxItem selectedItem = (ComboBoxItem)cbBetween.SelectedItem;
                FilterProperties.FilterTitle = Tools.sprintf(Localizer.LocalizeString("msg3544"), txtFrom.Text, txtTo.Text) + " " + selectedItem.Content?.ToString();
                var oValue = ConvertToUlong(txtFrom.Text);
                FilterProperties.FromSize = oValue * System.Convert.ToUInt64(selectedItem.Tag);
                oValue = ConvertToUlong(txtTo.Text);
                // Both bounds use the one unit selected in cbBetween.
                FilterProperties.ToSize = oValue * System.Convert.ToUInt64(selectedItem.Tag);
                FilterProperties.isActive = true;
                FilterProperties.Tag = BetweenDimension;
            }
        }

        #region Actions

        private void ComboBox_MouseEnter(object sender, MouseEventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            Popup popup = (Popup)cb.Template.FindName("Popup", cb);
            // The callback is added only while none is set, so repeated mouse entries do not stack
            // handlers.
            if (popup != null && popup.CustomPopupPlacementCallback == null)
            {
                popup.CustomPopupPlacementCallback += popupFix;
            }
        }

        // https://stackoverflow.com/questions/4646808/wpf-combobox-always-draw-drop-down-below/6852645#6852645

        private CustomPopupPlacement[] popupFix(Size popupSize, Size targetSize, Point p)
        {
            // Setting Y to the target's height places the drop-down directly below the combo box,
            // and the single placement returned leaves WPF no other position to pick.
            p.Y = targetSize.Height;
            return new CustomPopupPlacement[] { new CustomPopupPlacement(p, PopupPrimaryAxis.Horizontal) };
        }

        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled to true rejects the typed text, so any character ValidateText flags
            // is never inserted.
            e.Handled = ValidateText(e.Text);
        }

        /// <summary>
        /// Returns true when the text is invalid: it contains a non-digit, or it is all digits but
        /// does not convert to UInt64. For example, "42" gives false, "4a" gives true,
        /// "18446744073709551616" overflows and gives true, and an empty string fails conversion
        /// and gives true.
        /// </summary>
        private bool ValidateText(string str)
        {
            Regex regex = new Regex("[^0-9]+");
            bool bResult = regex.IsMatch(str);
            if (!bResult)
            {
                try
                {
                    System.Convert.ToUInt64(str);
                }
                catch (System.Exception)
                {
                    bResult = true;
                }
            }
            return bResult;
        }

        public bool ValidateData()
        {
            if ((bool)rbOver.IsChecked)
            {
                // "Over" mode accepts any non-empty number, including 0.
                if (txtOver.Text.Length > 0 && !ValidateText(txtOver.Text))
                {
                    return true;
                }

                txtOver.Focus();
                txtOver.SelectAll();
                return false;
            }
            else if ((bool)rbLess.IsChecked)
            {
                // "Less" mode also requires LessValue above 0, so a zero upper bound is rejected.
                if (txtLess.Text.Length > 0 && LessValue > 0 && !ValidateText(txtLess.Text))
                {
                    return true;
                }

                txtLess.Focus();
                txtLess.SelectAll();
                return false;
            }
            else if ((bool)rbBetween.IsChecked)
            {
                if (txtFrom.Text.Length == 0 || ValidateText(txtFrom.Text))
                {
                    txtFrom.Focus();
                    txtFrom.SelectAll();
                    return false;
                }

                // The upper bound must be strictly greater than the lower one, as parsed by the
                // string setters; From "10" with To "10" fails and focuses txtTo.
                if (txtTo.Text.Length == 0 || ToValue <= FromValue || ValidateText(txtTo.Text))
                {
                    txtTo.Focus();
                    txtTo.SelectAll();
                    return false;
                }
                return true;
            }
            else
            {
                // With no mode selected there is nothing to apply.
                return false;
            }
        }
        #endregion
    } 
}
