/*
 * Initialize resolves to a success flag; LogoutAsync only completes and reports nothing.
 */
using System.Threading.Tasks;

namespace welbeTra.Core.Common.Abstractions
{
    public interface IApplicationAuthorizationService
    {
        Task<bool> Initialize();
        Task LogoutAsync();
    }
}
