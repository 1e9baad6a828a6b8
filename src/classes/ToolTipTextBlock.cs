/*
 * A TextBlock that shows its tooltip only when trimming is enabled and the text, measured with the
 * block's own font settings, is wider than the width it was laid out in.
 */
using System.Windows.Controls;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace DD.classes
{
    public class ToolTipTextBlock : TextBlock
    {
        protected override void OnToolTipOpening(ToolTipEventArgs e)
        {
            // With no trimming set, the tooltip always opens. Otherwise, marking the event handled
            // cancels it for text that fits.
            if (TextTrimming != System.Windows.TextTrimming.None)
                e.Handled = !IsTextTrimmed();
        }

        private bool IsTextTrimmed()
        {
            var FT = new FormattedText(Text, CultureInfo.CurrentCulture, FlowDirection,
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch),
                FontSize, Foreground);

            return FT.Width > ActualWidth;

        }
    }
}
