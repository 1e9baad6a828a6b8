// Stands in for the analytics client. Nothing is recorded or sent, and every query answers "not set".
using System;
using DDCore;

namespace DiskDrill.GA
{
    public static class Telemetry
    {
        public enum ActivationSource { NotSet, MenuActivate, MountingScanResults, LimitsWindow }

        public enum FileViewMode { Default, Files, FilesIcons, Folders, FoldersIcons }

        public static void setActivationSource(ActivationSource source) { }
        public static bool isSetActivationSource() { return false; }
        public static void SendUpgrade() { }

        public static void ScanDisk(string scanType, DiskInfo disk) { }
        public static void SendScanDuration(DiskInfo disk, double seconds) { }
        public static void setStartNewScan() { }
        public static void setResumeScan() { }
        public static bool isScannResumed() { return false; }
        public static void setSessionLoaded() { }
        public static void setScanError(string error) { }
        public static void setScanCancelledByUser() { }
        public static void setScanCancledByUserForBackup() { }
        public static void setScanCancledByUserForNewClusterParams() { }
        public static void setVisitedFileViewMode(FileViewMode mode) { }

        public static void SendRecovery(ulong size, bool cancelled, string error) { }
        public static void SendRecoveryChancesStatusChanged(bool enabled) { }
        public static void SendRecoveryChancesFiltersUsed() { }
        public static void SendRecoveryChancesSortUsed() { }
        public static void resetRecoveryChancesFiltersAndSortUsed() { }
        public static void SendAdaptiveIgnoreDirStructureStatusChanged(bool enabled) { }
        public static void SendSmartStatusChanged(bool enabled) { }

        public static void ga4ExtraTilesScanStart(object source) { }
        public static void ga4ExtraTilesScanEnd(string result, TimeSpan elapsed, ulong size, ulong count) { }
        public static void ga4ExtraTilesScanEffect() { }
        public static void ga4HexEditorUsed() { }
        public static void UseExtra(string extra) { }
    }
}
