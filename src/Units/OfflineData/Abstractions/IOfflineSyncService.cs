using System.Threading.Tasks;

namespace welbeTra.Core.Units.OfflineData.Abstractions
{
	/// <summary>
	/// Сервис синхронизации оффлайн данных с сервером
	/// </summary>
	public interface IOfflineSyncService
    {
		/// <summary>
		/// Отправляет на сервер все командны и данные, выполненные в оффлайн - режиме
		/// </summary>
		Task<bool> SyncOfflineData();
	}
}
