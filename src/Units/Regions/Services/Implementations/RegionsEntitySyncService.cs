/*
 * Syncs region entities into the repository exposed by IDataContextService. Delete, InsertOrUpdate
 * and InsertOrUpdateWithoutTime each hold one shared semaphore for their whole run, so these
 * writes never overlap on one instance. Each upsert loads the stored rows whose ids match the
 * input, copies the incoming fields onto them and updates them. It then inserts the remaining
 * input entities and returns stored plus inserted entities. The WithoutTime variant keeps each
 * stored row's LastUpdated and inserts new rows with LastUpdated set to 0.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Extensions;
using welbeTra.Core.Units.Regions.Entities;
using welbeTra.Core.Units.Regions.Services.Abstractions;

namespace welbeTra.Core.Units.Regions.Services.Implementations
{

    internal class RegionsEntitySyncService : IRegionsEntitySyncService
    {

        private readonly IDataContextService _context;

        /// <summary>
        /// Initial count 1 makes this an async mutex. It is not reentrant, so one public method
        /// awaiting another would wait forever.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        public RegionsEntitySyncService(IDataContextService context)
        {

            _context = context;

        }

        public async Task Delete(List<string> regionIds)
        {
            await _blocker.WaitAsync();

            try
            {
                // A null or empty list returns without calling the repository.
                if (regionIds != null && regionIds.Any())
                {
                    await _context.RegionsRepository.DeleteAsync(x => regionIds.Contains(x.Id));
                }
            }
            finally
            {
                _blocker.Release();
            }
        }

        public async Task<List<RegionEntity>> InsertOrUpdate(List<RegionEntity> regionEntities)
        {
            await _blocker.WaitAsync();

            try
            {
                var entities = new List<RegionEntity>();

                if (regionEntities != null && regionEntities.Any())
                {
                    var regionIds = regionEntities.Select(x => x.Id);

                    // Ids are split into chunks of at most 999, each queried concurrently; for
                    // example, 2500 ids give three queries of 999, 999 and 502.
                    var data = await Task.WhenAll(regionIds.Batch(999).Select(x => _context.RegionsRepository.GetAll(y => x.Contains(y.Id))));

                    entities = data.SelectMany(d => d).ToList();

                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                        {
                            // Only the first incoming entity with a matching id is copied onto the
                            // stored row.
                            Update(entity, regionEntities.FirstOrDefault(x => x.Id == entity.Id));
                        }

                        await _context.RegionsRepository.UpdateAll(entities);

                        // Removing every input entity whose id already exists leaves only new ones
                        // to insert. This mutates the caller's list.
                        regionEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }

                    await _context.RegionsRepository.InsertAllAsync(regionEntities).ConfigureAwait(false);

                    // The result lists updated stored entities first, then the caller's newly
                    // inserted objects. It is empty when the input is null or empty.
                    entities.AddRange(regionEntities);
                }

                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }

        public async Task<List<RegionEntity>> InsertOrUpdateWithoutTime(List<RegionEntity> regionEntities)
        {
            await _blocker.WaitAsync();

            try
            {
                var entities = new List<RegionEntity>();

                if (regionEntities != null && regionEntities.Any())
                {
                    var regionIds = regionEntities.Select(x => x.Id);

                    var data = await Task.WhenAll(regionIds.Batch(999).Select(x => _context.RegionsRepository.GetAll(y => x.Contains(y.Id))));

                    entities = data.SelectMany(d => d).ToList();

                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                        {
                            // Stored LastUpdated is left untouched here, unlike Update.
                            UpdateWithoutTime(entity, regionEntities.FirstOrDefault(x => x.Id == entity.Id));
                        }

                        await _context.RegionsRepository.UpdateAll(entities);

                        regionEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }

                    // Only new rows are zeroed; existing rows were already written with their
                    // stored time.
                    ResetUpdatedTime(regionEntities);

                    await _context.RegionsRepository.InsertAllAsync(regionEntities).ConfigureAwait(false);

                    entities.AddRange(regionEntities);
                }

                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }

        private void ResetUpdatedTime(List<RegionEntity> entities)
        {
            foreach (var entity in entities)
            {
                entity.LastUpdated = 0;
            }
        }

        private void UpdateWithoutTime(
            RegionEntity entity,
            RegionEntity value)
        {
            // With no matching value the stored entity stays unchanged but is still passed to
            // UpdateAll.
            if (value == null) return;

            entity.Lat = value.Lat;
            entity.Lon = value.Lon;
            entity.NameEn = value.NameEn;
            entity.NameRu = value.NameRu;
            entity.NameUa = value.NameUa;
            entity.Zoom = value.Zoom;
            entity.IsActive = value.IsActive;
        }

        private void Update(
            RegionEntity entity,
            RegionEntity value)
        {
            if (value == null) return;

            // LastUpdated is copied along with the other fields, so stored rows take the incoming
            // time.
            entity.LastUpdated = value.LastUpdated;
            entity.Lat = value.Lat;
            entity.Lon = value.Lon;
            entity.NameEn = value.NameEn;
            entity.NameRu = value.NameRu;
            entity.NameUa = value.NameUa;
            entity.Zoom = value.Zoom;
            entity.IsActive = value.IsActive;
        }
    }
}
