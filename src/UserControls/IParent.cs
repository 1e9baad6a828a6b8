/*
 * Interface for objects whose parent has the same interface, so parents form a chain that can be
 * followed upward.
 */
namespace DD.UserControls
{
    public interface IParent
    {
        IParent Parent { get; }
    }
}
