/*
 * Flags enum whose values match the Windows shell FOF_ and FOFX_ file-operation constants, so
 * members can be combined with OR. It uses uint to match the native unsigned flag word.
 */
using System;

namespace DD.classes.Cleanup
{
    [Flags]
    enum FileOperationFlags : uint
    {
        FOF_MULTIDESTFILES = 0x0001,
        FOF_CONFIRMMOUSE = 0x0002,
        FOF_SILENT = 0x0004,
        FOF_RENAMEONCOLLISION = 0x0008,
        FOF_NOCONFIRMATION = 0x0010,
        FOF_WANTMAPPINGHANDLE = 0x0020,
        FOF_ALLOWUNDO = 0x0040,
        FOF_FILESONLY = 0x0080,
        FOF_SIMPLEPROGRESS = 0x0100,
        FOF_NOCONFIRMMKDIR = 0x0200,
        FOF_NOERRORUI = 0x0400,
        FOF_NOCOPYSECURITYATTRIBS = 0x0800,
        FOF_NORECURSION = 0x1000,
        FOF_NO_CONNECTED_ELEMENTS = 0x2000,
        FOF_WANTNUKEWARNING = 0x4000,
        FOF_NORECURSEREPARSE = 0x8000,
        /// <summary>
        /// FOFX_ members start at 0x00010000, above the 16-bit FOF_ range, so both sets fit in one
        /// value without overlap.
        /// </summary>
        FOFX_NOSKIPJUNCTIONS = 0x00010000,
        FOFX_PREFERHARDLINK = 0x00020000,
        FOFX_SHOWELEVATIONPROMPT = 0x00040000,
        FOFX_EARLYFAILURE = 0x00100000,
        FOFX_PRESERVEFILEEXTENSIONS = 0x00200000,
        FOFX_KEEPNEWERFILE = 0x00400000,
        FOFX_NOCOPYHOOKS = 0x00800000,
        FOFX_NOMINIMIZEBOX = 0x01000000,
        FOFX_MOVEACLSACROSSVOLUMES = 0x02000000,
        FOFX_DONTDISPLAYSOURCEPATH = 0x04000000,
        FOFX_DONTDISPLAYDESTPATH = 0x08000000,
        /// <summary>
        /// This member is declared out of numeric order; its value 0x00080000 lies between
        /// SHOWELEVATIONPROMPT and EARLYFAILURE.
        /// </summary>
        FOFX_RECYCLEONDELETE = 0x00080000,
        FOFX_REQUIREELEVATION = 0x10000000
    }
}
