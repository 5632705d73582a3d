/*
 * Syncs service category records in the data context's repository with incoming lists. Delete
 * removes stored categories by id. The two upsert methods load stored rows whose ids match the
 * incoming entries, copy the incoming fields onto them and update them. They then insert the
 * incoming entries that had no stored match and return both groups together. The WithoutTime
 * variant keeps the stored LastUpdated on updates and sets it to 0 on inserts. All three public
 * methods share one semaphore, so calls on the same instance run one at a time.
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
	internal class ServiceCategoriesEntitySyncService : IServiceCategoriesEntitySyncService
	{
		private readonly IDataContextService _context;
		/// <summary>
		/// With a count of 1, one public method body runs at a time; each method releases it in
		/// finally, so an exception from the repository does not leave later calls waiting.
		/// </summary>
		private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

		public ServiceCategoriesEntitySyncService(IDataContextService context)
        {
	        _context = context;
        }
		
		public async Task Delete(List<string> serviceCategoriesIds)
		{
			await _blocker.WaitAsync();

			try
			{
				// Null or empty input returns without touching the repository.
				if (serviceCategoriesIds != null && serviceCategoriesIds.Any())
				{
					await _context.ServiceCategoriesRepository.DeleteAsync(x => serviceCategoriesIds.Contains(x.Id));
				}
			}
			finally
			{
				_blocker.Release();
			}
		}

		public async Task<List<ServiceCategoryEntity>> InsertOrUpdate(List<ServiceCategoryEntity> serviceCategoriesEntities)
		{
			await _blocker.WaitAsync();

			try
			{
				var entities = new List<ServiceCategoryEntity>();
				
				if (serviceCategoriesEntities != null && serviceCategoriesEntities.Any())
				{
					var ids = serviceCategoriesEntities.Select(x => x.Id);

					entities = await _context.ServiceCategoriesRepository.GetAll(x => ids.Contains(x.Id))
													      .ConfigureAwait(false);
					
					if (entities.Any())
					{
						foreach (var entity in entities)
						{
							Update(entity, serviceCategoriesEntities.FirstOrDefault(x => x.Id == entity.Id));	
						}
						
						await _context.ServiceCategoriesRepository.UpdateAll(entities);
						
						// This changes the caller's list so it keeps only entries with no stored
						// match. For example, with input A, B where A is stored: A's stored object
						// is updated, the list keeps B, B is inserted, and the result is [stored
						// A, B].
						serviceCategoriesEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
					}
				
					await _context.ServiceCategoriesRepository.InsertAllAsync(serviceCategoriesEntities).ConfigureAwait(false);
					
					entities.AddRange(serviceCategoriesEntities);
				}
				
				return entities;
			}
			finally
			{
				_blocker.Release();
			}
		}

		public async Task<List<ServiceCategoryEntity>> InsertOrUpdateWithoutTime(List<ServiceCategoryEntity> serviceCategoriesEntities)
		{
			await _blocker.WaitAsync();

			try
			{
				var entities = new List<ServiceCategoryEntity>();
				
				if (serviceCategoriesEntities != null && serviceCategoriesEntities.Any())
				{
					var ids = serviceCategoriesEntities.Select(x => x.Id);

					entities = await _context.ServiceCategoriesRepository.GetAll(x => ids.Contains(x.Id))
													      .ConfigureAwait(false);
					
					if (entities.Any())
					{
						foreach (var entity in entities)
						{
							UpdateWithoutTime(entity, serviceCategoriesEntities.FirstOrDefault(x => x.Id == entity.Id));	
						}
						
						await _context.ServiceCategoriesRepository.UpdateAll(entities);
						
						serviceCategoriesEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
					}
					
					// Only new entries are set to 0; matched ones keep their stored LastUpdated
					// because UpdateWithoutTime does not copy it.
					ResetUpdatedTime(serviceCategoriesEntities);
					await _context.ServiceCategoriesRepository.InsertAllAsync(serviceCategoriesEntities).ConfigureAwait(false);
					
					entities.AddRange(serviceCategoriesEntities);
				}
				
				return entities;
			}
			finally
			{
				_blocker.Release();
			}
		}
		
		private void ResetUpdatedTime(List<ServiceCategoryEntity> entities)
		{
			foreach (var entity in entities)
			{
				entity.LastUpdated = 0;
			}
		}

		private static void Update(ServiceCategoryEntity entity, ServiceCategoryEntity value)
		{
			// A stored entity with no incoming match is left unchanged.
			if (value == null)
				return;

			entity.Id = value.Id;
			entity.Name = value.Name;
			entity.Type = value.Type;
			entity.CanEdit = value.CanEdit;
			entity.LastUpdated = value.LastUpdated;
		}
		
		private static void UpdateWithoutTime(ServiceCategoryEntity entity, ServiceCategoryEntity value)
		{
			if (value == null)
				return;

			entity.Id = value.Id;
			entity.Name = value.Name;
			entity.Type = value.Type;
			entity.CanEdit = value.CanEdit;
		}
	}
}
