/*
 * Declares one asynchronous services sync that reports its outcome as a bool.
 */
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Services.Services.Abstractions
{
    public interface IServicesSyncService
    {
        Task<bool> SyncServices();
    }
}
