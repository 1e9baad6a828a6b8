namespace DD.Views
{
    /// <summary>
    /// The Tag values of the results context menu items. Items from Preview upward act on the
    /// selected file.
    /// </summary>
    public enum MenuCommand
    {
        MarkFile = 0, Recover = 1, ClearAll = 2, RecoverReport = 3, Preview = 4, Hexview = 5, ShowInExplorer = 6, Properties = 7
    }
}
