using System.Threading.Tasks;

namespace welbeTra.Core.Units.Materials.Services.Abstractions
{
	/// <summary>
	/// Сервис синхронизации категорий материалов
	/// </summary>
	public interface IMaterialCategoriesSyncService
	{
		/// <summary>
		/// Синхронизировать все данные с сервера
		/// </summary>
		Task<bool> SyncMaterialCategories();
	}
}
