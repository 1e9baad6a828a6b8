/*
 * Enum of where text is cut with an ellipsis: left, center or right.
 */
using System.Reflection.Metadata;

namespace DD.classes
{
    public enum EllipsisPlacement
    {
        Left, Center, Right
    }
}
