/*
 * Binds the generic base repository to PaymentEntity over the given SQLite connection, adding no
 * queries of its own.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Payments.Entities;

namespace welbeTra.Core.Units.Payments.Repositories
{
    internal class PaymentsRepository : BaseRepository<PaymentEntity>
    {
        public PaymentsRepository(ISqliteConnectionService connection)
            : base(connection)
        {

        }
    }
}
