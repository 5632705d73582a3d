/*
 * Turns a city pushed over the socket into a local entity and upserts it through the sync data
 * context, wrapped as a one-element list because the sync service's insert-or-update takes a list.
 */
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Network.Rest.Models.Server;
using welbeTra.Core.Units.Cities.Mappers;
using welbeTra.Core.Units.Cities.Models;
using MvvmCross.Platform;
using Newtonsoft.Json.Linq;

namespace welbeTra.Core.Handlers
{
    internal class UpdateCityHandler : BaseSocketHandler
    {
        #region Methods

        public override async Task HandleMessageAsync(ServerResponseData messageData)
        {
            var city = ((JToken) messageData.Data).ToObject<City>();

            // A null payload or a city with no Id is ignored, so nothing is written.
            if (city?.Id == null) return;

            var database = Mvx.Resolve<ISyncDataContextService>();

            await database.CitiesEntitySyncService.InsertOrUpdateWithoutTime(
                new[] {CityMapper.ToEntity(city)}.ToList()).ConfigureAwait(false);
        }

        #endregion
    }
}
