/*
 * Returns every callout-service row whose CalloutId equals the given id, using the repository's
 * filtered GetAll instead of raw SQL. The constructor only stores the data context.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Callouts.Entities;
using welbeTra.Core.Units.Callouts.Services.Abstractions;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Callouts.Services.Implementations
{
    internal class CalloutServiceCacheService : ICalloutServiceCacheService
    {
        private readonly IDataContextService _dataContextService;

        public CalloutServiceCacheService(IDataContextService dataContextService)
        {
            _dataContextService = dataContextService;
        }

        public Task<List<CalloutServiceEntity>> GetCalloutServices(string calloutId)
        {
            // No ordering is applied here, unlike the callout-order query.
            return _dataContextService.CalloutServiceRepository.GetAll(x => x.CalloutId == calloutId);
        }
    }
}
