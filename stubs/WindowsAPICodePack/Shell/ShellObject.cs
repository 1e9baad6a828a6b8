// Stands in for the Windows API Code Pack shell objects: thumbnails are the file's associated icon,
// and properties are read as ShellProperties says.
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public enum ShellThumbnailFormatOption { Default, ThumbnailOnly, IconOnly }

    public class ShellObject : IDisposable
    {
        protected ShellObject(string path)
        {
            Properties = new ShellProperties(path);
            Thumbnail = new ShellThumbnail(path);
        }

        public ShellProperties Properties { get; private set; }
        public ShellThumbnail Thumbnail { get; private set; }

        public static ShellObject FromParsingName(string parsingName)
        {
            return new ShellObject(parsingName);
        }

        public void Dispose() { }
    }

    public class ShellFile : ShellObject
    {
        private ShellFile(string path) : base(path) { }

        public static ShellFile FromFilePath(string path)
        {
            if (!File.Exists(path)) throw new FileNotFoundException(null, path);
            return new ShellFile(path);
        }
    }

    public class ShellThumbnail
    {
        private readonly string _path;

        internal ShellThumbnail(string path) { _path = path; }

        public ShellThumbnailFormatOption FormatOption { get; set; }

        public BitmapSource MediumBitmapSource { get { return IconSource(); } }

        public BitmapSource LargeBitmapSource { get { return IconSource(); } }

        private BitmapSource IconSource()
        {
            using (Icon icon = Icon.ExtractAssociatedIcon(_path))
            {
                return icon == null ? null : Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
        }
    }
}
