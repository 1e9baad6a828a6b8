// Stands in for the service marker of the Cofe library: the base the Cofe.Core.Utils interfaces name.
namespace Cofe.Core
{
    public interface ICofeService
    {
    }
}
