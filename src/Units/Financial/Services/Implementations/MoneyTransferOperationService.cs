/*
 * Keeps a client-side list of money transfers in step with the cashbox API. Initialize loads
 * reference data, which is the transfer articles and the cashboxes, each sorted by name.
 * ApplyFilter replaces the listed transfers and LoadMore appends further pages to them. Add, edit
 * and delete call the API first and change the shared MoneyTransferList only when the call
 * succeeds. A failure comes back as a TryResult with false, plus either the API error key or -1.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using welbeTra.Core.Common.Extensions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Financial.API.Abstractions;
using welbeTra.Core.Units.Financial.DTO;
using welbeTra.Core.Units.Financial.Models;
using welbeTra.Core.Units.Financial.Services.Abstractions;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.Units.Users.DbViews;
using MvvmCross.Core.ViewModels;

namespace welbeTra.Core.Units.Financial.Services.Implementations
{
    public class MoneyTransferOperationService:IMoneyTransferOperationService
    {
        private readonly ICashboxApiService _cashboxApiService;
        private readonly IProfileService _profileService;

        /// <summary>
        /// Callers read this shared state, and every operation below changes it in place rather
        /// than replacing the object.
        /// </summary>
        public MoneyTransferListPOCO MoneyTransferList { get; set; }
        private List<UserView> _users = new List<UserView>();

        public MoneyTransferOperationService(ICashboxApiService cashboxApiService,
            IProfileService profileService)
        {
            _cashboxApiService = cashboxApiService;
            _profileService = profileService;

            MoneyTransferList = new MoneyTransferListPOCO();
        }

        public async Task Initialize()
        {
            // If the articles request fails, the method returns before cashboxes are requested, so
            // neither list is touched.
            var response = await _cashboxApiService.GetMoneyTransferArticles();
            if (!response.OperationSucceeded)
                return;
            MoneyTransferList.MoneyArticles = response.Result.Articles.OrderBy(x => x.Name).ToList();

            // A failed cashbox request leaves CashboxItemsSource as it was, while the articles
            // loaded above are kept.
            var cashboxResponse = await _cashboxApiService.GetCashboxes();
            if (cashboxResponse.OperationSucceeded)
                MoneyTransferList.CashboxItemsSource = new MvxObservableCollection<Cashbox>(cashboxResponse.Result.Cashboxes
                    .OrderBy(x => x.Name).ToList());
        }

        /// <summary>
        /// Replaces the list with a fresh result set; old items are cleared only after a successful
        /// response, so a failed filter keeps the previous list visible.
        /// </summary>
        public async Task<TryResult<string>> ApplyFilter(GetMoneyTransferData data)
        {
            var response = await _cashboxApiService.GetMoneyTransfers(data);

            if (!response.OperationSucceeded)
                return TryResult.Create(false, response.ErrorKey);

            // The null-conditional skips clearing when the item collection has not been created
            // yet.
            MoneyTransferList.MoneyTransferItemsSource?.Clear();
            var collection = response.Result.Money;

            MoneyTransferList.HandleRange(collection);
            return TryResult.Create(true, string.Empty);
        }

        /// <summary>
        /// Appends another page and returns how many items arrived, with -1 meaning the request
        /// failed; nothing is cleared first.
        /// </summary>
        public async Task<TryResult<int>> LoadMore(GetMoneyTransferData data)
        {
            var response = await _cashboxApiService.GetMoneyTransfers(data);

            if (!response.OperationSucceeded)
                return TryResult.Create(false, -1);

            var collection = response.Result.Money;
            MoneyTransferList.HandleRange(collection);
            return TryResult.Create(true, response.Result.Money.Count);
        }

        public async Task<TryResult<string>> AddMoneyTransfer(MoneyTransfer moneyTransfer)
        {
            var response = await _cashboxApiService.AddMoneyTransfer(moneyTransfer);

            if (!response.OperationSucceeded)
                return TryResult.Create(false, response.ErrorKey);

            // A new transfer gets the current profile's short name as both creator and responsible
            // person, and the server-assigned Id and Updated stamp are copied in before it is
            // merged into the list.
            SetName(moneyTransfer, true);
            moneyTransfer.Id = response.Result.Id;
            moneyTransfer.Updated = response.Result.Updated;
            MoneyTransferList.HandleRange(new List<MoneyTransfer>{moneyTransfer});
            return TryResult.Create(true, string.Empty);
        }

        public async Task<TryResult<string>> EditMoneyTransfer(MoneyTransfer moneyTransfer)
        {
            var response = await _cashboxApiService.EditMoneyTransfer(moneyTransfer);

            if (!response.OperationSucceeded)
                return TryResult.Create(false, response.ErrorKey);

            // Editing replaces only the responsible name, so the original creator name stays as it
            // was.
            SetName(moneyTransfer);
            moneyTransfer.Updated = response.Result.Updated;
            MoneyTransferList.HandleRange(new List<MoneyTransfer> { moneyTransfer });
            return TryResult.Create(true, string.Empty);
        }

        public async Task<TryResult<string>> DeleteMoneyTransfer(MoneyTransfer moneyTransfer)
        {
            var response = await _cashboxApiService.DeleteMoneyTransfer(moneyTransfer);

            if (!response.OperationSucceeded)
                return TryResult.Create(false, response.ErrorKey);

            // Removal is keyed by the transfer's Id, passed as a one-element list.
            MoneyTransferList.MoneyTransferItemsSource.Remove(new List<string>{moneyTransfer.Id});
            return TryResult.Create(true, string.Empty);
        }

        /// <summary>
        /// Builds a short name from the profile as the last name followed by the first character of
        /// the first and paternal names, each with a period; for example LastName "Doe", Name
        /// "Anna", PaternalName "Maria" gives "Doe A. M.".
        /// </summary>
        private void SetName(MoneyTransfer transfer, bool withCreator = false)
        {
            var profile = _profileService.Profile;
            var name = $"{profile.LastName} {profile.Name.SafeSubstring(0, 1)}. {profile.PaternalName.SafeSubstring(0, 1)}.";

            transfer.ResponsibleName = name;
            if (withCreator) transfer.CreatorName = name;
        }
    }
}
