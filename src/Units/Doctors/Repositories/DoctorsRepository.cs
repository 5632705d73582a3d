/*
 * Data access for the Doctors table. All operations are inherited from BaseRepository over the
 * given SQLite connection service.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Doctors.Entities;

namespace welbeTra.Core.Units.Doctors.Repositories
{
	internal class DoctorsRepository : BaseRepository<DoctorEntity>
	{
		public DoctorsRepository(ISqliteConnectionService connection) : base(connection)
		{
		}
	}
}
