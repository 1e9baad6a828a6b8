/*
 * Data holder pairing a label and count text with any value; enabled by default.
 */
using System.Windows;
using DD.Views;
namespace DD.UserControls
{
    public class ShowItem
    {
        public string Label { get; set; }

        public string Count { get; set; }

        public object ObjectValue { get; set; }

        public bool IsEnabled { get; set; } = true;

    }
}
