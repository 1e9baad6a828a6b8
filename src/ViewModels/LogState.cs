/*
 * Enum of log entry kinds, ranging from plain info to errors and stage completion.
 */
namespace DD.ViewModels
{
    public enum LogState
    {
        Info,
        Pause,
        Resume,
        Skip,
        Error,
        Done,
        DoneStage
    }
}
