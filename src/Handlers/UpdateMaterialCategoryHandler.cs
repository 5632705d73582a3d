/*
 * Upserts a material category pushed over the socket into the local sync store after reading the
 * payload as a MaterialCategory; a null result or a missing Id skips the write.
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
    internal class UpdateMaterialCategoryHandler : BaseSocketHandler
    {
        public override async Task HandleMessageAsync(ServerResponseData messageData)
        {
            var materialCategory = ((JToken)messageData.Data).ToObject<MaterialCategory>();
            if (null != materialCategory?.Id)
            {
                var dataService = Mvx.Resolve<ISyncDataContextService>();
                // Unlike the doctor, discount and material handlers, this one calls InsertOrUpdate
                // rather than InsertOrUpdateWithoutTime.
                await dataService.MaterialCategoriesEntitySyncService.InsertOrUpdate(new List<MaterialCategoryEntity> { MaterialCategoryMapper.ToEntity(materialCategory) }).ConfigureAwait(false);
            }
        }
    }
}
