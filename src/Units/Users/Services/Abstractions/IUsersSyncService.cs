/*
 * Declares one asynchronous user sync that reports its outcome as a bool.
 */
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Users.Services.Abstractions
{
    public interface IUsersSyncService
    {
        Task<bool> SyncUsers();
    }
}
