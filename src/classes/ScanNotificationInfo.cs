/*
 * Holds the text, button states and choice list for a scan notification panel. Only the label and
 * the choose-variant properties raise change notifications through the base notifier, so the other
 * values must be set before the panel binds. Setting a non-null selected item also raises
 * ChooseVarSelectionChanged, letting the owner react to the user's choice.
 */
using System;
using System.Collections.Generic;
using DD.Commands;
using DDCore;

namespace DD.classes
{
    public class ScanNotificationInfo : BaseNotifier
    {
        public String Title { get; set; }


        /// <summary>
        /// Notifies bindings on every set, even when the value is unchanged.
        /// </summary>
        public String ScanNotificationLabel
        {
            get
            {
                return scanNotificationLabel;
            }
            set
            {
                this.scanNotificationLabel = value;
                OnPropertyChanged("ScanNotificationLabel");
            }
        }

        public String ScanNotificationDescr { get; set; }
        public String ScanNotificationMainActionLabel { get; set; }
        public String ScanNotificationSecondActionLabel { get; set; }


        /// <summary>
        /// Plain auto-properties like these raise no change notification, so changing them after
        /// binding does not update the view.
        /// </summary>
        public Boolean ScanNotificationMainBtnVisible { get; set; }
        public Boolean ScanNotificationMainBtnEnabled { get; set; }

        public Boolean ScanNotificationSecondBtnVisible { get; set; }

        public Boolean ScanNotificationChooseVarVisible{
            get
            {
                return scanNotificationChooseVarVisible;
            }
            set
            {
                this.scanNotificationChooseVarVisible = value;
                OnPropertyChanged("ScanNotificationChooseVarVisible");
            }
        }

        /// <summary>
        /// The change notification goes out before ChooseVarSelectionChanged, so listeners see
        /// bindings already updated. Clearing the selection to null notifies bindings but does not
        /// raise the handler.
        /// </summary>
        public String  ScanNotificationChooseVarSelectedItem
        {
            get
            {
                return scanNotificationChooseVarSelectedItem;
            }
            set
            {
                this.scanNotificationChooseVarSelectedItem = value;
                OnPropertyChanged("ScanNotificationChooseVarSelectedItem");
                if (value != null)
                {
                    this.ChooseVarSelectionChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public List<String> ScanNotificationChooseVarItems
        {
            get
            {
                return scanNotificationChooseVarItems;
            }
            set
            {
                this.scanNotificationChooseVarItems = value;
                OnPropertyChanged("ScanNotificationChooseVarItems");
            }
        }

        public String ScanNotificationChooseVarTitle
        {
            get
            {
                return scanNotificationChooseVarTitle;
            }
            set
            {
                this.scanNotificationChooseVarTitle = value;
                OnPropertyChanged("ScanNotificationChooseVarTitle");
            }
        }

        private String scanNotificationLabel;
        /// <summary>
        /// A public delegate field rather than an event, so any holder can invoke it or replace
        /// every subscriber with a plain assignment.
        /// </summary>
        public EventHandler ChooseVarSelectionChanged;
        private Boolean scanNotificationChooseVarVisible;
        private String scanNotificationChooseVarSelectedItem;
        private List<String> scanNotificationChooseVarItems;
        private String scanNotificationChooseVarTitle;

        public NotificationActionType NotificationType { get; set; }
        public MainCommands MainCommand { get; set; }
    }
}
