using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Materials.DTO;
using welbeTra.Core.Units.Materials.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.Materials.API.Abstractions
{
	/// <summary>
	/// Сервис апи - слоя для материалов
	/// </summary>
	public interface IMaterialsApiService
	{
		/// <summary>
		/// Получить актуальные данные материалов
		/// </summary>
		/// <param name="updatedTimestamp">Timestamp последней синхронизации</param>
		Task<TryApiResult<GetMaterialsResponse>> GetUpdatedMaterials(long updatedTimestamp);

		/// <summary>
		/// Получить материалы по переданным Id
		/// </summary>
		/// <param name="ids">Список Id-ов материалов</param>
		Task<TryApiResult<GetMaterialsResponse>> GetMaterials(List<string> ids);

		/// <summary>
		/// Создать материал
		/// </summary>
		/// <param name="addEditMaterialData">Входные данные запроса</param>
		Task<TryApiResult<AddEditMaterialResponse>> AddMaterial(Material addEditMaterialData);

		/// <summary>
		/// Отредактировать материал
		/// </summary>
		/// <param name="materialData">Входные данные запроса</param>
		Task<TryApiResult<AddEditMaterialResponse>> EditMaterial(Material materialData);
	}
}
