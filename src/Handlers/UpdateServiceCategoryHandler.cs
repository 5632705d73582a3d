/*
 * Handles a pushed service category update: the payload is turned into a service category, mapped
 * to an entity and upserted by the service categories sync service. A null payload or a missing Id
 * ends the call early.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Network.Rest.Models.Server;
using welbeTra.Core.Units.Services.Mappers;
using MvvmCross.Platform;
using Newtonsoft.Json.Linq;
using welbeTra.Core.Units.Services.Models;
using welbeTra.Core.Units.Services.Entities;

namespace welbeTra.Core.Handlers
{
    class UpdateServiceCategoryHandler : BaseSocketHandler
    {
        public override async Task HandleMessageAsync(ServerResponseData messageData)
        {
            var serviceCategory = ((JToken)messageData.Data).ToObject<ServiceCategory>();

            if (serviceCategory?.Id == null) return;

            // The sync service is resolved again for each message rather than held in a field.
            var dataContextService = Mvx.Resolve<ISyncDataContextService>();

            // This uses the same InsertOrUpdateWithoutTime call as the other single-record update
            // handlers here.
            await dataContextService.ServiceCategoriesEntitySyncService
                .InsertOrUpdateWithoutTime(new List<ServiceCategoryEntity>
                {
                        ServiceCategoryMapper.ToEntity(serviceCategory)
                })
                .ConfigureAwait(false);
        }
    }
}
