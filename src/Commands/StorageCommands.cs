/*
 * Enum of the two commands a storage view can issue, valued 0 and 1.
 */
namespace DD.Commands
{
    public enum StorageCommands
    {
        cmdShowPreview, cmdShowHexView
    }
}
