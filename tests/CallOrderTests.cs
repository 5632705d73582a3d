using MvvmCross.Core.Navigation;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Database.DbView;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.ViewModelParameters;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Units.Addresses.DbViews;
using welbeTra.Core.Units.Addresses.Services.Abstractions;
using welbeTra.Core.Units.Callouts.Entities;
using welbeTra.Core.Units.Callouts.Enums;
using welbeTra.Core.Units.Callouts.Models;
using welbeTra.Core.Units.Callouts.Services.Abstractions;
using welbeTra.Core.Units.Cities.Entities;
using welbeTra.Core.Units.Cities.Services.Abstractions;
using welbeTra.Core.Units.Companies.Entities;
using welbeTra.Core.Units.Companies.Services.Abstractions;
using welbeTra.Core.Units.Departments.DbViews;
using welbeTra.Core.Units.Departments.Services.Abstractions;
using welbeTra.Core.Units.Discounts.DbViews;
using welbeTra.Core.Units.Discounts.Services.Abstractions;
using welbeTra.Core.Units.Financial.Models;
using welbeTra.Core.Units.Menu.Abstractions;
using welbeTra.Core.Units.Menu.Models;
using welbeTra.Core.Units.Orders.API.Abstractions;
using welbeTra.Core.Units.Orders.DTO;
using welbeTra.Core.Units.Orders.Services.Abstractions;
using welbeTra.Core.Units.Orders.Services.Implementation;
using welbeTra.Core.Units.Permissions.Abstractions;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.Units.Profile.Models;
using welbeTra.Core.Units.Services.DbViews;
using welbeTra.Core.Units.Services.Services.Abstractions;
using welbeTra.Core.Units.Users.DbViews;
using welbeTra.Core.Units.Users.Enums;
using welbeTra.Core.Units.Users.Services.Abstractions;
using welbeTra.Core.Units.WorkSchedules.Models;
using welbeTra.Core.Units.WorkSchedules.Services.Abstractions;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.Orders;
using welbeTra.Core.ViewModels.Orders.ViewModelUnits;
using Xunit;
using static welbeTra.Core.Tests.OrderCompletionTests;

namespace welbeTra.Core.Tests
{
    /// <summary>
    /// The callout editor (jobs D7-D10): a callout started from the board gets its department, city,
    /// nurse, address and first tab; saving checks the tab and the nurse, then sends the callout with
    /// its orders and services; a finished callout is refunded once; a started one is not deleted.
    /// </summary>
    public class CallOrderTests
    {
        private readonly List<string> _alerts = new List<string>();
        private readonly List<Exception> _errors = new List<Exception>();
        private SetCallout _sent;
        private bool _nurseFree;
        private bool _closed;
        private string _refundedInto;

        public CallOrderTests()
        {
            Mvx.ClearAll();
            Mvx.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            Mvx.RegisterSingleton(Fake<IMenuService>.Of((name, args) => new List<CoreMenuItem>()));
            Mvx.RegisterSingleton(Fake<INotificationHubService>.Of((name, args) => null));
            Mvx.RegisterSingleton(Fake<IExceptionHandlerService>.Of((name, args) => { _errors.Add((Exception)args[0]); return null; }));
            Mvx.RegisterSingleton(Fake<IUserInteractionService>.Of((name, args) =>
            {
                if (name == "AlertAsync")
                    _alerts.Add((string)args[0]);
                return Task.FromResult(true);
            }));
            Mvx.RegisterSingleton(Fake<IMvxNavigationService>.Of((name, args) =>
            {
                if (name == "Close")
                    _closed = true;
                return name == "Close" ? Task.FromResult(true)
                    : (object)Task.FromResult(new ViewModelResult(new Cashbox { Id = "cashbox" }));
            }));
            Mvx.RegisterSingleton<IDiscountCounterService>(new DiscountCounterService(
                Fake<IDepartmentServiceInfoCacheService>.Of((name, args) => Task.FromResult<bool?>(true))));
            Mvx.RegisterSingleton(Fake<IOrdersApiService>.Of((name, args) =>
                Task.FromResult(new TryApiResult<GetPreanalyticsResponse>(true, new GetPreanalyticsResponse(), null))));
        }

        private CallOrderViewModel Screen(CalloutViewModelParameter parameter)
        {
            var screen = new CallOrderViewModel(
                Fake<IDepartmentCacheService>.Of((name, args) => Task.FromResult(new List<DepartmentView>
                    { new DepartmentView { Id = "other" }, new DepartmentView { Id = "dep" } })),
                Fake<ICityCacheService>.Of((name, args) => Task.FromResult(new List<CityEntity> { new CityEntity { Id = "city" } })),
                Fake<IProfileService>.Of((name, args) => new Profile { Id = "me", CompanyId = "co", DepartmentIds = new List<string> { "dep" } }),
                Fake<IDepartmentServiceInfoCacheService>.Of((name, args) => name == "GetAvaliableServicesForDepartmentCallout"
                    ? Task.FromResult(new List<DepartmentCalloutServiceMaterialView>
                        { new DepartmentCalloutServiceMaterialView { Service = new CalloutServiceView { ServiceId = "visit", Price = 150 } } })
                    : (object)Task.FromResult(new List<DepartmentOrderServiceMaterialView>
                        { new DepartmentOrderServiceMaterialView { Service = new DepartmentOrderServiceView { Id = "dsA", ServiceId = "A", Code = "A", Price = 333 } } })),
                Fake<IUserCacheService>.Of((name, args) => Task.FromResult(new UserView { Id = "nurse" })),
                Fake<IDiscountCacheService>.Of((name, args) => Task.FromResult(new List<OrderDiscountView>())),
                Fake<ICalloutOrderCacheService>.Of((name, args) => Task.FromResult(new List<CalloutOrderEntity>())),
                Fake<IAddressCacheService>.Of((name, args) => Task.FromResult(new List<AddressView>())),
                Fake<IWorkScheduleOperationService>.Of((name, args) => name == "CheckNurceWorkSchedule"
                    ? Task.FromResult(_nurseFree)
                    : name == "GetUserSchedeules"
                        ? Task.FromResult(TryResult.Create(true, new CompletedWorkSchedule { StartTime = ((DateTime)args[2]).Date.AddHours(8) }))
                        : (object)Task.FromResult(TryResult.Create(true, new List<UserScheduleVeiw>
                            { new UserScheduleVeiw { Id = "other" }, new UserScheduleVeiw { Id = "nurse" } }))),
                Fake<ICalloutOperationService>.Of((name, args) =>
                {
                    if (name == "RefundCallout")
                        _refundedInto = (string)args[1];
                    else
                        _sent = args[0] as SetCallout;
                    return Task.FromResult(TryResult.Create(true, string.Empty));
                }),
                Fake<ICalloutCacheService>.Of((name, args) => null),
                Fake<ICompanyCacheService>.Of((name, args) => Task.FromResult(new CompanyEntity { Id = "co", CalloutServiceCategoryId = "cat" })),
                Fake<ICalloutServiceCacheService>.Of((name, args) => Task.FromResult(new List<CalloutServiceEntity>())),
                Fake<IOrderCacheService>.Of((name, args) => null),
                Fake<IPermissionService>.Of((name, args) => RoleEnum.CallCenterManager));
            screen.Prepare(new ViewModelParameter(parameter));
            return screen;
        }

        [Fact]
        public async Task New_callout_is_checked_and_sent_with_its_orders_and_services()
        {
            var date = DateTime.Today.AddDays(2).AddHours(10);
            var screen = Screen(new CalloutViewModelParameter
            {
                Operation = Operation.Create, DepartmentId = "dep", CityId = "city", ResponsibleUserId = "nurse",
                InitialDate = date, LocationParameter = new LocationParameter { Lat = 50.4, Lon = 30.5, Address = "Khreshchatyk 1" }
            });
            await screen.Initialize();

            Assert.Equal("dep", screen.SelectedDepartment.Id);
            Assert.Equal("city", screen.SelectedCity.Id);
            Assert.Equal("nurse", screen.SelectedResponsibleUser.Id);
            Assert.Equal(date.Date.AddHours(8), screen.StartDate);
            Assert.Equal("Khreshchatyk 1", screen.SelectedAddress.Description);
            var tab = Assert.Single(screen.ItemsSource);
            Assert.Same(tab, screen.SelectedTab);

            // A tab without a patient is not sent.
            screen.SaveOrderCalloutCommand.Execute(null);
            Assert.Equal(Resources.Translator.GetText("NoPatientInCalloutOrderString"), _alerts.Last());

            tab.SelectedPatient = new PatientFioView { Id = "pat" };
            await screen.ServicePickUpDoubleClickCommand.ExecuteAsync(screen.ServicesItemsSource.Single());
            screen.SelectedCalloutServices = new MvvmCross.Core.ViewModels.MvxObservableCollection<DepartmentCalloutServiceMaterialView>(screen.CalloutServicesItemsSource);
            Assert.Equal(483, screen.TotalAmount, 2);

            // A nurse busy at that time is not booked.
            screen.SaveOrderCalloutCommand.Execute(null);
            Assert.Equal(Resources.Translator.GetText("NurceBusyAtThisMomentString"), _alerts.Last());
            Assert.Null(_sent);

            _nurseFree = true;
            screen.SaveOrderCalloutCommand.Execute(null);
            Assert.Null(_sent.Id);
            Assert.Equal(("dep", "city", "nurse", date), (_sent.DepartmentId, _sent.CityId, _sent.ResponsibleUserId, _sent.SheduledDateTime));
            Assert.Equal(new[] { "visit" }, _sent.ServiceIds);
            Assert.Equal(483, _sent.TotalAmount, 2);
            var order = Assert.Single(_sent.Orders);
            Assert.Equal(("pat", "nurse"), (order.PatientId, order.ResponsibleUserId));
            Assert.Equal(new[] { "A" }, order.OrdersServices.Select(x => x.ServiceId));
            Assert.Equal("Khreshchatyk 1", _sent.Address.Description);
            Assert.True(_closed);
            Assert.Empty(_errors);
        }

        [Fact]
        public async Task Only_a_finished_callout_is_refunded_once_and_a_started_one_is_not_deleted()
        {
            var screen = Screen(new CalloutViewModelParameter { Operation = Operation.Update, Id = "callout" });

            screen.Status = CalloutStatusEnum.PartialyFinished;
            await screen.Refund();
            Assert.Equal(Resources.Translator.GetText("CannotRefundNotFinishedCalloutString"), _alerts.Last());

            screen.DeleteCommand.Execute(null);
            Assert.Equal(Resources.Translator.GetText("CannotDeleteCompletedOrInProgressCallout"), _alerts.Last());
            Assert.False(_closed);

            screen.Status = CalloutStatusEnum.Finished;
            await screen.Refund();
            Assert.Equal("cashbox", _refundedInto);
            Assert.True(screen.Refunded);

            _refundedInto = null;
            await screen.Refund();
            Assert.Equal(Resources.Translator.GetText("CalloutAlreadyRefunded"), _alerts.Last());
            Assert.Null(_refundedInto);
        }
    }
}
