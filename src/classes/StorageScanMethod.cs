/*
 * Describes one scan-method entry for a list: its scan type, label, description, enabled flag and
 * separator marker.
 */
using DDCore;
using System;

namespace DD.classes
{
    public class StorageScanMethod
    {
        public ScanType TypeOfScan { get; set; }
        public String Label { get; set; }
        public String Description { get; set; }
        public Boolean IsEnabled { get; set; }
        public Boolean IsSeparator { get; set; }
    }
}
