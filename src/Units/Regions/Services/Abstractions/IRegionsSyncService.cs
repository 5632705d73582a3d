/*
 * Declares one async region sync call that yields a bool.
 */
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Regions.Services.Abstractions
{
    public interface IRegionsSyncService
    {
        Task<bool> SyncRegions();
    }
}
