/*
 * Mirrors the disk-health fields of a DiskInfoWrapper into WPF dependency properties that views
 * can bind to. Assigning the wrapper, which the constructor also does, copies all seven values at
 * once through UpdateInfo. Later changes inside the wrapper reach these properties only when
 * UpdateInfo is called again or a wrapper is assigned again.
 */
using System.Windows;
using System.Windows.Media;
using DD.classes;

namespace DD.ViewModels;

public class DiskSmartInfo : BaseNotifier
{
    /// <summary>
    /// Registered without metadata, so each property holds its type's default (false or null) until
    /// UpdateInfo first copies a value in.
    /// </summary>
    public static readonly DependencyProperty IsOverHeatingProperty = DependencyProperty.Register("IsOverHeating", typeof(bool), typeof(DiskSmartInfo));

    public static readonly DependencyProperty HasIssueProperty = DependencyProperty.Register("HasIssue", typeof(bool), typeof(DiskSmartInfo));

    public static readonly DependencyProperty SmartTempProperty = DependencyProperty.Register("SmartTemp", typeof(string), typeof(DiskSmartInfo));

    public static readonly DependencyProperty IssueStringProperty = DependencyProperty.Register("IssueString", typeof(string), typeof(DiskSmartInfo));

    public static readonly DependencyProperty SmartDetailsProperty = DependencyProperty.Register("SmartDetails", typeof(string), typeof(DiskSmartInfo));

    public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(DiskSmartInfo));

    public static readonly DependencyProperty ImageExtraLargeProperty = DependencyProperty.Register("ImageExtraLarge", typeof(ImageSource), typeof(DiskSmartInfo));

    /// <summary>
    /// Backing field for the wrapper that is read from. UpdateInfo dereferences it directly, so
    /// assigning null through the property throws at once.
    /// </summary>
    private DiskInfoWrapper diskInfoWrapper;

    public DiskInfoWrapper DiskInfoWrapper
    {
        get
        {
            return diskInfoWrapper;
        }
        set
        {
            diskInfoWrapper = value;
            // Assigning a wrapper refreshes every bound value straight away, so the properties
            // never keep values from the previous wrapper.
            UpdateInfo();
        }
    }

    public bool IsOverHeating
    {
        get
        {
            return (bool)GetValue(IsOverHeatingProperty);
        }
        set
        {
            SetValue(IsOverHeatingProperty, value);
        }
    }

    public bool HasIssue
    {
        get
        {
            return (bool)GetValue(HasIssueProperty);
        }
        set
        {
            SetValue(HasIssueProperty, value);
        }
    }

    public string SmartTemp
    {
        get
        {
            return (string)GetValue(SmartTempProperty);
        }
        set
        {
            SetValue(SmartTempProperty, value);
        }
    }

    public string IssueString
    {
        get
        {
            return (string)GetValue(IssueStringProperty);
        }
        set
        {
            SetValue(IssueStringProperty, value);
        }
    }

    public string SmartDetails
    {
        get
        {
            return (string)GetValue(SmartDetailsProperty);
        }
        set
        {
            SetValue(SmartDetailsProperty, value);
        }
    }

    public string Label
    {
        get
        {
            return (string)GetValue(LabelProperty);
        }
        set
        {
            SetValue(LabelProperty, value);
        }
    }

    public ImageSource ImageExtraLarge
    {
        get
        {
            return (ImageSource)GetValue(ImageExtraLargeProperty);
        }
        set
        {
            SetValue(ImageExtraLargeProperty, value);
        }
    }

    /// <summary>
    /// Goes through the property setter rather than the field, so all values are filled in before
    /// the constructor returns.
    /// </summary>
    public DiskSmartInfo(DiskInfoWrapper d)
    {
        DiskInfoWrapper = d;
    }

    /// <summary>
    /// Copies each value from the current wrapper in turn. Each SetValue raises the
    /// dependency-property change that bindings watch. The wrapper must not be null.
    /// </summary>
    public void UpdateInfo()
    {
        IsOverHeating = diskInfoWrapper.IsOverHeating;
        HasIssue = diskInfoWrapper.HasIssue;
        SmartTemp = diskInfoWrapper.SmartTemp;
        IssueString = diskInfoWrapper.IssueString;
        SmartDetails = diskInfoWrapper.SmartDetails;
        Label = diskInfoWrapper.Label;
        ImageExtraLarge = diskInfoWrapper.ImageExtraLarge;
    }
}
