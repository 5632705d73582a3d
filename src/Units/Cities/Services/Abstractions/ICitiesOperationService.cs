/*
 * City operations: create and update return a TryResult holding a string. The two region methods
 * return no value, and either clear a region's cities or add listed city ids to it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Cities.Models;

namespace welbeTra.Core.Units.Cities.Services.Abstractions
{
    public interface ICitiesOperationService
    {
        Task<TryResult<string>> CreateCity(City city);

        Task<TryResult<string>> UpdateCity(City city);

        Task RemoveCitiesFromRegion(string regionId);

        Task AddCitiesToRegion(string regionId, List<string> cityIds);
    }
}
