/*
 * Hosts a filter popup opened from a button and passes the popup's lifecycle to the FilterBaseView
 * held in CustomContent. Opening and closing the popup call the content's ShowingControl and
 * ClosingControl. Apply, cancel and reset uncheck the button or reset the content, copy its title,
 * active flag or icon back into the button's properties, and then raise the matching event for the
 * owner. The handlers that use CustomContent expect it to be set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace DD.Views
{
    public partial class FilterButton : BaseView
    {

        /// <summary>
        /// These are registered without metadata, so each property holds its type's default until
        /// the constructor or a binding sets it.
        /// </summary>
        public static DependencyProperty ButtonIsCheckedProperty = DependencyProperty.Register("ButtonIsChecked", typeof(Boolean), typeof(FilterButton));
        public static DependencyProperty FilterNameProperty = DependencyProperty.Register("FilterName", typeof(String), typeof(FilterButton));
        public static DependencyProperty CanResetProperty = DependencyProperty.Register("CanReset", typeof(Boolean), typeof(FilterButton));
        public static DependencyProperty IsActiveProperty = DependencyProperty.Register("IsActive", typeof(Boolean), typeof(FilterButton));
        public static DependencyProperty ShowDropArrowProperty = DependencyProperty.Register("ShowDropArrow", typeof(Boolean), typeof(FilterButton));
        public static DependencyProperty SourceImageProperty = DependencyProperty.Register("SourceImage", typeof(ImageSource), typeof(FilterButton));
        public static DependencyProperty DefaultImageProperty = DependencyProperty.Register("DefaultImage", typeof(ImageSource), typeof(FilterButton));
        public static DependencyProperty ActiveImageProperty = DependencyProperty.Register("ActiveImage", typeof(ImageSource), typeof(FilterButton));
        public static DependencyProperty CustomContentProperty = DependencyProperty.Register("CustomContent", typeof(FilterBaseView), typeof(FilterButton));
        public static DependencyProperty IconHeightProperty = DependencyProperty.Register("IconHeight", typeof(Single), typeof(FilterButton));

        public bool ButtonIsChecked
        {
            get
            {
                return (bool)this.GetValue(ButtonIsCheckedProperty);
            }
            set
            {
                this.SetValue(ButtonIsCheckedProperty, value);
            }
        }

        /// <summary>
        /// Title is stored in the property registered as FilterName, so bindings must use that
        /// name.
        /// </summary>
        public String Title
        {
            get
            {
                return (String)this.GetValue(FilterNameProperty);
            }
            set
            {
                this.SetValue(FilterNameProperty, value);
            }
        }

        public bool CanReset
        {
            get
            {
                return (bool)this.GetValue(CanResetProperty);
            }
            set
            {
                this.SetValue(CanResetProperty, value);
            }
        }

        public bool IsActive
        {
            get
            {
                return (bool)this.GetValue(IsActiveProperty);
            }
            set
            {
                this.SetValue(IsActiveProperty, value);
            }
        }

        public bool ShowDropArrow
        {
            get
            {
                return (bool)this.GetValue(ShowDropArrowProperty);
            }
            set
            {
                this.SetValue(ShowDropArrowProperty, value);
            }
        }

        public ImageSource SourceImage
        {
            get
            {
                return (ImageSource)this.GetValue(SourceImageProperty);
            }
            set
            {
                this.SetValue(SourceImageProperty, value);
            }
        }
        public ImageSource DefaultImage
        {
            get
            {
                return (ImageSource)this.GetValue(DefaultImageProperty);
            }
            set
            {
                this.SetValue(DefaultImageProperty, value);
            }
        }
        public ImageSource ActiveImage
        {
            get
            {
                return (ImageSource)this.GetValue(ActiveImageProperty);
            }
            set
            {
                this.SetValue(ActiveImageProperty, value);
            }
        }
        public FilterBaseView CustomContent
        {
            get
            {
                return (FilterBaseView)this.GetValue(CustomContentProperty);
            }
            set
            {
                this.SetValue(CustomContentProperty, value);
            }
        }
        
        public Single IconHeight
        {
            get
            {
                return (Single)this.GetValue(IconHeightProperty);
            }
            set
            {
                this.SetValue(IconHeightProperty, value);
            }
        }


        public event EventHandler ApplyFilterAction;
        public event EventHandler CancelFilterAction;
        public event EventHandler ResetFilterAction;

        /// <summary>
        /// Starts inactive, with no drop arrow and an icon height of 16.
        /// </summary>
        public FilterButton()
        {
            this.InitializeComponent();

            IsActive = false;
            ShowDropArrow = false;
            IconHeight = 16;
        }
        
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            this.ResetAction(this, e);
        }

        private void Popup_Closed(object sender, EventArgs e)
        {
            this.CustomContent.ClosingControl(sender, new System.ComponentModel.HandledEventArgs(false));

        }

        /// <summary>
        /// Resets the content's filter properties, then its control, and only then reads back the
        /// title and active flag so that the button shows the reset values.
        /// </summary>
        public void ResetFilter()
        {
            this.CustomContent.FilterProperties.Reset();
            this.CustomContent.ResetControl(this,null);
            this.Title = CustomContent.FilterProperties.FilterTitle;
            this.IsActive = CustomContent.FilterProperties.isActive;
        }
        /// <summary>
        /// The event is raised with CustomContent as the sender rather than the button.
        /// </summary>
        public void ResetAction(object sender, EventArgs e)
        {
            ResetFilter();
            if (ResetFilterAction != null)
            {
                ResetFilterAction(this.CustomContent, e);
            }

        }
        /// <summary>
        /// Unchecking the button comes first. The active icon is taken only when the filter is
        /// active and supplies one; otherwise ActiveImage keeps its last value.
        /// </summary>
        public void ApplyAction(object sender, EventArgs e)
        {
            this.ButtonIsChecked = false;
            if (CustomContent.FilterProperties.isActive && CustomContent.FilterProperties.ActiveIcon != null)
            {
                ActiveImage = CustomContent.FilterProperties.ActiveIcon;
            }
            if (this.ApplyFilterAction != null)
                this.ApplyFilterAction(sender, e);

        }
        public void CancelAction(object sender, EventArgs e)
        {
            this.ButtonIsChecked = false;
            if (this.CancelFilterAction != null)
                this.CancelFilterAction(sender, e);
        }

        private void Popup_Opened(object sender, EventArgs e)
        {
            this.CustomContent.ShowingControl(sender, new System.ComponentModel.HandledEventArgs(false));

        }

        /// <summary>
        /// Placement callback that puts the popup directly below the target and centres it on the
        /// target. Example: a target 100 wide and a popup 200 wide give X = p.X + 50 - 100, which
        /// is 50 to the left of p.X.
        /// </summary>
        private CustomPopupPlacement[] popupFix(Size popupSize, Size targetSize, Point p)
        {
            p.Y = targetSize.Height;
            p.X = p.X + targetSize.Width / 2;
            p.X = p.X - popupSize.Width / 2;

            return new CustomPopupPlacement[] { new CustomPopupPlacement(p, PopupPrimaryAxis.Horizontal) };
        }

        /// <summary>
        /// Attaches the placement callback on the first mouse entry; the null check keeps later
        /// entries from adding it again.
        /// </summary>
        private void ComboBox_MouseEnter(object sender, MouseEventArgs e)
        {
            var comboBox = (ComboBox)sender;
            var popup = (Popup)comboBox.Template.FindName("Popup", comboBox);
            if (popup is not null && popup.CustomPopupPlacementCallback == null)
            {
                popup.CustomPopupPlacementCallback += popupFix;
            }
        }
    }
}
