/*
 * Saves address entities to the local store as an upsert and deletes them by id. A one-slot
 * semaphore makes each Delete or InsertOrUpdate call wait until the previous one has finished.
 * InsertOrUpdate loads the stored rows whose ids appear in the input and copies the incoming
 * values onto them before saving them. It then inserts the remaining entities as new rows.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Extensions;
using welbeTra.Core.Units.Addresses.Entities;
using welbeTra.Core.Units.Addresses.Services.Abstractions;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Addresses.Services.Implementations
{
    internal class AddressEntitySyncService : IAddressEntitySyncService
    {
        private readonly IDataContextService _dataContext;
        /// <summary>
        /// The initial count is 1, so only one Delete or InsertOrUpdate body runs at a time on this
        /// instance. Both methods release the slot in finally, even when an exception is thrown.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        public AddressEntitySyncService(IDataContextService dataContext)
        {
            _dataContext = dataContext;
        }

        public async Task Delete(List<string> addressIds)
        {
            await _blocker.WaitAsync();
            try
            {
                // A null or empty list skips the repository call but still takes and releases the
                // semaphore.
                if (addressIds != null && addressIds.Any())
                {
                    await _dataContext.AddressRepository.DeleteAsync(x => addressIds.Contains(x.Id));
                }
            }
            finally
            {
                _blocker.Release();
            }
        }

        public async Task<List<AddressEntity>> InsertOrUpdate(List<AddressEntity> addressEntities)
        {
            await _blocker.WaitAsync();
            try
            {
                var entities = new List<AddressEntity>();
                if (addressEntities != null && addressEntities.Any())
                {
                    // The ids are grouped by Batch(999), and each group is loaded with its own
                    // GetAll query. All the queries are awaited together, and their results are
                    // flattened below.
                    var data = await Task.WhenAll(addressEntities
                        .Select(x => x.Id)
                        .Batch(999)
                        .Select(x => _dataContext.AddressRepository.GetAll(y => x.Contains(y.Id))));

                    entities = data.SelectMany(d => d).ToList();

                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                        {
                            Update(entity, addressEntities.FirstOrDefault(x => x.Id == entity.Id));
                        }
                        await _dataContext.AddressRepository.UpdateAll(entities);

                        // Removes matched items from the caller's own list, so afterwards that
                        // list holds only the entities about to be inserted. If several inputs
                        // share a stored id, all of them are removed, but only the first one
                        // supplied the update values.
                        addressEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                    }

                    await _dataContext.AddressRepository.InsertAllAsync(addressEntities).ConfigureAwait(false);
                    entities.AddRange(addressEntities);
                }
                // Holds the updated stored entities followed by the inserted ones. The list is
                // empty for null or empty input.
                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }

        /// <summary>
        /// Copies the descriptive and coordinate fields but leaves Id as it is. A null value leaves
        /// the stored entity unchanged.
        /// </summary>
        private void Update(AddressEntity entity, AddressEntity value)
        {
            if (value == null)
                return;

            entity.BuildingName = value.BuildingName;
            entity.BuildingNumber = value.BuildingNumber;
            entity.Comment = value.Comment;
            entity.Description = value.Description;
            entity.Latitude = value.Latitude;
            entity.Longitude = value.Longitude;
        }
    }
}
