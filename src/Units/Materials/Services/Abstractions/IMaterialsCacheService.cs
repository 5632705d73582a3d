using welbeTra.Core.Units.Materials.DbViews;
using welbeTra.Core.Units.Materials.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Materials.Services.Abstractions
{
	/// <summary>
	/// Сервис получения данных из кэша для материалов
	/// </summary>
	public interface IMaterialsCacheService
	{
		/// <summary>
		/// Получить материал из кэша по идентификатору
		/// </summary>
		/// <param name="materialId">Идентификатор материала</param>

		Task<MaterialEntity> GetMaterial(string materialId);

		/// <summary>
		/// Получить материал из представления
		/// </summary>
		/// <param name="materialId">Идентификатор материала</param>
		Task<MaterialView> GetMaterialView(string materialId);

		/// <summary>
		/// Возвращает список материалов для сохранения заказа
		/// </summary>
		/// <param name="serviceIds">Идентификаторы услуг</param>
		/// <param name="departmentId">Идентификаторы отделения</param>
		Task<List<ServiceMaterialView>> GetMaterialsForSavedOrder(List<string> serviceIds, string departmentId);

		/// <summary>
		/// Выполняет поиск материалов
		/// </summary>
		/// <param name="query">Строка запроса</param>
		/// <param name="count">Количество полей на страницу</param>
		/// <param name="offset">Сдвиг</param>
		/// <param name="materialCategoryId">Id категории</param>
		/// <param name="isActive">Показывать только активные/неактивные</param>
		Task<List<MaterialView>> SearchMaterials(string query, int count, int offset, string materialCategoryId = null, bool? isActive = null);

		/// <summary>
		/// Получить список материалов, без связей
		/// </summary>
		Task<List<MaterialEntity>> GetAllMaterials();

		/// <summary>
		/// Возвращает список материалов с пагинацией
		/// </summary>
		/// <param name="limit">лимит материалов на страницу</param>
		/// <param name="offset">смещение</param>
		Task<List<MaterialView>> GetMaterials(int limit, int offset);
	}
}
