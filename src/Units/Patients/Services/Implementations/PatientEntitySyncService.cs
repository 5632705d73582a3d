/*
 * Synchronizes patient records with the database. Delete removes rows by id; the two upserts load
 * the stored rows matching the incoming ids, overwrite their fields from the incoming items, save
 * them, and insert the remaining items as new rows. One single-slot semaphore makes the three
 * public operations on an instance run one at a time, so a delete cannot land in the middle of an
 * upsert's read, modify and write. The two upserts differ only in LastUpdated: InsertOrUpdate
 * copies it onto stored rows, while InsertOrUpdateWithoutTime keeps stored values and zeroes it on
 * inserted items.
 */
using welbeTra.Core.Common.Database.Abstractions;
using System.Collections.Generic;
using welbeTra.Core.Common.Database.Extensions;
using welbeTra.Core.Units.Patients.Entities;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System;

namespace welbeTra.Core.Units.Patients.Services.Implementations
{
    internal class PatientEntitySyncService : Abstractions.IPatientEntitySyncService
    {
        private readonly IDataContextService _context;
        /// <summary>
        /// An initial count of 1 makes this a mutex. Each method releases it in finally, so a
        /// repository exception does not block later calls forever.
        /// </summary>
        readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        public PatientEntitySyncService(IDataContextService context)
        {
            _context = context;
        }

        public async Task Delete(List<string> patientIds)
        {
            await _blocker.WaitAsync();
            try
            {
                // A null or empty list returns without calling the repository.
                if (patientIds != null && patientIds.Any())
                {
                    await _context.PatientRepository.DeleteAsync(x => patientIds.Contains(x.Id));
                }
            }
            finally
            {
                _blocker.Release();   
            }
        }

        public async Task<List<PatientEntity>> InsertOrUpdate(List<PatientEntity> patientEntities)
        {
            await _blocker.WaitAsync();
            try
            {
                var entities = new List<PatientEntity>();

                if (patientEntities != null && patientEntities.Any())
                {
                    // Ids are split into chunks of 999, and each chunk is queried concurrently.
                    // For example, 2500 items give three queries of 999, 999 and 502 ids, and
                    // their results are flattened into one list.
                    var dbItems = await Task.WhenAll(patientEntities.Select(x => x.Id).Batch(999).Select(x => _context.PatientRepository.GetAll(y => x.Contains(y.Id))));
                    entities = dbItems.SelectMany(d => d).ToList();

                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                        {
                            // Takes the first incoming item with a matching id. Any later items
                            // with the same id are ignored here and are also removed by RemoveAll
                            // below.
                            Update(entity, patientEntities.FirstOrDefault(x => x.Id == entity.Id));
                        }
                        await _context.PatientRepository.UpdateAll(entities);
                        // Changes the caller's list: items that matched stored rows are removed,
                        // leaving only new ones to insert. The returned list holds the updated
                        // stored rows followed by these inserted items.
                        patientEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }
                    // If every item matched a stored row, an empty list is passed here.
                    await _context.PatientRepository.InsertAllAsync(patientEntities).ConfigureAwait(false);
                    entities.AddRange(patientEntities);
                }

                return entities;
            }
            finally
            {
                _blocker.Release();
            }
         }

        public async Task<List<PatientEntity>> InsertOrUpdateWithoutTime(List<PatientEntity> patientEntities)
        {
            await _blocker.WaitAsync();
            try
            {
                var entities = new List<PatientEntity>();

                if (patientEntities != null && patientEntities.Any())
                {
                    var dbItems = await Task.WhenAll(patientEntities.Select(x => x.Id).Batch(999).Select(x => _context.PatientRepository.GetAll(y => x.Contains(y.Id))));
                    entities = dbItems.SelectMany(d => d).ToList();

                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                        {
                            UpdateWithoutTime(entity, patientEntities.FirstOrDefault(x => x.Id == entity.Id));
                        }
                        await _context.PatientRepository.UpdateAll(entities);
                        patientEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }

                    // Only the items about to be inserted get LastUpdated set to 0. Updated rows
                    // keep their stored value because UpdateWithoutTime does not copy it.
                    ResetUpdatedTime(patientEntities);

                    await _context.PatientRepository.InsertAllAsync(patientEntities).ConfigureAwait(false);
                    entities.AddRange(patientEntities);
                }

                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }

        private void ResetUpdatedTime(List<PatientEntity> entities)
        {
            foreach (var entity in entities)
            {
                entity.LastUpdated = 0L;
            }
        }

        /// <summary>
        /// Copies the same eight fields as Update but not LastUpdated. A null value leaves the
        /// entity unchanged.
        /// </summary>
        private void UpdateWithoutTime(PatientEntity entity, PatientEntity value)
        {
            if (value == null)
                return;

            entity.Name = value.Name;
            entity.LastName = value.LastName;
            entity.PaternalName = value.PaternalName;
            entity.Phone = value.Phone;
            entity.Email = value.Email;
            entity.Gender = value.Gender;
            entity.Birthday = value.Birthday;
            entity.Comment = value.Comment;

        }

        /// <summary>
        /// Overwrites the eight profile fields and LastUpdated on the stored entity, which
        /// UpdateAll then saves. A null value leaves it untouched.
        /// </summary>
        private void Update(PatientEntity entity, PatientEntity value)
        {
            if (value == null)
                return;

            entity.Name = value.Name;
            entity.LastName = value.LastName;
            entity.PaternalName = value.PaternalName;
            entity.Phone = value.Phone;
            entity.Email = value.Email;
            entity.Gender = value.Gender;
            entity.Birthday = value.Birthday;
            entity.Comment = value.Comment;
            entity.LastUpdated = value.LastUpdated;

        }
    }
}
