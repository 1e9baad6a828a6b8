/*
 * Code-behind for the duplicates start screen; it only loads its XAML, leaving all behavior to
 * markup and bindings.
 */
using System.Windows;
using System.Windows.Controls;
using DD.classes;
using DD.ViewModels;

namespace DD.Views
{
    /// <summary>
    /// Interaction logic for DuplicatesStartView.xaml
    /// </summary>
    public partial class DuplicatesStartView : BaseView
    {
        public DuplicatesStartView()
        {
            InitializeComponent();
        }
    }
}
