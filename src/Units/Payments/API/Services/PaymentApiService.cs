/*
 * Wraps the private REST service with three payment calls, each a POST that sends a request body,
 * the string form of 405 and a command name taken from PaymentApiCommand. Two calls return
 * TryApiResult and the add call returns TryOfflineApiResult, so callers check success on the
 * result instead of catching errors.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.RestApi.Abstractions;
using welbeTra.Core.Units.Payments.API.Abstractions;
using welbeTra.Core.Units.Payments.DTO.Payment;
using welbeTra.Core.Units.Payments.Models;

namespace welbeTra.Core.Units.Payments.API.Services
{
    public class PaymentApiService : IPaymentApiService
    {
        private readonly IPrivateRestApiService _privateRestApiService;

        public PaymentApiService(IPrivateRestApiService privateRestApiService)
        {
            _privateRestApiService = privateRestApiService;
        }

        #region Public
        /// <summary>
        /// The timestamp goes out as last_updated_after, and GetUpdatedPaymentsData fixes the page
        /// size.
        /// </summary>
        public Task<TryApiResult<GetPaymentsResponse>> GetUpdatedPayments(long timestamp)
        {
            return _privateRestApiService.TryPostAsync<GetUpdatedPaymentsData, GetPaymentsResponse>(
                new GetUpdatedPaymentsData(timestamp),
                405.ToString(),
                PaymentApiCommand.GetUpdatedPayments.Name);
        }

        public Task<TryApiResult<GetPaymentsResponse>> GetPayments(IEnumerable<string> ids)
        {
            return _privateRestApiService.TryPostAsync<GetPaymentsData, GetPaymentsResponse>(
                new GetPaymentsData(ids), 405.ToString(),
                PaymentApiCommand.GetPayments.Name);
        }

        /// <summary>
        /// The Payment model itself is the request body, sent through TryPostAsyncWithOffline
        /// rather than TryPostAsync.
        /// </summary>
        public Task<TryOfflineApiResult<AddPaymentResponse>> AddPayment(Models.Payment payment)
        {
            return _privateRestApiService.TryPostAsyncWithOffline<Models.Payment, AddPaymentResponse>(
                payment, 405.ToString(),
                PaymentApiCommand.AddPayment.Name);
        }
        #endregion
    }
}
