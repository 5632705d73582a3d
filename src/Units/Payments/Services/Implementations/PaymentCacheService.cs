/*
 * Fetches one payment by id through the shared data context's payment repository, handing the
 * repository's task straight back to the caller without awaiting it.
 */
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Units.Payments.Entities;
using welbeTra.Core.Units.Payments.Services.Abstractions;

namespace welbeTra.Core.Units.Payments.Services.Implementations
{
    class PaymentCacheService : IPaymentCacheService
    {
        private readonly IDataContextService _dataContextService;

        public PaymentCacheService(IDataContextService dataContextService)
        {
            _dataContextService = dataContextService;
        }

        public Task<PaymentEntity> GetPayment(string id)
        {
            return _dataContextService.PaymentRepository.Get(x => x.Id == id);
        }
    }
}
