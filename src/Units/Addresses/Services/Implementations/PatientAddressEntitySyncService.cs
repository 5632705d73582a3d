/*
 * Keeps stored patient-address link rows in step with incoming data through the data context's
 * PatientAddressRepository. Each public method first takes one shared single-slot semaphore and
 * releases it in finally, so deletes and upserts on one instance run one at a time. InsertOrUpdate
 * splits incoming entities by whether their Id is already stored, updates the matched ones,
 * inserts the rest, and returns both groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Extensions;
using welbeTra.Core.Units.Addresses.Entities;
using welbeTra.Core.Units.Addresses.Services.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;

namespace welbeTra.Core.Units.Addresses.Services.Implementations
{
    internal class PatientAddressEntitySyncService : IPatientAddressEntitySyncService
    {
        private readonly IDataContextService _dataContext;
        /// <summary>
        /// A count of 1 makes this an async mutex. It is not reentrant, so a method holding it must
        /// not call another public method here, or it would wait forever.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        public PatientAddressEntitySyncService(IDataContextService dataContext)
        {
            _dataContext = dataContext;
        }

        public async Task Delete(List<string> patientIds)
        {
            await _blocker.WaitAsync();
            try
            {
                // A null or empty list deletes nothing.
                if (patientIds != null && patientIds.Any())
                    await _dataContext.PatientAddressRepository.DeleteAsync(x => patientIds.Contains(x.PatientId));
            }
            finally
            {
                _blocker.Release();
            }
        }

        public async Task<List<PatientAddressEntity>> InsertOrUpdate(List<PatientAddressEntity> addressEntities)
        {
            await _blocker.WaitAsync();
            try
            {
                var entities = new List<PatientAddressEntity>();
                if (addressEntities != null && addressEntities.Any())
                {
                    // Ids are grouped by Batch(999), and each group gets its own GetAll query. All
                    // the queries are awaited together below, and their results are flattened into
                    // one list of stored rows.
                    var existsEntitiesTasks = addressEntities
                         .Select(x => x.Id)
                         .Batch(999)
                         .Select(x => _dataContext.PatientAddressRepository.GetAll(y => x.Contains(y.Id)));

                    var existsEntities = await Task.WhenAll(existsEntitiesTasks);
                    entities = existsEntities.SelectMany(d => d).ToList();

                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                        {
                            // Copies AddressId and PatientId from the incoming entity with the
                            // same Id. If the input repeats an Id, only its first occurrence is
                            // used.
                            Update(entity, addressEntities.FirstOrDefault(x => x.Id == entity.Id));
                        }

                        await _dataContext.PatientAddressRepository.UpdateAll(entities);

                        // Matched items are removed from the caller's own list, so after the call
                        // it holds only the rows that were inserted.
                        addressEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }


                    // Also reached when every item matched, in which case the list is now empty.
                    await _dataContext.PatientAddressRepository.InsertAllAsync(addressEntities).ConfigureAwait(false);

                    // The returned list holds the updated rows first, then the inserted ones.
                    entities.AddRange(addressEntities);
                }

                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }

        public async Task DeleteByAddressId(string addressId, IEnumerable<string> patientIds)
        {
            await _blocker.WaitAsync();
            try
            {
                // Deletion needs both an address Id and at least one patient Id; otherwise the
                // call does nothing.
                if (!string.IsNullOrEmpty(addressId))
                {
                    if (patientIds != null && patientIds.Any())
                        await _dataContext.PatientAddressRepository.DeleteAsync(x => patientIds.Contains(x.PatientId) && x.AddressId == addressId);
                }
            }
            finally
            {
                _blocker.Release();
            }
        }

        /// <summary>
        /// A null value leaves the stored entity as it was.
        /// </summary>
        private void Update(PatientAddressEntity entity, PatientAddressEntity value)
        {
            if (value == null)
                return;

            entity.AddressId = value.AddressId;
            entity.PatientId = value.PatientId;
        }
    }
}
