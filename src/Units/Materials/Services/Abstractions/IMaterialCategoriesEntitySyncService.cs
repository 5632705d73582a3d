using welbeTra.Core.Units.Materials.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Materials.Services.Abstractions
{
	/// <summary>
	/// Сервис синхронизации категорий материалов, находящихся в базе данных
	/// </summary>
	public interface IMaterialCategoriesEntitySyncService
	{
		/// <summary>
		/// Создает категорию материала, если еще не существует, в таблице <see cref="MaterialCategoryEntity"/> или обновляет её
		/// </summary>
		/// <param name="materialCategoryEntities">Список категорий материалов</param>
		Task<List<MaterialCategoryEntity>> InsertOrUpdate(List<MaterialCategoryEntity> materialCategoryEntities);

		/// <summary>
		/// Удаляет категории материалов в базе данных по списку Id категорий
		/// </summary>
		/// <param name="materialCategoriesIds">Список Id-ов категорий материалов</param>
		Task Delete(List<string> materialCategoriesIds);
	}
}
