using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using welbeTra.Core.Common.Database.DbView;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.Messages;
using welbeTra.Core.Helpers;
using welbeTra.Core.Units.Discounts.DbViews;
using welbeTra.Core.Units.Discounts.Models;
using welbeTra.Core.Units.Discounts.Services.Abstractions;
using welbeTra.Core.Units.Doctors.Services.Abstractions;
using welbeTra.Core.Units.Orders.API.Abstractions;
using welbeTra.Core.Units.Orders.Enums;
using welbeTra.Core.Units.Orders.Mappers;
using welbeTra.Core.Units.Orders.Services.Abstractions;
using welbeTra.Core.Units.Patients.Services.Abstractions;
using welbeTra.Core.Units.Services.DbViews;

namespace welbeTra.Core.Units.Orders.Models
{
    /// <summary>
    /// One order being edited: its services, discount, patient, doctor, barcode and preanalytics.
    /// The totals follow the services; a new order gets its id on the first save or proceed.
    /// </summary>
    public class OrderCompletionPOCO : MvxNotifyPropertyChanged
    {
        private readonly Operation _operation;

        /// <summary>
        /// Counts preanalytics requests, so only the answer to the latest one is shown.
        /// </summary>
        private int _preanalyticsRequest;

        public OrderCompletionPOCO(ViewModelOperationParameter parameter)
        {
            _operation = parameter.Operation;
            Id = parameter.Id;
        }

        #region Order fields

        public string Id { get; set; }
        public string DepartmentId { get; set; }
        public string CreatorId { get; set; }
        public string ResponsibleUserId { get; set; }
        public string CreatorFullName { get; set; }
        public string WebCode { get; set; }
        public string DiscountId { get; set; }
        public string PaymentId { get; set; }
        public string PatientId { get; set; }
        public long CreationDateTime { get; set; }
        public long ExecutionDateTime { get; set; }
        public long LastUpdated { get; set; }
        public OrderStatuses Status { get; set; }
        public OrderTypes OrderType { get; set; }
        public OrderRefundType RefundType { get; set; }

        private long _barcode;
        public long Barcode
        {
            get => _barcode;
            set => SetProperty(ref _barcode, value);
        }

        private string _comment;
        public string Comment
        {
            get => _comment;
            set => SetProperty(ref _comment, value);
        }

        private string _discountNumber;
        public string DiscountNumber
        {
            get => _discountNumber;
            set => SetProperty(ref _discountNumber, value);
        }

        private SubstanceType? _selectedSubstanceType;
        public SubstanceType? SelectedSubstanceType
        {
            get => _selectedSubstanceType;
            set => SetProperty(ref _selectedSubstanceType, value);
        }

        private PatientFioView _selectedPatient;
        /// <summary>
        /// Also sets PatientId, which the callout save links to the address. A different patient is
        /// announced, so the callout lists the new patient's addresses.
        /// </summary>
        public PatientFioView SelectedPatient
        {
            get => _selectedPatient;
            set
            {
                var oldPatientId = PatientId;
                SetProperty(ref _selectedPatient, value);
                PatientId = value?.Id;
                if (oldPatientId != PatientId)
                    Mvx.Resolve<IMvxMessenger>().Publish(new PatientChangedMessage(this, oldPatientId, PatientId));
            }
        }

        private DoctorFioView _selectedDoctor;
        public DoctorFioView SelectedDoctor
        {
            get => _selectedDoctor;
            set => SetProperty(ref _selectedDoctor, value);
        }

        #endregion

        #region Patient and doctor search

        private string _patientAutocompleteText;
        /// <summary>
        /// Three or more characters list the matching patients of the local cache.
        /// </summary>
        public string PatientAutocompleteText
        {
            get => _patientAutocompleteText;
            set
            {
                SetProperty(ref _patientAutocompleteText, value);
                if (value?.Length >= 3)
                    SearchPatients(value);
            }
        }

        private MvxObservableCollection<PatientFioView> _patientsAutocomplete;
        public MvxObservableCollection<PatientFioView> PatientsAutocomplete
        {
            get => _patientsAutocomplete;
            set => SetProperty(ref _patientsAutocomplete, value);
        }

        private string _doctorAutocompleteText;
        /// <summary>
        /// Three or more characters list the matching doctors of the local cache.
        /// </summary>
        public string DoctorAutocompleteText
        {
            get => _doctorAutocompleteText;
            set
            {
                SetProperty(ref _doctorAutocompleteText, value);
                if (value?.Length >= 3)
                    SearchDoctors(value);
            }
        }

        private MvxObservableCollection<DoctorFioView> _doctorsAutocomplete;
        public MvxObservableCollection<DoctorFioView> DoctorsAutocomplete
        {
            get => _doctorsAutocomplete;
            set => SetProperty(ref _doctorsAutocomplete, value);
        }

        #endregion

        #region Discount and totals

        private MvxObservableCollection<OrderDiscountView> _discountsItemsSource = new MvxObservableCollection<OrderDiscountView>();
        public MvxObservableCollection<OrderDiscountView> DiscountsItemsSource
        {
            get => _discountsItemsSource;
            set => SetProperty(ref _discountsItemsSource, value);
        }

        private OrderDiscountView _selectedDiscount;
        /// <summary>
        /// A new choice is applied to every service of a draft and the totals are recounted.
        /// </summary>
        public OrderDiscountView SelectedDiscount
        {
            get => _selectedDiscount;
            set
            {
                if (!SetProperty(ref _selectedDiscount, value))
                    return;

                DiscountId = value?.Id;
                ApplyDiscount();
            }
        }

        private double _amount;
        /// <summary>
        /// What the patient pays: the sum of the service amounts after discount, refunded services
        /// included (a refund is a separate document).
        /// </summary>
        public double Amount
        {
            get => _amount;
            private set => SetProperty(ref _amount, value);
        }

        private double _price;
        public double Price
        {
            get => _price;
            private set => SetProperty(ref _price, value);
        }

        private double _discountAmount;
        public double DiscountAmount
        {
            get => _discountAmount;
            private set => SetProperty(ref _discountAmount, value);
        }

        private int _totalWorkingDays;
        /// <summary>
        /// The services run side by side, so the order is ready when its slowest service is.
        /// </summary>
        public int TotalWorkingDays
        {
            get => _totalWorkingDays;
            private set => SetProperty(ref _totalWorkingDays, value);
        }

        #endregion

        #region Services and preanalytics

        private MvxObservableCollection<OrderServicePOCO> _orderServiceItemsSource = new MvxObservableCollection<OrderServicePOCO>();
        public MvxObservableCollection<OrderServicePOCO> OrderServiceItemsSource
        {
            get => _orderServiceItemsSource;
            set => SetProperty(ref _orderServiceItemsSource, value);
        }

        private List<PreanalyticTube> _preanalyticsTubesItemsSource = new List<PreanalyticTube>();
        public List<PreanalyticTube> PreanalyticsTubesItemsSource
        {
            get => _preanalyticsTubesItemsSource;
            set => SetProperty(ref _preanalyticsTubesItemsSource, value);
        }

        private IList<PreanalyticQuestion> _preanalyticsQuestionsItemsSource = new List<PreanalyticQuestion>();
        /// <summary>
        /// The answers are typed into these items.
        /// </summary>
        public IList<PreanalyticQuestion> PreanalyticsQuestionsItemsSource
        {
            get => _preanalyticsQuestionsItemsSource;
            set => SetProperty(ref _preanalyticsQuestionsItemsSource, value);
        }

        private PreanalyticsLoadingState _preanalyticsLoadingState;
        public PreanalyticsLoadingState PreanalyticsLoadingState
        {
            get => _preanalyticsLoadingState;
            set => SetProperty(ref _preanalyticsLoadingState, value);
        }

        #endregion

        #region Permission

        /// <summary>
        /// The permission of the order shown last; every service row reads it.
        /// </summary>
        public static EditOrderPermission EditOrderPermissionForServices { get; private set; }

        private EditOrderPermission _editOrderPermission;
        /// <summary>
        /// Set by the screen from the status and the user's role. Left null by Initialize.
        /// </summary>
        public EditOrderPermission EditOrderPermission
        {
            get => _editOrderPermission;
            set
            {
                SetProperty(ref _editOrderPermission, value);
                EditOrderPermissionForServices = value;
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Asks the callout to add a fresh copy of this order as a new tab.
        /// </summary>
        public IMvxAsyncCommand RepeatOrderCommand => _repeatOrderCommand ??
            (_repeatOrderCommand = new MvxAsyncCommand(async () =>
                Mvx.Resolve<IMvxMessenger>().Publish(new RepeatCalloutOrderMessage(this))));

        /// <summary>
        /// Asks the callout to refund this order.
        /// </summary>
        public IMvxAsyncCommand RefundOrderCommand => _refundOrderCommand ??
            (_refundOrderCommand = new MvxAsyncCommand(async () =>
                Mvx.Resolve<IMvxMessenger>().Publish(new RefundCalloutOrderMessage(this, Id))));

        private MvxAsyncCommand _repeatOrderCommand;
        private MvxAsyncCommand _refundOrderCommand;

        #endregion

        #region Methods

        /// <summary>
        /// A new order starts now in the given department. An existing one is read from the local
        /// cache with its patient, doctor, services, tubes and questions; its discount is matched
        /// by DiscountId once the screen has loaded the discounts.
        /// </summary>
        public async Task Initialize(string departmentId)
        {
            DepartmentId = departmentId;

            var order = _operation == Operation.Update && !string.IsNullOrEmpty(Id)
                ? await Mvx.Resolve<IOrderCacheService>().GetOrder(Id)
                : null;

            if (order == null)
            {
                CreationDateTime = DateConvertor.GetCurrentTimeInUtc;
                return;
            }

            DepartmentId = order.DepartmentId ?? departmentId;
            CreatorId = order.CreatorId;
            ResponsibleUserId = order.ResponsibleUserId;
            CreatorFullName = order.CreatorFullName;
            WebCode = order.WebCode;
            DiscountId = order.DiscountId;
            DiscountNumber = order.DiscountNumber;
            PaymentId = order.PaymentId;
            Barcode = order.Barcode;
            Comment = order.Comment;
            CreationDateTime = order.CreationDateTime;
            ExecutionDateTime = order.ExecutionDateTime;
            LastUpdated = order.LastUpdated;
            Status = order.Status;
            OrderType = order.OrderType;
            RefundType = order.RefundType;
            SelectedSubstanceType = order.SubstanceType;
            Amount = order.Amount;
            Price = order.Price;
            DiscountAmount = order.DiscountAmount;
            TotalWorkingDays = order.WorkingDays;

            // The stored patient is no change of patient.
            PatientId = order.PatientId;
            if (!string.IsNullOrEmpty(order.PatientId))
                SelectedPatient = await Mvx.Resolve<IPatientCacheService>().GetPatientForOrder(order.PatientId);
            PatientId = order.PatientId;

            if (!string.IsNullOrEmpty(order.DoctorId))
                SelectedDoctor = await Mvx.Resolve<IDoctorCacheService>().GetOrderDoctor(order.DoctorId);

            var services = await Mvx.Resolve<IOrderServiceCacheService>().GetAllOrderServices(Id);
            OrderServiceItemsSource = new MvxObservableCollection<OrderServicePOCO>(services.Select(x => new OrderServicePOCO(x)));

            PreanalyticsTubesItemsSource = (await Mvx.Resolve<IOrderTubeCacheService>().GetOrderTubes(Id)).ToModels();
            PreanalyticsQuestionsItemsSource = (await Mvx.Resolve<IOrderQuestionCacheService>().GetOrderQuestions(Id)).ToModels();
            PreanalyticsLoadingState = PreanalyticsLoadingState.Loaded;

            // A draft saved while preanalytics could not be had asks for them again.
            if (IsDraft && OrderServiceItemsSource.Any()
                && !PreanalyticsTubesItemsSource.Any() && !PreanalyticsQuestionsItemsSource.Any())
                LoadPreanalytics();
        }

        /// <summary>
        /// Saves the order as a draft: a new order gets its id and becomes SavedOrder. The desk lists
        /// orders by execution time, so a draft is listed on the day it was saved.
        /// </summary>
        public async Task SaveOrder()
        {
            if (string.IsNullOrEmpty(Id))
                Id = Guid.NewGuid().ToString();

            ExecutionDateTime = DateConvertor.GetCurrentTimeInUtc;

            if (Status == OrderStatuses.NewOrder)
                Status = OrderStatuses.SavedOrder;

            await Mvx.Resolve<IOrderOperationService>().SaveOrder(this.CompletionPocoToEntity(),
                OrderServiceItemsSource.ToList(), PreanalyticsTubesItemsSource, GetQuestions());
        }

        /// <summary>
        /// Adds the picked service with the selected discount applied. A service already in the
        /// order is not added twice. Preanalytics reload in the background.
        /// </summary>
        public async Task AddServiceToOrder(DepartmentOrderServiceMaterialView item)
        {
            var orderService = item?.Service.ToOrderServicePOCO();
            if (orderService == null || OrderServiceItemsSource.Any(x => x.ServiceId == orderService.ServiceId))
                return;

            orderService.MaterialIds = item.MaterialIds;
            await Mvx.Resolve<IDiscountCounterService>()
                .CalculteOrderServiceDiscount(await GetOrderDiscount(), orderService, DepartmentId);

            OrderServiceItemsSource.Add(orderService);
            CalculateTotals();
            LoadPreanalytics();
        }

        public void RemoveOrderService(OrderServicePOCO orderService)
        {
            if (!OrderServiceItemsSource.Remove(orderService))
                return;

            CalculateTotals();
            LoadPreanalytics();
        }

        public List<PreanalyticQuestion> GetQuestions()
        {
            return PreanalyticsQuestionsItemsSource.ToList();
        }

        /// <summary>
        /// Only New and Saved orders are still edited; the amounts of the others were paid.
        /// </summary>
        private bool IsDraft => Status == OrderStatuses.NewOrder || Status == OrderStatuses.SavedOrder;

        /// <summary>
        /// The selected discount with the services it covers, or null without a discount.
        /// </summary>
        private async Task<OrderComplexDiscount> GetOrderDiscount()
        {
            if (SelectedDiscount == null)
                return null;

            var services = await Mvx.Resolve<IDiscountServiceCacheService>().GetServicesForDiscount(SelectedDiscount.Id);
            return new OrderComplexDiscount(SelectedDiscount, services.Select(x => x.Id).ToList());
        }

        private async void ApplyDiscount()
        {
            if (!IsDraft)
                return;

            await Mvx.Resolve<IDiscountCounterService>()
                .CalculateOrderServicesDiscount(await GetOrderDiscount(), OrderServiceItemsSource.ToList(), DepartmentId);
            CalculateTotals();
        }

        private async void SearchPatients(string query)
        {
            var patients = await Mvx.Resolve<IPatientCacheService>().SearchPatientsForAutoComplete(query);
            PatientsAutocomplete = new MvxObservableCollection<PatientFioView>(patients);
        }

        private async void SearchDoctors(string query)
        {
            var doctors = await Mvx.Resolve<IDoctorCacheService>().SearchDoctorsForAutoComplete(query);
            DoctorsAutocomplete = new MvxObservableCollection<DoctorFioView>(doctors);
        }

        private void CalculateTotals()
        {
            var services = OrderServiceItemsSource.ToList();
            Price = Math.Round(services.Sum(x => x.Price), 2);
            Amount = Math.Round(services.Sum(x => x.Amount), 2);
            DiscountAmount = Math.Round(services.Sum(x => x.DiscountAmount), 2);
            TotalWorkingDays = services.Count == 0 ? 0 : services.Max(x => x.WorkingDays);
        }

        /// <summary>
        /// Asks the server for the tubes and questions of the current services. Answers already
        /// given, and the ids of items already stored, are kept for the same question or tube.
        /// </summary>
        private async void LoadPreanalytics()
        {
            var request = ++_preanalyticsRequest;
            var codes = OrderServiceItemsSource.Select(x => x.Code).ToList();

            if (!codes.Any())
            {
                PreanalyticsTubesItemsSource = new List<PreanalyticTube>();
                PreanalyticsQuestionsItemsSource = new List<PreanalyticQuestion>();
                PreanalyticsLoadingState = PreanalyticsLoadingState.NotLoaded;
                return;
            }

            PreanalyticsLoadingState = PreanalyticsLoadingState.Loading;

            var result = await Mvx.Resolve<IOrdersApiService>().GetPreanalytics(DepartmentId, codes);
            if (request != _preanalyticsRequest)
                return;

            if (!result.OperationSucceeded)
            {
                PreanalyticsLoadingState = PreanalyticsLoadingState.Error;
                return;
            }

            var tubes = result.Result?.Tubes ?? new List<PreanalyticTube>();
            foreach (var tube in tubes)
                tube.Id = tube.Id ?? PreanalyticsTubesItemsSource.FirstOrDefault(x => x.ExtId == tube.ExtId)?.Id;

            var questions = result.Result?.Questions ?? new List<PreanalyticQuestion>();
            foreach (var question in questions)
            {
                var old = PreanalyticsQuestionsItemsSource.FirstOrDefault(x => x.ExtId == question.ExtId);
                question.Id = question.Id ?? old?.Id;
                question.Answer = old?.Answer ?? question.Answer;
            }

            PreanalyticsTubesItemsSource = tubes;
            PreanalyticsQuestionsItemsSource = questions;
            PreanalyticsLoadingState = PreanalyticsLoadingState.Loaded;
        }

        #endregion
    }
}
