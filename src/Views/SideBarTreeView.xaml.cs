/*
 * Forwards selection changes in the side-menu tree to the view model found in the DataContext. The
 * constructor attaches the handler after InitializeComponent, and the view model is looked up
 * lazily and then cached.
 */
namespace DD.Views
{
    using DD.ViewModels;
    using System.Windows;
    using System.Windows.Controls;

    public partial class SideBarTreeView : BaseView
    {
        private BaseViewModel _viewModel;

        public SideBarTreeView()
        {
            InitializeComponent();
            TreeViewSideMenu.SelectedItemChanged += TreeView_SelectedItemChanged;
        }

        private BaseViewModel ViewModel
        {
            get
            {
                if (_viewModel == null)
                {
                    // Read once on first use; a later DataContext change is not picked up.
                    _viewModel = (BaseViewModel)this.DataContext;
                }
                return _viewModel;
            }
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (ViewModel != null)
            {
                this.ViewModel.SideMenuSelectedItemChanged(TreeViewSideMenu.SelectedItem, e);
            }
        }
    }
}
