/*
 * Carries the inputs of one backup job between view models: the source disk, an optional partial
 * range, location and length, the target path, a disk id and an error text.
 */
namespace DD.ViewModels
{
    public class BackupParameters
    {
        public DDCore.RangeBackup PartialRange      { get; set; }
        public ulong Location                       { get; set; }
        public ulong Length                         { get; set; }

        private classes.DiskInfoWrapper diskItem;
        public classes.DiskInfoWrapper DiskItem
        {
            get { return diskItem; }
            // Setting the disk also sets BlockSize from its sector size; if that read throws, for
            // example on a null disk, BlockSize becomes 512.
            set {   diskItem = value;
                try {
                    BlockSize = (ulong)diskItem.dInfo.disk.sectorSize;
                }
                catch { BlockSize = 512; }
            }
        }

        public string BackupPath                    { get; set; }
        public string Error                         { get; set; }
        public ulong BlockSize                      { get; set; } = 512;
        public string DiskUID                       { get; set; }
        public ulong StartingPosition               { get; set; }
    }
}
