/*
 * Repository for CompanyEntity rows over the given SQLite connection service; all of its behaviour
 * comes from BaseRepository.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Companies.Entities;

namespace welbeTra.Core.Units.Companies.Repositories
{
    class CompaniesRepository : BaseRepository<CompanyEntity>
    {
        public CompaniesRepository(ISqliteConnectionService connection) : base(connection)
        {
        }
    }
}
