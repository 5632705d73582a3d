/*
 * Keeps stored service components in step with incoming lists. Delete removes every component
 * whose ServiceId is in the given list, and InsertOrUpdate upserts by Id. InsertOrUpdate loads the
 * stored rows matching the incoming Ids, copies ServiceId and ComponentId onto them and saves
 * them, then inserts the rest. Both methods use the repository on the injected data context and do
 * nothing for a null or empty list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Extensions;
using welbeTra.Core.Units.Services.Entities;
using welbeTra.Core.Units.Services.Services.Abstractions;

namespace welbeTra.Core.Units.Services.Services.Implementations
{
    internal class ServiceComponentEntitySyncService : IServiceComponentEntitySyncService
    {
        private readonly IDataContextService _dataContext;


        public ServiceComponentEntitySyncService(IDataContextService dataContext)
        {
            _dataContext = dataContext;
        }

        public async Task Delete(List<string> serviceIds)
        {
            if (serviceIds != null && serviceIds.Any())
            {
                await _dataContext.ServiceComponentRepository.DeleteAsync(x => serviceIds.Contains(x.ServiceId));
            }
        }
        
        public async Task<List<ServiceComponentEntity>> InsertOrUpdate(List<ServiceComponentEntity> serviceComponentEntities)
        {
            var entities = new List<ServiceComponentEntity>();

            if (serviceComponentEntities != null && serviceComponentEntities.Any())
            {
                var newIds = serviceComponentEntities.Select(x => x.Id);

                // Ids are split into chunks by Batch(999), and each chunk is sent as its own
                // GetAll call; the calls run concurrently and the next line flattens their
                // results.
                var datas =await Task.WhenAll(newIds.Batch(999).Select(async x => await _dataContext.ServiceComponentRepository.GetAll(y => x.Contains(y.Id))));

                entities = datas.SelectMany(d => d).ToList();

                if (entities.Any())
                {
                    foreach (var entity in entities)
                    {
                        Update(entity, serviceComponentEntities.FirstOrDefault(x => x.Id == entity.Id));
                    }

                    await _dataContext.ServiceComponentRepository.UpdateAll(entities);

                    // Removes the matched rows from the caller's own list, so afterwards that list
                    // holds only the entities about to be inserted; every entry sharing an Id with
                    // a stored row is removed, duplicates included.
                    serviceComponentEntities.RemoveAll(x => entities.Any(y => y.Id == x.Id));
                }


                await _dataContext.ServiceComponentRepository.InsertAllAsync(serviceComponentEntities).ConfigureAwait(false);

                // The result lists the updated stored rows first, then the inserted ones.
                entities.AddRange(serviceComponentEntities);
            }

            return entities;
        }
        private void Update(ServiceComponentEntity entity, ServiceComponentEntity value)
        {
            // A stored row with no matching input is left as it is.
            if (value == null) return;

            entity.ServiceId = value.ServiceId;
            entity.ComponentId = value.ComponentId;
        }
    }
}
