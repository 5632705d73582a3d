/*
 * Declares async API fetches of service categories, either those changed since a timestamp or
 * those matching a list of ids, both returning GetServiceCategoriesResponse.
 */
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Services.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Services.API.Abstractions
{
    public interface IServiceCategoriesApiService
    {
        Task<TryApiResult<GetServiceCategoriesResponse>> GetUpdatedServiceCategories(long timestamp);

        Task<TryApiResult<GetServiceCategoriesResponse>> GetServiceCategories(List<string> serviceCategoryIds);
    }
}
