/*
 * Loads the Prinovex location list from the departments API once, keeps it in memory, and sorts it
 * by the name_ua field.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Units.Departments.API.Abstractions;
using welbeTra.Core.Units.Departments.Models;
using welbeTra.Core.Units.Departments.Services.Abstractions;

namespace welbeTra.Core.Units.Departments.Services.Implementations
{
    public class PrinovexLocationsService : IPrinovexLocationsService
    {
        private readonly IDepartmentsApiService _departmentsApiService;

        public PrinovexLocationsService(IDepartmentsApiService departmentsApiService)
        {
            _departmentsApiService = departmentsApiService;
        }

        public List<PrinovexLocation> PrinovexLocations { get; private set; }

        public async Task<bool> SyncPrinovexLocations()
        {
            // A list that already has items counts as a cached result, so no request is made; a
            // list that is null or empty is fetched again.
            if (PrinovexLocations?.Any() == true)
            {
                return true;
            }

            var response = await _departmentsApiService.GetPrinovexLocations();
            // On failure the previous list, possibly null, stays as it was.
            if (!response.OperationSucceeded)
            {
                return false;
            }
            
            // OrderBy with the default string comparer sorts by culture, so the order follows
            // NameUa text.
            PrinovexLocations = response.Result.PrinovexLocations.OrderBy(x => x.NameUa).ToList();
            return true;
        }
    }
}
