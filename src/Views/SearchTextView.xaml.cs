using System.Windows;
using System.Windows.Controls;

namespace DD.Views
{
    /// <summary>
    /// A search box with a placeholder. TextChanged passes on the changes of the inner box with
    /// the box itself as sender.
    /// </summary>
    public partial class SearchTextView : UserControl
    {
        public SearchTextView()
        {
            InitializeComponent();
        }

        public event TextChangedEventHandler TextChanged;

        public string SearchTextValue
        {
            get { return txtSearch.Text; }
            set { txtSearch.Text = value; }
        }

        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            lblPlaceholder.Visibility = txtSearch.Text.Length == 0 ? Visibility.Visible : Visibility.Collapsed;
            TextChanged?.Invoke(txtSearch, e);
        }
    }
}
