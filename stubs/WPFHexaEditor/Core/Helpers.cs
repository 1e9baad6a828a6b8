// Stands in for the small helpers of the hex editor: byte to text conversions, the caret contract
// and reading a stream at an offset.
using System.IO;
using System.Text;

namespace WpfHexaEditor.Core.Interfaces
{
    public interface ICaret
    {
        void Stop();
    }
}

namespace WpfHexaEditor.Core.Bytes
{
    public static class ByteConverters
    {
        /// <summary>
        /// Two hex digits per byte, separated by spaces.
        /// </summary>
        public static string ToHexString(byte[] bytes, int start, int count)
        {
            var text = new StringBuilder(count * 3);
            for (int i = start; i < start + count; i++) text.Append(i > start ? " " : "").Append(bytes[i].ToString("X2"));
            return text.ToString();
        }
    }
}

namespace WpfHexaEditor.Core.CharacterTable
{
    public static class AsciiTable
    {
        /// <summary>
        /// Printable ASCII shows as itself, every other byte as a dot.
        /// </summary>
        public static char ToChar(byte b)
        {
            return b >= 0x20 && b < 0x7F ? (char)b : '.';
        }
    }
}

namespace WpfHexaEditor.Core.MethodExtention
{
    public static class StreamExtention
    {
        /// <summary>
        /// Fills the buffer from the offset on and returns how many bytes were read (fewer at the end).
        /// </summary>
        public static int ReadAt(this Stream stream, long offset, byte[] buffer)
        {
            stream.Position = offset;
            int read = 0, n;
            while (read < buffer.Length && (n = stream.Read(buffer, read, buffer.Length - read)) > 0) read += n;
            return read;
        }
    }
}
