/*
 * Loads its layout from XAML and adds no behavior of its own.
 */
using System.Windows.Controls;

namespace DD.UserControls
{
    public partial class ucProgressPanel : UserControl
    {
        public ucProgressPanel()
        {
            InitializeComponent();
        }
    }
}
