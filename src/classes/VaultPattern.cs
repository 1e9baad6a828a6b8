/*
 * Holds one exclusion pattern row as bindable state for the pattern grid. Each property setter
 * stores the new value and raises PropertyChanged with that property's name, so a bound cell
 * refreshes. The setters raise the event even when the value is unchanged. The index auto property
 * raises nothing, so a bound view does not see changes to it.
 */
using System.ComponentModel;

namespace DD.classes
{
    /// <summary>
    /// One exclusion pattern of a protected volume, with the file, subfolder and path flags the
    /// pattern grid edits.
    /// </summary>
    public class VaultPattern : INotifyPropertyChanged
    {
        private bool files, subfolders, path;
        private string title;

        public event PropertyChangedEventHandler PropertyChanged;

        public int index { get; set; }
        public string Title
        {
            get => title;
            set { title = value; OnPropertyChanged(nameof(Title)); }
        }

        public bool Files
        {
            get => files;
            set { files = value; OnPropertyChanged(nameof(Files)); }
        }

        public bool Subfolders
        {
            get => subfolders;
            set { subfolders = value; OnPropertyChanged(nameof(Subfolders)); }
        }

        public bool Path
        {
            get => path;
            set { path = value; OnPropertyChanged(nameof(Path)); }
        }

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
