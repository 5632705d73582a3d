/*
 * Remote department API: fetch departments updated since a timestamp or by a list of ids, and add
 * or edit a department. It also has two calls for the Prinovex integration. Every call returns a
 * TryApiResult.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Departments.DTO;
using welbeTra.Core.Units.Departments.Models;

namespace welbeTra.Core.Units.Departments.API.Abstractions
{
    public interface IDepartmentsApiService
    {
        Task<TryApiResult<GetDepartmentsResponse>> GetUpdatedDepartments(long updatedTimestamp);

        Task<TryApiResult<GetDepartmentsResponse>> GetDepartments(List<string> ids);

        /// <summary>
        /// Add and edit both take a Department model and return the same AddEditDepartmentResponse
        /// type.
        /// </summary>
        Task<TryApiResult<AddEditDepartmentResponse>> AddDepartment(Department addEditDepartmentData);

        /// <summary>
        /// Credential changes do not go through EditDepartment. They use the separate call below,
        /// which takes the department id with a login and a password.
        /// </summary>
        Task<TryApiResult<AddEditDepartmentResponse>> EditDepartment(Department departmentData);

        /// <summary>
        /// Получить список учетных записей из лаборатории "Prinovex"
        /// </summary>
        Task<TryApiResult<GetPrinovexLocationsResponse>> GetPrinovexLocations();

        /// <summary>
        /// Изменить учетные данные для интеграции с "Prinovex"
        /// </summary>
        Task<TryApiResult<ChangeIntegrationCredentialsResponse>> ChangeIntegrationCredentials(string departmentId, string login, string password);
    }
}
