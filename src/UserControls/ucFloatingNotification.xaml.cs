/*
 * Defines a floating notification view whose text, image, button label and visibility flags are
 * dependency properties for XAML binding. Its two button handlers route to the application's
 * shared main command. Both buttons call Global.Instance.MainCommand.Execute with a command
 * identifier and the control itself, so whatever handles those commands receives this instance and
 * can read its properties. The simple-text flag defaults to on and the HTML flag to off.
 * NotificationType is a plain property kept beside the dependency properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DD.classes;
using DD.Commands;
using DD.Views;

namespace DD.UserControls
{
    /// <summary>
    /// Interaction logic for ucFloatingNotification.xaml
    /// </summary>
    public partial class ucFloatingNotification : BaseView
    {
        /// <summary>
        /// Registered without metadata, so its default is the enum's zero value,
        /// Visibility.Visible. The bool flags below that also lack metadata default to false.
        /// </summary>
        public static DependencyProperty CloseButtonVisibleProperty =
            DependencyProperty.Register(nameof(CloseButtonVisible), typeof(Visibility), typeof(ucFloatingNotification));

        public static DependencyProperty NotificationCloseButtonVisibleProperty =
            DependencyProperty.Register(nameof(NotificationCloseButtonVisible), typeof(bool),
                typeof(ucFloatingNotification));

        public static DependencyProperty NotificationMainButtonVisibleProperty =
            DependencyProperty.Register(nameof(NotificationMainButtonVisible), typeof(bool),
                typeof(ucFloatingNotification));

        /// <summary>
        /// Defaults to true while NotificationHtmlVisible defaults to false, so a newly created
        /// notification has the simple-text flag on and the HTML flag off until a caller changes
        /// them.
        /// </summary>
        public static DependencyProperty NotificationSimpleTextVisibleProperty =
            DependencyProperty.Register(nameof(NotificationSimpleTextVisible), typeof(bool), typeof(ucFloatingNotification), new PropertyMetadata(true));

        public static DependencyProperty NotificationHtmlVisibleProperty =
            DependencyProperty.Register(nameof(NotificationHtmlVisible), typeof(bool), typeof(ucFloatingNotification), new PropertyMetadata(false));

        public static DependencyProperty NotificationMainButtonLabelProperty =
            DependencyProperty.Register(nameof(NotificationMainButtonLabel), typeof(string),
                typeof(ucFloatingNotification));

        /// <summary>
        /// Unlike the string-typed texts, this holds an ImageSource object, and it defaults to null
        /// because no metadata is given.
        /// </summary>
        public static DependencyProperty NotificationMainImageProperty =
            DependencyProperty.Register(nameof(NotificationMainImage), typeof(ImageSource),
                typeof(ucFloatingNotification));

        public static DependencyProperty NotificationLabelProperty =
            DependencyProperty.Register(nameof(NotificationLabel), typeof(string),
                typeof(ucFloatingNotification));

        public static DependencyProperty NotificationDescriptionProperty =
            DependencyProperty.Register(nameof(NotificationDescription), typeof(string),
                typeof(ucFloatingNotification));

        private string notificationLabel;


        public ucFloatingNotification()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// A plain CLR property, not a dependency property, so it cannot be the target of a binding
        /// and raises no change notification when set.
        /// </summary>
        public NotificationActionType NotificationType { get; set; }

        public Visibility CloseButtonVisible
        {
            get { return (Visibility) this.GetValue(ucFloatingNotification.CloseButtonVisibleProperty); }
            set { this.SetValue(ucFloatingNotification.CloseButtonVisibleProperty, (object) value); }
        }

        public bool NotificationCloseButtonVisible
        {
            get { return (bool) this.GetValue(ucFloatingNotification.NotificationCloseButtonVisibleProperty); }
            set { this.SetValue(ucFloatingNotification.NotificationCloseButtonVisibleProperty, (object) value); }
        }

        public bool NotificationMainButtonVisible
        {
            get { return (bool) this.GetValue(ucFloatingNotification.NotificationMainButtonVisibleProperty); }
            set { this.SetValue(ucFloatingNotification.NotificationMainButtonVisibleProperty, (object) value); }
        }

        public bool NotificationSimpleTextVisible
        {
            get { return (bool)this.GetValue(ucFloatingNotification.NotificationSimpleTextVisibleProperty); }
            set { this.SetValue(ucFloatingNotification.NotificationSimpleTextVisibleProperty, (object)value); }
        }

        public bool NotificationHtmlVisible
        {
            get { return (bool)this.GetValue(ucFloatingNotification.NotificationHtmlVisibleProperty); }
            set { this.SetValue(ucFloatingNotification.NotificationHtmlVisibleProperty, (object)value); }
        }

        public string NotificationMainButtonLabel
        {
            get { return (string) this.GetValue(ucFloatingNotification.NotificationMainButtonLabelProperty); }
            set { this.SetValue(ucFloatingNotification.NotificationMainButtonLabelProperty, (object) value); }
        }

        public ImageSource NotificationMainImage
        {
            get { return (ImageSource) this.GetValue(ucFloatingNotification.NotificationMainImageProperty); }
            set { this.SetValue(ucFloatingNotification.NotificationMainImageProperty, (object) value); }
        }

        public string NotificationLabel
        {
            get { return (string) this.GetValue(ucFloatingNotification.NotificationLabelProperty); }
            set { this.SetValue(ucFloatingNotification.NotificationLabelProperty, (object) value); }
        }

        public string NotificationDescription
        {
            get { return (string) this.GetValue(ucFloatingNotification.NotificationDescriptionProperty); }
            set { this.SetValue(ucFloatingNotification.NotificationDescriptionProperty, (object) value); }
        }

        /// <summary>
        /// Passes this control as the command parameter, so the main command handler can identify
        /// which notification was acted on and read its state.
        /// </summary>
        private void btnMain_Click(object sender, RoutedEventArgs e)
        {
            Global.Instance.MainCommand.Execute(MainCommands.cmdNotificationMain, this);
        }

        /// <summary>
        /// Uses the same shared command as the main button, with the close identifier, so both
        /// actions are dispatched in one place and both receive this instance.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Global.Instance.MainCommand.Execute(MainCommands.cmdNotificationClose, this);
        }
    }
}
