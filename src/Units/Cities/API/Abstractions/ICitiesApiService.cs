/*
 * Remote city API: fetch cities changed since a long timestamp or by a list of ids, and add or
 * edit one City. Every call returns a TryApiResult, and add and edit share one response type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Cities.DTO;
using welbeTra.Core.Units.Cities.Models;

namespace welbeTra.Core.Units.Cities.API.Abstractions
{
    public interface ICitiesApiService
    {
        Task<TryApiResult<GetCitiesResponse>> GetUpdatedCities(long timeStamp);

        Task<TryApiResult<GetCitiesResponse>> GetCities(List<string> ids);

        Task<TryApiResult<AddEditCityResponse>> AddCity(City cityData);

        Task<TryApiResult<AddEditCityResponse>> EditCity(City cityData);
    }
}
