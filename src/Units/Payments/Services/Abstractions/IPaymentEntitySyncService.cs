/*
 * Declares an async delete by payment ids and two upserts of payment entities, plain and
 * WithoutTime, each returning a list.
 */
using welbeTra.Core.Units.Payments.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Payments.Services.Abstractions
{
	public interface IPaymentEntitySyncService
    {
        Task Delete(List<string> ids);

        Task<List<PaymentEntity>> InsertOrUpdate(List<PaymentEntity> payments);

        Task<List<PaymentEntity>> InsertOrUpdateWithoutTime(List<PaymentEntity> payments); 
	}
}
