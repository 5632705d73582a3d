/*
 * Declares an async add of department service info models, named WithoutTime, and an async delete
 * by a list of their ids.
 */
using welbeTra.Core.Units.Services.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Services.Services.Abstractions
{
	public interface IDepartmentServiceInfoOperationService
    {
        Task AddDepartmentServiceInfosWithoutTime(List<DepartmentServiceInfo> departmentServiceInfos);

        Task DeleteDepartmentServiceInfos(List<string> departmentserviceInfoIds);   
	}
}
