/*
 * Inserts and deletes the rows linking materials to department service info records. Both
 * operations share one single-slot SemaphoreSlim, so on a given instance an insert and a delete
 * from concurrent callers never run against the repository at the same time. Each releases the
 * semaphore in finally, so a failing repository call does not leave later calls waiting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Services.Entities;
using welbeTra.Core.Units.Services.Services.Abstractions;

namespace welbeTra.Core.Units.Services.Services.Implementations
{
    internal class MaterialDepartmentServiceEntitySyncService : IMaterialDepartmentServiceEntitySyncService
    {
        private readonly IDataContextService _context;
        /// <summary>
        /// Initial count 1 lets exactly one insert or delete hold the repository at a time.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        public MaterialDepartmentServiceEntitySyncService(IDataContextService context)
        {
            _context = context;
        }

        public async Task InsertMaterialDepartmentService(List<MaterialDepartmentServiceEntity> materialDepartmentServiceInfoEntitiy)
        {
            await _blocker.WaitAsync();
            try
            {
                await _context.MaterialDepartmentServiceRepository.InsertAllAsync(materialDepartmentServiceInfoEntitiy);
            }
            finally
            {
                _blocker.Release();
            }
        }

        public async Task DeleteMaterialDepartmentServices(List<string> departmentServiceInfoIds)
        {
            await _blocker.WaitAsync();

            try
            {
                // A null or empty id list issues no delete query at all.
                if (departmentServiceInfoIds != null && departmentServiceInfoIds.Any())
                {
                    // Removes every link whose DepartmentServiceInfoId is in the list, whichever
                    // material it refers to.
                    await _context.MaterialDepartmentServiceRepository.DeleteAsync(x => departmentServiceInfoIds.Contains(x.DepartmentServiceInfoId));
                }
            }
            finally
            {
                _blocker.Release();
            }
        }
    }
}
