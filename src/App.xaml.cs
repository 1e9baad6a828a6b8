using System.Windows;

namespace DD
{
    /// <summary>
    /// The application: sets up strings, language and theme, then shows the main window.
    /// </summary>
    public partial class App : Application
    {
    }
}
