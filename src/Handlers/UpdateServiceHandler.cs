/*
 * Applies a pushed service update. The payload is read as a short service record and its entity is
 * upserted. Component links stored under the service id are then deleted and rebuilt from
 * ComponentIds. The delete runs whenever the Id check passes, so a null ComponentIds leaves no
 * links added back by this call.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Services.Entities;
using welbeTra.Core.Units.Services.Mappers;
using welbeTra.Core.Units.Services.Models;
using MvvmCross.Platform;
using Newtonsoft.Json.Linq;
using welbeTra.Core.Common.Network.Rest.Models.Server;
using welbeTra.Core.Common.Database.Abstractions;

namespace welbeTra.Core.Handlers
{
    class UpdateServiceHandler : BaseSocketHandler
    {
        public override async Task HandleMessageAsync(ServerResponseData messageData)
        {
            // Only the short service form is deserialized, and the payload must be a JToken.
            var service = ((JToken)messageData.Data).ToObject<ShortService>();

            if (service?.Id == null) return;

            var dataContextService = Mvx.Resolve<ISyncDataContextService>();

            await dataContextService.ServicesEntitySyncService
                .InsertOrUpdateWithoutTime(new List<ServiceEntity>
                {
                    ServiceMapper.ToEntity(service)
                })
                .ConfigureAwait(false);


            await dataContextService.ServiceComponentEntitySyncService
                .Delete(new List<string> { service.Id })
                .ConfigureAwait(false);

            if (service.ComponentIds != null)
            {
                // The mapper is given the component ids together with the owning service id to
                // build the link entities.
                await dataContextService.ServiceComponentEntitySyncService
                    .InsertOrUpdate(ServiceComponentMapper.ToServiceComponentEntities(service.ComponentIds, service.Id))
                    .ConfigureAwait(false);
            }
        }
    }
}
