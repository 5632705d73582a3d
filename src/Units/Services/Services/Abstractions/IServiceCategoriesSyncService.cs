/*
 * Declares one asynchronous service category sync that reports its outcome as a bool.
 */
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Services.Services.Abstractions
{
    public interface IServiceCategoriesSyncService
    {
        Task<bool> SyncServiceCategories();
    }
}
