/*
 * Enum of the processing states of a view cell; None is the default 0.
 */
namespace DD.Views
{
    public enum CellState
    {
        None,
        NotProcessed,
        Processing,
        Good,
        Bad,
        BadProcessing
    }
}
