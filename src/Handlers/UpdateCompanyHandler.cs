/*
 * Receives a company update from the socket, deserializes it from the message Data, and when it
 * has an Id writes it to the local database through the company sync service.
 */
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Network.Rest.Models.Server;
using welbeTra.Core.Units.Companies.Mappers;
using welbeTra.Core.Units.Companies.Models;
using MvvmCross.Platform;
using Newtonsoft.Json.Linq;

namespace welbeTra.Core.Handlers
{
    internal class UpdateCompanyHandler : BaseSocketHandler
    {
        #region Methods

        public override async Task HandleMessageAsync(ServerResponseData messageData)
        {
            var company = ((JToken) messageData.Data).ToObject<Company>();

            if (company?.Id == null) return;

            var database = Mvx.Resolve<ISyncDataContextService>();

            // The single company is wrapped in a list because the sync service's insert-or-update
            // takes a list.
            await database.CompanyEntitySyncService.InsertOrUpdateWithoutTime(
                new[] {CompanyMapper.ToEntity(company)}.ToList()).ConfigureAwait(false);
        }

        #endregion
    }
}
