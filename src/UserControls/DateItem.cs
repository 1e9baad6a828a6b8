using System;

namespace DD.UserControls
{
    /// <summary>
    /// One preset period in the date filter list: its label, the dates it covers as text, and the
    /// first and last day of the period.
    /// </summary>
    public class DateItem
    {
        public string Label { get; set; }

        public string SubLabel { get; set; }

        public DateTime FromDate { get; set; }

        public DateTime ToDate { get; set; }
    }
}
