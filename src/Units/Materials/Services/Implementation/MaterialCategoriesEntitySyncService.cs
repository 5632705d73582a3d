/*
 * Keeps stored material categories in step with incoming lists through the data context's
 * repository, either deleting by id or upserting. All three public operations share one
 * single-slot semaphore, so on a given instance they run one at a time. Each upsert loads the
 * stored rows whose ids match the input, overwrites their fields with the input values, updates
 * them, then inserts the input entries that matched nothing. The two upserts differ only in
 * LastUpdated: one copies it onto stored rows, the other keeps stored timestamps and sets new rows
 * to zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using welbeTra.Core.Units.Materials.Entities;
using welbeTra.Core.Units.Materials.Services.Abstractions;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Extensions;

namespace welbeTra.Core.Units.Materials.Services.Implementation
{
	internal class MaterialCategoriesEntitySyncService : IMaterialCategoriesEntitySyncService
	{
		#region Variables

		private readonly IDataContextService _context;
		/// <summary>
		/// A semaphore with a count of 1 works as an async lock. Each public method takes it first
		/// and releases it in its finally block.
		/// </summary>
		private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

		#endregion

		#region Constructors

		public MaterialCategoriesEntitySyncService(IDataContextService context)
		{
			_context = context;
		}

		#endregion

		#region Implementation of IMaterialCategoriesEntitySyncService

		public async Task Delete(List<string> materialCategoriesIds)
		{
			try
			{
				await _blocker.WaitAsync();

				// A null or empty id list deletes nothing, but the lock is still taken and
				// released.
				if (materialCategoriesIds != null && 
				    materialCategoriesIds.Any())
				    await _context.MaterialCategoriesRepository.DeleteAsync(x => materialCategoriesIds.Contains(x.Id));
			}
			finally
			{
				_blocker.Release();
			}
		}

		public async Task<List<MaterialCategoryEntity>> InsertOrUpdate(List<MaterialCategoryEntity> materialCategoryEntities)
		{
			try
			{
				await _blocker.WaitAsync();

				var entities = new List<MaterialCategoryEntity>();

				// A null or empty input returns an empty list without touching the repository.
				if (materialCategoryEntities != null && materialCategoryEntities.Any())
				{
					var materialCategoryIds = materialCategoryEntities.Select(x => x.Id);

					// Ids are split into chunks of at most 999, and each chunk becomes its own
					// GetAll query, run together. For example, 2,000 ids produce three queries
					// with 999, 999 and 2 ids.
					var allDatas = await
					    Task.WhenAll(materialCategoryIds.Batch(999).Select(x => _context.MaterialCategoriesRepository.GetAll(y => x.Contains(y.Id))));
					
                    entities = allDatas.SelectMany(d => d).ToList();

                    if (entities.Any())
					{
                        // Each stored row takes values from the first input entry with the same
                        // id. If there are duplicate input ids, only the first one is applied.
                        foreach (var entity in entities)
                            Update(entity, materialCategoryEntities.FirstOrDefault(x => x.Id == entity.Id));

                        await _context.MaterialCategoriesRepository.UpdateAll(entities);
						// Removing the matched entries leaves only new ones for the insert below.
						// This changes the caller's list.
						materialCategoryEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
					}						
					
					await _context.MaterialCategoriesRepository.InsertAllAsync(materialCategoryEntities).ConfigureAwait(false);
                    // The result holds the updated stored rows first, followed by the inserted
                    // input objects themselves.
                    entities.AddRange(materialCategoryEntities);
				}
					
				return entities;
			}
			finally
			{
				_blocker.Release();
			}
		}

        public async Task<List<MaterialCategoryEntity>> InsertOrUpdateWithoutTime(List<MaterialCategoryEntity> materialCategoryEntities)
        {
            try
            {
                await _blocker.WaitAsync();

                var entities = new List<MaterialCategoryEntity>();

                if (materialCategoryEntities != null && materialCategoryEntities.Any())
                {
                    var materialCategoryIds = materialCategoryEntities.Select(x => x.Id);

                    var allDatas = await
                        Task.WhenAll(materialCategoryIds.Batch(999).Select(x => _context.MaterialCategoriesRepository.GetAll(y => x.Contains(y.Id))));

                    entities = allDatas.SelectMany(d => d).ToList();

                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                            UpdateWithoutTime(entity, materialCategoryEntities.FirstOrDefault(x => x.Id == entity.Id));

                        await _context.MaterialCategoriesRepository.UpdateAll(entities);
                        materialCategoryEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }

                    // Only entries about to be inserted are zeroed. Stored rows keep their
                    // LastUpdated because UpdateWithoutTime does not copy it.
                    ResetUpdatedTime(materialCategoryEntities);

                    await _context.MaterialCategoriesRepository.InsertAllAsync(materialCategoryEntities).ConfigureAwait(false);
                    entities.AddRange(materialCategoryEntities);
                }

                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }

        #endregion

        #region Private Methods

        private void ResetUpdatedTime(List<MaterialCategoryEntity> entities)
        {
            foreach (var entity in entities)
                entity.LastUpdated = 0;
        }

        /// <summary>
        /// Copies every field, including LastUpdated, from the input onto the stored row. A null
        /// input leaves the row unchanged.
        /// </summary>
        private void Update(MaterialCategoryEntity entity, MaterialCategoryEntity value)
        {
            if (value == null)
                return;

            entity.Id = value.Id;
            entity.Name = value.Name;
            entity.Type = value.Type;
            entity.CanEdit = value.CanEdit;
            entity.LastUpdated = value.LastUpdated;
        }

        /// <summary>
        /// Same copy as Update, except LastUpdated, so the stored timestamp survives.
        /// </summary>
        private void UpdateWithoutTime(MaterialCategoryEntity entity, MaterialCategoryEntity value)
        {
            if (value == null)
                return;

            entity.Id = value.Id;
            entity.Name = value.Name;
            entity.Type = value.Type;
            entity.CanEdit = value.CanEdit;            
        }

        #endregion
    }
}
