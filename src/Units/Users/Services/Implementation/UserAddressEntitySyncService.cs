/*
 * Keeps stored user address records in step with incoming lists, either deleting every address of
 * given users or upserting addresses by their record id through the data context's address
 * repository. Both public operations wait on one shared semaphore, so on a single instance a
 * delete and an upsert never overlap and each call waits its turn. An upsert looks up existing
 * records in batches, copies new values onto them, saves them as updates and inserts whatever was
 * not found.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Extensions;
using welbeTra.Core.Units.Users.Entities;
using welbeTra.Core.Units.Users.Services.Abstractions;

namespace welbeTra.Core.Units.Users.Services.Implementation
{
    internal class UserAddressEntitySyncService : IUserAddressEntitySyncService
    {
        private readonly IDataContextService _context;
        
        /// <summary>
        /// An initial count of 1 admits one caller at a time. Each method releases it in a finally
        /// block, so a failing repository call does not leave later callers blocked.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        public UserAddressEntitySyncService(IDataContextService context)
        {
            _context = context;
        }
        
        public async Task Delete(List<string> userIds)
        {
            await _blocker.WaitAsync();

            try
            {
                // A null or empty list does nothing, so no delete is ever issued with an empty id
                // filter.
                if (userIds != null && userIds.Any())
                {
                    await _context.UserAddressesRepository.DeleteAsync(x => userIds.Contains(x.UserId));
                }
            }
            finally
            {
                _blocker.Release();
            }
        }
        
        public async Task<List<UserAddressEntity>> InsertOrUpdate(List<UserAddressEntity> userAddresses)
        {
            await _blocker.WaitAsync();

            try
            {
                var entities = new List<UserAddressEntity>();
            
                if (userAddresses != null && userAddresses.Any())
                {
                    // Ids are split into groups of at most 999 and the lookups run concurrently;
                    // for example, 2500 addresses give three queries of 999, 999 and 502 ids.
                    var existingIds = await Task.WhenAll(userAddresses.Select(x => x.Id).Batch(999)
                        .Select(x => _context.UserAddressesRepository.GetAll(y => x.Contains(y.Id))));
                    
                    entities = existingIds.SelectMany(d => d).ToList();

                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                        {
                            Update(entity, userAddresses.FirstOrDefault(x => x.Id == entity.Id));
                        }
                        
                        await _context.UserAddressesRepository.UpdateAll(entities);

                        // This changes the caller's list: the ids that were just updated are
                        // dropped, so only unmatched addresses are inserted below.
                        userAddresses.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }
                    
                    await _context.UserAddressesRepository.InsertAllAsync(userAddresses).ConfigureAwait(false);
                    
                    // The result lists the updated stored records first, then the newly inserted
                    // input objects.
                    entities.AddRange(userAddresses);
                }
                
                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }

        /// <summary>
        /// Only Lat, Lon and Description are copied; every other field of the stored record keeps
        /// its current value.
        /// </summary>
        private void Update(UserAddressEntity entity, UserAddressEntity value)
        {
            if (value == null) return;
            
            entity.Lat = value.Lat;
            entity.Lon = value.Lon;
            entity.Description = value.Description;
        }
    }
}
