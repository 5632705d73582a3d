/*
 * Fills a UserCompanyDepartmentData form model with the companies, departments and responsible
 * cities a user may be assigned to, plus role-based flags and preselected values. InitData runs
 * the flag setup, InitCompanies, InitDepartmentsForCompany and SetSelectedDepartments in that
 * order, because each step reads what the previous one wrote (SelectedCompany, then Departments).
 * ReinitDataForRole clears earlier selections and rebuilds the lists when the role changes.
 * InitCities loads cities only for a mobile nurse with a selected department. Exceptions in the
 * public entry points go to the exception handler service instead of propagating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using welbeTra.Core.Units.Users.Models;
using welbeTra.Core.Units.Users.Enums;
using welbeTra.Core.Units.Users.Services.Abstractions;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.Units.Departments.Enums;
using welbeTra.Core.Units.Departments.Entities;
using welbeTra.Core.Units.Cities.Collections;
using welbeTra.Core.Units.Cities.Comparers;
using welbeTra.Core.Units.Companies.Services.Abstractions;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Units.Permissions.Abstractions;
using welbeTra.Core.Units.Cities.Services.Abstractions;

namespace welbeTra.Core.Units.Users.Services.Implementation
{
    public class UserCompanyDepartmentsService : IUserCompanyDepartmentsService
    {
        readonly ICompanyCacheService _companyCacheService;
        readonly IDepartmentCacheService _departmentCacheService;
        readonly IPermissionService _permissionService;
        readonly IExceptionHandlerService _exceptionHandlerService;
        readonly IProfileService _profileService;
        readonly IUserCacheService _userCacheService;
        readonly ICityCacheService _cityCacheService;

        public UserCompanyDepartmentsService(ICompanyCacheService companyCacheService,
                                             IDepartmentCacheService departmentCacheService,
                                             IPermissionService permissionService,
                                             IExceptionHandlerService exceptionHandlerService,
                                             IProfileService profileService,
                                             IUserCacheService userCacheService,
                                             ICityCacheService cityCacheService)
        {
            _companyCacheService = companyCacheService;
            _departmentCacheService = departmentCacheService;
            _permissionService = permissionService;
            _exceptionHandlerService = exceptionHandlerService;
            _profileService = profileService;
            _userCacheService = userCacheService;
            _cityCacheService = cityCacheService;
        }

        /// <summary>
        /// Does nothing at all when the role is Default, userId is null or empty, or the data
        /// object is null, so the model keeps whatever it held before.
        /// </summary>
        public async Task InitData(UserCompanyDepartmentData userCompanyDepartmentData, string userId, string companyId, RoleEnum role, string responsibleCity)
        {
            if (role != RoleEnum.Default && !string.IsNullOrEmpty(userId) && userCompanyDepartmentData != null)
            {
                try
                {
                    // Company selection is enabled for every role that reaches this point; the
                    // company list itself is narrowed later by the caller's permission role.
                    userCompanyDepartmentData.CanSelectCompany = true;
                    userCompanyDepartmentData.CanChangeServiceZone = CanChangeServiceZone(role);
                    userCompanyDepartmentData.CanAddMultipleDepartments = CanAddMultipleDepartments(role);
                    userCompanyDepartmentData.CanAddWithoutDepartments = CanAddWithoutDepartments(role);

                    // Passing companyId lets an existing user's company be preselected even when
                    // several companies are listed.
                    await InitCompanies(userCompanyDepartmentData, companyId);

                    await InitDepartmentsForCompany(userCompanyDepartmentData, role);

                    // Must follow InitDepartmentsForCompany, since matching the user's departments
                    // reads the Departments list filled there.
                    await SetSelectedDepartments(userCompanyDepartmentData, userId, role, responsibleCity);
                }
                catch (Exception ex)
                {
                    // The exception is handled and not rethrown, so the model can be left partly
                    // filled, e.g. companies set but departments missing.
                    _exceptionHandlerService.HandleException(ex);
                }
            }
        }

        /// <summary>
        /// Unlike InitData there is no null or role guard; a null model throws inside the try and
        /// ends up in the exception handler.
        /// </summary>
        public async Task ReinitDataForRole(UserCompanyDepartmentData userCompanyDepartmentData, RoleEnum role)
        {
            try
            {
                userCompanyDepartmentData.CanSelectCompany = true;
                userCompanyDepartmentData.CanSelectDepartments = false;
                userCompanyDepartmentData.SelectedDepartment = null;
                userCompanyDepartmentData.SelectedDepartments = null;
                userCompanyDepartmentData.CanChangeServiceZone = CanChangeServiceZone(role);
                userCompanyDepartmentData.CanAddMultipleDepartments = CanAddMultipleDepartments(role);
                userCompanyDepartmentData.CanAddWithoutDepartments = CanAddWithoutDepartments(role);
                userCompanyDepartmentData.CanSelectResponsibleCity = false;
                userCompanyDepartmentData.ResponsibleCities = null;

                // No companyId is passed, so a company is preselected only when exactly one is
                // available.
                await InitCompanies(userCompanyDepartmentData);

                await InitDepartmentsForCompany(userCompanyDepartmentData, role);
            }
            catch (Exception ex)
            {
                _exceptionHandlerService.HandleException(ex);
            }
        }

        /// <summary>
        /// The company list depends on _permissionService.Role, the role of the signed-in user, not
        /// on the role being edited: administrators see all companies, everyone else only companies
        /// whose Id equals their profile's CompanyId.
        /// </summary>
        async Task InitCompanies(UserCompanyDepartmentData userCompanyDepartmentData, string companyId = null)
        {
            var companies = await _companyCacheService.GetCompanies();

            if (_permissionService.Role == RoleEnum.Administrator)
            {
                userCompanyDepartmentData.Companies = companies;
            }
            else
            {
                userCompanyDepartmentData.Companies = companies.Where(x => x.Id == _profileService.Profile.CompanyId).ToList();
            }

            if (!string.IsNullOrEmpty(companyId))
            {
                // If companyId is not in the filtered list, FirstOrDefault yields null and no
                // company is selected.
                userCompanyDepartmentData.SetSelectedCompany(userCompanyDepartmentData.Companies.FirstOrDefault(x => x.Id == companyId));
            }
            else
            {
                // Example: a non-administrator whose filtered list holds one company gets it
                // selected; an administrator with three companies gets null.
                userCompanyDepartmentData.SetSelectedCompany(userCompanyDepartmentData.Companies.Count == 1 ? userCompanyDepartmentData.Companies.FirstOrDefault() : null);
            }
        }

        /// <summary>
        /// When SelectedCompany is null nothing changes, including CanSelectDepartments and any
        /// earlier Departments list.
        /// </summary>
        public async Task InitDepartmentsForCompany(UserCompanyDepartmentData userCompanyDepartmentData, RoleEnum role)
        {
            if (userCompanyDepartmentData.SelectedCompany != null)
            {
                userCompanyDepartmentData.CanSelectDepartments = true;

                // Roles without a case, such as Administrator, set CanSelectDepartments to true
                // but leave Departments unchanged.
                switch (role)
                {
                    case RoleEnum.HeadOfCallCenter:
                        userCompanyDepartmentData.Departments = await _departmentCacheService.GetDepartmentsByCompanyIds(new List<string> { userCompanyDepartmentData.SelectedCompany.Id });
                        break;
                    case RoleEnum.CallCenterManager:
                    case RoleEnum.RegionalManager:
                    case RoleEnum.MobileNurse:
                        userCompanyDepartmentData.Departments = await _departmentCacheService.GetDepartmentsByCompanyIdsAndDepartmentType(new List<string> { userCompanyDepartmentData.SelectedCompany.Id }, DepartmentTypeEnum.Callout);
                        break;
                    case RoleEnum.Nurse:
                        userCompanyDepartmentData.Departments = await _departmentCacheService.GetDepartmentsByCompanyIdsAndDepartmentType(new List<string> { userCompanyDepartmentData.SelectedCompany.Id }, DepartmentTypeEnum.Station);
                        break;
                    // A director gets departments from outside the selected company, the opposite
                    // of the other roles, which are limited to it.
                    case RoleEnum.Director:
                        userCompanyDepartmentData.Departments = await _departmentCacheService.GetDepartmentsWithExcludedCompanyId(userCompanyDepartmentData.SelectedCompany.Id);
                        break;
                }
            }
        }

        /// <summary>
        /// Cities apply only to a mobile nurse who has a selected department; in every other case
        /// the city choice is disabled and the list cleared.
        /// </summary>
        public async Task InitCities(UserCompanyDepartmentData userCompanyDepartmentData, RoleEnum role)
        {
            if (role != RoleEnum.MobileNurse || userCompanyDepartmentData.SelectedDepartment == null)
            {
                userCompanyDepartmentData.CanSelectResponsibleCity = false;
                userCompanyDepartmentData.ResponsibleCities = null;

                return;
            }

            userCompanyDepartmentData.CanSelectResponsibleCity = true;

            var respCities = await _cityCacheService.GetCitiesForDepartment(userCompanyDepartmentData.SelectedDepartment.Id);

            // The fetched cities are wrapped in a CityCollection using the shared CityComparer
            // instance.
            userCompanyDepartmentData.ResponsibleCities = new CityCollection(respCities, CityComparer.Instance);
        }

        /// <summary>
        /// responsibleCityId is used only for Nurse and MobileNurse, to preselect a city from the
        /// list loaded by InitCities.
        /// </summary>
        async Task SetSelectedDepartments(UserCompanyDepartmentData userCompanyDepartmentData, string userId, RoleEnum role, string responsibleCityId)
        {
            var userDepartments = await _userCacheService.GetUserDepartments(userId);

            // A null or empty department list from the cache leaves the selection untouched.
            if (userDepartments?.Count > 0)
            {
                // This Select is deferred, so each Contains call below enumerates userDepartments
                // again.
                var userDepartmentIds = userDepartments.Select(x => x.Id);
                var responsibleCity = responsibleCityId;

                // The user's departments are recorded even when no Departments list is available
                // to match against.
                userCompanyDepartmentData.SetInitedDepartments(userDepartments);

                if (userCompanyDepartmentData.Departments != null && userCompanyDepartmentData.Departments.Count > 0)
                {
                    switch (role)
                    {
                        case RoleEnum.HeadOfCallCenter:
                        case RoleEnum.CallCenterManager:
                        case RoleEnum.RegionalManager:
                        case RoleEnum.Director:
                            // Multi-department roles keep every available department whose Id
                            // appears among the user's departments, in the order of the available
                            // list.
                            userCompanyDepartmentData.SelectedDepartments = new MvxObservableCollection<DepartmentEntity>(userCompanyDepartmentData.Departments.Where(x => userDepartmentIds.Contains(x.Id)));
                            break;
                        case RoleEnum.Nurse:
                        case RoleEnum.MobileNurse:
                            // Single-department roles use only the user's first department; if
                            // that one is not in Departments, SelectedDepartment becomes null and
                            // no cities are loaded.
                            userCompanyDepartmentData.SelectedDepartment = userCompanyDepartmentData.Departments.FirstOrDefault(x => x.Id == userDepartmentIds.FirstOrDefault());

                            if (userCompanyDepartmentData.SelectedDepartment != null)
                            {
                                await InitCities(userCompanyDepartmentData, role);

                                // Stays null when no city matches the given id or when InitCities
                                // left ResponsibleCities null, as it does for Nurse.
                                userCompanyDepartmentData.SelectedResponsibleCity = userCompanyDepartmentData.ResponsibleCities?.FirstOrDefault(x => x.Id == responsibleCity);
                            }
                            break;
                    }
                }
            }
        }

        bool CanChangeServiceZone(RoleEnum role)
        {
            // Only mobile nurses may change the service zone.
            return role == RoleEnum.MobileNurse;
        }

        bool CanAddWithoutDepartments(RoleEnum role)
        {
            // Only directors may be saved without any department.
            return role == RoleEnum.Director;
        }

        bool CanAddMultipleDepartments(RoleEnum role)
        {
            // Example: Director or Administrator gives true, Nurse or MobileNurse gives false,
            // matching the single SelectedDepartment path used for those two roles.
            return role != RoleEnum.MobileNurse && role != RoleEnum.Nurse;
        }
    }
}
