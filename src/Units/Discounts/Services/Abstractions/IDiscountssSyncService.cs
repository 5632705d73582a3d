/*
 * Single async sync entry point for discounts, with a bool outcome.
 */
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Discounts.Services.Abstractions
{
    public interface IDiscountssSyncService
    {
        Task<bool> SyncDiscounts();
    }
}
