/*
 * Wraps one SMART attribute of a disk for a grid, formatting its id, flags and raw bytes as hex or
 * decimal text and mapping its status to text and a brush. For attribute 0xC2 with disk SMART info
 * present, the current value comes from the disk's temperature reading instead of the attribute.
 */
using DDCore;
using System;
using System.Text;
using System.Windows.Media;

namespace DD.classes
{
    public class SmartAttributeWrapper
    {
        public SmartInfoAttribute Attribute { get; set; }
        public DiskInfo dInfo { get; set; }

        /// <summary>
        /// Two upper-case hex digits: id 0xC2 gives "C2".
        /// </summary>
        public String Id
        {
            get => Attribute.Id.ToString("X2");
        }

        public String Flag
        {
            // Four-digit hex: flags 0x32 give "0x0032".
            get => "0x" + Attribute.StatusFlags.ToString("X4");
        }

        /// <summary>
        /// Bad and Problem both display the Bad enum name; every other status shows the localized
        /// OK text.
        /// </summary>
        public String StatusFlagsStrValue
        {
            get
            {
                if(Attribute.Status == SmartStatus.Bad || Attribute.Status == SmartStatus.Problem)
                    return SmartStatus.Bad.ToString();

                return DD.Resources.Strings.Default_aspx.msgok;
            }
        }

        public bool IsBadStatus
        {
            get => Attribute.Status == SmartStatus.Bad || Attribute.Status == SmartStatus.Problem;
        }
        
        public Brush StatusFlagsColorValue
        {
            get
            {
                return ImageExtension.ColorFromSmartStatus(Attribute.Status);
            }
        }

        public ushort StatusFlags
        {
            get => Attribute.StatusFlags;
        }

        /// <summary>
        /// Convert.ToByte throws OverflowException when the temperature falls outside 0 to 255.
        /// </summary>
        public Byte CurrentValue
        {
            get
            {
                if(Attribute.Id == 0xc2 && dInfo != null && dInfo.smartInfo != null)
                {
                    return Convert.ToByte(dInfo.smartInfo.diskTemperature());
                }
                return Attribute.CurrentValue;
            }
        }

        public Byte WorstValue
        {
            get => Attribute.WorstValue;
        }

        /// <summary>
        /// Parses the reversed hex text as a hex Int64. For raw bytes {0x10, 0x02} the text is
        /// "0210", which gives "528".
        /// </summary>
        public String Value
        {
            get
            {
                return Int64.Parse(this.BytesToStringConverted(Attribute.RawValue), System.Globalization.NumberStyles.HexNumber).ToString();
            }
        }

        public String RawValue
        {
            get
            {
                return this.BytesToStringConverted(Attribute.RawValue);
            }
        }

        /// <summary>
        /// Reads the array from the last byte to the first, so low-order bytes stored first end up
        /// on the right: {0x10, 0x02} gives "0210". An empty array gives an empty string.
        /// </summary>
        private string BytesToStringConverted(byte[] bytes)
        {
            string result = "";
            for(int i=bytes.Length-1;i>=0;i--)
            {
                result += bytes[i].ToString("X2");
            }
            return result;
        }

        /// <summary>
        /// Keeps the array's original byte order, unlike BytesToStringConverted.
        /// </summary>
        private static string ByteArrayToHexString(byte[] Bytes)
        {
            StringBuilder Result = new StringBuilder();
            foreach (byte B in Bytes)
                Result.Append(B.ToString("X2"));

            return Result.ToString();
        }

        public Byte ReservedValue
        {
            get => Attribute.Reserved;
        }

        public String AttributeName
        {
            get => Attribute.AttributeName;
        }

        public Byte ThresholdValue
        {
            get => Attribute.thresholdValue;
        }
    }
}
