/*
 * Single async sync entry point for callouts, with a bool outcome.
 */
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Callouts.Services.Abstractions
{
    public interface ICalloutSyncService
    {
        Task<bool> SyncCallouts();
    }
}
