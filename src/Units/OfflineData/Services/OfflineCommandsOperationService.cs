/*
 * Keeps queued server requests in the OfflineRequests table through the shared data context, and
 * can add, update, list and delete them. A new ServerRequest is first turned into an entity, while
 * an update writes an existing entity as it is. Both writes use insert-or-replace, so a row with
 * the same key is overwritten rather than duplicated.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using welbeTra.Core.Common.Database.Abstractions;
using welbeTra.Core.Common.Network.Rest.Models.Server;
using welbeTra.Core.Units.OfflineData.Abstractions;
using welbeTra.Core.Units.OfflineData.Entities;
using welbeTra.Core.Units.OfflineData.Mappers;

namespace welbeTra.Core.Units.OfflineData.Services
{
    internal class OfflineCommandsOperationService : IOfflineCommandsOperationService
    {
        private readonly IDataContextService _dataContextService;

        /// <summary>
        /// Rows come back ascending by Priority, and rows with equal Priority come back ascending
        /// by Timestamp.
        /// </summary>
        private string _getOfflineComandsQuery = @"Select * From OfflineRequests
                                                ORDER BY OfflineRequests.Priority, OfflineRequests.Timestamp";

        public OfflineCommandsOperationService(IDataContextService dataContextService)
        {
            _dataContextService = dataContextService;
        }

        public Task AddOfflineCommand(ServerRequest request)
        {
            return _dataContextService.OfflineRequestsRepository.InsertOrReplaceAsync(request.ToEntity());
        }

        public Task UpdateOfflineCommand(OfflineRequestEntity offlineRequestEntity)
        {
            return _dataContextService.OfflineRequestsRepository.InsertOrReplaceAsync(offlineRequestEntity);
        }

        public Task<List<OfflineRequestEntity>> GetOfflineCommands()
        {
            return _dataContextService.QueryWrapper.QueryAsync<OfflineRequestEntity>(_getOfflineComandsQuery);;
        }

        public Task RemoveCommand(string commandId)
        {
            // Deletes by matching the entity's Id against commandId.
            return _dataContextService.OfflineRequestsRepository.DeleteAsync(x => x.Id == commandId);
        }
    }
}
