/*
 * Holds one row of a WPF TreeView of disk details: a caption and value, nested child rows, and a
 * status that drives an indicator dot. The row can also expose a command that raises
 * ShowSeparateWindowAction with the attached disk wrapper, so a listener can open a separate
 * window for it. Most properties are plain auto-properties, so later changes do not refresh
 * bindings unless OnPropertyChanged is called.
 */
using DDCore;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace DD.classes
{
    public class DetailedInfo : DependencyObject, IEquatable<DetailedInfo>, INotifyPropertyChanged
    {
        // Declare the event
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised by ShowSeparateWindowCommand with Info as the sender, not this row.
        /// </summary>
        public event EventHandler ShowSeparateWindowAction;

        // OnPropertyChanged method to raise event
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        //Виртуалы для биндинга в TreeView
        public String Caption { get; set; }
        public String Value { get; set; }
        public List<DetailedInfo> Children { get; set; } = new List<DetailedInfo>();

        public SmartStatus Status { get; set; }

        /// <summary>
        /// Bad and Problem share the red colour; None and every other status get green.
        /// </summary>
        public String DotColor
        {
            get
            {
                return Status == SmartStatus.Bad || Status == SmartStatus.Problem ? "#f21111" : "#00cc6a";
            }
        }

        /// <summary>
        /// Hidden rather than Collapsed, so rows without a status still reserve the dot's space and
        /// stay aligned.
        /// </summary>
        public Visibility DotVisible
        {
            get
            {
                return Status != SmartStatus.None ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// Read from Children each time and not notified, so adding children later only shows up
        /// when the binding re-reads.
        /// </summary>
        public Boolean IsExpandable
        {
            get
            {
                return Children.Count > 0;
            }
        }

        public Boolean IsSelected { get; set; }

        public Boolean IsExpanded { get; set; }
        public Boolean IsEnabled { get; set; } = true;

        public Boolean IsInfoRow { get; set; } = true;

        public Thickness BorderLines { get; set; } = new Thickness(0,0,0,0);

        //Support
        public DiskInfoWrapper Info { get; set; }

        //ShowInfoWindow
        public Boolean ButtonShowInfoWindowVisible{get; set;}

        /// <summary>
        /// After the null, reference and type checks, the answer comes from DependencyObject's own
        /// Equals, so two distinct rows with equal text are not treated as equal.
        /// </summary>
        public Boolean Equals(DetailedInfo other)
        {
            if (Object.ReferenceEquals(other, null)) return false;
            if (Object.ReferenceEquals(this, other)) return true;
            if (GetType() != other.GetType()) return false;
            return base.Equals(other);
        }

        /// <summary>
        /// Each read builds a new DelegateCommand that is always enabled and raises
        /// ShowSeparateWindowAction when run.
        /// </summary>
        public ICommand ShowSeparateWindowCommand
        {
            get
            {
                return new DelegateCommand { 
                    CanExecuteFunc = () => { return true; }, 
                    CommandAction = (parameter) => 
                    {
                        ShowSeparateWindowAction?.Invoke(Info, EventArgs.Empty);
                    } };
            }
        }
    }
}
