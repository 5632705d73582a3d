/*
 * Keeps stored department records in line with incoming lists. Delete removes records by id, and
 * the two InsertOrUpdate methods find which incoming ids already exist, overwrite those stored
 * records field by field and insert the rest. All three public methods wait on one shared
 * semaphore, so calls on the same instance run one at a time. The two upsert paths differ only in
 * LastUpdated: InsertOrUpdate copies it from the incoming entity, while InsertOrUpdateWithoutTime
 * keeps the stored value on updates and sets new rows to the default value.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Extensions;
using welbeTra.Core.Units.Departments.Entities;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Departments.Services.Implementations
{
    class DepartmentEntitySyncService : IDepartmentEntitySyncService
    {
        private readonly IDataContextService _context;
        /// <summary>
        /// Released in each method's finally block, so an exception from the repository still frees
        /// it for the next caller. It belongs to this instance, so separate instances do not wait
        /// on each other.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1); // only one thread can enter at a time

        public DepartmentEntitySyncService(IDataContextService context)
        {
            _context = context;
        }
        /// <summary>
        /// A null or empty list returns without touching the repository. Otherwise every department
        /// whose Id is in the list is deleted through one predicate call.
        /// </summary>
        public async Task Delete(List<string> departmentIds)
        {
            await _blocker.WaitAsync();
            try
            {
                if (departmentIds != null && departmentIds.Any())
                {
                    await _context.DepartmentsRepository.DeleteAsync(x => departmentIds.Contains(x.Id));
                }
            }
            finally
            {
                _blocker.Release();
            }
        }


        /// <summary>
        /// Changes the argument: matched entries are removed from the caller's list, and what
        /// remains is inserted. Example: for incoming ids A, B and C, where A and C are stored, the
        /// stored A and C get the incoming values and B is inserted. The result holds the updated A
        /// and C in query order, then B, and the caller's list ends holding only B. Null or empty
        /// input returns an empty list.
        /// </summary>
        public async Task<List<DepartmentEntity>> InsertOrUpdate(List<DepartmentEntity> departmentEntities)
        {
            await _blocker.WaitAsync();
            try
            {
                var entities = new List<DepartmentEntity>();
                if (departmentEntities != null && departmentEntities.Any())
                {
                    var ids = departmentEntities.Select(x => x.Id);

                    // Batch(999) splits the ids into groups, and each group becomes its own GetAll
                    // query. All the queries are awaited together, and their results are flattened
                    // into the records that already exist.
                    var batchesDepartments = await Task.WhenAll(ids.Batch(999).Select(x => _context.DepartmentsRepository.GetAll(y => x.Contains(y.Id))));
                    entities = batchesDepartments.SelectMany(d => d).ToList();


                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                        {
                            // If the incoming list holds the same id twice, only the first
                            // occurrence is copied. The RemoveAll below drops both, so neither is
                            // inserted.
                            Update(entity, departmentEntities.FirstOrDefault(x => x.Id == entity.Id));
                        }

                        await _context.DepartmentsRepository.UpdateAll(entities);
                        // Must run after the lookup and before the insert, otherwise ids that
                        // already exist would be inserted a second time.
                        departmentEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id)); // Remove old elements

                    }

                    await _context.DepartmentsRepository.InsertAllAsync(departmentEntities).ConfigureAwait(false);

                    // Inserted entities are appended after the updated ones, so the result lists
                    // each stored match and each new entity.
                    entities.AddRange(departmentEntities);
                }
                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }

        public async Task<List<DepartmentEntity>> InsertOrUpdateWithoutTime(List<DepartmentEntity> departmentEntities)
        {
            await _blocker.WaitAsync();
            try
            {
                var entities = new List<DepartmentEntity>();
                if (departmentEntities != null && departmentEntities.Any())
                {
                    var ids = departmentEntities.Select(x => x.Id);

                    var batchesDepartments = await Task.WhenAll(ids.Batch(999).Select(x => _context.DepartmentsRepository.GetAll(y => x.Contains(y.Id))));
                    entities = batchesDepartments.SelectMany(d => d).ToList();


                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                        {
                            UpdateWithoutTime(entity, departmentEntities.FirstOrDefault(x => x.Id == entity.Id));
                        }

                        await _context.DepartmentsRepository.UpdateAll(entities);
                        departmentEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id)); // Remove old elements

                    }

                    // Only the new entities are reset. Updated ones keep their stored LastUpdated
                    // because UpdateWithoutTime never assigns it.
                    ResetUpdatedTime(departmentEntities);

                    await _context.DepartmentsRepository.InsertAllAsync(departmentEntities).ConfigureAwait(false);

                    entities.AddRange(departmentEntities);
                }
                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }

        private void ResetUpdatedTime(List<DepartmentEntity> entities)
        {
            foreach (var entity in entities)
            {
                entity.LastUpdated = default;
            }
        }

        /// <summary>
        /// Copies the same fields as Update except LastUpdated. A null value returns without
        /// changing the stored entity.
        /// </summary>
        private void UpdateWithoutTime(DepartmentEntity entity, DepartmentEntity value)
        {
            if (value == null)
                return;

            entity.Id = value.Id;
            entity.Name = value.Name;
            entity.CompanyId = value.CompanyId;
            entity.Phone = value.Phone;
            entity.Email = value.Email;
            entity.Type = value.Type;
            entity.Comment = value.Comment;
            entity.IntegrationType = value.IntegrationType;
            entity.IsActive = value.IsActive;
            entity.Location = value.Location;
            entity.TaxType = value.TaxType;
            entity.RegionId = value.RegionId;
            entity.CashPayAllowed = value.CashPayAllowed;
            entity.CardPayAllowed = value.CardPayAllowed;
            entity.BankPayAllowed = value.BankPayAllowed;
        }

        /// <summary>
        /// Copies every field that UpdateWithoutTime copies, plus LastUpdated. A field left out of
        /// either method is not synced by that path.
        /// </summary>
        private void Update(DepartmentEntity entity, DepartmentEntity value)
        {
            if (value == null)
                return;

            entity.Id = value.Id;
            entity.Name = value.Name;
            entity.CompanyId = value.CompanyId;
            entity.Phone = value.Phone;
            entity.Email = value.Email;
            entity.Type = value.Type;
            entity.Comment = value.Comment;
            entity.IntegrationType = value.IntegrationType;
            entity.IsActive = value.IsActive;
            entity.LastUpdated = value.LastUpdated;
            entity.Location = value.Location;
            entity.TaxType = value.TaxType;
            entity.RegionId = value.RegionId;
            entity.CashPayAllowed = value.CashPayAllowed;
            entity.CardPayAllowed = value.CardPayAllowed;
            entity.BankPayAllowed = value.BankPayAllowed;
        }
    }
}
