/*
 * Code-behind for the home screen; it keeps the main toolbar's left padding equal to the side-bar
 * tree's current width on every resize.
 */
using System.Windows;
using System.Windows.Controls;

namespace DD.Views
{
    /// <summary>
    /// Interaction logic for HomeView.xaml
    /// </summary>
    public partial class HomeView : BaseView
    {
        public HomeView()
        {
            InitializeComponent();
        }

        private void SideBarTreeView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            MainToolbar.Instance.ToolBarLeftPadding = e.NewSize.Width;
        }
    }
}
