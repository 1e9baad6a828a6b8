using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DDCore;

namespace DD.classes
{
	/// <summary>
	/// Preview pictures and recovery-chance display of found file objects. Thumbnails decoded from
	/// a file's data are kept until the session's files change.
	/// </summary>
	public static class AbstractFSObjectExtension
	{
		private static readonly Dictionary<AbstractFSObject, ImageSource> thumbCache = new Dictionary<AbstractFSObject, ImageSource>();

		/// <summary>
		/// Larger pictures are not decoded; they show their type icon.
		/// </summary>
		private const long MaxThumbSourceSize = 64L * 1024 * 1024;

		/// <summary>
		/// The cache starts over when it holds this many thumbnails.
		/// </summary>
		private const int MaxCachedThumbs = 500;

		public static void ClearThumbCache()
		{
			lock (thumbCache)
			{
				thumbCache.Clear();
			}
		}

		/// <summary>
		/// A picture file gives a thumbnail decoded from its data; anything else, or a picture that
		/// can't be decoded, gives its shell type icon and sets isFileIcon.
		/// </summary>
		public static ImageSource GetPreview(this AbstractFSObject item, out bool isFileIcon)
		{
			isFileIcon = false;
			lock (thumbCache)
			{
				ImageSource cached;
				if (thumbCache.TryGetValue(item, out cached))
					return cached;
			}

			AbstractFile file = item as AbstractFile;
			if (file != null && file.fileGroupType == FileGroupType.fgPicture && file.size > 0 && (long)file.size <= MaxThumbSourceSize)
			{
				try
				{
					var data = new MemoryStream();
					using (var stream = new DDIOStream(file))
					{
						stream.CopyTo(data);
					}
					data.Position = 0;
					var image = new BitmapImage();
					image.BeginInit();
					image.CacheOption = BitmapCacheOption.OnLoad;
					image.DecodePixelWidth = 512;
					image.StreamSource = data;
					image.EndInit();
					image.Freeze();
					lock (thumbCache)
					{
						if (thumbCache.Count >= MaxCachedThumbs)
							thumbCache.Clear();
						thumbCache[item] = image;
					}
					return image;
				}
				catch (Exception e)
				{
					Console.WriteLine("GetPreview - " + e.Message);
				}
			}

			isFileIcon = true;
			System.Drawing.Icon icon = item.IsFolder
				? IconReader.GetFolderIcon(IconReader.IconSize.Large, IconReader.FolderType.Closed, false)
				: IconReader.GetFileIcon(Path.GetExtension(item.Name ?? ""), IconReader.IconSize.Large, false);
			return icon?.Icon2ImageSource();
		}

		/// <summary>
		/// Chances are shown for files of a session that calculates them.
		/// </summary>
		public static Visibility RecoveryChanceVisible(this AbstractFSObject item)
		{
			return (!item.IsFolder && SessionManager.shared.isCalculateRecoveryChances == true) ? Visibility.Visible : Visibility.Collapsed;
		}
	}
}
