/*
 * Static helpers that turn raw values into display text: byte counts into sized strings, either
 * through the Shell's StrFormatByteSize or through a 1024-based suffix table, hex strings into WPF
 * colors, paths into their directory part, file names into the registered file type description,
 * and second counts into short hour and minute labels. The methods are independent, and the only
 * shared state is the read-only suffix table.
 */
using System;
using System.Data;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows;
using Microsoft.Win32;

namespace DD.classes
{
    public static class StringExtension
    {
        [DllImport("Shlwapi.dll", CharSet = CharSet.Auto)]
        public static extern Int64 StrFormatByteSize(
            UInt64 fileSize, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder buffer, Int32 bufferSize);

        public static string StringFromSize(this UInt64 size)
        {
            // Capacity 11 is passed as the buffer size, so the formatted text has to fit in those
            // 11 characters.
            StringBuilder sb = new StringBuilder(11);
            StrFormatByteSize(size, sb, sb.Capacity);
            return sb.ToString();
        }


        /// <summary>
        /// ColorConverter accepts strings such as "#FF0000"; a string it cannot parse throws
        /// instead of producing a default color.
        /// </summary>
        public static System.Windows.Media.Color ColorFromHexString(this string hex) => (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(hex);

        static readonly string[] SizeSuffixes = 
                   { "bytes", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };

        public static string SizeSuffix(UInt64 value, int decimalPlaces = 1)
        {
            if (decimalPlaces < 0) { throw new ArgumentOutOfRangeException("decimalPlaces"); }
            // Zero is handled on its own because Math.Log(0) is negative infinity; with one
            // decimal place it returns "0.0 bytes".
            if (value == 0) { return string.Format("{0:n" + decimalPlaces + "} bytes", 0); }

            // The base-1024 logarithm picks the unit index: 1,500,000 gives about 2.05, truncated
            // to 2 (MB).
            var mag = (int)Math.Log(value, 1024);

            // 1L << (mag * 10) equals 1024^mag, so 1,500,000 / 1,048,576 gives 1.43.
            var adjustedSize = (decimal)value / (1L << (mag * 10));

            // When rounding would show four digits, move up one unit: 1,023,990 bytes gives mag 1
            // and 999.99 KB, which rounds to 1,000.0, so it becomes 0.98 and is shown as "1.0 MB".
            if (Math.Round(adjustedSize, decimalPlaces) >= 1000)
            {
                mag += 1;
                adjustedSize /= 1024;
            }

            return string.Format("{0:n" + decimalPlaces + "} {1}",
                adjustedSize,
                SizeSuffixes[mag]);
        }

        public static string GetDirectoryName(string path)
        {
            try
            {
                if (path == null)
                    return "";
                var trimChars = new[] { '\\', '/' };
                // Trailing separators are trimmed first so that a folder path such as "C:\a\b\"
                // yields "C:\a\" instead of itself; the kept prefix includes the last separator.
                int index = path.TrimEnd(trimChars).LastIndexOfAny(new[] { '\\', '/' });
                // A name with no separator, such as "file.txt", gives an empty string.
                if (index >= 0)
                    return path.Remove(index + 1);
                else
                    return "";

            }
            catch (Exception ex)
            {
                // Any exception is written to the console and turned into an empty string, so
                // callers get no throw.
                Console.WriteLine("GetDirectoryName");
                Console.WriteLine(path);
                Console.WriteLine(ex.Message);
                return "";
            }

        }


        /// <summary>
        /// Get the description of the file type.
        /// </summary>
        /// <param name="file">file name</param>
        /// <returns>The description of the file type.</returns>
        public static string GetFileDescription(string file)
        {
            // Both keys are declared outside the try so the finally block can close whichever was
            // opened, on every return path.
            RegistryKey extensionKey = null;
            RegistryKey classKey = null;
            try
            {
                FileInfo fi = new FileInfo(file);
                // an extension is required to make the association
                if (string.IsNullOrEmpty(fi.Extension))
                    return null;
                string extension = fi.Extension.ToLowerInvariant();
                // open the key for the extension to find the association
                extensionKey = Registry.ClassesRoot.OpenSubKey(extension);
                if (extensionKey == null)
                    return null;
                // The extension key's default value names the file class, and that class key's own
                // default value holds the description.
                object classValue = extensionKey.GetValue(null);
                if (!(classValue is string))
                    return null;
                string fileClass = (string)classValue;
                classKey = Registry.ClassesRoot.OpenSubKey(fileClass);
                if (classKey == null)
                    return null;
                // and at last finds the description
                object descValue = classKey.GetValue(null);
                if (!(descValue is string))
                    return null;
                return (string)descValue;
            }
            catch (System.Runtime.CompilerServices.RuntimeWrappedException /* ignored */)
            {
                return null;
            }
            catch (System.Exception)
            {
                return null;
            }
            finally
            {
                if (classKey != null)
                    classKey.Close();
                if (extensionKey != null)
                    extensionKey.Close();

            }
        }


        /// <summary>
        /// Seconds are hidden by default, so anything under a minute shows as "&lt;1m".
        /// </summary>
        public static String stringTimeFromTime(double secs)
        {
            return stringTimeFromTime(secs, false);
        }
        

        public static String stringTimeFromTime(double secs, bool showSecs)
        {
            if (secs < 60)
            {
                if (!showSecs)
                    return "<1m";

                return $"{(int)secs}s";
            }
            else
            {
                // Hours and minutes are truncated rather than rounded: 3725 seconds gives 1.03 h
                // and 62.08 % 60 = 2.08 min, shown as "1h 2m"; 90 seconds shows as "0h 1m".
                double hours = secs / 3600;
                double mins = (secs / 60) % 60;
                return $"{(int)hours}h {(int)mins}m";
            }
        }


    }

}
