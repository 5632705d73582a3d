/*
 * Opens and closes a department's duty. It first checks the local cache for an open row, then
 * sends the new or closed duty to the server, then writes the same duty into the local Duties
 * table through the sync service. Both methods rely on the cache lookup seeing the local write
 * from an earlier call. Without that write, a second open would create another duty, and a close
 * would find nothing to close.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Helpers;
using welbeTra.Core.Units.Duties.API.Abstractions;
using welbeTra.Core.Units.Duties.Entities;
using welbeTra.Core.Units.Duties.Mappers;
using welbeTra.Core.Units.Duties.Models;
using welbeTra.Core.Units.Duties.Services.Abstractions;

namespace welbeTra.Core.Units.Duties.Services.Implementation
{
    public class DutyOperationService : IDutyOperationService
    {
        private readonly ISyncDataContextService _syncDataContextService;
        private readonly IDutyCacheService _dutyCacheService;
        private readonly IDutiesApiService _dutiesApiService;

        public DutyOperationService(IDutyCacheService dutyCacheService,
            IDutiesApiService dutiesApiService,
            ISyncDataContextService syncDataContextService)
        {
            _dutyCacheService = dutyCacheService;
            _dutiesApiService = dutiesApiService;
            _syncDataContextService = syncDataContextService;
        }
        

        public async Task OpenDutyIfNotExist(string departmentId, string userId)
        {
            var dutyEntity = await _dutyCacheService.GetOpenDuty(departmentId);

            var duty = dutyEntity;
            // A new duty is created only when the department has no open duty. An existing open
            // duty is left as it is, even if another user owns it, because the lookup ignores
            // userId.
            if (duty == null)
            {
                // DateEnd stays 0 here, so the new row matches the open-duty query on the next
                // call.
                var newDuty = new Duty
                {
                    Id = Guid.NewGuid().ToString(),
                    DepartmentId = departmentId,
                    UserId = userId,
                    DateStart = DateConvertor.GetCurrentTimeInUtc
                };

                await _dutiesApiService.SaveDuty(newDuty);

                // Runs after SaveDuty completes, whatever its result.
                await _syncDataContextService.DutiesEntitySyncService.InsertOrUpdate(new List<DutyEntity>() {newDuty.ToEntity()});
            }

            return;
        }

        public async Task<bool> CloseDuty(string departmentId)
        {
            var dutyEntity = await _dutyCacheService.GetOpenDuty(departmentId);

            var duty = dutyEntity;
            if (duty != null)
            {
                // Setting DateEnd on the cached entity closes the duty locally. Once the entity is
                // stored, this also removes it from later open-duty lookups.
                duty.DateEnd = DateConvertor.GetCurrentTimeInUtc;

                var newDuty = new Duty
                {
                    Id = duty.Id,
                    DepartmentId = duty.DepartmentId,
                    UserId = duty.UserId,
                    DateStart = duty.DateStart,
                    DateEnd = duty.DateEnd
                };

                await _dutiesApiService.SaveDuty(newDuty);

                // Stores the mutated entity itself rather than a mapping of newDuty; both carry
                // the same values.
                await _syncDataContextService.DutiesEntitySyncService.InsertOrUpdate(new List<DutyEntity>() { duty });
                return true;
            }

            return false;
        }
    }
}
