/*
 * Supplies the icon for a tree row's Image from a seven-value multi-binding. The constructor
 * prepares the folder icons, including error and processing variants made by drawing a badge over
 * IconReader's small closed-folder icon, and stores them in static fields shared by all instances.
 * Convert reads the TreeItem from the Image's DataContext. Files get a per-extension icon cached
 * in a static dictionary, and folders get a prepared icon through a fixed order of checks.
 * ClearIconCache empties the file-icon cache so that later calls fetch icons again.
 */
using DD.classes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Image = System.Windows.Controls.Image;

namespace DD.Cleanup.classes {
    internal class TreeItemImageConverter : IMultiValueConverter {
        /// <summary>
        /// Keys are an extension such as ".pdf", or the extension plus "_lnk" for linked files;
        /// entries persist across instances until ClearIconCache runs.
        /// </summary>
        private static Dictionary<string, ImageSource> iconCache = new Dictionary<string, ImageSource>();

        /// <summary>
        /// These image fields are static but assigned in the instance constructor, so each new
        /// converter rebuilds them and replaces the images every instance returns.
        /// </summary>
        public static ImageSource imgSrcOpenFolder;
        public static ImageSource imgSrcOpenFolderLink;
        public static ImageSource imgSrcCloseFolder;
        public static ImageSource imgSrcCloseFolderLink;
        private static ImageSource imgSrcErrorFolder;
        private static ImageSource imageRecycleBin;

        // Performance: Cache the filtered folder icon once
        private static System.Windows.Media.Imaging.BitmapImage folderFilterIcon = new System.Windows.Media.Imaging.BitmapImage(new Uri("../Resources/filteredFolderIcon-200pct.png", UriKind.Relative));
        private static ImageSource imgSrcFolderProcessing;
        private const string folderFilterIconPath = "../Resources/filteredFolderIcon-200pct.png";

        public TreeItemImageConverter() {
            var iconFolder = IconReader.GetFolderIcon(IconReader.IconSize.Small, IconReader.FolderType.Closed, false).ToBitmap();

            var badgeError = Properties.Resources.badgeNoAccess20_200pt;

            // The badge is drawn on a 20 by 20 copy of the folder icon. Its rectangle starts at y
            // = -4 and is 24 by 24, covering x 0 to 24 and y -4 to 20, so its top 4 and right 4
            // pixels are clipped.
            var redKreuzBitmap = new System.Drawing.Bitmap(iconFolder, 20, 20);
            using (System.Drawing.Graphics graph = System.Drawing.Graphics.FromImage(redKreuzBitmap)) {
                graph.DrawImage(badgeError, new System.Drawing.Rectangle(0, -4, redKreuzBitmap.Width + 4, redKreuzBitmap.Height + 4));
            }
            // GetHbitmap creates a GDI bitmap handle, and CreateBitmapSourceFromHBitmap copies its
            // pixels into a WPF source. The handle is then released with DeleteObject so each
            // constructor call does not leave a GDI object behind.
            IntPtr errorFolderHBitmap = redKreuzBitmap.GetHbitmap();
            imgSrcErrorFolder = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                 errorFolderHBitmap,
                 IntPtr.Zero,
                 System.Windows.Int32Rect.Empty,
                 System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            Gdi32.DeleteObject(errorFolderHBitmap);

            var badgeProcessing = Properties.Resources.badgeProcessing20_200pt;
            // Repeats the error-icon steps with the badgeProcessing20_200pt resource, using the
            // same size and offset.
            var processingFolderBitmap = new System.Drawing.Bitmap(iconFolder, 20, 20);
            using (System.Drawing.Graphics graph = System.Drawing.Graphics.FromImage(processingFolderBitmap)) {
                graph.DrawImage(badgeProcessing, new System.Drawing.Rectangle(0, -4, processingFolderBitmap.Width + 4, processingFolderBitmap.Height + 4));
            }
            IntPtr processingFolderHBitmap = processingFolderBitmap.GetHbitmap();
            imgSrcFolderProcessing = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                 processingFolderHBitmap,
                 IntPtr.Zero,
                 System.Windows.Int32Rect.Empty,
                 System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            Gdi32.DeleteObject(processingFolderHBitmap);

            // The third IconReader argument is false for the plain folder fields and true for the
            // Link fields.
            imgSrcOpenFolder = IconReader.GetFolderIcon(IconReader.IconSize.Small, IconReader.FolderType.Open, false).Icon2ImageSource();
            imgSrcOpenFolderLink = IconReader.GetFolderIcon(IconReader.IconSize.Small, IconReader.FolderType.Open, true).Icon2ImageSource();
            imgSrcCloseFolder = IconReader.GetFolderIcon(IconReader.IconSize.Small, IconReader.FolderType.Closed, false).Icon2ImageSource();
            imgSrcCloseFolderLink = IconReader.GetFolderIcon(IconReader.IconSize.Small, IconReader.FolderType.Closed, true).Icon2ImageSource();
            imageRecycleBin = IconReader.GetRecycleIcon().Icon2ImageSource();
        }

        /// <summary>
        /// After clearing, Convert calls IconReader again for each extension and refills the cache.
        /// </summary>
        public static void ClearIconCache() {
            iconCache.Clear();
        }

        public object Convert(object[] values, Type type, object parameter, System.Globalization.CultureInfo culture) {
            // property not set yet
            if (values[0] == System.Windows.DependencyProperty.UnsetValue ||
                values[1] == System.Windows.DependencyProperty.UnsetValue ||
                values[2] == System.Windows.DependencyProperty.UnsetValue ||
                values[3] == System.Windows.DependencyProperty.UnsetValue ||
                values[4] == System.Windows.DependencyProperty.UnsetValue ||
                values[5] == System.Windows.DependencyProperty.UnsetValue ||
                values[6] == System.Windows.DependencyProperty.UnsetValue) {
                return null;
            }

            // collect values
            var isFile = (bool)values[1];
            // Indices 1 to 6 must be booleans or these casts throw InvalidCastException; the
            // branches below take the same facts from the TreeItem's own properties.
            var isDirectory = (bool)values[2];
            var hasError = (bool)values[3];
            var lastFolderPartUnknown = (bool)values[4];
            var isNotFilteredNode = (bool)values[5];
            var isSynced = (bool)values[6];

            if (!(values[0] is Image image)) return null;

            var item = image.DataContext as TreeItem;
            if (item == null) return null;

            if (item.IsFile) {
                // Path.GetExtension keeps only the last dotted part with its dot, so
                // "archive.tar.gz" yields ".gz" and "README" yields an empty string.
                var fileExtension = Path.GetExtension(item._name);
                if (string.IsNullOrEmpty(fileExtension)) {
                    // Files without an extension all share this one fixed key, so they are looked
                    // up and cached once.
                    fileExtension = ".5932947b-9032-4c54-ab6a-5085f27bfc46";
                }

                    // Hard links and symlinks share the "_lnk" key and the true third argument, so
                    // a hard-linked and a symlinked .pdf both use the ".pdf_lnk" entry, while a
                    // plain .pdf uses ".pdf".
                    if (item.IsHardLink) {
                        if (iconCache.TryGetValue(fileExtension + "_lnk", out var ico)) {
                            return ico;
                        }

                        ico = IconReader.GetFileIcon(fileExtension, IconReader.IconSize.Small, true).Icon2ImageSource();

                        iconCache.Add(fileExtension + "_lnk", ico);
                        return ico;
                    } else if (item.IsSymLink) {
                        if (iconCache.TryGetValue(fileExtension + "_lnk", out var ico)) {
                            return ico;
                        }


                        ico = IconReader.GetFileIcon(fileExtension, IconReader.IconSize.Small, true).Icon2ImageSource();

                        iconCache.Add(fileExtension + "_lnk", ico);
                        return ico;
                    } else {
                        if (iconCache.TryGetValue(fileExtension, out var ico))
                            return ico;


                        ico = IconReader.GetFileIcon(fileExtension, IconReader.IconSize.Small, false).Icon2ImageSource();

                        iconCache.Add(fileExtension, ico);
                        return ico;
                    }
                } else if (item.IsDirectory) {
                    // Folder checks run in priority order: not-filtered, error, symlink, recycle
                    // bin, then unsynced versus synced. For example, a symlinked folder with an
                    // error shows the error icon.
                    if (item.IsNotFilteredNode) {
                        return folderFilterIcon; // Use cached static instance
                    } else if (item.HasError) {
                        return imgSrcErrorFolder;
                    } else if (item.IsSymLink) {
                        return imgSrcCloseFolderLink;
                    } else if (!string.IsNullOrEmpty(item.Tree.BuilderParameters.RecycleBinPath) && string.Equals(item.Path, item.Tree.BuilderParameters.RecycleBinPath, StringComparison.OrdinalIgnoreCase)) {
                        return imageRecycleBin;
                    } else {
                        if (!item.IsSynced) {
                            return imgSrcFolderProcessing;
                        } else {
                            return imgSrcCloseFolder;
                        }
                    }
                }

            // An item that is neither a file nor a directory gets no image.
            return null;
        }

        public object[] ConvertBack(object o, Type[] type, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
