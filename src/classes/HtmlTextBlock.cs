using System;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace HtmlTextBlock
{
    /// <summary>
    /// A text block that shows the small HTML the app's strings use: bold, italics, line breaks
    /// and links. Links become Hyperlink inlines whose clicks bubble to the block; other tags are
    /// dropped.
    /// </summary>
    public class HtmlTextBlock : TextBlock
    {
        /// <summary>
        /// The callback runs only when the value actually changes, so setting the same string again
        /// does not re-render.
        /// </summary>
        public static readonly DependencyProperty HtmlProperty = DependencyProperty.Register("Html", typeof(string), typeof(HtmlTextBlock),
            new PropertyMetadata(null, (d, e) => ((HtmlTextBlock)d).Render((string)e.NewValue)));

        /// <summary>
        /// Group 1 is the optional slash, group 2 the tag name and group 3 the rest of the tag,
        /// which only the href lookup reads. A '&gt;' inside an attribute value ends the tag early.
        /// </summary>
        private static readonly Regex Tag = new Regex(@"<(/?)(\w+)([^>]*)>", RegexOptions.Compiled);
        private static readonly Regex Href = new Regex(@"href\s*=\s*[""']([^""']*)[""']", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public string Html
        {
            get => (string)GetValue(HtmlProperty);
            set => SetValue(HtmlProperty, value);
        }

        private void Render(string html)
        {
            // The block is cleared before the empty check, so a null or empty Html leaves it blank
            // instead of keeping the old text.
            Inlines.Clear();
            if (string.IsNullOrEmpty(html)) return;
            int bold = 0, italic = 0, pos = 0;
            Hyperlink link = null;
            foreach (Match m in Tag.Matches(html))
            {
                // Text before a tag is added with the formatting in force before that tag changes
                // it.
                AddText(html.Substring(pos, m.Index - pos), bold, italic, link);
                pos = m.Index + m.Length;
                bool close = m.Groups[1].Value == "/";
                switch (m.Groups[2].Value.ToLowerInvariant())
                {
                    case "b":
                    case "strong":
                        // Counters allow nesting: in "<b><b>x</b>y</b>" the y stays bold. A stray
                        // closing tag never drives the count below zero, so it cannot cancel a
                        // later opening tag.
                        bold += close ? (bold > 0 ? -1 : 0) : 1;
                        break;
                    case "i":
                    case "em":
                        italic += close ? (italic > 0 ? -1 : 0) : 1;
                        break;
                    case "br":
                        (link?.Inlines ?? Inlines).Add(new LineBreak());
                        break;
                    case "a":
                        if (close)
                        {
                            link = null;
                        }
                        else
                        {
                            // An opening tag while a link is open starts a new link at block
                            // level, because hyperlinks do not nest. Text after it goes to the new
                            // link.
                            link = new Hyperlink();
                            var href = Href.Match(m.Groups[3].Value);
                            // The href is entity-decoded first, so "&amp;" becomes "&". A missing
                            // or unparsable href still shows the link, only without a NavigateUri.
                            if (href.Success && Uri.TryCreate(WebUtility.HtmlDecode(href.Groups[1].Value), UriKind.RelativeOrAbsolute, out Uri uri))
                                link.NavigateUri = uri;
                            Inlines.Add(link);
                        }
                        break;
                }
            }
            // Text after the last tag; with no tags at all, this is the whole string.
            AddText(html.Substring(pos), bold, italic, link);
        }

        private void AddText(string text, int bold, int italic, Hyperlink link)
        {
            if (text.Length == 0) return;
            // Decoding happens after the tag split, so "&lt;b&gt;" is shown as text and is never
            // read as a tag.
            var run = new Run(WebUtility.HtmlDecode(text));
            if (bold > 0) run.FontWeight = FontWeights.Bold;
            if (italic > 0) run.FontStyle = FontStyles.Italic;
            (link?.Inlines ?? Inlines).Add(run);
        }
    }
}
