/*
 * Declares batch writes of user department entities: an upsert returning a list, and a delete
 * keyed by user ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.Users.Entities;

namespace welbeTra.Core.Units.Users.Services.Abstractions
{
    public interface IUserDepartmentEntitySyncService
    {
        Task<List<UserDepartmentEntity>> InsertOrUpdate(List<UserDepartmentEntity> userDepartmentEntities);
        Task Delete(List<string> userIds);
    }
}
