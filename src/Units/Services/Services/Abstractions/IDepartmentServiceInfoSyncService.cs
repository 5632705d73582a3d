/*
 * Declares one async department service info sync call that yields a bool.
 */
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Services.Services.Abstractions
{
    public interface IDepartmentServiceInfoSyncService
    {
        Task<bool> SyncDepartmentServiceInfo();
    }
}
