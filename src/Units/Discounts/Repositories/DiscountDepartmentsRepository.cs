/*
 * Gives department link entities their own repository over the SQLite connection service. All
 * behaviour comes from BaseRepository.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Discounts.Entities;

namespace welbeTra.Core.Units.Discounts.Repositories
{
    internal class DiscountDepartmentsRepository : BaseRepository<DiscountDepartmentEntity>
    {
        public DiscountDepartmentsRepository(ISqliteConnectionService connection) : base(connection)
        {
        }
    }
}
