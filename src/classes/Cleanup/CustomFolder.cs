using System.IO;
using System.Threading;

namespace DD.classes
{
    /// <summary>
    /// A folder the user (or Quick Access) adds to the clean-up list, with its measured size.
    /// </summary>
    public class CustomFolder
    {
        public string Label { get; set; }
        public string FullPath { get; set; }
        public bool Deletable { get; set; }
        public bool IsQuickAccess { get; set; }
        public CancellationTokenSource CancelToken { get; set; }
        public ulong Size { get; set; }
        public bool NeedRecalcSize { get; set; }
        public bool IsCalcSizeInProgress { get; set; }
        public bool IsExists => Directory.Exists(FullPath);
    }
}
