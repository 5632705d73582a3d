/*
 * Declares an async bulk insert of material department service entities and an async delete keyed
 * by a list of department service info ids.
 */
using welbeTra.Core.Units.Services.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Services.Services.Abstractions
{
    public interface IMaterialDepartmentServiceEntitySyncService
    {
		Task InsertMaterialDepartmentService(List<MaterialDepartmentServiceEntity> materialDepartmentServiceInfoEntitiy);

        Task DeleteMaterialDepartmentServices(List<string> departmentServiceInfoIds);
    }
}
