/*
 * Base class for filter editor views that are linked to a FilterButton and a FilterObject.
 * Assigning FilterControl subscribes the button's handlers to this view's Apply, Cancel and Reset
 * events, so the view's OK, Cancel and reset actions reach the button. Init then copies the title,
 * optional active icon and active flag from FilterProperties onto the button. Subclasses override
 * the virtual hooks to load, clear or close their own inputs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DDCore;

namespace DD.Views
{
    public class FilterBaseView : BaseView
    {
        private FilterButton filterControl;

        public FilterObject FilterProperties { get; set; }
        public FilterButton FilterControl
        {
            get
            { return filterControl; }
            // Every assignment adds the given button's handlers to the three events. Assigning
            // null throws when the handlers are read.
            set
            {
                filterControl = value;
                this.Apply += filterControl.ApplyAction;
                this.Cancel += filterControl.CancelAction;
                this.Reset += filterControl.ResetAction;
            }
        }


        public FilterBaseView()
        {
        }

        public event EventHandler Apply;
        public event EventHandler Cancel;
        public event EventHandler Reset;

        /// <summary>
        /// Both FilterControl and FilterProperties must be assigned before this call, or it throws
        /// on dereference. When ActiveIcon is null, the button keeps whatever ActiveImage it
        /// already had.
        /// </summary>
        public virtual void Init()
        {
            filterControl.Title = FilterProperties.FilterTitle;
            if (FilterProperties.ActiveIcon != null)
            {
                filterControl.ActiveImage = FilterProperties.ActiveIcon;
            }
            filterControl.IsActive = FilterProperties.isActive;
        }

        public virtual void ShowingControl(object sender, EventArgs args)
        {

        }
        public virtual void ClosingControl(object sender, EventArgs args)
        {

        }

        public virtual void ResetControl(object sender, EventArgs args)
        {

        }

        /// <summary>
        /// Listeners receive null event arguments here and in the other raisers; only the sender is
        /// forwarded.
        /// </summary>
        public virtual void ApplyAction(object sender, EventArgs args)
        {
            Apply?.Invoke(sender, null);
        }
        public virtual void CancelAction(object sender, EventArgs args)
        {
            Cancel?.Invoke(sender, null);
        }
        public virtual void ResetAction(object sender, EventArgs args)
        {
            // The subclass clears its own inputs first, so the view is already reset when Reset
            // listeners, such as the linked button, react.
            ResetControl(sender, args);
            Reset?.Invoke(sender, null);
        }

        public virtual void OK_Click(object sender, RoutedEventArgs e)
        {
            Apply?.Invoke(sender, null);
        }
        public virtual void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Cancel?.Invoke(sender, null);

        }
    }
}
