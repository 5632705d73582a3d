/*
 * Declares steps that work on a caller-supplied UserCompanyDepartmentData and return no value: an
 * init from user, company, role and responsible city, plus role-driven re-init, department and
 * city steps.
 */
using System.Threading.Tasks;
using welbeTra.Core.Units.Users.Enums;
using welbeTra.Core.Units.Users.Models;

namespace welbeTra.Core.Units.Users.Services.Abstractions
{
    public interface IUserCompanyDepartmentsService
    {
        Task InitData(UserCompanyDepartmentData userCompanyDepartmentData, string userId, string companyId, RoleEnum role, string responsibleCity);
        Task ReinitDataForRole(UserCompanyDepartmentData userCompanyDepartmentData, RoleEnum role);
        Task InitDepartmentsForCompany(UserCompanyDepartmentData userCompanyDepartmentData, RoleEnum role);
        Task InitCities(UserCompanyDepartmentData userCompanyDepartmentData, RoleEnum role);
    }
}
