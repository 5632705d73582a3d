/*
 * Declares async region API calls: regions changed since a timestamp, regions by id list, and
 * separate add and edit calls. Add and edit both take a region model and return the same
 * AddEditRegionResponse type.
 */
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Regions.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Regions.API.Abstractions
{
    public interface IRegionsApiService
    {
        Task<TryApiResult<GetRegionsResponse>> GetUpdatedRegions(long updatedTimestamp);

        Task<TryApiResult<GetRegionsResponse>> GetRegions(List<string> ids);

        Task<TryApiResult<AddEditRegionResponse>> AddRegion(Models.Region regionData);

        Task<TryApiResult<AddEditRegionResponse>> EditRegion(Models.Region regionData);
    }
}
