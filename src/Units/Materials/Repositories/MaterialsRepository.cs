/*
 * Repository for MaterialEntity rows over the given SQLite connection, inheriting all queries from
 * BaseRepository unchanged.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Materials.Entities;

namespace welbeTra.Core.Units.Materials.Repositories
{
	internal class MaterialsRepository : BaseRepository<MaterialEntity>
	{

		public MaterialsRepository(ISqliteConnectionService connection) : base(connection)
		{ }
	}
}
