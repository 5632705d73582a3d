/*
 * Creates or updates a department through the remote API, then mirrors the result into local
 * storage and announces it. Both public methods follow the same order: API call, then return the
 * API result unchanged if it failed, then write the department row, replace its city links, read
 * the view back from the cache, and publish it on the internal notification hub. They differ only
 * in which API call they make and where the department id comes from. The caller always gets the
 * API response back, whether or not the local steps ran.
 */
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Departments.API.Abstractions;
using welbeTra.Core.Units.Departments.DTO;
using welbeTra.Core.Units.Departments.Mappers;
using welbeTra.Core.Units.Departments.Models;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using System.Linq;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Departments.Services.Implementations
{
    public class DepartmentOperationService : IDepartmentOperationService
    {
        #region - Dependencies -

        private readonly ISyncDataContextService _syncDataContextService;
        private readonly IInternalNotificationHubService _internalNotificationHubService;
        private readonly IDepartmentCacheService _departmentCacheService;
        private readonly IDepartmentsApiService _departmentsApiService;

        #endregion

        #region - Constructors -

        public DepartmentOperationService(ISyncDataContextService syncDataContextService, IInternalNotificationHubService internalNotificationHubService, IDepartmentCacheService departmentCacheService, IDepartmentsApiService departmentsApiService)
        {
            _syncDataContextService = syncDataContextService;
            _internalNotificationHubService = internalNotificationHubService;
            _departmentCacheService = departmentCacheService;
            _departmentsApiService = departmentsApiService;
        }

        #endregion

        #region - Public Methods -

        public async Task<TryApiResult<AddEditDepartmentResponse>> CreateDepartment(Department departmentData)
        {
            var response = await _departmentsApiService.AddDepartment(departmentData);

            // A failed API call returns before any local write, so local storage keeps its old
            // state.
            if (!response.OperationSucceeded)
                return response;

            var departmentId = response.Result.Id;

            // The server-assigned id is written onto the caller's object, so the id is also
            // visible on departmentData after the call.
            departmentData.Id = departmentId;

            await _syncDataContextService.DepartmentEntitySyncService.InsertOrUpdateWithoutTime(new System.Collections.Generic.List<Entities.DepartmentEntity>() { departmentData.ToEntity() });

            // The old city links are deleted before the new ones are inserted, so the stored set
            // matches CityIds exactly. For example, stored links a, b, c and CityIds a, b leave
            // two rows. For a new id there is normally nothing to delete.
            await _syncDataContextService.DepartmentCitiesEntitySyncService.Delete(new System.Collections.Generic.List<string>() { departmentId }).ConfigureAwait(false);

            await _syncDataContextService.DepartmentCitiesEntitySyncService.InsertOrUpdate(DepartmentCityMapper.ToEntities(departmentData.CityIds, departmentId).ToList()).ConfigureAwait(false);

            // The view is read only after the writes, so it reflects the row and city links just
            // stored.
            var department = await _departmentCacheService.GetDepartmentView(departmentId);

            // Publishes a single-element array holding only this department.
            _internalNotificationHubService.DepartmentsChanged(new[] { department });

            return response;
        }

        public async Task<TryApiResult<AddEditDepartmentResponse>> UpdateDepartment(Department departmentData)
        {
            var response = await _departmentsApiService.EditDepartment(departmentData);

            if (!response.OperationSucceeded)
                return response;

            // Uses departmentData.Id as the caller supplied it. Unlike creation, the response id
            // is not copied back here.
            await _syncDataContextService.DepartmentEntitySyncService.InsertOrUpdateWithoutTime(new System.Collections.Generic.List<Entities.DepartmentEntity>() { departmentData.ToEntity() });

            await _syncDataContextService.DepartmentCitiesEntitySyncService.Delete(new System.Collections.Generic.List<string>() { departmentData.Id }).ConfigureAwait(false);

            await _syncDataContextService.DepartmentCitiesEntitySyncService.InsertOrUpdate(DepartmentCityMapper.ToEntities(departmentData.CityIds, departmentData.Id).ToList()).ConfigureAwait(false);

            var department = await _departmentCacheService.GetDepartmentView(departmentData.Id);

            _internalNotificationHubService.DepartmentsChanged(new[] { department });

            return response;
        }

        #endregion
    }
}
