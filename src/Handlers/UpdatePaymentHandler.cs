/*
 * Stores a pushed payment by deserializing the message payload to a payment, mapping it to one
 * entity and upserting it through the payment sync service; no related rows are touched.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Network.Rest.Models.Server;
using welbeTra.Core.Units.Payments.Mappers;
using MvvmCross.Platform;
using Newtonsoft.Json.Linq;
using welbeTra.Core.Units.Payments.Models;
using welbeTra.Core.Units.Payments.Entities;

namespace welbeTra.Core.Handlers
{
    class UpdatePaymentHandler : BaseSocketHandler
    {
        public override async Task HandleMessageAsync(ServerResponseData messageData)
        {
            var payment = ((JToken)messageData.Data).ToObject<Payment>();

            // Payloads that are null or carry no Id are ignored, and nothing is written.
            if (payment?.Id == null) return;

            var dataContextService = Mvx.Resolve<ISyncDataContextService>();

            // The single-item list passes this one payment to a batch upsert.
            await dataContextService.PaymentEntitySyncService
                .InsertOrUpdateWithoutTime(new List<PaymentEntity>
                {
                        PaymentsMapper.ToEntity(payment)
                })
                .ConfigureAwait(false);
        }
    }
}
