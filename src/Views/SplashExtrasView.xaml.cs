/*
 * Exposes the text, link, images and gradient colours of a splash panel as dependency properties
 * that XAML can set or bind. Each property is registered statically under the name of its CLR
 * wrapper, and each wrapper reads through GetValue and writes through SetValue followed by
 * OnPropertyChanged. Values set by bindings, styles or XAML attributes go straight to the
 * dependency property and skip the wrapper's setter, so OnPropertyChanged runs only for
 * assignments made in code.
 */
namespace DD.Views;

using System.Windows;
using System.Windows.Media;

public partial class SplashExtrasView : BaseView
{
    /// <summary>
    /// The registered names must match the wrapper names for XAML to resolve them; no metadata is
    /// given, so the string and image properties start null and the colours start as the default
    /// Color with all channels zero.
    /// </summary>
    public static DependencyProperty MainLabelProperty = DependencyProperty.Register("MainLabel", typeof(string), typeof(SplashExtrasView));
    public static DependencyProperty SubLabelProperty = DependencyProperty.Register("SubLabel", typeof(string), typeof(SplashExtrasView));
    public static DependencyProperty TutorialLabelProperty = DependencyProperty.Register("TutorialLabel", typeof(string), typeof(SplashExtrasView));
    public static DependencyProperty TutorialLinkProperty = DependencyProperty.Register("TutorialLink", typeof(string), typeof(SplashExtrasView));
    public static DependencyProperty ActionLabelProperty = DependencyProperty.Register("ActionLabel", typeof(string), typeof(SplashExtrasView));
    public static DependencyProperty BackgroundImageSourceProperty = DependencyProperty.Register("BackgroundImageSource", typeof(ImageSource), typeof(SplashExtrasView));
    public static DependencyProperty CaptionImageSourceProperty = DependencyProperty.Register("CaptionImageSource", typeof(ImageSource), typeof(SplashExtrasView));
    public static DependencyProperty BackgroundColorBeginProperty = DependencyProperty.Register("BackgroundColorBegin", typeof(Color), typeof(SplashExtrasView));
    public static DependencyProperty BackgroundColorEndProperty = DependencyProperty.Register("BackgroundColorEnd", typeof(Color), typeof(SplashExtrasView));

    public SplashExtrasView()
    {
        InitializeComponent();
    }

    #region Html label

    public string MainLabel
    {
        get { return (string)GetValue(MainLabelProperty); }
        set
        {
            // SetValue runs before the notification, so listeners that read MainLabel in response
            // already see the new value.
            SetValue(MainLabelProperty, value);
            OnPropertyChanged();
        }
    }

    public string SubLabel
    {
        get { return (string)GetValue(SubLabelProperty); }
        set
        {
            SetValue(SubLabelProperty, value);
            OnPropertyChanged();
        }
    }

    public string TutorialLabel
    {
        get { return (string)GetValue(TutorialLabelProperty); }
        set
        {
            SetValue(TutorialLabelProperty, value);
            OnPropertyChanged();
        }
    }

    public string TutorialLink
    {
        get { return (string)GetValue(TutorialLinkProperty); }
        set
        {
            // Stored as a plain string; nothing here checks that it is a well-formed link.
            SetValue(TutorialLinkProperty, value);
            OnPropertyChanged();
        }
    }

    public string ActionLabel
    {
        get { return (string)GetValue(ActionLabelProperty); }
        set
        {
            SetValue(ActionLabelProperty, value);
            OnPropertyChanged();
        }
    }

    public ImageSource BackgroundImageSource
    {
        get { return (ImageSource)GetValue(BackgroundImageSourceProperty); }
        set
        {
            SetValue(BackgroundImageSourceProperty, value);
            OnPropertyChanged();
        }
    }

    public ImageSource CaptionImageSource
    {
        get { return (ImageSource)GetValue(CaptionImageSourceProperty); }
        set
        {
            SetValue(CaptionImageSourceProperty, value);
            OnPropertyChanged();
        }
    }

    public Color BackgroundColorBegin
    {
        // Color is a value type, so this unboxing cast always finds a value, the all-zero default
        // if nothing was set.
        get { return (Color)GetValue(BackgroundColorBeginProperty); }
        set
        {
            SetValue(BackgroundColorBeginProperty, value);
            OnPropertyChanged();
        }
    }

    public Color BackgroundColorEnd
    {
        get { return (Color)GetValue(BackgroundColorEndProperty); }
        set
        {
            SetValue(BackgroundColorEndProperty, value);
            OnPropertyChanged();
        }
    }

    #endregion
}
