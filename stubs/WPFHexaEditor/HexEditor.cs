// Stands in for the WPF hex editor control: a read-only view of a Stream as lines of offset, hex
// bytes and text. Only the visible lines are read, so large streams are shown page by page.
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using WpfHexaEditor.Core;
using WpfHexaEditor.Core.Bytes;
using WpfHexaEditor.Core.CharacterTable;
using WpfHexaEditor.Core.MethodExtention;

namespace WpfHexaEditor
{
    public class HexEditor : UserControl, IDisposable
    {
        private readonly Grid BaseGrid = new Grid();
        private readonly TextBox _view = new TextBox
        {
            IsReadOnly = true, FontFamily = new FontFamily("Consolas, Courier New"), FontSize = 13, BorderThickness = new Thickness(0),
            TextWrapping = TextWrapping.NoWrap, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Disabled
        };
        private readonly ScrollBar _scroll = new ScrollBar { Orientation = Orientation.Vertical, SmallChange = 1 };
        private Caret _caret;
        private Stream _stream;
        private int _bytesPerLine = 16;

        public HexEditor()
        {
            BaseGrid.ColumnDefinitions.Add(new ColumnDefinition());
            BaseGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            Grid.SetColumn(_scroll, 1);
            BaseGrid.Children.Add(_view);
            BaseGrid.Children.Add(_scroll);
            Content = BaseGrid;
            _caret = new Caret(_view);

            _scroll.ValueChanged += (s, e) => Render();
            SizeChanged += (s, e) => { UpdateScroll(); Render(); };
            _view.PreviewMouseWheel += (s, e) => { _scroll.Value -= Math.Sign(e.Delta) * 3; e.Handled = true; };
            _view.PreviewKeyDown += (s, e) =>
            {
                bool copy = (e.Key == Key.C || e.Key == Key.Insert) && Keyboard.Modifiers.HasFlag(ModifierKeys.Control);
                if (copy && !AllowBuildinCtrlc) e.Handled = true;
            };

            // The text box gets the same menu so that its own edit menu never shows.
            ContextMenu = BuildContextMenu();
            _view.ContextMenu = ContextMenu;
            ContextMenuOpening += (s, e) => { if (!AllowContextMenu) e.Handled = true; };
        }

        /// <summary>
        /// The view never writes to the stream, so it stays read-only whatever this holds.
        /// </summary>
        public bool ReadOnlyMode { get; set; }

        public bool AllowBuildinCtrlc { get; set; } = true;

        public bool AllowContextMenu { get; set; } = true;

        public Stream Stream
        {
            get { return _stream; }
            set
            {
                _stream = value;
                _scroll.Value = 0;
                UpdateScroll();
                Render();
            }
        }

        /// <summary>
        /// Detaches the stream and clears the view; with closeStream the stream is closed too.
        /// </summary>
        public void CloseProvider(bool closeStream)
        {
            if (closeStream) _stream?.Dispose();
            _stream = null;
            _view.Text = "";
        }

        public void Dispose()
        {
            CloseProvider(true);
        }

        private int PageLines
        {
            get
            {
                double height = _view.ViewportHeight > 0 ? _view.ViewportHeight : _view.ActualHeight;
                return Math.Max(1, (int)(height / (_view.FontFamily.LineSpacing * _view.FontSize)));
            }
        }

        private void UpdateScroll()
        {
            long lines = _stream == null ? 0 : (_stream.Length + _bytesPerLine - 1) / _bytesPerLine;
            _scroll.ViewportSize = _scroll.LargeChange = PageLines;
            _scroll.Maximum = Math.Max(0, lines - PageLines);
        }

        private long FirstOffset { get { return (long)_scroll.Value * _bytesPerLine; } }

        private void Render()
        {
            if (_stream == null) return;
            var buffer = new byte[PageLines * _bytesPerLine];
            int read = _stream.ReadAt(FirstOffset, buffer);
            string offsetFormat = _stream.Length > uint.MaxValue ? "X12" : "X8";
            var text = new StringBuilder();
            for (int i = 0; i < read; i += _bytesPerLine)
            {
                int count = Math.Min(_bytesPerLine, read - i);
                if (i > 0) text.AppendLine();
                text.Append((FirstOffset + i).ToString(offsetFormat)).Append("  ");
                text.Append(ByteConverters.ToHexString(buffer, i, count).PadRight(_bytesPerLine * 3 - 1)).Append("  ");
                for (int j = i; j < i + count; j++) text.Append(AsciiTable.ToChar(buffer[j]));
            }
            _view.Text = text.ToString();
        }

        /// <summary>
        /// The bytes of the whole lines that the selection touches.
        /// </summary>
        private byte[] SelectedBytes()
        {
            int first = Math.Max(0, _view.GetLineIndexFromCharacterIndex(_view.SelectionStart));
            int last = Math.Max(first, _view.GetLineIndexFromCharacterIndex(_view.SelectionStart + _view.SelectionLength));
            var buffer = new byte[(last - first + 1) * _bytesPerLine];
            Array.Resize(ref buffer, _stream.ReadAt(FirstOffset + first * _bytesPerLine, buffer));
            return buffer;
        }

        private void CopyBytes(bool asHex)
        {
            if (_stream == null) return;
            byte[] bytes = SelectedBytes();
            var text = new StringBuilder();
            foreach (byte b in bytes) text.Append(AsciiTable.ToChar(b));
            Clipboard.SetText(asHex ? ByteConverters.ToHexString(bytes, 0, bytes.Length) : text.ToString());
        }

        private void CopyOffset()
        {
            if (_stream == null) return;
            int line = Math.Max(0, _view.GetLineIndexFromCharacterIndex(_view.CaretIndex));
            Clipboard.SetText((FirstOffset + line * _bytesPerLine).ToString("X"));
        }

        private void SetBytesPerLine(int count)
        {
            long offset = FirstOffset;
            _bytesPerLine = count;
            UpdateScroll();
            _scroll.Value = offset / count;
            Render();
        }

        private ContextMenu BuildContextMenu()
        {
            var items = new (string Header, Action Run)[]
            {
                ("Line up", () => _scroll.Value -= 1), ("Line down", () => _scroll.Value += 1),
                ("Page up", () => _scroll.Value -= PageLines), ("Page down", () => _scroll.Value += PageLines),
                ("Copy", () => _view.Copy()), ("Copy as hexadecimal", () => CopyBytes(true)), ("Copy as text", () => CopyBytes(false)), (null, null),
                ("8 bytes per line", () => SetBytesPerLine(8)), ("16 bytes per line", () => SetBytesPerLine(16)), ("32 bytes per line", () => SetBytesPerLine(32)), (null, null),
                ("Select all", () => _view.SelectAll()), (null, null), ("Refresh", () => { UpdateScroll(); Render(); }),
                ("Go to start", () => _scroll.Value = 0), ("Go to end", () => _scroll.Value = _scroll.Maximum), ("Copy offset", CopyOffset),
            };
            var menu = new ContextMenu();
            foreach (var item in items)
            {
                if (item.Header == null) { menu.Items.Add(new Separator()); continue; }
                var menuItem = new MenuItem { Header = item.Header };
                Action run = item.Run;
                menuItem.Click += (s, e) => run();
                menu.Items.Add(menuItem);
            }
            return menu;
        }
    }
}
