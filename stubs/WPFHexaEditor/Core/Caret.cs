// Stands in for the hex editor's caret: the blinking position mark of the view, which Stop hides.
using System.Windows.Controls;
using WpfHexaEditor.Core.Interfaces;

namespace WpfHexaEditor.Core
{
    public class Caret : ICaret
    {
        private readonly TextBox _view;

        public Caret(TextBox view)
        {
            _view = view;
            _view.IsReadOnlyCaretVisible = true;
        }

        public void Stop()
        {
            _view.IsReadOnlyCaretVisible = false;
        }
    }
}
