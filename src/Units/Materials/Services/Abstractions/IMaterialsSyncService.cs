using System.Threading.Tasks;

namespace welbeTra.Core.Units.Materials.Services.Abstractions
{
	/// <summary>
	/// Сервис синхронизации материалов
	/// </summary>
	public interface IMaterialsSyncService
	{
		/// <summary>
		/// Синхронизировать все данные с сервера
		/// </summary>
		Task<bool> SyncMaterials();
	}
}
