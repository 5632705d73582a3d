/*
 * Declares one async lookup of a single payment entity by its string id.
 */
using welbeTra.Core.Units.Payments.Entities;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Payments.Services.Abstractions
{
    public interface IPaymentCacheService
    {
        Task<PaymentEntity> GetPayment(string id);
    }
}
