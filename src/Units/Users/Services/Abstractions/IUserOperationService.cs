/*
 * Declares create and update for a User model, each returning a TryResult carrying a string.
 */
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Users.Models;

namespace welbeTra.Core.Units.Users.Services.Abstractions
{
    public interface IUserOperationService
    {
        Task<TryResult<string>> CreateUser(User userData);
        Task<TryResult<string>> UpdateUser(User userData);
    }
}
