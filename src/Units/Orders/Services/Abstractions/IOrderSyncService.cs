/*
 * Declares one async order sync call that yields a bool.
 */
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Orders.Services.Abstractions
{
    public interface IOrderSyncService
    {
        Task<bool> SyncOrders();
    }
}
