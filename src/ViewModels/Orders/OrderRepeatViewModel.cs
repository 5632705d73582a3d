using MvvmCross.Core.ViewModels;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.Messages;
using welbeTra.Core.Helpers;
using welbeTra.Core.Units.Orders.Enums;
using welbeTra.Core.Units.Orders.Mappers;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Orders.Services.Abstractions;
using welbeTra.Core.Units.Permissions.Abstractions;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.ViewModels.Abstract;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace welbeTra.Core.ViewModels.Orders
{
    /// <summary>
    /// Repeats a proceeded order: a new order of type Repeat with the source order's patient,
    /// doctor, comment and services under a new barcode. A repeat is not paid and prints no
    /// receipt, so it goes straight to the server without the payment step.
    /// </summary>
    public class OrderRepeatViewModel : BaseViewModel
    {
        private readonly IOrderOperationService _orderOperationService;
        private readonly IOrderCacheService _orderCacheService;
        private readonly IProfileService _profileService;
        private readonly IPermissionService _permissionService;
        private readonly IWebAccessCodeService _webAccessCodeService;
        private readonly IBarcodeSaverService _barcodeSaverService;

        private string _sourceOrderId;

        public OrderRepeatViewModel(
            IOrderOperationService orderOperationService,
            IOrderCacheService orderCacheService,
            IProfileService profileService,
            IPermissionService permissionService,
            IWebAccessCodeService webAccessCodeService,
            IBarcodeSaverService barcodeSaverService)
        {
            _orderOperationService = orderOperationService;
            _orderCacheService = orderCacheService;
            _profileService = profileService;
            _permissionService = permissionService;
            _webAccessCodeService = webAccessCodeService;
            _barcodeSaverService = barcodeSaverService;

            // Services the user takes out of the repeat come in through the messenger, as in the
            // order screen.
            Subscriptions.Add(Messenger.Subscribe<RemoveOrderServiceMessage>(msg =>
                OrderPoco?.RemoveOrderService(msg.OrderService)));
        }

        protected override void RefreshLocale()
        {
            Title = GetText("OrderRepeatTitle");
            base.RefreshLocale();
        }

        #region Navigation

        /// <summary>
        /// The parameter carries the id of the order to repeat; the repeat itself is created here.
        /// </summary>
        public override void Prepare(ViewModelParameter parameter)
        {
            base.Prepare(parameter);
            _sourceOrderId = parameter.Deserialize<ViewModelOperationParameter>().Id;
        }

        public override async Task Initialize()
        {
            await ServerCommandWrapperService.ServerCommandWrapperWithBusy(InitData);
        }

        #endregion

        #region Init methods

        /// <summary>
        /// Loads the source order from the local cache and turns it into a new repeat order.
        /// </summary>
        private async Task InitData()
        {
            var orderPoco = new OrderCompletionPOCO(new ViewModelOperationParameter
            {
                Id = _sourceOrderId,
                Operation = Operation.Update
            });
            await orderPoco.Initialize(_profileService.UserDepartmentIds.FirstOrDefault());

            SourceBarcode = orderPoco.Barcode;

            // RepeatOrder keeps the ids that tubes and questions carry, so the copies lose theirs;
            // otherwise the source order's rows would be moved to the repeat.
            foreach (var tube in orderPoco.PreanalyticsTubesItemsSource)
                tube.Id = null;
            foreach (var question in orderPoco.PreanalyticsQuestionsItemsSource)
                question.Id = null;

            orderPoco.Id = Guid.NewGuid().ToString();
            orderPoco.OrderType = OrderTypes.Repeat;
            orderPoco.Status = OrderStatuses.NewOrder;
            orderPoco.RefundType = OrderRefundType.Default;
            orderPoco.PaymentId = null;
            orderPoco.WebCode = null;
            orderPoco.CreationDateTime = DateConvertor.GetCurrentTimeInUtc;
            orderPoco.Barcode = _barcodeSaverService.GetActualBarcode();

            // Refunded services were given back, so they are not repeated. Removing them recounts
            // the totals and reloads the preanalytics of the rest.
            foreach (var service in orderPoco.OrderServiceItemsSource.Where(x => x.IsRefunded).ToList())
                orderPoco.RemoveOrderService(service);

            orderPoco.EditOrderPermission = new EditOrderPermission
            {
                OrderStatus = orderPoco.Status,
                UserRole = _permissionService.Role,
                IsOrderRepeat = true
            };

            OrderPoco = orderPoco;
        }

        #endregion

        #region Bindable properties

        private OrderCompletionPOCO _orderPoco;
        public OrderCompletionPOCO OrderPoco
        {
            get => _orderPoco;
            set => SetProperty(ref _orderPoco, value);
        }

        private long _sourceBarcode;
        /// <summary>
        /// The barcode of the order being repeated.
        /// </summary>
        public long SourceBarcode
        {
            get => _sourceBarcode;
            set => SetProperty(ref _sourceBarcode, value);
        }

        #endregion

        #region Commands

        private MvxAsyncCommand _repeatOrderCommand;
        public IMvxAsyncCommand RepeatOrderCommand =>
            _repeatOrderCommand ?? (_repeatOrderCommand = new MvxAsyncCommand(async () =>
            {
                await ServerCommandWrapperService.ServerCommandWrapperWithBusy(RepeatOrder);
            }));

        /// <summary>
        /// Checks the services, the new barcode and the preanalytics, then sends the repeat. The
        /// screen stays open after a failed check.
        /// </summary>
        private async Task RepeatOrder()
        {
            if (OrderPoco == null)
                return;

            if (!OrderPoco.OrderServiceItemsSource.Any())
            {
                await AsyncAlertFromResources("AddServicesToOrderString");
                return;
            }

            // The same barcode rules as a proceeded order: 8 or 10 digits, not used locally.
            var barcodeLength = OrderPoco.Barcode.ToString().Length;
            if (OrderPoco.Barcode <= 0 || (barcodeLength != 8 && barcodeLength != 10))
            {
                await AsyncAlertFromResources("EnterCorrectBarcodeString");
                return;
            }

            if (!await _orderCacheService.CheckIfBarcodeExist(OrderPoco.Barcode))
            {
                await AsyncAlertFromResources("BarcodeAlreadyExistString");
                return;
            }

            if (OrderPoco.PreanalyticsLoadingState == PreanalyticsLoadingState.Loading
                || OrderPoco.PreanalyticsLoadingState == PreanalyticsLoadingState.Error)
            {
                var res = await UserInteractionService.ConfirmAsync(GetText("Order.PreanalyticsLoadConfirm"),
                    okText: GetText("YesButtonText"),
                    cancelText: GetText("NoButtonText"));

                if (!res)
                    return;
            }

            var userId = _profileService.Profile?.Id;
            OrderPoco.CreatorId = userId;
            OrderPoco.ResponsibleUserId = userId;
            OrderPoco.WebCode = _webAccessCodeService.GetWebAccessCode(OrderPoco.Barcode);
            OrderPoco.Status = OrderStatuses.ProceededOrder;
            OrderPoco.ExecutionDateTime = DateConvertor.GetCurrentTimeInUtc;

            // The discount list is not loaded here, so the source order's discount id is carried
            // over by hand along with the discounted amounts of its services.
            var orderEntity = OrderPoco.CompletionPocoToEntity();
            orderEntity.DiscountId = OrderPoco.DiscountId;

            // An "invalid_barcode" reply stores the repeat as BarcodeFix; it is fixed from the
            // order screen like any other order.
            await _orderOperationService.RepeatOrder(orderEntity,
                OrderPoco.OrderServiceItemsSource.ToList(),
                OrderPoco.PreanalyticsTubesItemsSource,
                OrderPoco.GetQuestions());

            _barcodeSaverService.SetLastBarcode(OrderPoco.Barcode);

            await NavigationService.Close(this);
        }

        #endregion
    }
}
