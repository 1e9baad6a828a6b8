using System.Windows.Controls.Primitives;

namespace DD.classes
{
    /// <summary>
    /// A toggle button of a choice group, such as the removal methods of RemoveSelectorWindow; its
    /// Tag carries the value it stands for.
    /// </summary>
    public class ImageTButton : ToggleButton
    {
    }
}
