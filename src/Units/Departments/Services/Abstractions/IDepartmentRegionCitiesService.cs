/*
 * Each method works on a DepartmentCityData instance passed in and returns no value. InitData also
 * takes department and region ids, while the other two take only the data and a DepartmentType.
 */
using System.Threading.Tasks;
using welbeTra.Core.Units.Departments.Models;

namespace welbeTra.Core.Units.Departments.Services.Abstractions
{
    public interface IDepartmentRegionCitiesService
    {
        Task InitData(DepartmentCityData departmentCityData, string departmentId, string regionId, DepartmentType type);

        Task ReinitDataForType(DepartmentCityData departmentCityData, DepartmentType type);

        Task InitCitiesForRegion(DepartmentCityData departmentCityData, DepartmentType type);
    }
}
