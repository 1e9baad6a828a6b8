/*
 * Two-valued enum that tells whether a drag target accepts a drop.
 */
namespace DD.classes
{
    public enum DropState
    {
        CanDrop,
        CannotDrop
    }
}
