/*
 * Declares one async payment sync call that yields a bool.
 */
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Payments.Services.Abstractions
{
	public interface IPaymentSyncService
	{
		Task<bool> SyncPayments();
	}
}
