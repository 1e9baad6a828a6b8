/*
 * Enum of button placements; Bottom is 0 and is therefore the default.
 */
namespace DD.UserControls
{
    public enum ButtonPositionsType
    {
        Bottom, Top, Left, Right, Center, None
    }
}
