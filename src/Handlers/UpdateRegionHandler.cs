/*
 * Handles a pushed region update by deserializing the message payload to a region and upserting
 * its mapped entity through the regions sync service, which is resolved from the MvvmCross
 * container.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Network.Rest.Models.Server;
using welbeTra.Core.Units.Regions.Mappers;
using MvvmCross.Platform;
using Newtonsoft.Json.Linq;
using welbeTra.Core.Units.Regions.Models;

namespace welbeTra.Core.Handlers
{
    class UpdateRegionHandler : BaseSocketHandler
    {
        public override async Task HandleMessageAsync(ServerResponseData messageData)
        {
            // The cast requires Data to be a JToken at runtime; otherwise it throws.
            var region = ((JToken)messageData.Data).ToObject<Region>();

            // Without an Id there is no key for the upsert, so the message is dropped.
            if (region?.Id == null) return;

            var dataContextService = Mvx.Resolve<ISyncDataContextService>();

            await dataContextService.RegionsEntitySyncService
                .InsertOrUpdateWithoutTime(new List<Units.Regions.Entities.RegionEntity>
                {
                        RegionMapper.ToEntity(region)
                })
                .ConfigureAwait(false);
        }
    }
}
