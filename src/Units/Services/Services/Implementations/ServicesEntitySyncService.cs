/*
 * Keeps the services repository in step with incoming service entities, matched by Id. Delete and
 * both upsert methods share one SemaphoreSlim with a count of one, so on one instance they run one
 * at a time. Each upsert finds the stored rows in batches, copies incoming fields onto them and
 * updates them, then inserts only the entities that had no stored row. InsertOrUpdateWithoutTime
 * also sets LastUpdated to zero on those new entities before inserting them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Extensions;
using welbeTra.Core.Units.Services.Entities;
using welbeTra.Core.Units.Services.Services.Abstractions;

namespace welbeTra.Core.Units.Services.Services.Implementations
{
    internal class ServicesEntitySyncService : IServicesEntitySyncService
    {
        private readonly IDataContextService _context;
        /// <summary>
        /// An initial count of one makes this a per-instance mutual-exclusion lock; every method
        /// releases it in finally, so a repository exception doesn't leave later calls waiting.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        public ServicesEntitySyncService(IDataContextService context)
        {
            this._context = context;
        }

        public async Task Delete(List<string> serviceIds)
        {
            await this._blocker.WaitAsync();
            try
            {
                // A null or empty list returns without a repository call.
                if (serviceIds != null && serviceIds.Any())
                {
                    await this._context.ServicesRepository.DeleteAsync(x => serviceIds.Contains(x.Id));
                }
            }
            finally
            {
                this._blocker.Release();
            }
        }

        public async Task<List<ServiceEntity>> InsertOrUpdate(List<ServiceEntity> serviceEntities)
        {
            await this._blocker.WaitAsync();
            try
            {
                var entities = new List<ServiceEntity>();
                if (serviceEntities != null && serviceEntities.Any())
                {
                    var ids = serviceEntities.Select(x => x.Id);
                    // Ids are split into chunks of at most 999 and the chunks are queried
                    // concurrently; for example, 2500 ids give three queries of 999, 999 and 502
                    // ids, whose results the next line flattens into one list.
                    var data = await Task.WhenAll(ids.Batch(999).Select(x => this._context.ServicesRepository.GetAll(y => x.Contains(y.Id))));
                    entities = data.SelectMany(d => d).ToList();
                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                        {
                            // If the incoming list has duplicate Ids, only the first match is
                            // copied onto the stored entity.
                            Update(entity, serviceEntities.FirstOrDefault(x => x.Id == entity.Id));
                        }
                        await this._context.ServicesRepository.UpdateAll(entities);
                        // This mutates the caller's list: afterwards it holds only entities with
                        // no stored row, so the insert below adds just those.
                        serviceEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }

                    await this._context.ServicesRepository.InsertAllAsync(serviceEntities).ConfigureAwait(false);
                    // The result lists the updated stored entities first, then the caller's newly
                    // inserted objects.
                    entities.AddRange(serviceEntities);
                }

                return entities;
            }
            finally
            {
                this._blocker.Release();
            }
        }

        public async Task<List<ServiceEntity>> InsertOrUpdateWithoutTime(List<ServiceEntity> serviceEntities)
        {
            await this._blocker.WaitAsync();
            try
            {
                var entities = new List<ServiceEntity>();
                if (serviceEntities != null && serviceEntities.Any())
                {
                    var ids = serviceEntities.Select(x => x.Id);
                    var data = await Task.WhenAll(ids.Batch(999).Select(x => this._context.ServicesRepository.GetAll(y => x.Contains(y.Id))));
                    entities = data.SelectMany(d => d).ToList();
                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                        {
                            UpdateWithoutTime(entity, serviceEntities.FirstOrDefault(x => x.Id == entity.Id));
                        }
                        await this._context.ServicesRepository.UpdateAll(entities);
                        serviceEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }

                    // Only new entities get LastUpdated reset to zero, and it is set on the
                    // caller's own objects; updated entities keep the incoming value copied by
                    // UpdateWithoutTime.
                    this.ResetUpdatedTime(serviceEntities);

                    await this._context.ServicesRepository.InsertAllAsync(serviceEntities).ConfigureAwait(false);
                    entities.AddRange(serviceEntities);
                }

                return entities;
            }
            finally
            {
                this._blocker.Release();
            }
        }

        private void ResetUpdatedTime(List<ServiceEntity> entities)
        {
            foreach (var entity in entities)
            {
                entity.LastUpdated = 0;
            }
        }

        /// <summary>
        /// Copies the incoming values onto the stored entity in place; a null value, meaning no
        /// incoming match, leaves the entity unchanged.
        /// </summary>
        private static void UpdateWithoutTime(ServiceEntity entity, ServiceEntity value)
        {
            if (value == null)
                return;

            entity.Id = value.Id;
            
            entity.Code = value.Code;
            entity.Name = value.Name;
            entity.Remark = value.Remark;
            entity.Questions = value.Questions;
            entity.IsDiscountAllowed = value.IsDiscountAllowed;

            entity.CategoryId = value.CategoryId;
            entity.ExtId = value.ExtId;
            entity.DefaultPrice = value.DefaultPrice;
            entity.LastUpdated = value.LastUpdated;
            entity.IsActive = value.IsActive;
            entity.Plu = value.Plu;
        }

        /// <summary>
        /// Copies the same fields as UpdateWithoutTime, so the two upserts differ only in how they
        /// prepare new entities before inserting them.
        /// </summary>
        private static void Update(ServiceEntity entity, ServiceEntity value)
        {
            if (value == null)
                return;
            entity.Id = value.Id;
            entity.LastUpdated = value.LastUpdated;
            entity.Code = value.Code;
            entity.Name = value.Name;
            entity.Remark = value.Remark;
            entity.Questions = value.Questions;

            entity.CategoryId = value.CategoryId; 
            entity.IsDiscountAllowed = value.IsDiscountAllowed;
            entity.ExtId = value.ExtId;
            entity.DefaultPrice = value.DefaultPrice;
            entity.LastUpdated = value.LastUpdated;
            entity.IsActive = value.IsActive;
            entity.Plu = value.Plu;
        }
    }
}
