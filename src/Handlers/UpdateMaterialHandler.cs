/*
 * Upserts a material received over the socket into the local sync store. The payload JToken is
 * converted to a Material, mapped to a MaterialEntity and written as a one-item list through
 * InsertOrUpdateWithoutTime.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using MvvmCross.Platform;

using Newtonsoft.Json.Linq;

using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Network.Rest.Models.Server;
using welbeTra.Core.Units.Materials.Entities;
using welbeTra.Core.Units.Materials.Mappers;
using welbeTra.Core.Units.Materials.Models;

namespace welbeTra.Core.Handlers
{
    internal class UpdateMaterialHandler : BaseSocketHandler
    {
        public override async Task HandleMessageAsync(ServerResponseData messageData)
        {
            var material = ((JToken)messageData.Data).ToObject<Material>();
            // A null conversion result or a null Id makes the handler return without touching the
            // store.
            if (null != material?.Id)
            {
                var dataService = Mvx.Resolve<ISyncDataContextService>();
                await dataService.MaterialsEntitySyncService.InsertOrUpdateWithoutTime(new List<MaterialEntity> { MaterialMapper.ToEntity(material) }).ConfigureAwait(false);
            }
        }
    }
}
