/*
 * Keeps stored clinic records in line with incoming data: it deletes clinics by id, or merges a
 * list of clinics into the repository by updating rows that already exist and inserting the rest.
 * A semaphore on each instance lets only one of the public operations run at a time, so one call's
 * lookup, update and insert cannot interleave with another's. Existing rows are looked up by id,
 * their fields are overwritten from the matching incoming entity, and the caller's list is trimmed
 * to the new clinics before they are inserted. The WithoutTime variant keeps the stored
 * LastUpdated on existing rows and sets it to zero on new ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Extensions;
using welbeTra.Core.Units.Clinics.Entities;
using welbeTra.Core.Units.Clinics.Services.Abstractions;

namespace welbeTra.Core.Units.Clinics.Services.Implementations
{
    internal class ClinicsEntitySyncService : IClinicsEntitySyncService
    {
        private readonly IDataContextService _context;

        /// <summary>
        /// With a count of one this works as an async lock, and every public method releases it in
        /// finally so a failing repository call does not block later callers.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        public ClinicsEntitySyncService(IDataContextService context)
        {
            _context = context;
        }

        public async Task Delete(List<string> clinicIds)
        {
            await _blocker.WaitAsync();
            try
            {
                // A null or empty list does nothing, but the lock is still taken and released.
                if (clinicIds?.Any() == true)
                {
                    await _context.ClinicsRepository.DeleteAsync(x => clinicIds.Contains(x.Id));
                }
            }
            finally
            {
                _blocker.Release();
            }
        }

        public async Task<List<ClinicEntity>> InsertOrUpdate(List<ClinicEntity> clinicEntities)
        {
            await _blocker.WaitAsync();
            try
            {
                var entities = new List<ClinicEntity>();

                if (clinicEntities?.Any() == true)
                {
                    var clinicIds = clinicEntities.Select(x => x.Id);
                    // The ids are split into groups with Batch(999), and the queries for the
                    // groups run concurrently; the next line flattens their results into one list.
                    var clinics = await Task.WhenAll(clinicIds.Batch(999).Select(x => _context.ClinicsRepository.GetAll(y => x.Contains(y.Id))));
                    entities = clinics.SelectMany(d => d).ToList();

                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                        {
                            // Only the first incoming entity with a given id is copied, so later
                            // duplicates of that id are ignored here, yet all of them are removed
                            // at the RemoveAll step below.
                            Update(entity, clinicEntities.FirstOrDefault(x => x.Id == entity.Id));
                        }

                        await _context.ClinicsRepository.UpdateAll(entities);
                        // This changes the caller's list, which afterwards holds only clinics not
                        // found in storage; the result lists updated rows first, then inserted
                        // ones.
                        clinicEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }

                    // If every incoming clinic already existed, an empty list is passed here.
                    await _context.ClinicsRepository.InsertAllAsync(clinicEntities).ConfigureAwait(false);
                    entities.AddRange(clinicEntities);
                    return entities;
                }

                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }

        public async Task<List<ClinicEntity>> InsertOrUpdateWithoutTime(List<ClinicEntity> clinicEntities)
        {
            await _blocker.WaitAsync();
            try
            {
                var entities = new List<ClinicEntity>();

                if (clinicEntities?.Any() == true)
                {
                    var clinicIds = clinicEntities.Select(x => x.Id);
                    var clinics = await Task.WhenAll(clinicIds.Batch(999).Select(x => _context.ClinicsRepository.GetAll(y => x.Contains(y.Id))));
                    entities = clinics.SelectMany(d => d).ToList();

                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                        {
                            // Stored rows keep their own LastUpdated; only the descriptive fields
                            // and IsActive are copied.
                            UpdateWithoutTime(entity, clinicEntities.FirstOrDefault(x => x.Id == entity.Id));
                        }

                        await _context.ClinicsRepository.UpdateAll(entities);
                        clinicEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }

                    // The caller's own objects are inserted and returned, so the caller also sees
                    // LastUpdated set to zero on them.
                    ResetUpdatedTime(clinicEntities);
                    await _context.ClinicsRepository.InsertAllAsync(clinicEntities).ConfigureAwait(false);
                    entities.AddRange(clinicEntities);
                    return entities;
                }

                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }

        private void ResetUpdatedTime(List<ClinicEntity> entities)
        {
            foreach (var entity in entities)
            {
                entity.LastUpdated = 0;
            }
        }

        private void UpdateWithoutTime(ClinicEntity entity, ClinicEntity value)
        {
            // With no matching incoming entity, the stored entity is left as it was.
            if (value == null) return;

            entity.Name = value.Name;
            entity.CityId = value.CityId;
            entity.Phone = value.Phone;
            entity.Comment = value.Comment;
            entity.Address = value.Address;
            entity.IsActive = value.IsActive;
        }

        private void Update(ClinicEntity entity, ClinicEntity value)
        {
            if (value == null) return;

            entity.Name = value.Name;
            entity.CityId = value.CityId;
            // LastUpdated is the only field that UpdateWithoutTime does not copy.
            entity.LastUpdated = value.LastUpdated;
            entity.Phone = value.Phone;
            entity.Comment = value.Comment;
            entity.Address = value.Address;
            entity.IsActive = value.IsActive;
        }
    }
}
