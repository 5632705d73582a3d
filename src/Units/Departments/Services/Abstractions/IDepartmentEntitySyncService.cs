/*
 * Bulk write contract for department entities: delete by a list of department ids, and two upserts
 * that each take and return a list of entities.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Departments.Entities;

namespace welbeTra.Core.Units.Departments.Services.Abstractions
{
    public interface IDepartmentEntitySyncService
    {
        Task Delete(List<string> departmentIds);
        Task<List<DepartmentEntity>> InsertOrUpdate(List<DepartmentEntity> departmentEntities);
        Task<List<DepartmentEntity>> InsertOrUpdateWithoutTime(List<DepartmentEntity> departmentEntities);
    }
}
