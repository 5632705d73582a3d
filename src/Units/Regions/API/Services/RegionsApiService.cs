/*
 * Wraps the region endpoints of the REST API: regions changed since a timestamp, regions by id,
 * and adding or editing a region. Each call casts the injected private service to IRestApiService
 * and uses its TryPostAsync. The injected object must therefore also implement that interface, or
 * the cast throws InvalidCastException. All four requests pass the same "304" value and differ
 * only by command name and payload.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.RestApi;
using welbeTra.Core.Common.Network.Rest.RestApi.Abstractions;
using welbeTra.Core.Units.Regions.API.Abstractions;
using welbeTra.Core.Units.Regions.DTO;
using welbeTra.Core.Units.Regions.Models;

namespace welbeTra.Core.Units.Regions.API.Services
{
    public class RegionsApiService : IRegionsApiService
    {
        private readonly IPrivateRestApiService _privateRestApiService;

        public RegionsApiService(IPrivateRestApiService privateRestApiService)
        {
            _privateRestApiService = privateRestApiService;
        }

        public Task<TryApiResult<GetRegionsResponse>> GetUpdatedRegions(long updatedTimestamp)
        {
            var data = new GetUpdatedRegionsData(updatedTimestamp);
            var service = (IRestApiService)_privateRestApiService;

            return
                service.TryPostAsync<GetUpdatedRegionsData, GetRegionsResponse>
                    (data, "304"
                        , RegionsApiCommand.GetUpdatedRegions.Name);
        }

        public Task<TryApiResult<GetRegionsResponse>> GetRegions(List<string> regionIds)
        {
            var data = new GetRegionsData(regionIds);
            var service = (IRestApiService)_privateRestApiService;

            return
                service.TryPostAsync<GetRegionsData, GetRegionsResponse>
                    (data, "304"
                        , RegionsApiCommand.GetRegions.Name);
        }

        /// <summary>
        /// The region itself is sent as the body, with no wrapper object.
        /// </summary>
        public Task<TryApiResult<AddEditRegionResponse>> AddRegion(Region regionData)
        {
            var service = (IRestApiService)_privateRestApiService;

            return
                service.TryPostAsync<Region, AddEditRegionResponse>
                    (regionData, "304"
                        , RegionsApiCommand.AddRegion.Name);
        }

        /// <summary>
        /// Identical to AddRegion apart from the command name, so the command alone tells an edit
        /// from an add.
        /// </summary>
        public Task<TryApiResult<AddEditRegionResponse>> EditRegion(Region regionData)
        {
            var service = (IRestApiService)_privateRestApiService;

            return
                service.TryPostAsync<Region, AddEditRegionResponse>
                    (regionData, "304"
                        , RegionsApiCommand.EditRegion.Name);
        }
    }
}
