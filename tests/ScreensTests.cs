using MvvmCross.Core.Navigation;
using MvvmCross.Platform;
using MvvmCross.Plugins.Messenger;
using welbeTra.Core.Common.Abstractions;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.POCO;
using welbeTra.Core.Common.Models.ViewModelParameters;
using welbeTra.Core.PlatformAbstractions;
using welbeTra.Core.Units.Menu.Abstractions;
using welbeTra.Core.Units.Menu.Models;
using welbeTra.Core.Units.Orders.API.Abstractions;
using welbeTra.Core.Units.Orders.DbViews;
using welbeTra.Core.Units.Orders.DTO;
using welbeTra.Core.Units.Orders.Entities;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Orders.Services.Abstractions;
using welbeTra.Core.Units.Permissions.Abstractions;
using welbeTra.Core.Units.Profile.Abstractions;
using welbeTra.Core.Units.Users.Entities;
using welbeTra.Core.Units.Users.Services.Abstractions;
using welbeTra.Core.Units.WorkSchedules.DTO;
using welbeTra.Core.Units.WorkSchedules.Models;
using welbeTra.Core.Units.WorkSchedules.Services.Abstractions;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.Orders;
using welbeTra.Core.ViewModels.WorkSheduler;
using Xunit;
using static welbeTra.Core.Tests.OrderCompletionTests;

namespace welbeTra.Core.Tests
{
    /// <summary>
    /// The repeat order (job B6) and the month schedule (job G4) screens, opened through navigation.
    /// </summary>
    public class ScreensTests
    {
        private readonly MvxNavigationService _navigation = new MvxNavigationService();
        private readonly List<string> _alerts = new List<string>();

        public ScreensTests()
        {
            Mvx.ClearAll();
            Mvx.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
            Mvx.RegisterSingleton<IMvxNavigationService>(_navigation);
            Mvx.RegisterSingleton(Fake<IMenuService>.Of((name, args) => new List<CoreMenuItem>()));
            Mvx.RegisterSingleton(Fake<INotificationHubService>.Of((name, args) => null));
            Mvx.RegisterSingleton(Fake<IExceptionHandlerService>.Of((name, args) => throw (Exception)args[0]));
            Mvx.RegisterSingleton(Fake<INetworkAccessibilityService>.Of((name, args) => true));
            Mvx.RegisterSingleton(Fake<IUserInteractionService>.Of((name, args) =>
            {
                _alerts.Add((string)args[0]);
                return Task.FromResult(true);
            }));
        }

        [Fact]
        public async Task Repeat_is_a_new_unpaid_order_that_leaves_the_source_rows_alone()
        {
            OrderEntity repeat = null;
            List<OrderServicePOCO> services = null;
            List<PreanalyticTube> tubes = null;
            Mvx.RegisterSingleton(Fake<IOrderCacheService>.Of((name, args) => name == "GetOrder"
                ? Task.FromResult(new OrderEntity { Id = "o1", Barcode = 12345678, Status = OrderStatuses.ProceededOrder, PaymentId = "p1", DepartmentId = "dep" })
                : (object)Task.FromResult(true)));
            Mvx.RegisterSingleton(Fake<IOrderServiceCacheService>.Of((name, args) => Task.FromResult(new List<OrderServiceView>
            {
                new OrderServiceView { Id = "s1", ServiceId = "A", Code = "A" },
                new OrderServiceView { Id = "s2", ServiceId = "B", Code = "B", IsRefunded = true }
            })));
            Mvx.RegisterSingleton(Fake<IOrderTubeCacheService>.Of((name, args) => Task.FromResult(new List<OrderTubeEntity> { new OrderTubeEntity { Id = "t1", OrderId = "o1", ExtId = 1 } })));
            Mvx.RegisterSingleton(Fake<IOrderQuestionCacheService>.Of((name, args) => Task.FromResult(new List<OrderQuestionEntity>())));
            // Preanalytics cannot be had, so the stored tubes stay and the user is asked to go on.
            Mvx.RegisterSingleton(Fake<IOrdersApiService>.Of((name, args) => Task.FromResult(new TryApiResult<GetPreanalyticsResponse>(false, null, "error"))));
            Mvx.RegisterSingleton(Fake<IProfileService>.Of((name, args) => name == "get_Profile"
                ? new Units.Profile.Models.Profile { Id = "nurse" } : (object)new List<string> { "dep" }));
            Mvx.RegisterSingleton(Fake<IPermissionService>.Of((name, args) => default(Units.Users.Enums.RoleEnum)));
            Mvx.RegisterSingleton(Fake<IWebAccessCodeService>.Of((name, args) => "web"));
            Mvx.RegisterSingleton(Fake<IBarcodeSaverService>.Of((name, args) => name == "GetActualBarcode" ? 87654321L : (object)null));
            Mvx.RegisterSingleton(Fake<IOrderOperationService>.Of((name, args) =>
            {
                repeat = (OrderEntity)args[0];
                services = (List<OrderServicePOCO>)args[1];
                tubes = (List<PreanalyticTube>)args[2];
                return Task.CompletedTask;
            }));

            await _navigation.Navigate<OrderRepeatViewModel, ViewModelParameter>(new ViewModelParameter(
                new ViewModelOperationParameter { Id = "o1", Operation = Operation.Create }));
            var screen = (OrderRepeatViewModel)_navigation.Stack.Single();
            await screen.RepeatOrderCommand.ExecuteAsync();

            Assert.NotEqual("o1", repeat.Id);
            Assert.Equal(OrderTypes.Repeat, repeat.OrderType);
            Assert.Equal(OrderStatuses.ProceededOrder, repeat.Status);
            Assert.Equal(87654321, repeat.Barcode);
            Assert.Null(repeat.PaymentId);
            Assert.Equal(new[] { "A" }, services.Select(x => x.ServiceId));
            Assert.Null(tubes.Single().Id);
            Assert.Empty(_navigation.Stack);
        }

        [Fact]
        public async Task Month_template_goes_to_the_checked_days_and_the_row_keeps_the_grid_days()
        {
            MonthWorkScheduleData sent = null;
            Mvx.RegisterSingleton(Fake<IUserCacheService>.Of((name, args) => Task.FromResult(new List<UserAddressEntity> { new UserAddressEntity { Id = "a1" } })));
            Mvx.RegisterSingleton(Fake<IWorkScheduleOperationService>.Of((name, args) =>
            {
                sent = (MonthWorkScheduleData)args[0];
                return Task.FromResult(new TryApiResult<MonthWorkScheduleResponse>(true, new MonthWorkScheduleResponse
                {
                    WorkSchedules = new Dictionary<string, List<DayWorkSchedule>>
                    {
                        ["u1"] = sent.DayNumbers.Select(d => new DayWorkSchedule { AddressId = "a1", Day = new DateTime(2025, 3, d), DayWorkSchedules = sent.WorkSchedules }).ToList()
                    },
                    DaysCalloutExists = new List<DateTime> { new DateTime(2025, 3, 3) }
                }, null));
            }));
            // The grid row starts on the last Monday of February.
            var grid = new List<ShedulePOCO>
            {
                new ShedulePOCO { UserId = "u1", Date = new DateTime(2025, 2, 24), AddressId = "a1", SheduleUnits = new() },
                new ShedulePOCO { UserId = "u1", Date = new DateTime(2025, 3, 10), AddressId = "a1", SheduleUnits = new() }
            };

            var closed = _navigation.Navigate<MonthsEditSheduleViewModel, ViewModelParameter, ViewModelResult>(
                new ViewModelParameter(new MonthEditScheduleParameter("u1", new DateTime(2025, 3, 15), grid)));
            var screen = (MonthsEditSheduleViewModel)_navigation.Stack.Single();

            await screen.SaveChangesCommand.ExecuteAsync();
            Assert.Null(sent);

            screen.Days[2].IsSelected = screen.Days[4].IsSelected = true;
            await screen.AddSheduleUnitCommand.ExecuteAsync();
            screen.SheduleUnits[0].SelectedFromDate = new DateTime(2025, 3, 1, 9, 0, 0);
            screen.SheduleUnits[0].SelectedToDate = new DateTime(2025, 3, 1, 13, 0, 0);
            await screen.SaveChangesCommand.ExecuteAsync();

            Assert.Equal(new[] { 3, 5 }, sent.DayNumbers);
            Assert.Equal("a1", sent.AddressId);
            Assert.Equal(new DateTime(2025, 3, 1), sent.Date);
            Assert.Contains(_alerts, x => x.Contains("3"));

            var row = (await closed).Deserialize<Dictionary<string, List<DayWorkSchedule>>>()["u1"];
            Assert.Equal(new[] { 24, 3, 5, 10 }, row.OrderBy(x => x.Day).Select(x => x.Day.Day));
            Assert.Equal(9, row.Single(x => x.Day.Day == 5).DayWorkSchedules.Single().From.Hour);
        }
    }
}
