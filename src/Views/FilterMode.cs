/*
 * Enum that mixes filter categories, comparison operators, and custom or default modes.
 */
namespace DD.Views
{
    public enum FilterMode
    {
        fmShow, fmFileType, fmSize, fmDate, fmChances, 
        fmOver, fmLess, fmEquals, fmBetween,
        fmCustom, fmDefault
    }
}
