/*
 * Declares async upserts of department service info entities, plain and WithoutTime, each
 * returning a list, plus a delete by department service info ids.
 */
using welbeTra.Core.Units.Services.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Services.Services.Abstractions
{
    public interface IDepartmentServiceInfoEntitySyncService
	{
        Task<List<DepartmentServiceInfoEntity>> InsertOrUpdate(List<DepartmentServiceInfoEntity> departmentServiceInfoEntities);

        Task<List<DepartmentServiceInfoEntity>> InsertOrUpdateWithoutTime(List<DepartmentServiceInfoEntity> departmentServiceInfoEntities);

        Task Delete(List<string> departmentServiceInfoIds);
	}
}
