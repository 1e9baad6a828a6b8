/*
 * Enum of notification kinds, from backup and scan events to device warnings and the many
 * Gpr-prefixed recovery notices.
 */
namespace DD.classes
{
    public enum NotificationActionType
    {
        /// <summary>
        /// ntDefault is 0; the members are numbered implicitly, so inserting one renumbers every
        /// later kind.
        /// </summary>
        ntDefault,
        ntBackup,
        ntScanDisk,
        ntSmartProblem,
        ntOverheating,
        ntScanAbort, ntScanComplete,
        ntOfflineMode,
        ntPreviewTip,
        ntChangeAppstatic, 
        ntGprCameraType, 
        ntGprCameraTypeUnknown, 
        ntGprClusterParams,
        ntGprLowVirtualMemory,
        ntGprMemoryLimitExceeded,
        ntGprSkipEmptyClusters,
        ntBackupRisk,
        ntBackupBestResults,
        ntGprFrameLimitExceeded,
        ntGprVideoSectionsMissing,
        ntGprFtypNonAligned,
        ntGprCameraTypeIssues
    }
}
