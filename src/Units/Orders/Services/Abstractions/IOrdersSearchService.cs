/*
 * Declares two async history searches by query string, one yielding order views and one yielding
 * callout views, each wrapped in a TryResult.
 */
using welbeTra.Core.Units.Orders.DbViews;
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;

namespace welbeTra.Core.Units.Orders.Services.Abstractions
{
    public interface IOrdersSearchService
    {
        Task<TryResult<List<OrderView>>> TrySearchInHistory(string query);

        Task<TryResult<List<OrderCalloutView>>> TrySearchInHistoryForCallCenter(string query);
    }
}
