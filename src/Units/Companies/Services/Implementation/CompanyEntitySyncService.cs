/*
 * Keeps stored company records in step with incoming lists, deleting by id or merging a batch into
 * the repository. Both merge methods look up existing rows by id, copy incoming fields onto them,
 * and update those. They insert whatever has no stored match. One semaphore serialises all three
 * public operations on an instance, so overlapping calls run one after another.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Extensions;
using welbeTra.Core.Units.Companies.Entities;
using welbeTra.Core.Units.Companies.Services.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Companies.Services.Implementation
{
    internal class CompanyEntitySyncService : ICompanyEntitySyncService
    {
        private readonly IDataContextService _context;
        /// <summary>
        /// Initial count 1, so only one Delete, InsertOrUpdate or InsertOrUpdateWithoutTime runs at
        /// a time on this instance.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim _blocker = new System.Threading.SemaphoreSlim(1);

        public CompanyEntitySyncService(IDataContextService context)
        {
            _context = context;
        }

        public async Task Delete(List<string> companyIds)
        {
            await this._blocker.WaitAsync();
            try
            {
                // A null or empty id list makes the call a no-op; the semaphore is still released
                // in finally.
                if (companyIds != null && companyIds.Any())
                {
                    await this._context.CompaniesRepository.DeleteAsync(x => companyIds.Contains(x.Id));
                }
            }
            finally
            {
                this._blocker.Release();
            }
        }

        public async Task<List<CompanyEntity>> InsertOrUpdate(List<CompanyEntity> companyEntities)
        {
            await this._blocker.WaitAsync();
            try
            {
                var result = new List<CompanyEntity>();
                if (companyEntities == null || !companyEntities.Any())
                {
                    return result;
                }

                var companyIds = companyEntities.Select(x => x.Id);
                // Ids are queried in groups from Batch(999), and the lookups run concurrently
                // through Task.WhenAll. The per-group results are then flattened into one list of
                // stored entities.
                var data = await Task.WhenAll(companyIds.Batch(999).Select(x => this._context.CompaniesRepository.GetAll(y => x.Contains(y.Id))));
                result = data.SelectMany(d => d).ToList();

                if (result.Any())
                {
                    // The stored entities, not the incoming ones, are modified and saved. Where
                    // ids repeat in the input, FirstOrDefault makes the first occurrence win.
                    foreach (var entity in result)
                    {
                        this.Update(entity, companyEntities.FirstOrDefault(x => x.Id == entity.Id));
                    }
                    await this._context.CompaniesRepository.UpdateAll(result);
                    // This mutates the caller's list, leaving only entities with no stored match.
                    // Example: input ids A, B, C with only A stored gives a result of the updated
                    // stored A. The caller's list is left as B and C, which are inserted next.
                    companyEntities.RemoveAll(x => result.Any(y => y.Id == x.Id));
                }

                await this._context.CompaniesRepository.InsertAllAsync(companyEntities).ConfigureAwait(false);
                // The returned list holds the updated stored entities first, then the newly
                // inserted ones.
                result.AddRange(companyEntities);
                return result;
            }
            finally
            {
                this._blocker.Release();
            }
        }

        /// <summary>
        /// Zeroes LastUpdated on each entity; the WithoutTime merge uses it for rows being
        /// inserted.
        /// </summary>
        private void ResetUpdatedTime(List<CompanyEntity> entities)
        {
            foreach (var entity in entities)
            {
                entity.LastUpdated = 0;
            }
        }

        /// <summary>
        /// Copies every synced field from value onto entity, including LastUpdated; a null value
        /// leaves entity unchanged.
        /// </summary>
        private void Update(CompanyEntity entity, CompanyEntity value)
        {
            if (value == null)
            {
                return;
            }

            entity.LastUpdated = value.LastUpdated;
            entity.AddressReal = value.AddressReal;
            entity.AddressLaw = value.AddressLaw;
            entity.Code = value.Code;
            entity.Director = value.Director;
            entity.Email = value.Email;
            entity.IsActive = value.IsActive;
            entity.Name = value.Name;
            entity.Phone = value.Phone;
            entity.LastUpdated = value.LastUpdated;
            entity.CalloutServiceCategoryId = value.CalloutServiceCategoryId;
        }

        /// <summary>
        /// Same copy as Update except LastUpdated, so the stored timestamp is kept.
        /// </summary>
        private void UpdateWithoutTime(CompanyEntity entity, CompanyEntity value)
        {
            if (value == null)
            {
                return;
            }
            entity.AddressReal = value.AddressReal;
            entity.AddressLaw = value.AddressLaw;
            entity.Code = value.Code;
            entity.Director = value.Director;
            entity.Email = value.Email;
            entity.IsActive = value.IsActive;
            entity.Name = value.Name;
            entity.Phone = value.Phone;
            entity.CalloutServiceCategoryId = value.CalloutServiceCategoryId;
        }

        /// <summary>
        /// Works like InsertOrUpdate, but keeps LastUpdated on existing rows and zeroes it on new
        /// rows.
        /// </summary>
        public async Task<List<CompanyEntity>> InsertOrUpdateWithoutTime(List<CompanyEntity> companyEntities)
        {
            await this._blocker.WaitAsync();
            try
            {
                var entities = new List<CompanyEntity>();
                if (companyEntities == null || !companyEntities.Any())
                {
                    return entities;
                }

                var companyIds = companyEntities.Select(x => x.Id);
                var data = await Task.WhenAll(companyIds.Batch(999).Select(x => this._context.CompaniesRepository.GetAll(y => x.Contains(y.Id))));
                entities = data.SelectMany(d => d).ToList();

                if (entities.Any())
                {
                    foreach (var entity in entities)
                    {
                        this.UpdateWithoutTime(entity, companyEntities.FirstOrDefault(x => x.Id == entity.Id));
                    }

                    await this._context.CompaniesRepository.UpdateAll(entities);
                    companyEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                }
                // Runs after the matched entities are removed, so only entities about to be
                // inserted get LastUpdated set to 0.
                this.ResetUpdatedTime(companyEntities);

                await this._context.CompaniesRepository.InsertAllAsync(companyEntities).ConfigureAwait(false);
                entities.AddRange(companyEntities);
                return entities;
            }
            finally
            {
                this._blocker.Release();
            }
        }
    }
}
