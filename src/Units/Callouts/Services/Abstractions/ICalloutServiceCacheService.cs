/*
 * Query that returns the list of callout service entities for one callout id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Callouts.Entities;

namespace welbeTra.Core.Units.Callouts.Services.Abstractions
{
    public interface ICalloutServiceCacheService
    {
        Task<List<CalloutServiceEntity>> GetCalloutServices(string calloutId);
    }
}
