/*
 * Builds the list of places recovered files can go and hands back the chosen folder through
 * SelectedPathForRestore with DialogResult true. The constructor fills lvDestinations once: first
 * writable volumes from the global disks list, then remembered folders that still exist, then one
 * entry that opens the folder browser. Selecting an entry enables Recover only when its
 * IsGoodState is set. Recover turns the browser entry into a real folder and records it in the
 * history, then checks that the folder can be written before closing.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DD.classes;
using DDCore;

namespace DD.Windows
{
    /// <summary>
    /// Asks where recovered files go: a writable volume, a recently used folder or another folder
    /// picked in the folder browser. Volumes on the scanned disk are marked as unsafe targets.
    /// </summary>
    public partial class RecoveryPathSelectorWindow : Window
    {
        /// <summary>
        /// Registry multi-string list of browsed folders, newest first and cut to ten entries in
        /// btnRecover_Click.
        /// </summary>
        const string HistoryName = "RecoverPathHistory";

        public RecoveryPathSelectorWindow()
        {
            InitializeComponent();
            LoadDestinations();
        }

        public string SelectedPathForRestore { get; private set; }

        public void LoadDestinations()
        {
            var items = new List<RecoverDestinationClass>();
            // When no disk is selected, source is null and no volume is marked as on the source.
            DiskInfo source = DisksEnumerator.shared.selected;
            foreach (DiskInfoWrapper w in Global.Instance.DisksList)
            {
                DiskInfo d = w.dInfo;
                // Volumes with no DOS path or marked read-only can't receive files, so they are
                // left out.
                if (d == null || d.VolumeDosPath == null || d.isReadOnly)
                    continue;
                // The null check on d.disk keeps two volumes that both lack a parent disk from
                // matching each other.
                bool onSource = source != null && (d == source || (d.disk != null && d.disk == source.disk));
                // DiskSize and FreeSize are in sectors: 1,000,000,000 bytes with 512-byte sectors
                // gives 1,953,125, and a zero sector size gives 0 instead of dividing by zero.
                items.Add(new RecoverDestinationClass
                {
                    device = d,
                    DiskSize = d.sectorSize > 0 ? d.size / (ulong)d.sectorSize : 0,
                    FreeSize = d.sectorSize > 0 ? d.freeSize / (ulong)d.sectorSize : 0,
                    Title = w.Label,
                    SubTitle = w.SizeInfo,
                    Folder = d.VolumeDosPath,
                    Icon = w.Image,
                    IsGoodState = !onSource,
                    StateIcon = onSource ? Utils.FindImageByName("YellowAlert") : null,
                    StateToolTip = onSource ? "This is the disk being recovered from; writing to it can overwrite lost files." : null
                });
            }
            // Folders that no longer exist are skipped here but stay in the registry. TrimEnd
            // makes "D:\Recovered\" titled "Recovered".
            foreach (string folder in RegistryHelper.GetMultyStringValue(HistoryName).Where(Directory.Exists))
                items.Add(new RecoverDestinationClass { Title = Path.GetFileName(folder.TrimEnd('\\')), SubTitle = folder, Folder = folder, IsGoodState = true, IsRecent = true });
            items.Add(new RecoverDestinationClass { Title = "Choose a folder…", IsGoodState = true, IsCustomLocation = true });

            lvDestinations.ItemsSource = items;
        }

        private void lvDestinations_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Volumes on the source disk can be selected but keep Recover disabled.
            btnRecover.IsEnabled = lvDestinations.SelectedItem is RecoverDestinationClass d && d.IsGoodState;
        }

        private void btnRecover_Click(object sender, RoutedEventArgs e)
        {
            var dest = lvDestinations.SelectedItem as RecoverDestinationClass;
            string folder = dest?.Folder;
            if (dest != null && dest.IsCustomLocation)
            {
                folder = FolderBrowser.Show(this, DDCore.Localizer.LocalizeString("msg2839"), RegistryHelper.GetStringValue("LastRecoverPath", ""));
                // A cancelled browser returns null, so nothing is saved.
                if (folder == null)
                    return;
                RegistryHelper.SaveStringValue(folder, "LastRecoverPath");
                List<string> history = RegistryHelper.GetMultyStringValue(HistoryName);
                // Removing before inserting moves a repeated folder to the front instead of
                // listing it twice.
                history.Remove(folder);
                history.Insert(0, folder);
                RegistryHelper.SaveMultyStringValue(history.Take(10).ToList(), HistoryName);
            }
            if (folder == null)
                return;
            // Runs for every kind of entry, volumes and history folders included.
            if (!Utils.IsDirectoryWritable(folder))
            {
                new CustomMessageBoxWindow(DD.Resources.Strings.Default_aspx.msg0347, DD.Resources.Strings.Default_aspx.msgerror, MessageBoxButton.OK, MessageBoxImage.Warning)
                { OkButtonText = DD.Resources.Strings.Default_aspx.msgok }.ShowDialog();
                return;
            }
            SelectedPathForRestore = folder;
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
