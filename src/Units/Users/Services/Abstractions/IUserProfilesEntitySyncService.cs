/*
 * Declares batch writes of user profile entities: two upsert variants returning entity lists, and
 * a delete keyed by user ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Users.Entities;

namespace welbeTra.Core.Units.Users.Services.Abstractions
{
    public interface IUserProfilesEntitySyncService
    {
        Task<List<UserProfileEntity>> InsertOrUpdate(List<UserProfileEntity> userProfileEntities);

        Task<List<UserProfileEntity>> InsertOrUpdateWithoutTime(List<UserProfileEntity> userProfileEntities);

        Task Delete(List<string> userIds);
    }
}
