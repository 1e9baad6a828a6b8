/*
 * Extension methods that turn file-system objects into display data: a group name, a size
 * category, size strings, and a large preview image that tries a shell thumbnail before an
 * extracted icon.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using AT.MIN;
using DDCore;
using Microsoft.WindowsAPICodePack.Shell;
using static DDCore.Localizer;

namespace DD.classes
{
	public static class ExistingFSObjectExtension
	{
		public static string FolderGroupName(this ExistingFolder folder)
		{
			// A null FolderType gives an empty name.
			return (folder.FolderType == null) ? "" : Utils.FileGroupTypeToString((FileGroupType)folder.FolderType);
		}

		public static ColorSize SizeColor(this AbstractFSObject Item)
		{
			// Thresholds are 10 GiB, 1 GiB, 100 MiB and 10 MiB, and every comparison is strict:
			// exactly 1073741824 bytes is Medium, 500 MiB is Medium, and 5 MiB is Lite.
			if (Item.size > 10737418240.0)
			{
				return ColorSize.Heavy;
			}

			if (Item.size > 1073741824UL)
			{
				return ColorSize.Large;
			}

			return Item.size > 104857600UL ? ColorSize.Medium : Item.size > 10485760UL ? ColorSize.Normal : ColorSize.Lite;
		}

		public static string StringSize(this AbstractFSObject Item)
		{
			return Item.size.StringFromSize();
		}

		public static string LabelInfo(this AbstractFSObject Item)
		{
			var folder = Item as ExistingFolder;

			// A zero size takes precedence over the object's type; folders also show their
			// allCount through a localized format string.
			return Item.size == 0 ? "Zero KB" : folder == null ? Item.size.StringFromSize() :
				Tools.sprintf(LocalizeString("msg3615"), Item.size.StringFromSize(), folder.allCount);
		}

		public static ImageSource LargeImage(this ExistingFile Item)
		{
			System.Drawing.Icon icon;
			try
			{
				var sh = ShellFile.FromFilePath(Item.fileName);
				if (sh != null)
				{
					sh.Thumbnail.FormatOption = ShellThumbnailFormatOption.Default;
					var result = sh.Thumbnail.LargeBitmapSource;
					// The thumbnail is frozen so it can be shared across threads. Any exception or
					// a null result falls through to the icon path, and a failure there returns
					// null.
					result?.Freeze();
					sh.Dispose();
					sh = null;
					if (result != null)
					{
						return result;
					}
				}
			}
			catch (RuntimeWrappedException)
			{
			}
			catch
			{
			}

			icon = IconReader.GetPathExtraLargeIcon(Item.fileName);
			try
			{
				var result =
					System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle,
						System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
				result.Freeze();
				return result;
			}
			catch (RuntimeWrappedException)
			{
			}
			catch (Exception)
			{
			}

			return null;
		}
	}
}
