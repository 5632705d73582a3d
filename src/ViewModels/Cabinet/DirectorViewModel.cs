/*
 * Runs a director's cabinet screen: it builds a title from the first cached company and the user's
 * profile, and shows daily earnings per department with totals summed across departments.
 * Initialize starts the title, a login-then-device-sync step and the first earnings load, then
 * calls the base. Earnings arrive in two ways. A full reload comes from the reports API when the
 * screen starts and again each time the notification socket reports Connected. Single entries
 * pushed by the notification hub are merged into the existing collection. Every change to the
 * collection is followed by CalculateTotalCounts, which rewrites all eight bound totals.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Platform;
using welbeTra.Core.Units.Authorization.Models;
using welbeTra.Core.Units.Companies.Entities;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Collections;
using welbeTra.Core.Units.Reports.Models;
using welbeTra.Core.Units.Reports.API.Abstractions;
using welbeTra.Core.Units.Reports;
using welbeTra.Core.Units.Companies.Services.Abstractions;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.Common.Network.WS.Enums;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Units.Reports.DTO;
using welbeTra.Core.Units.Profile.Models;
using welbeTra.Core.Units.Companies;

namespace welbeTra.Core.ViewModels.Cabinet
{
    /// <summary> Директор </summary>
    public class DirectorViewModel : BaseCabinetViewModel
    {
        #region Fields

        /// <summary> Менеджер уведомлений </summary>
        private readonly INotificationHubService _notificationHubService;
        /// <summary> Сервис для получения отчетов </summary>
        private readonly IReportsApiService _reportsApiService;
        /// <summary> Сервис для работы с базой </summary>
        private readonly ISynchronizeService _synchronizeService;
        /// <summary> Кеш компаний </summary>
        private readonly ICompanyCacheService _companyCacheService;
        /// <summary> Сервис для работы с профилем </summary>
        private readonly IProfileService _profileService;
        /// <summary> Коллекция статистики по выручке подразделений </summary>
        private RangedCollection<DailyEarningsPOCO, DailyEarning> _departmentInfos;
        /// <summary> Количество заказов </summary>
        private int _ordersCount;
        /// <summary> Сумма заказов </summary>
        private double _ordersAmount;
        /// <summary> Количество возвратов </summary>
        private int _refundsCount;
        /// <summary> Сумма возвратов </summary>
        private double _refundsAmount;
        /// <summary> Сумма платежей </summary>
        private double _totalPaymentsAmount;
        /// <summary> Сумма оплат по карте </summary>
        private double _cardPaymentsAmount;
        /// <summary> Сумма оплат наличными </summary>
        private double _cashPaymentAmount;
        /// <summary> Сумма оплат через банк </summary>
        private double _bankPaymentAmount;
        /// <summary> Блокировщик </summary>
        private readonly SemaphoreSlim _blocker = new SemaphoreSlim(1);

        #endregion


        #region ctor

        /// <summary> Конструктор </summary>
        public DirectorViewModel(INotificationHubService notificationHubService,
            IReportsApiService reportsApiService, ISynchronizeService synchronizeService,
            ICompanyCacheService companyCacheService,
            IProfileService profileService, IPlatformService platformService,
            INetworkAccessibilityService networkAccessibilityService)
        : base(notificationHubService, platformService, networkAccessibilityService)
        {
            // The hub is kept in a field so that OnDestroy can detach the same two handlers that
            // are attached below.
            this._notificationHubService = notificationHubService;
            this._reportsApiService = reportsApiService;
            this._synchronizeService = synchronizeService;
            // Handlers are attached in the constructor, so pushed entries can arrive before
            // Initialize runs. UpdateDailyEarnings covers that case by creating the collection
            // when it is still null.
            this._notificationHubService.OnUpdateDailyEarning += this.UpdateDailyEarnings;
            this._notificationHubService.OnSocketChanged += this.SocketChanged;
            this._companyCacheService = companyCacheService;
            this._profileService = profileService;
        }

        #endregion

        #region Methods

        /// <summary> Изменен статус сокета </summary>
        private void SocketChanged(object sender, SocketStatus e)
        {
            // A new connection triggers a full reload from the reports API, so entries pushed
            // while the socket was down are picked up. Other socket statuses are ignored.
            if (e == SocketStatus.Connected)
                this.InitDailyEarnings();
        }

        /// <summary> Обновить язык </summary>
        protected override void RefreshLocale()
        {
            // The collection stays null until the first load or push arrives, so the locale
            // refresh skips it until then.
            if (this.DepartmentInfos != null)
                foreach (DailyEarningsPOCO d in this.DepartmentInfos)
                    d.RefreshLocale();

            // Departments are refreshed before the base call runs its own locale refresh.
            base.RefreshLocale();
        }

        /// <summary> Обновить статистику </summary>
        private void UpdateDailyEarnings(object sender, DailyEarning e)
        {
            // The first push creates the collection from a one-element array with the shared
            // comparer. Later pushes go through HandleRange, so the comparer decides how an
            // incoming entry is matched against existing ones.
            if (this.DepartmentInfos == null)
                this.DepartmentInfos 
                = new RangedCollection<DailyEarningsPOCO, DailyEarning>(new [] { e }, DailyEarningsComparer.Instance);
            else
                this.DepartmentInfos.HandleRange(new [] { e });
            
            // Totals are recomputed over the whole collection rather than adjusted by the pushed
            // entry alone.
            this.CalculateTotalCounts();
        }

        /// <summary> Инициализация </summary>
        public override async Task Initialize()
        {
            // InitTitle, InitData and InitDailyEarnings are async void and are not awaited, so
            // base.Initialize can finish before the title, the sync or the earnings are ready.
            this.InitTitle();
            this.InitData();
            this.InitDailyEarnings();
            await base.Initialize();
        }

        /// <summary> Инициализация данных </summary>
        private async void InitData()
        {
            // Task.Run moves the wrapper call off the caller's thread. The wrapper's own result is
            // not awaited inside the lambda.
            await Task.Run(() =>
            {
                this.ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
                {
                    //Авторизация : работа интернет обмена приложение-сервер перед работой НЕОБХОДИМА
                    if (await Mvx.Resolve<IApplicationTokenCoreService>().Login().ConfigureAwait(false))
                    {
                        // Device synchronization runs only when Login returns true. If login
                        // fails, the sync is skipped and nothing else happens here.
                        await this._synchronizeService.SynchronizeDevice();
                    }
                });
            });
        }

        /// <summary> Инициализация статистики </summary>
        private async void InitDailyEarnings()
        {
            // The semaphore lets only one earnings load run at a time. A load triggered by a
            // reconnect during the initial load waits here until Release.
            await this._blocker.WaitAsync().ConfigureAwait(false);
            // The wrapper's task is awaited, so the semaphore is held until the API call and the
            // collection update have finished.
            await this.ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
            {
                TryApiResult<GetDailyEarningsResponse> response 
                        = await this._reportsApiService.GetDailyEarnings();

                    // If the request fails, the previous collection and totals stay as they were.
                    if (response.OperationSucceeded)
                    {
                        // A successful response replaces the whole collection, which discards
                        // entries merged earlier from pushes.
                        this.DepartmentInfos
                            = new RangedCollection<DailyEarningsPOCO, DailyEarning>(response.Result.DailyEarnings, DailyEarningsComparer.Instance);

                        // This runs inside the semaphore, so totals always match the collection
                        // that was just loaded.
                        this.CalculateTotalCounts();
                    }
            });
            // Releasing here lets the next queued load start.
            this._blocker.Release();
        }

        /// <summary> Вычислить итоги </summary>
        private void CalculateTotalCounts()
        {
            // With no collection, or an empty one, every total is set to zero explicitly. This
            // clears values left over from an earlier load.
            if (this.DepartmentInfos == null || this.DepartmentInfos.Count == 0)
            {
                this.OrdersCount = 0;
                this.OrdersAmount = 0;
                this.RefundsCount = 0;
                this.RefundsAmount = 0;
                this.TotalPaymentsAmount = 0;
                this.CardPaymentsAmount = 0;
                this.CashPaymentAmount = 0;
                this.BankPaymentAmount = 0;
            }
            else
            {
                // Each total is a plain sum over departments. For example, two departments with 3
                // and 5 orders give an OrdersCount of 8. Each setter goes through SetProperty, so
                // bindings are notified.
                this.OrdersCount = this.DepartmentInfos.Sum(x => x.OrderCount);
                this.OrdersAmount = this.DepartmentInfos.Sum(x => x.OrderAmount);
                this.RefundsCount = this.DepartmentInfos.Sum(x => x.RefundCount);
                this.RefundsAmount = this.DepartmentInfos.Sum(x => x.RefundAmount);
                this.TotalPaymentsAmount = this.DepartmentInfos.Sum(x => x.TotalPaymentAmount);
                this.CardPaymentsAmount = this.DepartmentInfos.Sum(x => x.CardPaymentAmount);
                this.CashPaymentAmount = this.DepartmentInfos.Sum(x => x.CashPaymentAmount);
                this.BankPaymentAmount = this.DepartmentInfos.Sum(x => x.BankPaymentAmount);
            }
        }

        /// <summary> Инициализация заголовка </summary>
        private async void InitTitle()
        {
            // Task.Run moves the wrapper call off the caller's thread, in the same pattern as
            // InitData.
            await Task.Run(() =>
            {
                this.ServerCommandWrapperService.ServerCommandWrapperParallel(async () =>
                {
                    // Only the first company returned by the cache is used. With no companies, or
                    // a null or empty name, the title falls back to the person's name alone.
                    String companyName = (await this._companyCacheService.GetCompanies()).FirstOrDefault()?.Name;
                    // The profile is read after the companies are awaited, so it reflects the
                    // profile service state at that moment.
                    Profile profile = this._profileService.Profile;

                    // Without a profile, the Title is left unchanged.
                    if (profile != null)
                    {
                        // With a company name the title reads "Company - Last First Paternal";
                        // without one it reads "Last First Paternal".
                        if (String.IsNullOrEmpty(companyName))
                            this.Title = $"{profile.LastName} {profile.Name} {profile.PaternalName}";
                        else
                            this.Title = $"{companyName} - {profile.LastName} {profile.Name} {profile.PaternalName}";
                    }
                });
            });
        }

        #endregion

        #region Bindings


        /// <summary> Коллекция статистики по выручке подразделений </summary>
        public RangedCollection<DailyEarningsPOCO, DailyEarning> DepartmentInfos 
          { get => this._departmentInfos; set => this.SetProperty(ref this._departmentInfos, value); }
        /// <summary> Количество заказов </summary>
        public int OrdersCount 
          { get => this._ordersCount; set => this.SetProperty(ref this._ordersCount, value); }
        /// <summary> Сумма заказов </summary>
        public double OrdersAmount
          { get => this._ordersAmount; set => this.SetProperty(ref this._ordersAmount, value); }
        /// <summary> Количество возвратов </summary>
        public int RefundsCount 
          { get => this._refundsCount; set => this.SetProperty(ref this._refundsCount, value); }
        /// <summary> Сумма возвратов </summary>
        public double RefundsAmount 
          { get => this._refundsAmount; set => this.SetProperty(ref this._refundsAmount, value); }
        /// <summary> Сумма платежей </summary>
        public double TotalPaymentsAmount 
          { get => this._totalPaymentsAmount; set => this.SetProperty(ref this._totalPaymentsAmount, value); }
        /// <summary> Сумма оплат по карте </summary>
        public double CardPaymentsAmount
          { get => this._cardPaymentsAmount; set => this.SetProperty(ref this._cardPaymentsAmount, value); }
        /// <summary> Сумма оплат наличными </summary>
        public double CashPaymentAmount 
          { get => this._cashPaymentAmount; set => this.SetProperty(ref this._cashPaymentAmount, value); }
        /// <summary> Сумма оплат через банк </summary>
        public double BankPaymentAmount 
          { get => this._bankPaymentAmount; set => this.SetProperty(ref this._bankPaymentAmount, value); }

        #endregion

        /// <summary> Уничтожить </summary>
        public override void OnDestroy()
        {
            // Detaching both handlers stops the hub from calling into a destroyed view model, and
            // stops its event lists from keeping this instance reachable.
            this._notificationHubService.OnUpdateDailyEarning -= this.UpdateDailyEarnings;
            this._notificationHubService.OnSocketChanged -= this.SocketChanged;
            // Base cleanup runs last, after this class's subscriptions are removed.
            base.OnDestroy();
        }
    }
}
