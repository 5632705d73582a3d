/*
 * Exposes three read-only checks on stored access state and one awaitable call that clears
 * application data.
 */
using System.Threading.Tasks;

namespace welbeTra.Core.Common.Abstractions
{
    public interface IApplicationAccessService
    {
        bool HasTimelessToken { get; }
        bool HasCabinet { get; } 
        bool HasCredentials { get; }
        Task ClearAppData();
    }
}
