using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace DD.Views
{
    /// <summary>
    /// Base of the app's views: a user control that raises property change notifications.
    /// </summary>
    public class BaseView : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
