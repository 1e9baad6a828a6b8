/*
 * Plain data holder pairing a DiskInfoWrapper with three PropertiesItem settings, with no logic or
 * validation.
 */
using AT.MIN;
using DD.classes;
using DDCore;

namespace DD.ViewModels
{
    public class GPRScanProperties
    {
        
        public DiskInfoWrapper Disk { get; set; }

        public PropertiesItem CameraType { get; set; }
        public PropertiesItem ClusterStart { get; set; }
        public PropertiesItem ClusterSize { get; set; }
    }
}
