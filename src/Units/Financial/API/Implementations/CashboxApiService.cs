/*
 * Wraps each cashbox request in a single call to the private REST service's TryPostAsync, so
 * callers get a TryApiResult of the matching response type. Every method passes the same "406"
 * string as the second argument, the command name from CashboxApiCommand as the third and an empty
 * string as the fourth. Only the request body and the response type differ between methods. The
 * class keeps no state beyond the injected service.
 */
using System.Threading.Tasks;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Network.Rest.RestApi.Abstractions;
using welbeTra.Core.Units.Financial.API.Abstractions;
using welbeTra.Core.Units.Financial.DTO;

namespace welbeTra.Core.Units.Financial.API.Implementations
{
    public class CashboxApiService : ICashboxApiService
    {
        /// <summary>
        /// Every request goes through this service, so whatever a TryApiResult reports is produced
        /// there, not in this class.
        /// </summary>
        private readonly IPrivateRestApiService _restApiService;

        public CashboxApiService(IPrivateRestApiService restApiService)
        {
            _restApiService = restApiService;
        }

        /// <summary>
        /// Takes no input, so a fresh empty object is posted as the request body.
        /// </summary>
        public Task<TryApiResult<GetMoneyTransferArticlesResponse>> GetMoneyTransferArticles()
            => _restApiService.TryPostAsync<object, GetMoneyTransferArticlesResponse>(
                new object(),
                406.ToString(),
                CashboxApiCommand.GetTransferArticles.Name,
                string.Empty);

        public Task<TryApiResult<GetCashboxesResponse>> GetCashboxes()
            => _restApiService.TryPostAsync<object, GetCashboxesResponse>(
                new object(),
                406.ToString(),
                CashboxApiCommand.GetCashboxes.Name,
                string.Empty);

        /// <summary>
        /// The caller's transfer model is posted as the body as given, with no checks here; Edit
        /// and Delete send it the same way and differ only by command name.
        /// </summary>
        public Task<TryApiResult<AddMoneyTransferResponse>> AddMoneyTransfer(Models.MoneyTransfer moneyTransfer)
            => _restApiService.TryPostAsync<Models.MoneyTransfer, AddMoneyTransferResponse>(
                moneyTransfer,
                406.ToString(),
                CashboxApiCommand.AddMoneyTransfer.Name,
                string.Empty);

        public Task<TryApiResult<EditMoneyTransferResponse>> EditMoneyTransfer(Models.MoneyTransfer moneyTransfer)
            => _restApiService.TryPostAsync<Models.MoneyTransfer, EditMoneyTransferResponse>(
                moneyTransfer,
                406.ToString(),
                CashboxApiCommand.EditMoneyTransfer.Name,
                string.Empty);

        public Task<TryApiResult<DeleteMoneyTransferResponse>> DeleteMoneyTransfer(Models.MoneyTransfer moneyTransfer)
            => _restApiService.TryPostAsync<Models.MoneyTransfer, DeleteMoneyTransferResponse>(
                moneyTransfer,
                406.ToString(),
                CashboxApiCommand.DeleteMoneyTransfer.Name,
                string.Empty);

        /// <summary>
        /// The filter object is posted as the body, and the matching transfers come back in
        /// GetMoneyTransfersResponse.
        /// </summary>
        public Task<TryApiResult<GetMoneyTransfersResponse>> GetMoneyTransfers(GetMoneyTransferData getMoneyTransferData)
            => _restApiService.TryPostAsync<GetMoneyTransferData, GetMoneyTransfersResponse>(
                getMoneyTransferData,
                406.ToString(),
                CashboxApiCommand.GetMoneyTransfers.Name,
                string.Empty);
    }
}
