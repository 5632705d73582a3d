/*
 * Declares one asynchronous work schedule sync reporting its outcome as a bool.
 */
using System.Threading.Tasks;

namespace welbeTra.Core.Units.WorkSchedules.Services.Abstractions
{
    public interface IWorkScheduleSyncService
    {
        Task<bool> SyncWorkSchedules();
    }
}
