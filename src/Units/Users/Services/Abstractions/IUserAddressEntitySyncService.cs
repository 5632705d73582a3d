/*
 * Declares batch writes of user address entities: an upsert returning a list, and a delete keyed
 * by user ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Users.Entities;

namespace welbeTra.Core.Units.Users.Services.Abstractions
{
    public interface IUserAddressEntitySyncService
    {
        Task<List<UserAddressEntity>> InsertOrUpdate(List<UserAddressEntity> userAddresses);
        Task Delete(List<string> userIds);
    }
}
