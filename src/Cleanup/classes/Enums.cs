/*
 * Holds the enums for cleanup display mode, view mode and file-type filter. Two of them have a
 * dictionary that maps each value to a localized resource string for the UI.
 */
using System.Collections.Generic;
using static DD.Resources.Strings.Default_aspx;
namespace DD.Cleanup.classes;

public class Enums
{
    public enum DisplayBy
    {
        None = 0,
        DisplayBySpace = 1,
        /// <summary>
        /// Implicitly numbered 2, and DisplayByFileCount becomes 3.
        /// </summary>
        DisplayByPercentage,
        DisplayByFileCount
    }

    /// <summary>
    /// None has no entry here, so indexing this dictionary with None throws KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<DisplayBy, string> DisplayByValues = new()
    {
        { DisplayBy.DisplayBySpace, msg0872 },
        { DisplayBy.DisplayByPercentage, msg0873 },
        { DisplayBy.DisplayByFileCount, msg0874 }
    };

    public enum ViewsAs
    {
        None = 0,
        ViewAsDefault = 1,
        ViewAsType
    }

    public static readonly Dictionary<ViewsAs, string> ViewAsValues = new()
    {
        { ViewsAs.ViewAsDefault, msg0880 },
        { ViewsAs.ViewAsType, msg0881 }
    };

    public enum FileType
    {
        AllFiles = 0,
        Pictures = 1,
        Video = 2,
        Audio = 3,
        Documents = 4,
        Archives = 5,
        Other = 6
    }
}
