/*
 * Repository for stored discount entities over the SQLite connection. All behaviour comes from
 * BaseRepository, and the sync reads its highest LastUpdated.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Discounts.Entities;

namespace welbeTra.Core.Units.Discounts.Repositories
{
    internal class DiscountsRepository : BaseRepository<DiscountEntity>
    {
        public DiscountsRepository(ISqliteConnectionService connection) : base(connection)
        {
        }
    }
}
