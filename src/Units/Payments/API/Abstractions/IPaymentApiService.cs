/*
 * Declares async payment API calls: payments changed since a timestamp, payments by id, and adding
 * a payment. Only AddPayment returns a TryOfflineApiResult, while the reads return TryApiResult.
 */
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Payments.DTO.Payment;
using welbeTra.Core.Units.Payments.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Payments.API.Abstractions
{
    public interface IPaymentApiService
    {
        Task<TryApiResult<GetPaymentsResponse>> GetUpdatedPayments(long timestamp);

        Task<TryApiResult<GetPaymentsResponse>> GetPayments(IEnumerable<string> ids);

        Task<TryOfflineApiResult<AddPaymentResponse>> AddPayment(Payment payment);
    }
}
