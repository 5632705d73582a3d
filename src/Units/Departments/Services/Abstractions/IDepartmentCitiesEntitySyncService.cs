/*
 * Bulk write contract for department city entities: delete by a list of department ids, or upsert
 * a list and get a list back.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Departments.Entities;

namespace welbeTra.Core.Units.Departments.Services.Abstractions
{
    public interface IDepartmentCitiesEntitySyncService
    {
        Task Delete(List<string> departmentIds);
        Task<List<DepartmentCityEntity>> InsertOrUpdate(List<DepartmentCityEntity> userDepartmentEntities);
    }
}
