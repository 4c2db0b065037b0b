/*
 * Lets callers await a type's async setup through its Initialization task.
 */
using System.Threading.Tasks;

namespace Core.Infraestrutura
{
    public interface IAsyncInitialization
    {
        Task Initialization { get; }
    }
}
