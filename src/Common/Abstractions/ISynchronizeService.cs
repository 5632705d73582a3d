/*
 * One awaitable call that runs device synchronization and returns no value.
 */
using System.Threading.Tasks;

namespace welbeTra.Core.Common.Abstractions
{
    public interface ISynchronizeService
    {
        Task SynchronizeDevice();
    }
}
