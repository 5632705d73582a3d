/*
 * Login resolves to a success flag; LogOut completes without returning a value.
 */
using System.Threading.Tasks;

namespace welbeTra.Core.Common.Abstractions
{
    public interface IApplicationTokenCoreService
    {
        Task<bool> Login();
        Task LogOut();
    }
}
