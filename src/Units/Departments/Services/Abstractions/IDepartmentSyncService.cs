/*
 * Single async sync entry point for departments, with a bool outcome.
 */
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Departments.Services.Abstractions
{
    public interface IDepartmentSyncService
    {
        Task<bool> SyncDepartments();
    }
}
