/*
 * Sends city add, edit and lookup requests to the server. Each call is a POST through the private
 * REST service with the same "305" argument and a command name from CitiesApiCommand. Results come
 * back wrapped in TryApiResult rather than being thrown.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Network.Rest.RestApi.Abstractions;
using welbeTra.Core.Units.Cities.API.Abstractions;
using welbeTra.Core.Units.Cities.DTO;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Cities.Models;

namespace welbeTra.Core.Units.Cities.API.Services
{
    public class CitiesApiService : ICitiesApiService
    {
        private readonly IPrivateRestApiService _privateRestApiService;


        public CitiesApiService(IPrivateRestApiService privateRestApiService)
        {
            _privateRestApiService = privateRestApiService;
        }


        /// <summary>
        /// AddCity and EditCity send the same City body and expect the same response type. Only the
        /// command name differs.
        /// </summary>
        public Task<TryApiResult<AddEditCityResponse>> AddCity(City cityData)
        {
            return _privateRestApiService.TryPostAsync<City, AddEditCityResponse>(
                cityData, 305.ToString(), CitiesApiCommand.AddCity.Name);
        }

        public Task<TryApiResult<AddEditCityResponse>> EditCity(City cityData)
        {
            return _privateRestApiService.TryPostAsync<City, AddEditCityResponse>(
                cityData, 305.ToString(), CitiesApiCommand.EditCity.Name);
        }

        /// <summary>
        /// The ids are wrapped so the request body carries them under "ids".
        /// </summary>
        public Task<TryApiResult<GetCitiesResponse>> GetCities(List<string> ids)
        {
            return _privateRestApiService.TryPostAsync<GetCitiesData, GetCitiesResponse>(
                new GetCitiesData(ids), 305.ToString(), CitiesApiCommand.GetCities.Name);
        }

        /// <summary>
        /// The body carries the timestamp plus a page size preset by GetUpdatedCitiesData.
        /// </summary>
        public Task<TryApiResult<GetCitiesResponse>> GetUpdatedCities(long updatedTimestamp)
        {
            return _privateRestApiService.TryPostAsync<GetUpdatedCitiesData, GetCitiesResponse>(
                new GetUpdatedCitiesData(updatedTimestamp),
                305.ToString(), CitiesApiCommand.GetUpdatedCities.Name);
        }
    }
}
