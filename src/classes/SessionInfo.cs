/*
 * Describes one saved scan session for listing: counts, size, scan and disk type, disk name and
 * file. It is filled in one of three ways: from the live DDCore.SessionManager.shared state plus
 * an optional disk, from the statistics stored inside a session file, or left at defaults. Dates
 * come from the session file's last write time, read again on every SessionDate call, which also
 * overwrites the DateTime property. The remaining members turn these values into localized display
 * text.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Xml.Serialization;
using DDCore;
using AT.MIN;
using DD.Resources.Strings;
using System.IO;

namespace DD.classes
{
    public class SessionInfo
    {
        /// <summary>
        /// Backing store for DiskName; empty means the name is derived from the session file.
        /// </summary>
        string _DiskName;

        //внутренняя статистика сессии - для загрузки статистики без загрузки самой сессии
        public long ChildrenCount { get; set;}

        public UInt64 Size { get; set; }

        public int LostPartitionCount { get; set; }

        public DDCore.ScanType ScanType { get; set; }

        public bool ScanComplete { get; set; }

        public bool NeedLoadSession { get; set; }

        public string SessionFile { get; set; }

        public string AutoSaveFile { get; set; }

        public string SessionFileName
        {
            get
            {
                return System.IO.Path.GetFileName(this.SessionFile);
            }
        }

        public string DeviceImagePath { get; set; }

        public string uid { get; set; }

        //тип диска
        public DDCore.DiskType DiskType { get; set; }

        //имя диска
        public string DiskName
        {
            // An empty or null stored name is replaced by SessionName() and cached. With no
            // session file that yields "", so the lookup repeats on the next read.
            get
            {
                if (_DiskName == null || _DiskName.Length == 0)
                {
                    this._DiskName = SessionName();
                }
                return this._DiskName;
            }
            set
            {
                this._DiskName = value;
            }
        }

        //id диска
        public string DiskUID { get; set; }

        public DateTime DateTime { get; set; }

        /// <summary>
        /// Maps each known scan type to its localized label; any other value gives an empty string.
        /// </summary>
        public string ScanTypeString
        {
            get
            {
                if (ScanType == DDCore.ScanType.Smart)
                {
                    return Default_aspx.msg0690;
                }
                else if (ScanType == DDCore.ScanType.Simple)
                {
                    return Default_aspx.msg2297;
                }
                else if (ScanType == DDCore.ScanType.Recursive)
                {
                    return Default_aspx.msg2301;
                }
                else if (ScanType == DDCore.ScanType.Thorough)
                {
                    return Default_aspx.msg0926;
                }
                else if (ScanType == DDCore.ScanType.Hard)
                {
                    return Default_aspx.msg0730;
                }
                else if(ScanType == DDCore.ScanType.Custom)
                {
                    return Default_aspx.msg3789;
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Refreshes the counters from the shared session manager. Disk type, name and id change
        /// only when a disk is supplied; an empty label falls back to the file-derived name when
        /// DiskName is read.
        /// </summary>
        public void UpdateInfo(DiskInfo disk)
        {
            this.ChildrenCount = DDCore.SessionManager.shared.totalFiles;

            this.Size = DDCore.SessionManager.shared.totalSize;

            this.LostPartitionCount = DDCore.SessionManager.shared.lostPartitionCount;

            this.ScanType = DDCore.SessionManager.shared.scanType;

            this.ScanComplete = DDCore.SessionManager.shared.scanComplete;

            if (disk != null)
            {
                this.DiskType = disk.diskType;

                this.DiskName = disk.label;

                this.DiskUID = disk.diskUID;
            }
        }

        /// <summary>
        /// Sets defaults first so a null disk still leaves Unknown type and an empty name, then
        /// copies the shared session manager's current counters as UpdateInfo does.
        /// </summary>
        public SessionInfo(DiskInfo disk)
        {
            DateTime = DateTime.MinValue;
            uid = Guid.NewGuid().ToString();
            this.DiskType = DDCore.DiskType.Unknown;
            this.DiskName = "";

            this.ChildrenCount = DDCore.SessionManager.shared.totalFiles;

            this.Size = DDCore.SessionManager.shared.totalSize;

            this.LostPartitionCount = DDCore.SessionManager.shared.lostPartitionCount;

            this.ScanType = DDCore.SessionManager.shared.scanType;

            this.ScanComplete = DDCore.SessionManager.shared.scanComplete;

            if (disk != null)
            {
                this.DiskType = disk.diskType;

                this.DiskName = disk.label;

                this.DiskUID = disk.diskUID;
            }
        }

        /// <summary>
        /// Does not read the shared session manager, so counters stay zero.
        /// </summary>
        public SessionInfo()
        {
            DateTime = DateTime.MinValue;
            uid = Guid.NewGuid().ToString();
            this.DiskType = DDCore.DiskType.Unknown;
            this.DiskName = "";
        }

        /// <summary>
        /// Loads statistics saved in the session file without loading the session itself. When they
        /// cannot be read, the constructor returns after setting only SessionFile, leaving uid null
        /// and the other fields at their type defaults. Otherwise each key read below must hold a
        /// value of the cast type.
        /// </summary>
        public SessionInfo(string filename)
        {
            this.SessionFile = filename;

            var stat = DDCore.SessionManager.shared.statForSession(this.SessionFile);

            //если невозможно прочитать статистику, то дефолтная загрузка сессии
            if (stat == null) return;

            uid = Guid.NewGuid().ToString();
            this.DiskName = stat.Get("diskName").ToString();

            this.DiskUID = stat.Get("diskUID").ToString();

            DateTime = System.IO.File.GetLastWriteTime(SessionFile);

            var sizenum = (Claunia.PropertyList.NSNumber)stat.Get("size");
            // A negative stored size becomes 0 before the conversion to unsigned.
            this.Size = (ulong)(sizenum.ToLong() < 0 ? 0 : sizenum.ToLong());

            var filenum = (Claunia.PropertyList.NSNumber)stat.Get("files");
            this.ChildrenCount = filenum.ToLong();

            var lostnum = (Claunia.PropertyList.NSNumber)stat.Get("lost");
            this.LostPartitionCount = lostnum.ToInt();

            var comnum = (Claunia.PropertyList.NSNumber)stat.Get("completed");
            this.ScanComplete = comnum.ToBool();

            var scannum = (Claunia.PropertyList.NSNumber)stat.Get("scanType");
            // Uses NSNumber's explicit int conversion, then the DDCore.ScanType enum cast.
            this.ScanType = (DDCore.ScanType)((int)scannum);

            var typenum = (Claunia.PropertyList.NSNumber)stat.Get("diskType");
            this.DiskType = (DDCore.DiskType)(typenum.ToInt());
        }

        /// <summary>
        /// Binary form of SessionDate; any failure while computing it gives 0.
        /// </summary>
        public Int64 SessionDateBin
        {
            get
            {
                Int64 ret = 0;
                try
                {
                    ret = this.SessionDate().ToBinary();
                }
                catch {}
                return ret;
            }
        }

        /// <summary>
        /// Reads the file's last write time on each call and stores it in DateTime as a side
        /// effect. A null path or other failure returns DateTime.MinValue and leaves the stored
        /// DateTime unchanged.
        /// </summary>
        public DateTime SessionDate()
        {
            try
            {
                DateTime = System.IO.File.GetLastWriteTime(SessionFile);
            }
            catch (System.Runtime.CompilerServices.RuntimeWrappedException)
            {
                return System.DateTime.MinValue;
            }
            catch (System.Exception)
            {
                return System.DateTime.MinValue;
            }

            return DateTime;
        }

        /// <summary>
        /// The "g" pattern gives short date plus short time in the current culture.
        /// </summary>
        public string SessionDateTimeString()
        {
            string fmt = "g";
            return SessionDate().ToString(fmt);
        }

        /// <summary>
        /// Formatting failures are logged to the console and return the fixed text "invalid date"
        /// instead of throwing.
        /// </summary>
        public string SessionDateString()
        {
            var date = SessionDate();
            try
            {
                string fmt = "d";
                return date.ToString(fmt);
            }
            catch (ArgumentOutOfRangeException e)
            {
                Console.WriteLine(e.Message);
                return "invalid date";
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return "invalid date";
            }
        }

        public string SessionTimeString()
        {
            string fmt = "t";
            return SessionDate().ToString(fmt);
        }

        /// <summary>
        /// The stored disk name is kept only for sessions whose file path starts with the workspace
        /// path. Otherwise the name is the file name without its extension, with outer spaces
        /// trimmed: " My Disk .dds" becomes "My Disk".
        /// </summary>
        public string SessionName()
        {
            if (_DiskName != null && _DiskName.Length > 0 && SessionFile != null && SessionFile.StartsWith(DDSettings.workspacePath))
            {
                return _DiskName;
            }
            if (SessionFile == null)
            {
                return "";
            } else {
                return Path.GetFileNameWithoutExtension(SessionFile).TrimStart().TrimEnd();
            }
        }

        /// <summary>
        /// Picks minutes, hours or days text by elapsed time since SessionDate. For example, 90
        /// minutes has TotalHours 1.5, which gives hours text with "1"; 30 hours has TotalDays
        /// 1.25, which gives days text with "1". A file date in the future gives a negative span,
        /// which lands in the minutes branch.
        /// </summary>
        public string DaysAgo()
        {
            var ret = "";
            var ts = DateTime.Now - SessionDate();

            if (ts.TotalDays <= 1 && ts.TotalHours < 1)
            {
                return Tools.sprintf(Localizer.LocalizeString("msg2784"), ((int)ts.TotalMinutes).ToString());
            }
            else if (ts.TotalDays <= 1 && ts.TotalHours >= 1)
            {
                return Tools.sprintf(Localizer.LocalizeString("msg2783"), ((int)ts.TotalHours).ToString());
            }
            else if (ts.TotalDays > 0)
            {
                return Tools.sprintf(Localizer.LocalizeString("msg2782"), ((int)ts.TotalDays).ToString());
            }

            return ret;
        }

        /// <summary>
        /// Uses the OS install culture's short date and time patterns, not the current culture,
        /// joined by ", ", then adds the DaysAgo text.
        /// </summary>
        public string SessionFullDate {
            get {

                var IUCulture = System.Globalization.CultureInfo.InstalledUICulture;

                String shortData = IUCulture.DateTimeFormat.ShortDatePattern;
                String shortTime = IUCulture.DateTimeFormat.ShortTimePattern;

                String format = shortData + ", " + shortTime;

                return Tools.sprintf(Localizer.LocalizeString("msg3509"), this.SessionDate().ToString(format), this.DaysAgo());
            }
        }
        /// <summary>
        /// Compact prefix for lists. Under one minute it gives "", then "Xm: ", then "Xh: " below
        /// one day, then whole days. Over nine days it is capped: 3.7 days gives "3d: " and 12.5
        /// days gives "9d+: ".
        /// </summary>
        public string Ago()
        {
            var ret = "";

            var maxDay = 10;

            var ts = DateTime.Now - SessionDate();
            
            if (ts.TotalMinutes < 1)
            {
                return "";
            }
            else if (ts.TotalDays < 1 && ts.TotalHours < 1)
            {
                return ((int)ts.TotalMinutes).ToString() + "m: ";
            }
            else if (ts.TotalDays < 1 && ts.TotalHours >= 1)
            {
                return ((int)ts.TotalHours).ToString() + "h: ";
            }
            else if (ts.TotalDays > (maxDay-1))
            {
                return (maxDay-1).ToString() + "d+: ";
            }
            else if (ts.TotalDays > 0)
            {
                return ((int)ts.TotalDays).ToString() + "d: ";
            }

            return ret;
        }
   
        /// <summary>
        /// Groups the disk types into five localized labels. Any type not listed, including
        /// Unknown, gets the last label.
        /// </summary>
        public string VolumeType
        {
            get
            {
                if (DiskType == DDCore.DiskType.Volume || DiskType == DDCore.DiskType.Boot)
                {
                    return Default_aspx.msg2576;
                }
                else
                if (DiskType == DDCore.DiskType.RAID1 || DiskType == DDCore.DiskType.RAID0)
                {
                    return Default_aspx.msg2577;
                }
                else
                if (DiskType == DDCore.DiskType.RAID5 || DiskType == DDCore.DiskType.JBOD)
                {
                    return Default_aspx.msg2578;
                }
                else
                if (DiskType == DDCore.DiskType.LVG || DiskType == DDCore.DiskType.APFS_PHYSICAL || DiskType == DDCore.DiskType.APFS_CONTAINER)
                {
                    return Default_aspx.msg2579;
                }
                else
                if (DiskType == DDCore.DiskType.APFS_CONTAINER_REMOVABLE || DiskType == DDCore.DiskType.APFS_CONTAINER_NONREMOVABLE)
                {
                    return Default_aspx.msg2595;
                }
                else
                {
                    return Default_aspx.msg2276;
                }
            }
        }

        /// <summary>
        /// Formats in two steps. The file count is placed into msg3540, then that text and the
        /// readable size are placed into msg3505.
        /// </summary>
        public string SessionShortInfo
        {
            get
            {
                var str = Tools.sprintf(Localizer.LocalizeString("msg3540"), this.ChildrenCount.ToString());
                str = Tools.sprintf(Localizer.LocalizeString("msg3505"), str, Size.StringFromSize());
                return str;
            }
        }

        /// <summary>
        /// Passes ChildrenCount as a long rather than a string, unlike SessionShortInfo.
        /// </summary>
        public string SessionDetails
        {
            get
            {
                return Tools.sprintf(Localizer.LocalizeString("msg2919"), ChildrenCount, Size.StringFromSize());
            }
        }
    }
}
