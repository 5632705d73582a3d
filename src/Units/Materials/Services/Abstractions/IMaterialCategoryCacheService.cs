using welbeTra.Core.Units.Materials.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Materials.Services.Abstractions
{
	/// <summary>
	/// Сервис получения данных из кэша для категорий материалов
	/// </summary>
	public interface IMaterialCategoryCacheService
	{
		/// <summary>
		/// Получить категорию материала из кэша по идентификатору
		/// </summary>
		/// <param name="materialCategoryId">Идентификатор категории материала</param>

		Task<MaterialCategoryEntity> GetMaterialCategory(string materialCategoryId);

		/// <summary>
		/// Получить все категории материалов
		/// </summary>
		Task<List<MaterialCategoryEntity>> GetMaterialCategories();
	}
}
