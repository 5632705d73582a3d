/*
 * Repository for MaterialCategoryEntity rows over the given SQLite connection, inheriting every
 * operation from BaseRepository unchanged.
 */
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Database.Repositories;
using welbeTra.Core.Units.Materials.Entities;

namespace welbeTra.Core.Units.Materials.Repositories
{
	internal class MaterialCategoriesRepository : BaseRepository<MaterialCategoryEntity>
	{

		public MaterialCategoriesRepository(ISqliteConnectionService connection) : base(connection)
		{ }
	}
}
