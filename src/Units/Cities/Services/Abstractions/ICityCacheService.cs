/*
 * Local city queries: one city by id, cities for one region, for several regions or for a
 * department, and cities with no region.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Cities.Entities;

namespace welbeTra.Core.Units.Cities.Services.Abstractions
{
    public interface ICityCacheService
    {
        Task<List<CityEntity>> GetCitiesForRegion(string regionId);

        Task<List<CityEntity>> GetCitiesWithoutRegion();

        Task<CityEntity> GetCity(string cityId);

        Task<List<CityEntity>> GetCitiesForRegions(IEnumerable<string> regionIds);

        Task<List<CityEntity>> GetCitiesForDepartment(string departmentId);
    }
}
