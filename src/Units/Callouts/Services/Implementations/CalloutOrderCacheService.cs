/*
 * Reads the callout-order link rows for one callout using raw SQL through the data context's query
 * wrapper. GetCalloutOrders binds the callout id to the query's single positional parameter and
 * returns the rows ordered by the linked order's creation time.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Callouts.Entities;
using welbeTra.Core.Units.Callouts.Services.Abstractions;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Callouts.Services.Implementations
{
    internal class CalloutOrderCacheService : ICalloutOrderCacheService
    {
        private readonly IDataContextService _dataContextService;

        /// <summary>
        /// Only columns of the link table are selected, and the LEFT JOIN keeps link rows whose
        /// order is missing; those rows sort by a null creation time.
        /// </summary>
        private readonly string GetCalloutOrdersQuery = @"SELECT
                calloutorder.Id as Id,
                calloutorder.CalloutId as CalloutId,
                calloutorder.OrderId as OrderId
                FROM CalloutOrders calloutorder
                LEFT JOIN Orders ordere ON (calloutorder.OrderId = ordere.Id)
                WHERE calloutorder.CalloutId = ?
                ORDER BY ordere.CreationDateTime
                ";

        public CalloutOrderCacheService(IDataContextService dataContextService)
        {
            _dataContextService = dataContextService;
        }

        public Task<List<CalloutOrderEntity>> GetCalloutOrders(string calloutId)
        {
            return _dataContextService.QueryWrapper.QueryAsync<CalloutOrderEntity>(GetCalloutOrdersQuery, calloutId);
        }
    }
}
