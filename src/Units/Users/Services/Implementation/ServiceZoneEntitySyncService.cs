/*
 * Keeps stored service zone records in step with incoming ones, matched by user id. Delete removes
 * the zones of the given users. InsertOrUpdate updates stored rows whose user id appears in the
 * input and inserts the rest. Both public methods wait on one shared semaphore, so on the same
 * instance they never run at the same time.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Extensions;
using welbeTra.Core.Units.Users.Entities;
using welbeTra.Core.Units.Users.Services.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Users.Services.Implementation
{
    internal class ServiceZoneEntitySyncService : IServiceZoneEntitySyncService
    {
        private readonly IDataContextService _context;
        /// <summary>
        /// With a count of one this works as a lock for both public methods. It is released in
        /// finally, so a failing repository call does not block later callers.
        /// </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);
        public ServiceZoneEntitySyncService(IDataContextService context)
        {
            _context = context;
        }

        public async Task Delete(List<string> userIds)
        {
            await _blocker.WaitAsync();
            try
            {
                // A null or empty list skips the repository call.
                if (userIds?.Any() ?? false)
                    await _context.ServiceZonesRepository.DeleteAsync(x => userIds.Contains(x.UserId));
            }
            finally
            {
                _blocker.Release();
            }
        }

        public async Task<List<ServiceZoneEntity>> InsertOrUpdate(List<ServiceZoneEntity> serviceZones)
        {
            await _blocker.WaitAsync();
            try
            {
                var entities = new List<ServiceZoneEntity>();

                if (serviceZones?.Any() ?? false)
                {
                    var userIds = serviceZones.Select(x => x.UserId);
                    // User ids go through Batch(999), and one GetAll query runs concurrently per
                    // group. The results are then flattened into one list.
                    var data = await Task.WhenAll(
                        userIds.Batch(999)
                               .Select(x => _context.ServiceZonesRepository.GetAll(y => x.Contains(y.UserId)))
                    );
                    entities = data.SelectMany(d => d).ToList();
                    if (entities.Any())
                    {
                        foreach (var entity in entities)
                            Update(entity, serviceZones.FirstOrDefault(x => x.UserId == entity.UserId));

                        await _context.ServiceZonesRepository.UpdateAll(entities);
                        // This changes the caller's list: matched zones are removed, so only
                        // unmatched ones are inserted.
                        serviceZones.RemoveAll(x => entities.Any(y => y.UserId == x.UserId));
                    }


                    await _context.ServiceZonesRepository.InsertAllAsync(serviceZones).ConfigureAwait(false);
                    entities.AddRange(serviceZones);
                }
                // Holds the updated stored entities followed by the inserted ones, or is empty for
                // null or empty input.
                return entities;
            }
            finally
            {
                _blocker.Release();
            }
        }

        private void Update(ServiceZoneEntity entity, ServiceZoneEntity value)
        {
            if (value == null) return;
            entity.Lat = value.Lat;
            entity.Distance = value.Distance;
            entity.Lon = value.Lon;
            entity.Description = value.Description;
        }
    }
}
