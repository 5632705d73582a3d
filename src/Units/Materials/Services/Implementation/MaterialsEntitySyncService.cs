/*
 * Keeps stored material records in line with incoming lists, serialising every public operation on
 * one instance through a single-slot semaphore so a delete and an upsert never overlap. Both
 * upsert methods load the rows whose ids already exist, copy the incoming fields onto them and
 * save them. They then remove those ids from the caller's list, insert what remains and return the
 * updated rows followed by the inserted ones. The variant without time keeps each stored row's
 * LastUpdated and writes new rows with LastUpdated set to 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Units.Materials.Services.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Materials.Entities;
using System.Threading;
using welbeTra.Core.Common.Database.Extensions;
using System.Linq.Expressions;

namespace welbeTra.Core.Units.Materials.Services.Implementation
{
    class MaterialsEntitySyncService : IMaterialsEntitySyncService
    {
        private readonly IDataContextService _context;
        /// <summary>
        /// Starts with one slot, so a second call on the same instance waits until the first
        /// releases in its finally block, even when the first throws.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);
        public MaterialsEntitySyncService(IDataContextService context)
        {
            _context = context;
        }

        public async Task Delete(List<string> materialIds)
        {
            await _blocker.WaitAsync();
            try
            {
                // A null or empty id list returns without touching the repository.
                if (materialIds != null && materialIds.Any())
                {
                    await _context.MaterialsRepository.DeleteAsync(x => materialIds.Contains(x.Id));
                }
            }
            finally
            {
                _blocker.Release();
            }
        }

        public async Task<List<MaterialEntity>> InsertOrUpdate(List<MaterialEntity> materialEntities)
        {
            await _blocker.WaitAsync();

            try
            {
                var entities = new List<MaterialEntity>();

                if (materialEntities != null && materialEntities.Any())
                {
                    var entryIds = materialEntities.Select(x => x.Id);
                    // Ids are grouped by up to 999 per query, and the groups are fetched
                    // concurrently; 2500 ids give three queries of 999, 999 and 502.
                    var d = await Task.WhenAll(entryIds.Batch(999).Select(x => _context.MaterialsRepository.GetAll(y => x.Contains(y.Id))));

                    entities = d.SelectMany(d => d).ToList();
                    
                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                        {
                            // When the input repeats an id, FirstOrDefault takes the first entry
                            // with that id, so later duplicates are ignored for the update.
                            Update(entity, materialEntities.FirstOrDefault(x => x.Id == entity.Id));
                        }

                        await _context.MaterialsRepository.UpdateAll(entities);

                        // Mutates the caller's list: every entry whose id was found, duplicates
                        // included, is removed, leaving only new records to insert.
                        materialEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }

                    await _context.MaterialsRepository.InsertAllAsync(materialEntities).ConfigureAwait(false);


                    // The result lists updated stored rows first, then inserted ones, not in input
                    // order.
                    entities.AddRange(materialEntities);
                }


                // Null or empty input yields an empty list, not null.
                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }

        public async Task<List<MaterialEntity>> InsertOrUpdateWithoutTime(List<MaterialEntity> materialEntities)
        {
            await _blocker.WaitAsync();
            try
            {
                var entities = new List<MaterialEntity>();

                if (materialEntities != null && materialEntities.Any())
                {
                    var entryIds = materialEntities.Select(x => x.Id);
                    var d = await Task.WhenAll(entryIds.Batch(999).Select(x => _context.MaterialsRepository.GetAll(y => x.Contains(y.Id))));

                    entities = d.SelectMany(d => d).ToList();

                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                        {
                            UpdateWithoutTime(entity, materialEntities.FirstOrDefault(x => x.Id == entity.Id));
                        }

                        await _context.MaterialsRepository.UpdateAll(entities);

                        materialEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }

                    // Only the new records are reset, because UpdateWithoutTime never copies
                    // LastUpdated onto existing rows.
                    ResetUpdatedTime(materialEntities);
                    await _context.MaterialsRepository.InsertAllAsync(materialEntities).ConfigureAwait(false);


                    entities.AddRange(materialEntities);
                }


                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }

        /// <summary>
        /// Changes the passed objects in place, so the caller's instances also end with LastUpdated
        /// 0.
        /// </summary>
        void ResetUpdatedTime(List<MaterialEntity> entities)
        {
            foreach (var entity in entities)
            {
                entity.LastUpdated = 0;
            }
        }
        /// <summary>
        /// Copies the same fields as Update except LastUpdated, and does nothing when no incoming
        /// match was found.
        /// </summary>
        void UpdateWithoutTime(MaterialEntity entity, MaterialEntity value)
        {
            if (value == null)
                return;

            entity.Name = value.Name;
            entity.CategoryId = value.CategoryId;
            entity.Color = value.Color;
            entity.ExtId = value.ExtId;
            entity.Code = value.Code;
            entity.Description = value.Description;
            entity.IsActive = value.IsActive;
        }
        /// <summary>
        /// Overwrites the stored entity's LastUpdated, Name, CategoryId, Color, ExtId, Code,
        /// Description and IsActive with the incoming values; the Id is left unchanged.
        /// </summary>
        void Update(MaterialEntity entity, MaterialEntity value)
        {
            if (value == null)
                return;

            entity.LastUpdated = value.LastUpdated;
            entity.Name = value.Name;
            entity.CategoryId = value.CategoryId;
            entity.Color = value.Color;
            entity.ExtId = value.ExtId;
            entity.Code = value.Code;
            entity.Description = value.Description;
            entity.IsActive = value.IsActive;
        }
    }
}
