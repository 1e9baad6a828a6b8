/*
 * Edits a file-size filter in one of three modes: over a size, less than a size, or between two
 * sizes. Sizes are stored in FilterProperties as byte counts, together with a unit index in Tag.
 * InitProperties divides the stored bytes back into the chosen unit to fill the editable values.
 * ApplyFilterProperties multiplies the typed numbers by the selected combo box item's Tag and
 * writes the results back. OK_Click runs ValidateData before applying. Closing the control reloads
 * the stored values, so unapplied edits are dropped.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AT.MIN;
using DD.Resources.Strings;
using DD.Views;
using static DDCore.Localizer;
using Primitives = System.Windows.Controls.Primitives;

namespace DD.UserControls;

/*
  * Summary: The "Size" UserControl class
  * 
  * */

public partial class FilterSize : FilterBaseView
{
    #region Private Properties

    private ulong overValue = 0;
    private ulong lessValue = 0;

    /// <summary>
    /// Unit multipliers indexed by the dimension values: index 0 is 1 byte and each next index is
    /// 1024 times larger. Index 2, the default, is 1024*1024.
    /// </summary>
    private readonly ulong[] dimm = [1, 1024, 1024 * 1024, 1024UL * 1024 * 1024, 1024UL * 1024 * 1024 * 1024];

    private int overDimension = 2;
    private int lessDimension = 2;
    private int betweenDimension = 2;

    private string fromStrValue = "";
    private string toStrValue = "";

    #endregion

    #region Initializers

    public FilterSize(FilterObject obj)
    {
        InitializeComponent();
        FilterProperties = obj;
    }

    #endregion

    #region Public Properties

    public int OverDimension
    {
        get => overDimension;
        set
        {
            overDimension = value;
            OnPropertyChanged(nameof(OverDimension));
        }
    }

    public ulong OverValue
    {
        get => overValue;
        set
        {
            overValue = value;
            OnPropertyChanged(nameof(OverValue));
        }
    }

    public int LessDimension
    {
        get => lessDimension;
        set
        {
            lessDimension = value;
            OnPropertyChanged(nameof(LessDimension));
        }
    }

    public ulong LessValue
    {
        get => lessValue;
        set
        {
            lessValue = value;
            OnPropertyChanged(nameof(LessValue));
        }
    }

    public int BetweenDimension
    {
        get => betweenDimension;
        set
        {
            betweenDimension = value;
            OnPropertyChanged(nameof(BetweenDimension));
        }
    }

    public string FromStrValue
    {
        get => fromStrValue;
        set
        {
            fromStrValue = value;
            // Parsing keeps FromValue in step with the text; text that is empty or not numeric
            // gives 0. ValidateData compares FromValue with ToValue.
            if (!ulong.TryParse(fromStrValue.ToString(), out var a))
                FromValue = 0;
            else
                FromValue = a;
            OnPropertyChanged(nameof(FromStrValue));
        }
    }

    public string ToStrValue
    {
        get => toStrValue;
        set
        {
            toStrValue = value;
            if (!ulong.TryParse(toStrValue.ToString(), out var a))
                ToValue = 0;
            else
                ToValue = a;
            OnPropertyChanged(nameof(ToStrValue));
        }
    }

    public ulong FromValue { get; set; } = 0;
    public ulong ToValue { get; set; } = 0;

    #endregion

    #region Private Methods

    /// <summary>
    ///     Convert text to ulong
    /// </summary>
    /// <param name="txt">the text</param>
    /// <returns>Integer of text</returns>
    private ulong ConvertToUlong(string txt)
    {
        // Any conversion failure, such as empty text, letters or a number above ulong.MaxValue,
        // yields 0.
        try
        {
            return Convert.ToUInt64(txt);
        }
        catch (Exception)
        {
            return 0;
        }
    }

    #endregion

    #region Public Methods

    public override void ShowingControl(object sender, EventArgs args)
    {
        base.ShowingControl(sender, args);
    }

    public override void ClosingControl(object sender, EventArgs args)
    {
        base.ClosingControl(sender, args);
        // Reloads the values from FilterProperties so edits that were never applied do not survive
        // a close.
        InitProperties();
    }

    public override void ApplyAction(object sender, EventArgs args)
    {
        base.ApplyAction(sender, args);
    }

    public override void ResetAction(object sender, EventArgs args)
    {
        // Restores the default "over" mode with unit index 2 and zero sizes, then refreshes the
        // fields from them.
        FilterProperties.FromSize = 0;
        FilterProperties.ToSize = 0;
        FilterProperties.Tag = 2;
        FilterProperties.PeriodMode = FilterMode.fmOver;
        InitProperties();
    }

    public override void OK_Click(object sender, RoutedEventArgs e)
    {
        // On invalid input, ValidateData has already focused the bad field. Returning here leaves
        // FilterProperties unchanged.
        if (ValidateData())
            ApplyFilterProperties();
        else
            return;
        ApplyAction(this, e);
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
        ulong a;
        // Fields are cleared first so the modes not selected below show empty or zero values.
        OverValue = LessValue = 0;
        OverDimension = LessDimension = BetweenDimension = 2;
        FromStrValue = ToStrValue = "";

        switch (FilterProperties.PeriodMode)
        {
            case FilterMode.fmOver:
                rbOver.IsChecked = true;
                OverDimension = FilterProperties.Tag;
                // Integer division turns stored bytes back into units. For example, FromSize
                // 5242880 with Tag 2 gives 5242880 / 1048576 = 5. A non-whole amount is truncated.
                // Tag must be 0 to 4 to index dimm.
                OverValue = FilterProperties.FromSize / dimm[OverDimension];
                break;

            case FilterMode.fmBetween:
                rbBetween.IsChecked = true;
                BetweenDimension = FilterProperties.Tag;
                a = FilterProperties.FromSize / dimm[BetweenDimension];
                FromStrValue = a.ToString();
                a = FilterProperties.ToSize / dimm[BetweenDimension];
                ToStrValue = a.ToString();
                break;

            case FilterMode.fmLess:
                rbLess.IsChecked = true;
                LessDimension = FilterProperties.Tag;
                LessValue = FilterProperties.ToSize / dimm[LessDimension];
                break;
        }
    }

    /// <summary>
    ///     Updates the filter properties
    /// </summary>
    private void ApplyFilterProperties()
    {
        if (rbOver.IsChecked.Value)
        {
            FilterProperties.PeriodMode = FilterMode.fmOver;

            ulong a;
            var item = (ComboBoxItem)cbOver.SelectedItem;
            // The title is built from the raw text and the unit item's display content, not from
            // the parsed number.
            FilterProperties.FilterTitle = Tools.sprintf(LocalizeString.Invoke("msg3542"), new object[] { txtOver.Text }) +
                                           " " + item.Content;

            a = ConvertToUlong(txtOver.Text);
            a *= Convert.ToUInt64(item.Tag);
            // A zero or unparsable entry becomes a 1-byte lower bound, so "over" always sets a
            // nonzero FromSize.
            if (a == 0) a++;
            FilterProperties.FromSize = a;
            // "Over" has no upper limit, so ToSize takes the largest possible value.
            FilterProperties.ToSize = ulong.MaxValue;
            FilterProperties.isActive = true;
            FilterProperties.Tag = OverDimension;
        }

        if (rbLess.IsChecked.Value)
        {
            FilterProperties.PeriodMode = FilterMode.fmLess;

            ulong a;
            var item = (ComboBoxItem)cbLess.SelectedItem;

            FilterProperties.FilterTitle = Tools.sprintf(LocalizeString.Invoke("msg3543"), new object[] { txtLess.Text }) +
                                           " " + item.Content;
            a = ConvertToUlong(txtLess.Text);

            // "Less" sets only an upper limit; FromSize 0 leaves the lower end open.
            FilterProperties.ToSize = a * Convert.ToUInt64(item.Tag);
            FilterProperties.FromSize = 0;
            FilterProperties.isActive = true;
            FilterProperties.Tag = LessDimension;
        }

        if (rbBetween.IsChecked.Value)
        {
            FilterProperties.PeriodMode = FilterMode.fmBetween;

            ulong a;
            var item = (ComboBoxItem)cbBetween.SelectedItem;
            FilterProperties.FilterTitle = Tools.sprintf(LocalizeString.Invoke("msg3544"),
                                               new object[] { txtFrom.Text, txtTo.Text }) + " " + item.Content;
            a = ConvertToUlong(txtFrom.Text);

            FilterProperties.FromSize = a * Convert.ToUInt64(item.Tag);
            a = ConvertToUlong(txtTo.Text);
            FilterProperties.ToSize = a * Convert.ToUInt64(item.Tag);
            FilterProperties.isActive = true;
            FilterProperties.Tag = BetweenDimension;
        }
    }

    private void ComboBox_MouseEnter(object sender, MouseEventArgs e)
    {
        var cmb = sender as ComboBox;
        var popup = (Primitives.Popup)cmb.Template.FindName("Popup", cmb);
        // The null check attaches the placement callback only once, even though this runs on every
        // mouse enter.
        if (popup != null && popup.CustomPopupPlacementCallback == null)
            popup.CustomPopupPlacementCallback += popupFix;
    }

    private Primitives.CustomPopupPlacement[] popupFix(Size popupSize, Size targetSize, Point p)
    {
        // Keeps the proposed horizontal position and sets the vertical offset to the target's
        // height, placing the popup directly below the combo box.
        p.Y = targetSize.Height;
        return new[]
        {
            new Primitives.CustomPopupPlacement(p, Primitives.PopupPrimaryAxis.Horizontal)
        };
    }

    private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
    {
        // Setting Handled to true rejects the typed characters, so only input that ValidateText
        // accepts reaches the text box.
        e.Handled = ValidateText(e.Text);
    }

    /// <summary>
    ///     returns true if the text is not a valid number
    /// </summary>
    private bool ValidateText(string str)
    {
        // Returns true for invalid text. For example, "12a" matches the non-digit pattern. A
        // string of digits can still fail conversion if it exceeds ulong.MaxValue, and empty text
        // also fails conversion; both give true.
        var _Regex = new System.Text.RegularExpressions.Regex("[^0-9]+");
        var b = _Regex.IsMatch(str);
        if (!b)
            try
            {
                Convert.ToUInt64(str);
            }
            catch (Exception)
            {
                b = true;
            }

        return b;
    }

    /// <summary>
    ///     Check if the inserted data is correct
    /// </summary>
    /// <returns>true if data is OK</returns>
    public bool ValidateData()
    {
        if (rbOver.IsChecked.Value)
        {
            if (txtOver.Text.Length > 0 && !ValidateText(txtOver.Text))
            {
                return true;
            }

            txtOver.Focus();
            txtOver.SelectAll();
            return false;
        }

        if (rbLess.IsChecked.Value)
        {
            // Besides the text check, "less" also requires LessValue above zero, since a "less
            // than 0" bound would match nothing.
            if (txtLess.Text.Length > 0 && LessValue > 0 && !ValidateText(txtLess.Text))
            {
                return true;
            }

            txtLess.Focus();
            txtLess.SelectAll();
            return false;
        }

        if (rbBetween.IsChecked.Value)
        {
            if (txtFrom.Text.Length == 0 || ValidateText(txtFrom.Text))
            {
                txtFrom.Focus();
                txtFrom.SelectAll();
                return false;
            }

            // ToValue and FromValue are in the same unit, so the comparison rejects ranges like
            // from 10 to 10 or from 10 to 5.
            if (txtTo.Text.Length == 0 || ToValue <= FromValue || ValidateText(txtTo.Text))
            {
                txtTo.Focus();
                txtTo.SelectAll();
                return false;
            }

            //two values are valid
            return true;
        }

        // No mode radio button is checked, so there is nothing to apply.
        return false;
    }

    #endregion
}
