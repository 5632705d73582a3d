using welbeTra.Core.Common.Network.Rest.Models.Server;
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Units.OfflineData.Entities;

namespace welbeTra.Core.Units.OfflineData.Abstractions
{
    /// <summary>
    /// Операции над оффлайн командами
    /// </summary>
    public interface IOfflineCommandsOperationService
    {
		/// <summary>
		/// Добавить новую оффлайн команду
		/// </summary>
		/// <param name="request">Запрос на сервер, который не был выполнен в силу оффлайн режима</param>
        Task AddOfflineCommand(ServerRequest request);

		/// <summary>
		/// Обновить существующую оффлайн команду
		/// </summary>
		/// <param name="offlineRequestEntity">Запись об оффлайн команде</param>
		Task UpdateOfflineCommand(OfflineRequestEntity offlineRequestEntity);

		/// <summary>
		/// Получить список команд для выполнения в оффлайн режиме
		/// </summary>
        Task<List<OfflineRequestEntity>> GetOfflineCommands();

		/// <summary>
		/// Удалить оффлайн команду
		/// </summary>
		/// <param name="commandId">Id команды</param>
		Task RemoveCommand(string commandId);
    }
}
