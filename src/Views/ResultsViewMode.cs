/*
 * Enum that pairs structured or plain results with a table or an icon view.
 */
namespace DD.Views
{
    public enum ResultsViewMode
    {
        rmStructTableView, rmStructIconView, rmPlainTableView, rmPlainIconView
    }
}
