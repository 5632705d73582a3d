/*
 * Declares batch writes of user entities: two upsert variants returning entity lists, and a delete
 * by a list of user ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Users.Entities;

namespace welbeTra.Core.Units.Users.Services.Abstractions
{
    public interface IUsersEntitySyncService
    {
        Task<List<UserEntity>> InsertOrUpdate(List<UserEntity> userEntities);

        Task<List<UserEntity>> InsertOrUpdateWithoutTime(List<UserEntity> userEntities);

        Task Delete(List<string> userIds);
    }
}
