/*
 * Runs the screen that refunds the not-yet-refunded services of one order. Prepare takes the order
 * id from the navigation parameter, and Initialize uses it to load the order, its patient and its
 * services into bindable properties. Each RemoveOrderServiceMessage drops a service from the list
 * and recomputes TotalAmount. RefundOrderCommand picks a flow by department type. The callout flow
 * asks for a cashbox and stores a callout refund; the station flow checks the register, stores a
 * credit payment with the refund, marks the order refunded and, for non-bank payments, runs a
 * refund on the register.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Localization;
using MvvmCross.Platform;
using welbeTra.Core.Common.Database.DbView;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.Messages;
using welbeTra.Core.Helpers;
using welbeTra.Core.Units.Departments.Entities;
using welbeTra.Core.Units.Departments.Enums;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Units.Duties.Services.Abstractions;
using welbeTra.Core.Units.Financial.Models;
using welbeTra.Core.Units.Fr.Models;
using welbeTra.Core.Units.Fr.Services.Abstractions;
using welbeTra.Core.Units.Orders.Entities;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Orders.Services.Abstractions;
using welbeTra.Core.Units.OrderRefunds.Entities;
using welbeTra.Core.Units.OrderRefunds.Models;
using welbeTra.Core.Units.OrderRefunds.Services.Abstractions;
using welbeTra.Core.Units.Payments.Entities;
using welbeTra.Core.Units.Payments.Models;
using welbeTra.Core.Units.Payments.Services.Abstractions;
using welbeTra.Core.Units.Patients.Services.Abstractions;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.ViewModels.Abstract;
using Action = System.Action;

namespace welbeTra.Core.ViewModels.Orders
{
    /// <summary>
    /// Expects Prepare to run before Initialize, and Initialize to find the order before
    /// RefundOrderCommand runs, because both refund flows read _orderId and _order.
    /// </summary>
    public class OrderRefundViewModel : BaseViewModel
    {
        private readonly IOrderCacheService _orderCacheService;
        private readonly IOrderServiceCacheService _orderServiceCacheService;
        private readonly IPatientCacheService _patientCacheService;
        private readonly IOrderRefundOperationService _orderRefundOperationService;
        private readonly IOrderOperationService _orderOperationService;
        private readonly IDutyOperationService _dutyOperationService;
        private readonly IUnisystemFrService _unisystemFrService;
        private readonly IPaymentCacheService _paymentCacheService;
        private readonly IDepartmentObserverService _departmentObserverService;
        private readonly IDepartmentCacheService _departmentCacheService;

        private Operation _operation;
        private string _orderId;
        private OrderEntity _order;
        /// <summary>
        /// Services loaded by Initialize, used to build ItemsSource; later removals change
        /// ItemsSource only.
        /// </summary>
        private List<OrderServicePOCO> _initialOrderServices;
        private PatientFioView _orderPatient;
        private string _departmentId;
        private string _barcode;
        private string _executionTimeString;
        private MvxObservableCollection<OrderServicePOCO> _itemsSource;
        private double _totalAmount;
        private string _comment;
        private MvxAsyncCommand _refundOrderCommand;

        public OrderRefundViewModel(IOrderCacheService orderCacheService,
            IOrderServiceCacheService orderServiceCacheService,
            IPatientCacheService patientCacheService,
            IOrderRefundOperationService orderRefundOperationService,
            IOrderOperationService orderOperationService,
            IDutyOperationService dutyOperationService,
            IUnisystemFrService unisystemFrService,
            IPaymentCacheService paymentCacheService,
            IDepartmentObserverService departmentObserverService,
            IDepartmentCacheService departmentCacheService)
        {
            _orderCacheService = orderCacheService;
            _orderServiceCacheService = orderServiceCacheService;
            _patientCacheService = patientCacheService;
            _orderRefundOperationService = orderRefundOperationService;
            _orderOperationService = orderOperationService;
            _dutyOperationService = dutyOperationService;
            _unisystemFrService = unisystemFrService;
            _paymentCacheService = paymentCacheService;
            _departmentObserverService = departmentObserverService;
            _departmentCacheService = departmentCacheService;

            // The subscription token is kept in Subscriptions, so the handler runs for every
            // removal message while the view model is alive.
            Subscriptions.Add(Messenger.Subscribe<RemoveOrderServiceMessage>(msg =>
            {
                RemoveOrderService(msg.OrderService);
            }));
        }

        /// <summary>
        /// Remove matches by OrderServicePOCO equality; if no item matches, nothing is removed, but
        /// the total is still recomputed.
        /// </summary>
        private void RemoveOrderService(OrderServicePOCO orderService)
        {
            ItemsSource.Remove(orderService);

            // Rounding to two places hides floating-point noise, e.g. 10.1 + 20.2 sums to
            // 30.299999999999997 and is shown as 30.3.
            TotalAmount = Math.Round(ItemsSource.Sum(x => x.Amount), 2);
        }

        /// <summary>
        /// Runs the load inside the busy wrapper. If no order is found, nothing is set and
        /// ItemsSource stays null, so the command later shows the NoServicesToRefund alert.
        /// </summary>
        public override Task Initialize()
        {
            return ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
            {
                var order = await _orderCacheService.GetOrder(_orderId);

                if (order != null)
                {
                    _order = order;
                    DepartmentId = _order.DepartmentId;
                    // Interpolation turns a null barcode into an empty string.
                    Barcode = $"{_order.Barcode}";
                    // ExecutionDateTime is read as a Unix timestamp and formatted with the general
                    // date/long time pattern of the current culture.
                    ExecutionTimeString = _order.ExecutionDateTime.UnixTimeStampToDateTime().ToString("G");

                    // Without a patient id the lookup is skipped and OrderPatient stays null.
                    if (!string.IsNullOrEmpty(_order.PatientId))
                    {
                        OrderPatient = await _patientCacheService.GetPatientForOrder(_order.PatientId);
                    }

                    var orderServices = await _orderServiceCacheService.GetNotRefundedOrderServices(_orderId);

                    _initialOrderServices = orderServices.Select(x => new OrderServicePOCO(x)).ToList();

                    ItemsSource = new MvxObservableCollection<OrderServicePOCO>(_initialOrderServices);
                    TotalAmount = Math.Round(ItemsSource.Sum(x => x.Amount), 2);
                }
            });
        }

        /// <summary>
        /// Stores the operation and order id; Initialize reads _orderId later, so this must run
        /// first.
        /// </summary>
        public override void Prepare(ViewModelParameter parameter)
        {
            var param = parameter.Deserialize<ViewModelOperationParameter>();

            _operation = param.Operation;

            _orderId = param.Id;
        }

        public PatientFioView OrderPatient
        {
            get { return _orderPatient; }
            set { SetProperty(ref _orderPatient, value); }
        }

        public string DepartmentId
        {
            get { return _departmentId; }
            set { SetProperty(ref _departmentId, value); }
        }

        public string Barcode
        {
            get { return _barcode; }
            set { SetProperty(ref _barcode, value); }
        }

        public string ExecutionTimeString
        {
            get { return _executionTimeString; }
            set { SetProperty(ref _executionTimeString, value); }
        }

        public MvxObservableCollection<OrderServicePOCO> ItemsSource
        {
            get { return _itemsSource; }
            set { SetProperty(ref _itemsSource, value); }
        }

        public double TotalAmount
        {
            get { return _totalAmount; }
            set { SetProperty(ref _totalAmount, value); }
        }

        public string Comment
        {
            get { return _comment; }
            set { SetProperty(ref _comment, value); }
        }

        public MvxAsyncCommand RefundOrderCommand
        {
            get
            {
                // Creates the command once and reuses it on later reads.
                return _refundOrderCommand ?? (_refundOrderCommand = new MvxAsyncCommand(() =>
                {
                    return ServerCommandWrapperService.ServerCommandWrapperWithBusy(async () =>
                    {
                        // Guards both a failed load (null) and a list emptied by removals.
                        if (ItemsSource == null || !ItemsSource.Any())
                        {
                            await UserInteractionService.AlertAsync("NoServicesToRefund");
                        }
                        else
                        {
                            var department = await _departmentCacheService.GetDepartment(_order.DepartmentId);

                            if (department.Type == DepartmentTypeEnum.Callout)
                            {
                                await DoRefundOfCalloutOrder();
                            }
                            else
                            {
                                await DoRefundOfStationOrder();
                            }

                            // The screen closes after either flow returns, even when the user
                            // cancelled the confirmation or a check stopped the refund.
                            await NavigationService.Close(this);
                        }
                    });
                }));
            }
        }

        /// <summary>
        /// Gets a cashbox from CalloutRefundViewModel. A null result, or one that deserializes to
        /// no cashbox, ends the flow without saving anything.
        /// </summary>
        private async Task DoRefundOfCalloutOrder()
        {
            var refundCashbox = await NavigationService.Navigate<CalloutRefundViewModel, ViewModelResult>();

            Cashbox selectedCashbox;

            if (refundCashbox != null && ((selectedCashbox = refundCashbox.Deserialize<Cashbox>()) != null))
            {
                // The prompt shows the unrounded sum in "N" format (e.g. 1234.5 as "1,234.50"
                // under an en-US culture), while the saved record uses the rounded TotalAmount.
                string confirmTitle = GetCalloutOrderRefundConfirmTitle(selectedCashbox.Name, $"{ItemsSource.Sum(x => x.Amount):N}");

                if (await UserInteractionService.ConfirmAsync(confirmTitle))
                {
                    string id = Guid.NewGuid().ToString();
                    var time = DateConvertor.GetCurrentTimeInUtc;
                    // The creator id is null when no profile is loaded.
                    var userId = Mvx.Resolve<IProfileService>().Profile?.Id;

                    var calloutOrderRefund = new CalloutOrderRefund
                    {
                        Id = id,
                        OrderId = _orderId,
                        CreationDate = time,
                        CreatorId = userId,
                        Amount = TotalAmount,
                        CashboxId = selectedCashbox.Id,
                        Comment = Comment
                    };

                    // Passes a list built from ItemsSource, so later changes to the bound
                    // collection do not affect the stored services.
                    await _orderRefundOperationService.CreateCalloutOrderRefund(calloutOrderRefund,
                        ItemsSource.ToList());
                }
            }
        }

        /// <summary>
        /// Without a stored payment, the order is refunded as cash.
        /// </summary>
        private async Task DoRefundOfStationOrder()
        {
            var payment = await _paymentCacheService.GetPayment(_order.PaymentId);

            PaymentType paymentType = payment?.Type ?? PaymentType.Cash;

            if (paymentType != PaymentType.Bank)
            {
                // For cash and card, the register is queried before anything is saved. A failed
                // query shows the result code and stops the refund.
                var tryGetCashboxInfo = _unisystemFrService.GetCashboxInfo();

                if (!tryGetCashboxInfo.OperationSucceed)
                {
                    await AsyncAlertFromResources($"Fr error {tryGetCashboxInfo.Result.ResultCode}");
                    return;
                }

                // When the register holds less than the refund, e.g. 50.00 against 80.00, the
                // warning is shown; a card refund then still goes on to confirmation.
                if (tryGetCashboxInfo.Result.MoneyAmount < ItemsSource.Sum(x => x.Amount))
                {
                    await AsyncAlertFromResources("CashboxAmountLowerThanNeededAddMoneyToCashbox");
                    // Only a cash refund is paid out of the register.
                    if (paymentType == PaymentType.Cash)
                        return;
                }
            }

            // Bank refunds reach this point without any register check.
            string confirmTitle = GetConfirmTitle(paymentType, $"{ItemsSource.Sum(x => x.Amount):N}");

            if (await UserInteractionService.ConfirmAsync(confirmTitle))
            {
                // One id serves as both the refund id and the payment's ArticleId.
                string id = Guid.NewGuid().ToString();
                var userId = Mvx.Resolve<IProfileService>().Profile?.Id;
                // The duty is opened for this department and user before any record is written.
                await _dutyOperationService.OpenDutyIfNotExist(DepartmentId, userId);

                var time = DateConvertor.GetCurrentTimeInUtc;

                // Recorded as a credit of the full TotalAmount, using the same payment type as the
                // original order.
                var refundPayment = new PaymentEntity
                {
                    Id = Guid.NewGuid().ToString(),
                    Amount = TotalAmount,
                    Comment = $"Refund for order: {_orderId} with barcode: {_order.Barcode}",
                    DepartmentId = DepartmentId,
                    Type = paymentType,
                    CreationDate = time,
                    ArticleId = id,
                    UserId = userId,
                    DebitCredit = DebitCreditEnum.Credit
                };

                // PaymentId points back to the credit payment, so the refund and payment reference
                // each other.
                var orderRefund = new OrderRefundEntity
                {
                    Id = id,
                    OrderId = _orderId,
                    CreationDate = time,
                    CreatorId = userId,
                    Amount = TotalAmount,
                    PaymentId = refundPayment.Id,
                    Comment = Comment
                };

                // The refund, its payment and the service list are stored first, and the order is
                // marked refunded next; the register refund runs only after both succeed.
                await _orderRefundOperationService.CreateOrderRefund(orderRefund,
                    refundPayment,
                    ItemsSource.ToList());

                await _orderOperationService.Refund(_orderId);

                if (paymentType != PaymentType.Bank)
                {
                    // The tax type comes from the first observed department view and falls back to
                    // the enum default when there is none.
                    var taxType = _departmentObserverService.DepartmentViews.FirstOrDefault()?.TaxType ?? default(TaxTypeEnum);

                    var tryRefundOrder = _unisystemFrService.RefundOrder(ItemsSource.ToList(), paymentType, taxType);

                    // On failure the open receipt is cancelled and the code is shown, but the
                    // saved refund and the order's refunded state stay as they are.
                    if (!tryRefundOrder.OperationSucceed)
                    {
                        _unisystemFrService.CancelReceiptOnFr();
                        await AsyncAlertFromResources(GetText($"{tryRefundOrder.Result.ResultCode} FR ERROR"));
                    }
                }
            }
        }

        /// <summary>
        /// The resource text takes the cashbox name as {0} and the formatted amount as {1}.
        /// </summary>
        private string GetCalloutOrderRefundConfirmTitle(string cashboxName, string amount)
        {
            return string.Format(GetText("RefundCalloutOrderString"), cashboxName, amount);
        }

        /// <summary>
        /// Chooses a resource text per payment type with the amount as {0}; any other type gives an
        /// empty prompt.
        /// </summary>
        private string GetConfirmTitle(PaymentType paymentType, string amount)
        {
            switch (paymentType)
            {
                case PaymentType.Cash:
                    return string.Format(GetText("RefundPaymentTypeCash"), amount);
                case PaymentType.Card:
                    return string.Format(GetText("RefundPaymentTypeCard"), amount);
                case PaymentType.Bank:
                    return string.Format(GetText("RefundPaymentTypeBank"), amount);
            }

            return "";
        }
    }
}
