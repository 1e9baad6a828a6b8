using System.ComponentModel;

namespace DD.ViewModels
{
    /// <summary>
    /// One block of the backup map: where it starts and whether it could not be read.
    /// </summary>
    public class DiskBlock : INotifyPropertyChanged
    {
        private bool isBad;

        public DiskBlock(ulong from)
        {
            From = from;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ulong From { get; }

        public bool IsBad
        {
            get => isBad;
            set { isBad = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsBad))); }
        }
    }
}
