using System.ComponentModel;
using System.Windows;

namespace DD.classes
{
    /// <summary>
    /// Base of the shared state holders: a dependency object that also raises property change
    /// notifications by name.
    /// </summary>
    public class BaseNotifier : DependencyObject, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
