/*
 * Handles a socket push of one clinic: the message Data is read as a JToken, converted to a
 * Clinic, mapped to an entity and upserted into the local sync store.
 */
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Network.Rest.Models.Server;
using welbeTra.Core.Units.Clinics.Mappers;
using welbeTra.Core.Units.Clinics.Models;
using MvvmCross.Platform;
using Newtonsoft.Json.Linq;

namespace welbeTra.Core.Handlers
{
    internal class UpdateClinicHandler : BaseSocketHandler
    {
        #region Methods

        public override async Task HandleMessageAsync(ServerResponseData messageData)
        {
            var clinic = ((JToken) messageData.Data).ToObject<Clinic>();

            // Returns early when deserialization yields null or the clinic lacks an Id, so no row
            // without a key is written.
            if (clinic?.Id == null) return;

            var database = Mvx.Resolve<ISyncDataContextService>();

            await database.ClinicsEntitySyncService.InsertOrUpdateWithoutTime(
                new[] {ClinicMapper.ToEntity(clinic)}.ToList()).ConfigureAwait(false);
        }

        #endregion
    }
}
