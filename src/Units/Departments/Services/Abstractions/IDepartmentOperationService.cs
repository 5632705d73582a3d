/*
 * Create and update a department, returning a TryApiResult of AddEditDepartmentResponse rather
 * than the TryResult holding a string that other operation services use.
 */
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Departments.DTO;
using welbeTra.Core.Units.Departments.Models;

namespace welbeTra.Core.Units.Departments.Services.Abstractions
{
    public interface IDepartmentOperationService
    {
        Task<TryApiResult<AddEditDepartmentResponse>> CreateDepartment(Department departmentData);

        Task<TryApiResult<AddEditDepartmentResponse>> UpdateDepartment(Department departmentData);
    }
}
