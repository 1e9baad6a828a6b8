using System;

namespace DD
{
    public enum MainState
    {
        stNone,
        stStart,
        stProgress,
        stResult,
        stComplete,
        stExit
    }

    public enum MainViewMode
    {
        None,
        /// <summary>
        /// The storage sub-modes take the values 1 to 6, right after None.
        /// </summary>
        mStorage, mStorageHW, mStorageLV, mStorageSSH, mStorageO, mStorageRaids,
        mProtect,
        mBackup,
        mSMART,
        mCleaner,
        mDuplicates,
        mSession,
        mGPRecovery
    }

    /// <summary>
    /// Load = 1|2|4|8 = 15 and Remove = 1|2|4|16 = 23, so a test for Scan, Save or Recover matches
    /// both. Only Backup (8) and bit 16 tell them apart.
    /// </summary>
    [Flags]
    public enum ProcessActivity
    {
        None = 0,
        Scan = 1,
        Save = 2,
        Recover = 4,
        Backup = 8,
        Load = Scan | Save | Recover | Backup,
        Remove = Scan | Save | Recover | 16
    }

    /// <summary>
    /// Направление разделения панелей друг от друга.
    /// </summary>
    [Flags]
    public enum TilDirection
    {
        /// <summary>
        /// None is 0, so a HasFlag test against None is always true.
        /// </summary>
        None = 0,
        /// <summary>Разделение по вертикали, панели друг над другом.</summary>
        Horizontal = 1,
        /// <summary>Разделение по горизонтали, панели рядом, друг за другом.</summary>
        Vertical = 2,
        /// <summary>Применить к обоим направлениям.</summary>
        Both = Horizontal | Vertical
    }

    public enum eRegimeMode
    { 
        None, V4, V4E, H4N, H4, Q4, Q4C
    }

    public enum eStickMode
    {
        corked = 0,
        none = corked,
        extending = 1,
        sticking = 2
    }
}
