/*
 * Synchronous LogOut alongside an awaitable ClearAppData that returns no value.
 */
using System.Threading.Tasks;

namespace welbeTra.Core.Common.Abstractions
{
    public interface ILogOutService
    {
        void LogOut();

        Task ClearAppData();
    }
}
