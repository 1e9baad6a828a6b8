/*
 * Describes one recovery destination for display and selection: the target disk, its total and
 * free size in sectors, a title, subtitle and folder, icons, a state tooltip, and flags for good
 * state, custom location and recent use.
 */
using System.Windows.Media;

using DDCore;

namespace DD.Windows
{
    public class RecoverDestinationClass
    {
        public DiskInfo device { get; set; }
        /// <summary>
        /// DiskSize in sectors
        /// </summary>
        public ulong DiskSize { get; set; }
        /// <summary>
        /// FreeSize in sectors
        /// </summary>
        public ulong FreeSize { get; set; }
        public string Title { get; set; }
        public string SubTitle { get; set; }

        public string Folder { get; set; }
        public ImageSource Icon { get; set; }
        public ImageSource StateIcon { get; set; }
        public string StateToolTip { get; set; }
        public bool IsGoodState { get; set; }

        public bool IsCustomLocation { get; set; }
        public bool IsRecent { get; set; }
    }
}
