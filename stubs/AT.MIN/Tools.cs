// Stands in for the C-style printf port: %[n$][flags][width][.precision][length]type with types
// s (and @) c d i u x X f F and %%, flags - + space # 0, widths and precisions (also *), positional arguments.
using System;
using System.Globalization;
using System.Numerics;
using System.Text.RegularExpressions;

namespace AT.MIN
{
    public static class Tools
    {
        static readonly Regex Spec = new Regex(@"%(?:(\d+)\$)?([-+ #0']*)(\*|\d+)?(?:\.(\*|\d*))?(hh|h|ll|l|L|q|j|z|t|I64|I32|I)?([scdiuxXfF%@])");

        public static string sprintf(string format, params object[] parameters)
        {
            if (format == null) return null;
            object[] args = parameters ?? new object[] { null };
            int next = 0;
            return Spec.Replace(format, m =>
            {
                char type = m.Groups[6].Value[0];
                if (type == '%') return "%";
                string flags = m.Groups[2].Value;
                bool left = flags.Contains('-');
                int width = 0, precision = -1;
                if (m.Groups[3].Value == "*") { width = Convert.ToInt32(Arg(args, next++)); if (width < 0) { left = true; width = -width; } }
                else if (m.Groups[3].Success) width = int.Parse(m.Groups[3].Value);
                if (m.Groups[4].Value == "*") precision = Convert.ToInt32(Arg(args, next++));
                else if (m.Groups[4].Success) precision = m.Groups[4].Value.Length == 0 ? 0 : int.Parse(m.Groups[4].Value);
                int index = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++;
                if (index < 0 || index >= args.Length) return m.Value;
                object arg = args[index];

                string sign = "", prefix = "", body;
                bool numeric = true;
                switch (type)
                {
                    case 's':
                    case '@':
                        body = arg?.ToString() ?? "";
                        if (precision >= 0 && precision < body.Length) body = body.Substring(0, precision);
                        numeric = false;
                        break;
                    case 'c':
                        body = arg is string s ? (s.Length > 0 ? s.Substring(0, 1) : "") : arg is char c ? c.ToString() : ((char)Convert.ToInt32(arg)).ToString();
                        numeric = false;
                        break;
                    case 'f':
                    case 'F':
                        double d = arg is string ds ? double.Parse(ds, NumberStyles.Float, CultureInfo.CurrentCulture) : Convert.ToDouble(arg);
                        if (d < 0 || (d == 0 && double.IsNegative(d))) { sign = "-"; d = -d; }
                        body = d.ToString("F" + (precision < 0 ? 6 : precision), CultureInfo.CurrentCulture);
                        precision = -1;
                        break;
                    default:
                        if (arg is string text && !BigInteger.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out _)
                            && !double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out _))
                        {
                            body = text;
                            numeric = false;
                            break;
                        }
                        BigInteger v = ToInteger(arg);
                        if (type != 'd' && type != 'i' && v < 0) v += BigInteger.One << Bits(arg);
                        if (v < 0) { sign = "-"; v = -v; }
                        body = type == 'x' || type == 'X' ? v.ToString("x").TrimStart('0') : v.ToString();
                        if (body.Length == 0) body = "0";
                        if (type == 'X') body = body.ToUpperInvariant();
                        if (precision >= 0) { if (precision == 0 && v.IsZero) body = ""; body = body.PadLeft(precision, '0'); }
                        if (flags.Contains('#') && (type == 'x' || type == 'X') && !v.IsZero) prefix = type == 'x' ? "0x" : "0X";
                        break;
                }
                if (numeric && sign.Length == 0 && (type == 'd' || type == 'i' || type == 'f' || type == 'F'))
                    sign = flags.Contains('+') ? "+" : flags.Contains(' ') ? " " : "";
                if (numeric && !left && flags.Contains('0') && precision < 0)
                    body = body.PadLeft(width - sign.Length - prefix.Length, '0');
                string result = sign + prefix + body;
                return left ? result.PadRight(width) : result.PadLeft(width);
            });
        }

        static object Arg(object[] args, int index)
        {
            return index < args.Length ? args[index] : 0;
        }

        static BigInteger ToInteger(object arg)
        {
            switch (arg)
            {
                case null: return BigInteger.Zero;
                case ulong u: return u;
                case long l: return l;
                case double d: return new BigInteger(d);
                case float f: return new BigInteger(f);
                case decimal m: return new BigInteger(m);
                case string s: return BigInteger.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out BigInteger b) ? b : new BigInteger(double.Parse(s, NumberStyles.Float, CultureInfo.CurrentCulture));
                default: return Convert.ToInt64(arg);
            }
        }

        static int Bits(object arg)
        {
            switch (arg)
            {
                case sbyte _: case byte _: return 8;
                case short _: case ushort _: return 16;
                case int _: case uint _: return 32;
                default: return 64;
            }
        }
    }

    /// <summary>
    /// The same formatting called on the format string.
    /// </summary>
    public static class StringExtensions
    {
        public static string sprintf(this string format, params object[] parameters)
        {
            return Tools.sprintf(format, parameters);
        }
    }
}
