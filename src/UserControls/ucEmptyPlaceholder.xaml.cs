/*
 * Provides a placeholder control with an image, main title, subtitle and button caption, all held
 * as string dependency properties. It turns the button click handler into the control's own
 * bubbling Click routed event. Callers subscribe to Click through the event wrapper, which adds
 * and removes handlers on the routed event rather than on a delegate field.
 */
using System;
using System.Windows;
using System.Windows.Controls;
 
namespace DD.UserControls {
    /// <summary>
    /// Interaction logic for ucEmptyPlaceholder.xaml
    /// </summary>
    public partial class ucEmptyPlaceholder : UserControl
    {
        /// <summary>
        /// Because the event bubbles, handlers on ancestor elements also receive the click unless
        /// an earlier handler marks it handled.
        /// </summary>
        public static RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler),
            typeof(ucEmptyPlaceholder));

        /// <summary>
        /// Registered under the name ImageSource, which is the name that XAML bindings and the
        /// ImageSource wrapper use. No metadata is given, so this and the other string properties
        /// default to null.
        /// </summary>
        public static DependencyProperty ImageProperty = DependencyProperty.Register("ImageSource", typeof(string),
            typeof(ucEmptyPlaceholder));

        public static DependencyProperty MainTitleProperty = DependencyProperty.Register("MainTitle", typeof(string),
            typeof(ucEmptyPlaceholder));

        public static DependencyProperty SubTitleProperty = DependencyProperty.Register("SubTitle", typeof(string),
            typeof(ucEmptyPlaceholder));

        public static DependencyProperty ButtonCaptionProperty = DependencyProperty.Register("ButtonCaption", typeof(string),
            typeof(ucEmptyPlaceholder));
        
        public ucEmptyPlaceholder()
        {
            this.InitializeComponent();
        }

        public event RoutedEventHandler Click
        {
            add => this.AddHandler(ClickEvent, (Delegate) value);
            remove => this.RemoveHandler(ClickEvent, (Delegate) value);
        }

        /// <summary>
        /// The args name this control as the source, so e.Source in handlers is the placeholder
        /// rather than the inner button.
        /// </summary>
        protected virtual void OnClick()
        {
            var newEventArgs = new RoutedEventArgs(ucEmptyPlaceholder.ClickEvent, (object) this);
            this.RaiseEvent(newEventArgs);
        }

        private void btnShowAll_Click(object sender, RoutedEventArgs e)
        {
            this.OnClick();
        }

        public string ImageSource
        {
            get => (string) this.GetValue(ucEmptyPlaceholder.ImageProperty);
            set => this.SetValue(ucEmptyPlaceholder.ImageProperty, (object) value);
        }

        public string MainTitle
        {
            get => (string) this.GetValue(ucEmptyPlaceholder.MainTitleProperty);
            set => this.SetValue(ucEmptyPlaceholder.MainTitleProperty, (object) value);
        }

        public string SubTitle
        {
            get => (string) this.GetValue(ucEmptyPlaceholder.SubTitleProperty);
            set => this.SetValue(ucEmptyPlaceholder.SubTitleProperty, (object) value);
        }

        public string ButtonCaption
        {
            get => (string) this.GetValue(ucEmptyPlaceholder.ButtonCaptionProperty);
            set => this.SetValue(ucEmptyPlaceholder.ButtonCaptionProperty, (object) value);
        }
    }
}
