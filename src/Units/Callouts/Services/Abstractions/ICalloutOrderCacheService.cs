/*
 * Query that returns the list of callout order entities for one callout id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Callouts.Entities;

namespace welbeTra.Core.Units.Callouts.Services.Abstractions
{
    public interface ICalloutOrderCacheService
    {
        Task<List<CalloutOrderEntity>> GetCalloutOrders(string calloutId);
    }
}
