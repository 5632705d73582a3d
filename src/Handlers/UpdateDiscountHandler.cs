/*
 * Applies a discount update pushed over the socket to the local sync store. The payload is read as
 * a Discount and its row is upserted. Its department and service link rows are then deleted by the
 * discount's Id and rewritten from the payload's id lists. Payloads without an Id are ignored.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using MvvmCross.Platform;

using Newtonsoft.Json.Linq;

using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Network.Rest.Models.Server;
using welbeTra.Core.Units.Discounts.Entities;
using welbeTra.Core.Units.Discounts.Mappers;
using welbeTra.Core.Units.Discounts.Models;

namespace welbeTra.Core.Handlers
{
    internal class UpdateDiscountHandler : BaseSocketHandler
    {
        public override async Task HandleMessageAsync(ServerResponseData messageData)
        {
            // Data must be a JToken for this cast to succeed; ToObject may yield null, which the
            // null-conditional check below treats the same as a missing Id.
            var discount = ((JToken)messageData.Data).ToObject<Discount>();
            if (null != discount?.Id)
            {
                var dataService = Mvx.Resolve<ISyncDataContextService>();

                await dataService.DiscountsEntitySyncService.InsertOrUpdateWithoutTime(new List<DiscountEntity> { DiscountMapper.ToEntity(discount) }).ConfigureAwait(false);

                // Each link table is cleared by the discount's Id before its new rows are written
                // from the payload, departments first and then services.
                await dataService.DiscountDepartmentEntitySyncService.Delete(new List<string> { discount.Id });
                await dataService.DiscountDepartmentEntitySyncService.ReplaceDiscountDepartments(DiscountDepartmentMapper.ToDiscountDepartmentEntities(discount.DepartmentIds, discount.Id));

                await dataService.DiscountServiceEntitySyncService.Delete(new List<string> { discount.Id });
                await dataService.DiscountServiceEntitySyncService.ReplaceDiscountServices(DiscountServiceMapper.ToEntities(discount.DiscountServicesIds, discount.Id));
            }
        }
    }
}
