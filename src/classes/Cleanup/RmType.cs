namespace DD.classes.Cleanup
{
    /// <summary>
    /// How the clean-up removes the items of the caddy: not chosen yet, to the Recycle Bin,
    /// deleted for good, or moved to a folder.
    /// </summary>
    public enum RmType
    {
        rmNone, rmToBin, rmPermanently, rmToFolder
    }
}
