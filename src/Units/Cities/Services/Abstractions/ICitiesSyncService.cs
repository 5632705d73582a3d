/*
 * Single async sync entry point for cities, with a bool outcome.
 */
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Cities.Services.Abstractions
{
    public interface ICitiesSyncService
    {
        Task<bool> SyncCities();
    }
}
