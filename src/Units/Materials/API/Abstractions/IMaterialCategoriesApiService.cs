using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Materials.DTO;
using welbeTra.Core.Units.Materials.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Materials.API.Abstractions
{
	/// <summary>
	/// Сервис апи - слоя для категорий материалов
	/// </summary>
	public interface IMaterialCategoriesApiService
	{
		/// <summary>
		/// Получить актуальные данные категорий материалов
		/// </summary>
		/// <param name="timestamp">Timestamp последней синхронизации</param>
		Task<TryApiResult<GetMaterialCategoriesResponse>> GetUpdatedMaterialCategories(long timestamp);

		/// <summary>
		/// Получить категории материалов по переданным Id
		/// </summary>
		/// <param name="ids">Список Id-ов категорий материалов</param>
		Task<TryApiResult<GetMaterialCategoriesResponse>> GetMaterialCategories(List<string> ids);

		/// <summary>
		/// Создать категорию материала
		/// </summary>
		/// <param name="addEditMaterialCategoryData">Входные данные запроса</param>
		Task<TryApiResult<AddEditMaterialCategoryResponse>> AddMaterialCategory(MaterialCategory addEditMaterialCategoryData);

		/// <summary>
		/// Отредактировать категорию материала
		/// </summary>
		/// <param name="materialCategoryData">Входные данные запроса</param>
		Task<TryApiResult<AddEditMaterialCategoryResponse>> EditMaterialCategory(MaterialCategory materialCategoryData);
	}
}
