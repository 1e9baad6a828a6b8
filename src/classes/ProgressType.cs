/*
 * Enum of progress kinds with explicit values 0 to 5, with None as 0.
 */
namespace DD.classes;

public enum ProgressType
{
    None,
    ScanProgress = 1,
    RecoverProgress = 2,
    BackupProgress = 3,
    CleanerProgress = 4,
    ReturnToResults = 5
}
