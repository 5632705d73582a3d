/*
 * Gives user entities their repository over the SQLite connection service; it declares nothing
 * beyond the constructor, so every operation is inherited from BaseRepository.
 */
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Users.Entities;
using welbeTra.Core.Common.Database.Abstractions;

namespace welbeTra.Core.Units.Users.Repositories
{
    internal class UsersRepository : BaseRepository<UserEntity>
    {
        public UsersRepository(ISqliteConnectionService connection) : base(connection)
        {
        }
    }
}
