/*
 * Keeps the stored cities in step with incoming city lists. Delete removes rows by id. The two
 * upsert methods load the rows that already exist, copy the incoming fields onto them and update
 * them, then insert the rest. Every public method first takes the same one-slot semaphore, so
 * calls on one instance run one at a time. The upsert paths differ only in LastUpdated: one copies
 * it onto existing rows, while the other keeps the stored value and sets it to 0 on new rows.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Extensions;
using welbeTra.Core.Units.Cities.Entities;
using welbeTra.Core.Units.Cities.Services.Abstractions;

namespace welbeTra.Core.Units.Cities.Services.Implementations
{
    internal class CitiesEntitySyncService : ICitiesEntitySyncService
    {
        private readonly IDataContextService _context;
        /// <summary>
        /// An initial count of 1 makes this a mutual-exclusion lock. Each method releases it in
        /// finally, so a failing repository call does not leave later callers waiting.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        public CitiesEntitySyncService(IDataContextService context)
        {
            _context = context;
        }
        public async Task Delete(List<string> cityIds)
        {
            await _blocker.WaitAsync();
            try
            {
                // A null or empty list skips the repository call entirely.
                if (cityIds != null && cityIds.Any())
                    await _context.CitiesRepository.DeleteAsync(x => cityIds.Contains(x.Id));
            }
            finally
            {
                _blocker.Release();
            }
           
        }
        public async Task<List<CityEntity>> InsertOrUpdate(List<CityEntity> cityEntities)
        {
            await _blocker.WaitAsync();
            try
            {
                var entities = new List<CityEntity>();
                if (cityEntities != null && cityEntities.Any())
                {
                    // Ids are split into groups by Batch(999), and each group is queried
                    // concurrently through Task.WhenAll. The results are flattened on the next
                    // line into the rows that already exist.
                    var temp = await Task.WhenAll(cityEntities.Select(x => x.Id)
                        .Batch(999)
                        .Select(x => _context.CitiesRepository.GetAll(y => x.Contains(y.Id)))).ConfigureAwait(false);
                    entities = temp.SelectMany(d => d).ToList();
                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                            Update(entity, cityEntities.FirstOrDefault(x => x.Id == entity.Id));
                        await _context.CitiesRepository.UpdateAll(entities);
                        // This mutates the caller's list, which afterwards holds only entities
                        // with no stored row; those are inserted next. For example, with input ids
                        // A, B, C where only A is stored, A is updated, B and C are inserted, and
                        // the result is A, B, C.
                        cityEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }

                    await _context.CitiesRepository.InsertAllAsync(cityEntities).ConfigureAwait(false);
                    entities.AddRange(cityEntities);
                }
                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }

        public async Task<List<CityEntity>> InsertOrUpdateWithoutTime(List<CityEntity> cityEntities)
        {
            await _blocker.WaitAsync();
            try
            {
                var entities = new List<CityEntity>();
                if (cityEntities != null && cityEntities.Any())
                {
                    var temp = await Task.WhenAll(cityEntities.Select(x => x.Id)
                        .Batch(999)
                        .Select(x => _context.CitiesRepository.GetAll(y => x.Contains(y.Id)))).ConfigureAwait(false);
                    entities = temp.SelectMany(d => d).ToList();
                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                            UpdateWithoutTime(entity, cityEntities.FirstOrDefault(x => x.Id == entity.Id));
                        await _context.CitiesRepository.UpdateAll(entities);
                        cityEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }

                    // Only newly inserted rows get LastUpdated set to 0. Updated rows keep their
                    // stored value because UpdateWithoutTime does not touch it.
                    ResetUpdatedTime(cityEntities);
                    await _context.CitiesRepository.InsertAllAsync(cityEntities).ConfigureAwait(false);
                    entities.AddRange(cityEntities);
                }
                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }

        private void ResetUpdatedTime(List<CityEntity> cities)
        {
            foreach (var city in cities)
            {
                city.LastUpdated = 0;
            }
        }


        private void UpdateWithoutTime(CityEntity entity, CityEntity value)
        {
            // A null value leaves the entity unchanged, but the caller still passes it to
            // UpdateAll.
            if (value == null)
            {
                return;
            }

            entity.Lat = value.Lat;
            entity.Lon = value.Lon;
            entity.NameEn = value.NameEn;
            entity.NameRu = value.NameRu;
            entity.NameUa = value.NameUa;
            entity.RegionId = value.RegionId;
            entity.Zoom = value.Zoom;
            entity.IsActive = value.IsActive;
        }

        /// <summary>
        /// Same copy as UpdateWithoutTime plus LastUpdated, so the stored timestamp is overwritten
        /// by the incoming one.
        /// </summary>
        private void Update(CityEntity entity, CityEntity value)
        {
            if (value == null)
            {
                return;
            }

            entity.LastUpdated = value.LastUpdated;
            entity.Lat = value.Lat;
            entity.Lon = value.Lon;
            entity.NameEn = value.NameEn;
            entity.NameRu = value.NameRu;
            entity.NameUa = value.NameUa;
            entity.RegionId = value.RegionId;
            entity.Zoom = value.Zoom;
            entity.IsActive = value.IsActive;
        }
    }
}
