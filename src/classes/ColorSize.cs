/*
 * Enum of five graded sizes from Lite to Heavy, with Lite as 0.
 */
namespace DD.classes
{
    public enum ColorSize
    {
        Lite, Normal, Medium, Large, Heavy
    }
}
