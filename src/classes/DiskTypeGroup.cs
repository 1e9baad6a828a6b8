/*
 * Explicit group codes in steps of a hundred; DTGOthers is 500, which sorts between partitions and
 * raids even though it is declared last.
 */
namespace DD.classes
{
    public enum DiskTypeGroup
    {
        DTGHardwareDisks = 100,
        DTGMountedImages = 200,
        DTGLogicalVolumes = 300,
        DTGPartitions = 400,
        DTGRaids = 600,
        DTGIOS = 700,
        DTGSSH = 800,
        DTGOthers = 500
    }
}
