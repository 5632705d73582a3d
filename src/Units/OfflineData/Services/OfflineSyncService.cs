using MvvmCross.Platform;
using Newtonsoft.Json;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Network.Rest.RestApi.Abstractions;
using welbeTra.Core.Helpers;
using welbeTra.Core.Units.OfflineData.Abstractions;
using welbeTra.Core.Units.OfflineData.Entities;
using welbeTra.Core.Units.OfflineData.Mappers;
using System.Threading.Tasks;

namespace welbeTra.Core.Units.OfflineData.Services
{
    internal class OfflineSyncService : IOfflineSyncService
    {
        readonly IOfflineCommandsOperationService _offlineCommandsOperationService;
        readonly IPrivateRestApiService _privateRestApiService;

        public OfflineSyncService(IOfflineCommandsOperationService offlineCommandsOperationService,
                                  IPrivateRestApiService privateRestApiService)
        {
            _offlineCommandsOperationService = offlineCommandsOperationService;
            _privateRestApiService = privateRestApiService;
        }

        /// <summary>
        /// Sends stored commands one at a time in the order returned, and returns true only when
        /// every one was delivered or there was nothing to send.
        /// </summary>
        public async Task<bool> SyncOfflineData()
        {
            var result = true;
            try
            {
                var offlineCommands = await _offlineCommandsOperationService.GetOfflineCommands();
                
                if (offlineCommands.Count == 0)
                {
                    return true;
                }

                result = true;
                foreach (var offlineCommand in offlineCommands)
                {
                    // Each command is awaited before the next, so later commands are posted only
                    // after earlier ones have been answered.
                    var serverResult = await _privateRestApiService.TryPostAsyncOfflineCommand(OfflineRequestMapper.ToRequest(offlineCommand));
                    if (!serverResult.OperationSucceeded || serverResult.ApiResult == Common.Network.Rest.Enums.ApiResult.ServerError)
                    {
                        // A delivered but refused command does not fail the sync.
                        result &= serverResult.OperationSucceeded;
                        // Only a server refusal keeps its reply and gets a new timestamp; other
                        // failures leave the stored row unchanged for the next sync.
                        if (serverResult.ApiResult == Common.Network.Rest.Enums.ApiResult.ServerError)
                        {
                            offlineCommand.ServerStatus = JsonConvert.SerializeObject(serverResult.Result);
                            offlineCommand.Timestamp = DateConvertor.GetCurrentTimeInUtc;
                            await _offlineCommandsOperationService.UpdateOfflineCommand(offlineCommand);
                        }
                    }
                    else
                    {
                        // Removal happens only after a successful post, so a crash before this
                        // line resends the command next time.
                        await _offlineCommandsOperationService.RemoveCommand(offlineCommand.Id);
                    }
                }

                return result;
            }
            catch (System.Exception exc)
            {
                // Any exception, including one partway through the loop, ends the sync and reports
                // false; commands already removed stay removed.
                Mvx.Resolve<IExceptionHandlerService>().HandleException(exc);
            }

            return false;
        }
    }
}
