/*
 * Fills a DepartmentCityData view model with regions, the cities of a selected region and the
 * department's current city choice, using region, city and department cache services. InitData is
 * the first-load path: it loads regions, selects the given region, builds the city list from the
 * department's cities and the region's cities, then marks the department's cities as selected.
 * ReinitDataForType is the path after the department type changes: it clears selections and
 * reloads only the region's cities. The type decides the selection mode, with Callout allowing
 * several cities and Station one, and any exception on either public path goes to the exception
 * handler service instead of propagating.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Units.Cities.Collections;
using welbeTra.Core.Units.Cities.Comparers;
using welbeTra.Core.Units.Cities.Models;
using welbeTra.Core.Units.Cities.Services.Abstractions;
using welbeTra.Core.Units.Departments.Enums;
using welbeTra.Core.Units.Departments.Models;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Units.Regions.Services.Abstractions;

namespace welbeTra.Core.Units.Departments.Services.Implementations
{
    public class DepartmentRegionCitiesService : IDepartmentRegionCitiesService
    {
        /// <summary>
        /// Receives every exception caught in InitData and ReinitDataForType; those methods then
        /// return normally with the data possibly only partly filled.
        /// </summary>
        private readonly IExceptionHandlerService _exceptionHandlerService;
        private readonly IRegionCacheService _regionCacheService;
        private readonly ICityCacheService _cityCacheService;
        private readonly IDepartmentCacheService _departmentCacheService;

        public DepartmentRegionCitiesService(IExceptionHandlerService exceptionHandlerService,
                                             IRegionCacheService regionCacheService,
                                             ICityCacheService cityCacheService,
                                             IDepartmentCacheService departmentCacheService)
        {
            _exceptionHandlerService = exceptionHandlerService;
            _regionCacheService = regionCacheService;
            _cityCacheService = cityCacheService;
            _departmentCacheService = departmentCacheService;
        }

        /// <summary>
        /// Returns without touching anything when the type, department id or data is missing; an
        /// empty regionId still loads regions but selects none here.
        /// </summary>
        public async Task InitData(DepartmentCityData departmentCityData, string departmentId, string regionId, DepartmentType type)
        {
            if (
                type == null 
                || string.IsNullOrEmpty(departmentId) 
                || departmentCityData == null)
            {
                return;
            }

            try
            {
                departmentCityData.CanSelectRegion = true;
                // These flags read SelectedRegion before InitRegions runs, so they reflect
                // whatever region the data already held; InitDepartmentsCitiesForRegion recomputes
                // them once a region is selected.
                departmentCityData.CanAddCities = CanAddCities(type, departmentCityData.SelectedRegion?.Id);
                departmentCityData.CanAddCity = CanAddCity(type, departmentCityData.SelectedRegion?.Id);
                departmentCityData.CanSelectCities = !string.IsNullOrEmpty(regionId);
                await InitRegions(departmentCityData, regionId);
                // Must run after InitRegions, because it returns early unless SelectedRegion is
                // set.
                await InitDepartmentsCitiesForRegion(departmentId, regionId, departmentCityData, type);
                // Selection is applied last so it can match against the Cities collection built in
                // the previous step.
                await SetSelectedCities(departmentCityData, departmentId, type);
            }
            catch (System.Exception ex)
            {
                _exceptionHandlerService.HandleException(ex);
            }
        }

        private async Task InitDepartmentsCitiesForRegion(string departmentId, string regionId, DepartmentCityData departmentCityData, DepartmentType type)
        {
            if (departmentCityData.SelectedRegion == null
                 || type == null
                 )
            {
                return;
            }

            departmentCityData.CanSelectCities = true;
            departmentCityData.CanAddCities = CanAddCities(type, departmentCityData.SelectedRegion?.Id);
            departmentCityData.CanAddCity = CanAddCity(type, departmentCityData.SelectedRegion?.Id);

            var departmentCities = await _departmentCacheService.GetDepartmentCities(new List<string>() { departmentId });
            var departmentCityPocos = departmentCities.Select(x => new CityPOCO(x));
            var cities = await _cityCacheService.GetCitiesForRegion(regionId);

            // Department cities seed the collection and the region's cities, fetched by the
            // regionId argument, are then handed to HandleRange on it.
            departmentCityData.Cities = new CityCollection(departmentCityPocos, CityComparer.Instance);

            departmentCityData.Cities.HandleRange(cities);
        }

        private async Task SetSelectedCities(DepartmentCityData departmentCityData, string departmentId, DepartmentType type)
        {
            var departmentCities = await _departmentCacheService.GetDepartmentCities(new List<string>() { departmentId });

            // A department with no cities, or a null result from the cache, leaves Cities as built
            // and sets no selection.
            if (departmentCities != null && departmentCities.Count > 0)
            {
                var departmentCityIds = departmentCities.Select(x => x.Id);

                // SetInitedCities gets the department's full list even when Cities is empty and no
                // selection follows.
                departmentCityData.SetInitedCities(departmentCities); 

                if (departmentCityData.Cities != null && departmentCityData.Cities.Count > 0)
                {
                    switch (type.Type)
                    {
                        case DepartmentTypeEnum.Callout:

                            // Callout: every city in Cities whose Id is among the department's
                            // city ids becomes selected; e.g. department cities A and C with
                            // Cities A, B, C gives SelectedCities A and C.
                            departmentCityData.SelectedCities = new CityCollection(departmentCityData.Cities?.Where(x => departmentCityIds.Contains(x.Id)), CityComparer.Instance);

                            break;
                        case DepartmentTypeEnum.Station:

                            // Station: only the department's first city is used; if its id is not
                            // in Cities, SelectedCity becomes null. Other department types get no
                            // selection.
                            departmentCityData.SelectedCity = departmentCityData.Cities.FirstOrDefault(x => x.Id == departmentCityIds.FirstOrDefault());

                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Selections are cleared and cities locked before reloading, so if no region is selected
        /// the data ends with no city selection and CanSelectCities false.
        /// </summary>
        public async Task ReinitDataForType(DepartmentCityData departmentCityData, DepartmentType type)
        {
            try
            {
                departmentCityData.CanSelectRegion = true;
                departmentCityData.CanSelectCities = false;
                departmentCityData.SelectedCity = null;
                departmentCityData.SelectedCities = null;
                departmentCityData.CanAddCities = CanAddCities(type, departmentCityData.SelectedRegion?.Id);
                departmentCityData.CanAddCity = CanAddCity(type, departmentCityData.SelectedRegion?.Id);
                // Called without a regionId, so the region already held in SelectedRegion is kept
                // and only the Regions list is refreshed.
                await InitRegions(departmentCityData);
                await InitCitiesForRegion(departmentCityData, type);
            }
            catch (System.Exception ex)
            {
                _exceptionHandlerService.HandleException(ex);
            }
        }

        private async Task InitRegions(DepartmentCityData departmentCityData, string regionId = null)
        {
            var regions = await _regionCacheService.GetRegions();

            departmentCityData.Regions = regions;

            // Only a non-empty regionId triggers a selection, looked up by Id; when no region
            // matches, null is passed to SetSelectedRegion.
            if (!string.IsNullOrEmpty(regionId))
            {
                departmentCityData.SetSelectedRegion(departmentCityData.Regions.FirstOrDefault(x => x.Id == regionId));
            }
        }

        /// <summary>
        /// Unlike the first-load path, this builds Cities from the region's cities only, without
        /// the department's own cities, and it catches no exceptions itself when called directly.
        /// </summary>
        public async Task InitCitiesForRegion(DepartmentCityData departmentCityData, DepartmentType type)
        {
            if (departmentCityData.SelectedRegion == null
                    || type == null
                    )
            {
                return;
            }

            departmentCityData.CanSelectCities = true;
            departmentCityData.CanAddCities = CanAddCities(type, departmentCityData.SelectedRegion?.Id);
            departmentCityData.CanAddCity = CanAddCity(type, departmentCityData.SelectedRegion?.Id);

            var cities = await _cityCacheService.GetCitiesForRegion(departmentCityData.SelectedRegion?.Id);

            departmentCityData.Cities = new CityCollection(cities, CityComparer.Instance);
        }

        /// <summary>
        /// True only for a Callout type with a non-empty region id; e.g. Callout with a null region
        /// id gives false. A null type throws here.
        /// </summary>
        public bool CanAddCities(DepartmentType type, string regionId) =>
               type.Type == DepartmentTypeEnum.Callout
               && !string.IsNullOrEmpty(regionId);

        /// <summary>
        /// Station counterpart of CanAddCities; at most one of the two flags is true for any type.
        /// </summary>
        public bool CanAddCity(DepartmentType type, string regionId) =>
                type.Type == DepartmentTypeEnum.Station
                && !string.IsNullOrEmpty(regionId);
    }
}
