/*
 * Saves and deletes department service records and their material links through a shared sync data
 * context. Adding upserts the records without time, then replaces their material links: it deletes
 * every link for the incoming record ids, then inserts new links built from each record's material
 * ids. Deleting removes the records and their links by the same ids. Both methods return at once
 * on null or empty input.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Services.Entities;
using welbeTra.Core.Units.Services.Mappers;
using welbeTra.Core.Units.Services.Models;
using welbeTra.Core.Units.Services.Services.Abstractions;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Services.Services.Implementations
{
    public class DepartmentServiceInfoOperationService : IDepartmentServiceInfoOperationService
    {
        private readonly ISyncDataContextService _syncDataContextService;

        public DepartmentServiceInfoOperationService(ISyncDataContextService syncDataContextService)
        {
            _syncDataContextService = syncDataContextService;
        }

        public async Task AddDepartmentServiceInfosWithoutTime(List<DepartmentServiceInfo> departmentServiceInfos)
        {
            if (departmentServiceInfos == null || departmentServiceInfos.Count == 0)
            {
                return;
            }

            await _syncDataContextService.DepartmentServiceInfoEntitySyncService.InsertOrUpdateWithoutTime(DepartmentServiceInfoMapper.ToEntities(departmentServiceInfos)).ConfigureAwait(false);
            // Clearing old links first makes each record's links match its current MaterialIds;
            // without this step, links dropped from a record would remain.
            await _syncDataContextService.MaterialDepartmentServiceEntitySyncService.DeleteMaterialDepartmentServices(departmentServiceInfos.Select(x => x.Id).ToList()).ConfigureAwait(false);
            // SelectMany flattens all records' links into one insert, each tagged with its
            // record's department, service and id.
            await _syncDataContextService.MaterialDepartmentServiceEntitySyncService.InsertMaterialDepartmentService(departmentServiceInfos.SelectMany(x => MaterialDepartmentServiceMapper.ToEntities(x.MaterialIds, x.DepartmentId, x.ServiceId, x.Id)).ToList()).ConfigureAwait(false);
        }

        public async Task DeleteDepartmentServiceInfos(List<string> departmentserviceInfoIds)
        {
            if (departmentserviceInfoIds == null || departmentserviceInfoIds.Count == 0)
            {
                return;
            }

            await _syncDataContextService.DepartmentServiceInfoEntitySyncService.Delete(departmentserviceInfoIds).ConfigureAwait(false);
            // Links are keyed by record id, so the same id list clears them.
            await _syncDataContextService.MaterialDepartmentServiceEntitySyncService.DeleteMaterialDepartmentServices(departmentserviceInfoIds).ConfigureAwait(false);
        }
    }
}
