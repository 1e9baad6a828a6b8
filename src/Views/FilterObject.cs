/*
 * Holds the settings of one filter (show, chances, date, size or file type) and the title its
 * button displays. The constructor picks a default title from the localized strings according to
 * the mode, and that default is restored whenever the filter is deactivated or reset. Callers read
 * and write the value properties directly; the class itself only manages the title and the active
 * flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DDCore;
using DD.Resources.Strings;

namespace DD.Views
{
    public class FilterObject
    {
        bool _isActive = false;
        string defaultTitle;
        /// <summary>
        /// Modes not listed in the switch leave defaultTitle null, so FilterTitle also starts as
        /// null.
        /// </summary>
        public FilterObject(FilterMode val)
        {
            mode = val;
            switch (mode)
            {
                case FilterMode.fmShow:
                    defaultTitle = Default_aspx.msg2378;
                    break;
                case FilterMode.fmChances:
                    defaultTitle = Default_aspx.msg3364;
                    break;
                case FilterMode.fmDate:
                    defaultTitle = Default_aspx.msg2753;
                    break;
                // The size filter alone starts with Tag = 2 and PeriodMode = fmOver; every other
                // mode keeps Tag at 0 and PeriodMode at fmDefault.
                case FilterMode.fmSize:
                    defaultTitle = Default_aspx.msg3182;
                    Tag = 2;
                    PeriodMode = FilterMode.fmOver;
                    break;
                case FilterMode.fmFileType:
                    defaultTitle = Default_aspx.msg2754;
                    break;
            }
            FilterTitle = defaultTitle;
        }

        public FilterMode mode { get; set; }


        public bool isActive
        {
            get
            {
                return _isActive;
            }
            // Deactivating restores the default title, which drops any custom text set while the
            // filter was active. Setting true leaves the current title unchanged.
            set
            {
                _isActive = value;
                if (!_isActive)
                {
                    FilterTitle = defaultTitle;
                }
            }
        }
        public bool isHideSystem { get; set; } = true;

        /// <summary>
        /// Флаг скрытия всех копий кроме одной
        /// </summary>
        public bool isHideDuplicates { get; set; } = false;
        public string FilterTitle { get; set; }
        public FilterMode PeriodMode { get; set; } = FilterMode.fmDefault;
        public FileGroupType FileType { get; set; }
        public string Extension { get; set; }
        public string[] ExcludeExt { get; set; }
        public object ObjectValue { get; set; }


        public RecoveryChanceFilter ChanceFilter { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }

        /// <summary>
        ///  Для периодов
        /// </summary>
        public int IntValue { get; set; }

        /// <summary>
        /// Для периодов
        /// </summary>
        public int Tag { get; set; }

        public bool EnableItems { get; set; } = true;

        public ulong FromSize { get; set; }
        public ulong ToSize { get; set; }

        public System.Windows.Media.ImageSource ActiveIcon { get; set; }

        /// <summary>
        /// Сбрасывает фильтр.
        /// </summary>
        public void Reset()
        {
            // Setting isActive to false already restores the title; the next line does the same
            // again. ChanceFilter then returns to the enum's zero value.
            isActive = false;
            FilterTitle = defaultTitle;
            ChanceFilter = 0;
        }

    }
}
