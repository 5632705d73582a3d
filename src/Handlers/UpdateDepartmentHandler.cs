/*
 * Applies a department update from the socket in a fixed order: upsert the department, replace its
 * city links, then load the department's views from the cache service and announce them through
 * the notification hub, so listeners are told only after the local store has been written.
 */
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Network.Rest.Models.Server;
using welbeTra.Core.Units.Departments.Mappers;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Units.Departments.Models;
using MvvmCross.Platform;
using Newtonsoft.Json.Linq;

namespace welbeTra.Core.Handlers
{
    internal class UpdateDepartmentHandler : BaseSocketHandler
    {
        #region Methods

        public override async Task HandleMessageAsync(ServerResponseData messageData)
        {
            var department = ((JToken) messageData.Data).ToObject<Department>();

            if (department?.Id == null) return;

            var database = Mvx.Resolve<ISyncDataContextService>();

            await database.DepartmentEntitySyncService.InsertOrUpdateWithoutTime(
                new[] {DepartmentMapper.ToEntity(department)}.ToList()).ConfigureAwait(false);

            // Links stored under this department Id are deleted before the current CityIds are
            // inserted, so the set of links is replaced rather than added to.
            await database.DepartmentCitiesEntitySyncService.Delete(new[] { department.Id }.ToList()).ConfigureAwait(false);
            await database.DepartmentCitiesEntitySyncService
                .InsertOrUpdate(DepartmentCityMapper.ToEntities(department.CityIds, department.Id)).ConfigureAwait(false);

            var context = Mvx.Resolve<IInternalNotificationHubService>();
            var departmentViews = await Mvx.Resolve<IDepartmentCacheService>()
                .GetDepartmentViewsByIds(new[] { department.Id }.ToList());
            context.DepartmentsChanged(departmentViews);
        }

        #endregion
    }
}
