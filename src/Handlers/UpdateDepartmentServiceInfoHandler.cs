/*
 * Synchronizes one department service info record from the socket together with its material
 * links. A deleted record has both its row and its links removed; otherwise the record is upserted
 * and its material links are rebuilt from MaterialIds, DepartmentId, ServiceId and the record Id.
 */
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Network.Rest.Models.Server;
using welbeTra.Core.Units.Services.Entities;
using welbeTra.Core.Units.Services.Mappers;
using welbeTra.Core.Units.Services.Models;
using MvvmCross.Platform;
using Newtonsoft.Json.Linq;

namespace welbeTra.Core.Handlers
{
    internal class UpdateDepartmentServiceInfoHandler : BaseSocketHandler
    {
        #region Methods

        public override async Task HandleMessageAsync(ServerResponseData messageData)
        {
            var data = ((JToken) messageData.Data).ToObject<DepartmentServiceInfo>();
            if (data?.Id == null) return;
            var database = Mvx.Resolve<ISyncDataContextService>();

            if (data.IsDeleted)
            {
                await database.DepartmentServiceInfoEntitySyncService.Delete(new[] {data.Id}.ToList())
                    .ConfigureAwait(false);
                await database.MaterialDepartmentServiceEntitySyncService
                    .DeleteMaterialDepartmentServices(new[] {data.Id}.ToList()).ConfigureAwait(false);
                // Returning here keeps a deleted record from being written back by the upsert
                // below.
                return;
            }

            await database.DepartmentServiceInfoEntitySyncService.InsertOrUpdateWithoutTime(new[]
                    {DepartmentServiceInfoMapper.ToEntity(data)}.ToList())
                .ConfigureAwait(false);
            // Existing material links for this record are cleared first, so the insert below
            // replaces them rather than adding to them.
            await database.MaterialDepartmentServiceEntitySyncService
                .DeleteMaterialDepartmentServices(new[] {data.Id}.ToList()).ConfigureAwait(false);
            var materialDepartmentService = MaterialDepartmentServiceMapper.ToEntities(data.MaterialIds,
                data.DepartmentId, data.ServiceId, data.Id);

            await database.MaterialDepartmentServiceEntitySyncService.InsertMaterialDepartmentService(
                materialDepartmentService).ConfigureAwait(false);
        }

        #endregion
    }
}
