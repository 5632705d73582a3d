 /*
  * Applies service creates and edits by calling the remote services API first, and only when that
  * call succeeds does it mirror the result locally and announce the change. Each operation writes
  * the service entity through the sync data context and writes department service infos through
  * their own operation service. It then reads the refreshed view from the service cache and passes
  * it to the internal notification hub. A failed API call returns an unsucceeded result before
  * anything local is written.
  */
 using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Services.API.Abstractions;
using welbeTra.Core.Units.Services.DbViews;
using welbeTra.Core.Units.Services.Entities;
using welbeTra.Core.Units.Services.Mappers;
using welbeTra.Core.Units.Services.Models;
using welbeTra.Core.Units.Services.Services.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Services.Services.Implementations
{
    public class ServiceOperationService: IServiceOperationService
    {
        private readonly ISyncDataContextService _syncDataContextService;
        private readonly IInternalNotificationHubService _internalNotificationHubService;
        private readonly IServiceCacheService _serviceCacheService;
        private readonly IDepartmentServiceInfoOperationService _departmentServiceInfoOperationService;
        private readonly IServicesApiService _servicesApiService;

        public ServiceOperationService(ISyncDataContextService syncDataContextService,
        IInternalNotificationHubService internalNotificationHubService,
        IServiceCacheService serviceCacheService,
        IDepartmentServiceInfoOperationService departmentServiceInfoOperationService,
        IServicesApiService servicesApiService)
        {
            _syncDataContextService = syncDataContextService;
            _internalNotificationHubService = internalNotificationHubService;
            _serviceCacheService = serviceCacheService;
            _departmentServiceInfoOperationService = departmentServiceInfoOperationService;
            _servicesApiService = servicesApiService;
        }

        /// <summary>
        /// On success it returns an empty string as the value, so the string carries no data in
        /// either method.
        /// </summary>
        public async Task<TryResult<string>> CreateService(Service serviceData)
        {
            var addServiceResult = await _servicesApiService.AddService(serviceData);
            if (!addServiceResult.OperationSucceeded)
                return TryResult.Unsucceed<string>();

            // The server assigns the id, and it is written back onto serviceData before mapping,
            // which changes the caller's object. This gives the local entity the remote id and
            // lets the cache lookup below find it.
            var serviceDataId = addServiceResult.Result.Id;
            serviceData.Id = serviceDataId;

            await _syncDataContextService.ServicesEntitySyncService.InsertOrUpdateWithoutTime(
            new List<ServiceEntity> {ServiceMapper.ToEntity(serviceData)});

            // The check reads the caller's list, but the infos stored are the ones returned by the
            // API rather than the submitted copies.
            if (serviceData.DepartmentServiceInfos != null && serviceData.DepartmentServiceInfos.Any())
                await _departmentServiceInfoOperationService.AddDepartmentServiceInfosWithoutTime(addServiceResult.Result
                    .DepartmentServiceInfos.ToList());

            var internalNotificationHubService = _internalNotificationHubService;
            // The view is read after the local writes, so the view sent to listeners includes the
            // new entity and its department infos.
            var serviceView = await _serviceCacheService.GetServiceView(serviceDataId);
            
            internalNotificationHubService.ServicesChanged(new[] {serviceView});

            return TryResult.Create(true, string.Empty);
        }
        
        public async Task<TryResult<string>> UpdateService(Service serviceData)
        {
            // serviceData.Id must already be set, because it is used below for both the local
            // entity and the cache lookup.
            var addServiceResult = await _servicesApiService.EditService(serviceData);
            if (!addServiceResult.OperationSucceeded)
                return TryResult.Unsucceed<string>();

            await
                _syncDataContextService.ServicesEntitySyncService.InsertOrUpdateWithoutTime(
                    new List<ServiceEntity> {ServiceMapper.ToEntity(serviceData)}).ConfigureAwait(false);

            // The API result marks removed department infos with IsDeleted. Their ids are deleted
            // locally first, and then the remaining infos are written, so the local set ends up
            // matching the server's.
            await _departmentServiceInfoOperationService.DeleteDepartmentServiceInfos(
                addServiceResult.Result.DepartmentServiceInfos.Where(x => x.IsDeleted)
                    .Select(x => x.Id)
                    .ToList())
                .ConfigureAwait(false);


            await _departmentServiceInfoOperationService.AddDepartmentServiceInfosWithoutTime(
                addServiceResult.Result.DepartmentServiceInfos.Where(x => !x.IsDeleted)
                    .ToList());


            var internalNotificationHubService = _internalNotificationHubService;
            var serviceView = await _serviceCacheService.GetServiceView(serviceData.Id);
           
            internalNotificationHubService.ServicesChanged(new[] {serviceView});

            return TryResult.Create(true, string.Empty);

        }
    }
}
