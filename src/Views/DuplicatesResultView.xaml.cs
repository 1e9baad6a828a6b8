/*
 * Code-behind for a view that only builds its XAML-defined layout on construction.
 */
namespace DD.Views
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class DuplicatesResultView : BaseView
    {
        public DuplicatesResultView()
        {
            InitializeComponent();
        }
    }
}
