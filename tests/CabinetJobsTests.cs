using Newtonsoft.Json.Linq;
using welbeTra.Core.Common.Database.DbView;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Models;
using welbeTra.Core.Common.Models.POCO;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Orders.Enums;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Sip.Enums;
using welbeTra.Core.Units.Users.DbViews;
using welbeTra.Core.Units.WorkSchedules.Enums;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.Cabinet;
using welbeTra.Core.ViewModels.Orders;
using welbeTra.Stubs.Server;
using Xunit;

namespace welbeTra.Core.Tests
{
    /// <summary>
    /// Jobs B1–B12: the cabinets' home screens – administrator, director's takings, the test room's day, search,
    /// receipt reprint and repeat, and the call centre's board, search, callouts and phone calls.
    /// </summary>
    public class CabinetJobsTests
    {
        #region Helpers

        private static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        private static async Task LogIn(AppRun run, string code, string login)
        {
            await run.Type($"set ActivationCode {code}", "run ActivateCommand", $"set Login {login}", $"set Password {login}123", "run LoginCommand");
            await AppRun.Until(() => run.Current is BaseCabinetViewModel cabinet && cabinet.SyncStatus == SyncStatus.Synced);
        }

        /// <summary>
        /// A lab order of today as another desk stores it: services (id, price) each for their full price.
        /// </summary>
        private static JObject Order(string id, long barcode, int status = 2, int type = 0, string payment = null, int refundType = 0,
            string creator = "user-nurse", string department = "dep-station-1", string patient = "pat-1", long? time = null, params (string Id, double Price)[] services)
        {
            services = services.Length > 0 ? services : new[] { ("svc-cbc", 250.0) };
            return new JObject
            {
                ["id"] = id, ["barcode"] = barcode, ["status"] = status, ["order_type"] = type, ["payment_id"] = payment, ["refund_type"] = refundType,
                ["creator_id"] = creator, ["department_id"] = department, ["patient_id"] = patient, ["creation_date_time"] = time ?? Now,
                ["execution_date_time"] = time ?? Now, ["amount"] = services.Sum(s => s.Price), ["price"] = services.Sum(s => s.Price),
                ["orders_services"] = new JArray(services.Select(s => new JObject
                {
                    ["id"] = id + "-" + s.Id, ["order_id"] = id, ["service_id"] = s.Id, ["price"] = s.Price, ["amount"] = s.Price, ["working_days"] = 1
                }))
            };
        }

        /// <summary>
        /// Payment of today: type 0 cash, 1 card, 2 bank; debit 0, credit 1.
        /// </summary>
        private static JObject Payment(string id, int type, double amount, string department = "dep-station-1", int debitCredit = 0) => new JObject
        {
            ["id"] = id, ["type"] = type, ["amount"] = amount, ["department_id"] = department, ["debit_credit"] = debitCredit, ["creation_date"] = Now,
            ["user_id"] = "user-nurse"
        };

        private static bool Only(TestRoomViewModel room, long barcode) => room.ItemsSource?.Count == 1 && room.ItemsSource.First().Barcode == barcode;

        private static long At(int hour, int minute = 0) => new DateTimeOffset(DateTime.Today.AddHours(hour).AddMinutes(minute)).ToUnixTimeMilliseconds();

        private static JObject Callout(string id, string nurse, int hour, int minute, int minutes, params string[] orders) => new JObject
        {
            ["id"] = id, ["order_ids"] = new JArray(orders), ["department_id"] = "dep-callout", ["city_id"] = "city-kyiv", ["responsible_user_id"] = nurse,
            ["status"] = 1, ["execution_time"] = minutes, ["scheduled_date_time"] = Store.IsoDate(DateTime.Today.AddHours(hour).AddMinutes(minute)),
            ["creation_date_time"] = Store.IsoDate(DateTime.Today), ["service_ids"] = new JArray(),
            ["address"] = new JObject { ["id"] = id + "-address", ["description"] = "Kyiv, Khreshchatyk St 22", ["latitude"] = 50.4474, ["longitude"] = 30.5225 }
        };

        /// <summary>
        /// The head of the call centre on today's board for Kyiv home visits: mobile nurses Kovalenko (9–13) and
        /// Bondar (10–14) on shift, Kovalenko's callout at 10:00 for an hour with its order, and an order with no callout.
        /// </summary>
        private static async Task<CallCenterDashboardViewModel> CallCentre(AppRun run)
        {
            var store = run.Server.Store;
            var bondar = store.Get("users", "user-mobile-nurse");
            bondar["id"] = "user-bondar";
            bondar["login"] = "bondar";
            bondar["profile"]["last_name"] = "Bondar";
            bondar["addresses"][0]["id"] = "uaddr-bondar";
            store.Put("users", bondar);
            foreach (var (nurse, address, from, to) in new[] { ("user-mobile-nurse", "uaddr-1", 9, 13), ("user-bondar", "uaddr-bondar", 10, 14) })
                store.Put("work_schedules", new JObject
                {
                    ["id"] = nurse + "|" + Store.IsoDate(DateTime.Today), ["user_id"] = nurse, ["address_id"] = address, ["day"] = Store.IsoDate(DateTime.Today),
                    ["day_work_schedules"] = new JArray(new JObject { ["from"] = Store.IsoDate(DateTime.Today.AddHours(from)), ["to"] = Store.IsoDate(DateTime.Today.AddHours(to)) })
                });
            store.Put("orders", Order("ord-c1", 60000001, creator: "user-head-cc", department: "dep-callout", time: At(10), services: ("svc-cbc", 270.0)));
            store.Put("orders", Order("ord-c2", 60000002, creator: "user-head-cc", department: "dep-callout", patient: "pat-2", time: At(12)));
            store.Put("callouts", Callout("call-1", "user-mobile-nurse", 10, 0, 60, "ord-c1"));

            await LogIn(run, "CALL-3333", "headcc");
            var board = (CallCenterDashboardViewModel)run.Current;
            await run.Type("pick SelectedDepartment DepartmentsItemsSource 0");
            await AppRun.Until(() => board.CitiesItemsSource != null);
            await run.Type($"pick SelectedCity CitiesItemsSource {board.CitiesItemsSource.ToList().FindIndex(x => x.Id == "city-kyiv")}");
            await AppRun.Until(() => board.Callouts != null && board.OrdersItemsSource?.Count == 1);
            return board;
        }

        private static List<UserMainShedulerPOCO> Slots(CallCenterDashboardViewModel board, string nurse) => board.ItemsSource.Single(x => x.Key.Id == nurse).Value;

        private static UserMainShedulerPOCO Slot(CallCenterDashboardViewModel board, string nurse, int hour, int minute = 0) =>
            Slots(board, nurse).Single(x => x.ShceduleTime == DateTime.Today.AddHours(hour).AddMinutes(minute));

        private static KeyValuePair<UserScheduleViewWithAddress, UserMainShedulerPOCO> Cell(CallCenterDashboardViewModel board, string nurse, int hour) =>
            new KeyValuePair<UserScheduleViewWithAddress, UserMainShedulerPOCO>(board.ItemsSource.Keys.Single(x => x.Id == nurse), Slot(board, nurse, hour));

        private static int Row(TestRoomViewModel room, long barcode) => room.ItemsSource.ToList().FindIndex(x => x.Barcode == barcode);

        private static Task OpenSettings(AppRun run) => ((BaseViewModel)run.Current).MenuItemsSource[0].SubItems[0].Command.ExecuteAsync();

        #endregion

        [Fact]
        public async Task B1_administrator_home_is_connected_and_has_the_administrators_menu()
        {
            await using var run = await AppRun.LoggedInAsync("ADMIN-1111", "admin");

            var home = Assert.IsType<AdministratorViewModel>(run.Current);
            Assert.Equal(Common.Network.WS.Enums.SocketStatus.Connected, home.SocketStatus);
            Assert.StartsWith("Version ", home.VersionString);
            // Regions are the administrator's own reference (the view translates the titles).
            var references = home.MenuItemsSource.Single(x => x.Title == "References").SubItems.Select(x => x.Title).ToList();
            Assert.Contains("Regions", references);
            Assert.Contains("Departments", references);
        }

        [Fact]
        public async Task B2_director_sees_each_departments_takings_summed_by_the_server_and_a_pushed_department_merges()
        {
            await using var run = await AppRun.StartAsync();
            var store = run.Server.Store;
            store.Put("orders", Order("o1", 10000001, payment: "p1", services: new[] { ("svc-cbc", 250.0), ("svc-glucose", 120.0) }));
            store.Put("orders", Order("o2", 10000002, payment: "p2"));
            store.Put("orders", Order("o3", 10000003, payment: "p3", department: "dep-station-2", services: ("svc-glucose", 115.0)));
            store.Put("orders", Order("o4", 10000004, status: 1));
            foreach (var payment in new[] { Payment("p1", 0, 370), Payment("p2", 1, 250), Payment("p3", 0, 115, "dep-station-2"), Payment("p4", 0, 120, debitCredit: 1) })
                store.Put("payments", payment);
            store.Put("order_refunds", new JObject { ["id"] = "r1", ["order_id"] = "o1", ["amount"] = 120.0, ["creation_date"] = Now, ["payment_id"] = "p4" });

            await LogIn(run, "DIRECTOR-2222", "director");
            var director = Assert.IsType<DirectorViewModel>(run.Current);
            Assert.True(await AppRun.Until(() => director.OrdersCount == 3));
            // The saved order o4 is not takings; the refund's payment is a credit.
            var station1 = director.DepartmentInfos.Single(x => x.Id == "dep-station-1");
            Assert.Equal((2, 620.0, 1, 120.0, 500.0, 250.0, 250.0), (station1.OrderCount, station1.OrderAmount, station1.RefundCount, station1.RefundAmount,
                station1.TotalPaymentAmount, station1.CashPaymentAmount, station1.CardPaymentAmount));
            Assert.Equal((735.0, 615.0, 365.0, 250.0, 0.0), (director.OrdersAmount, director.TotalPaymentsAmount, director.CashPaymentAmount,
                director.CardPaymentsAmount, director.BankPaymentAmount));

            // Another desk takes a card payment in Brovary; the server pushes that department's takings.
            store.Put("payments", Payment("p5", 1, 100, "dep-station-2"));
            run.Server.Push("update_daily_department_earning", new JObject { ["department_id"] = null, ["order_count"] = 50 });
            run.Server.Push("update_daily_department_earning", Reports.Earning(store, store.Get("departments", "dep-station-2")));
            Assert.True(await AppRun.Until(() => director.TotalPaymentsAmount == 715));
            Assert.Equal(350, director.CardPaymentsAmount);
            Assert.Equal(3, director.OrdersCount);
            Assert.Equal(3, director.DepartmentInfos.Count);
        }

        [Fact]
        public async Task B3_nurses_order_joins_the_days_list_and_takings_and_opens_again()
        {
            await using var run = await AppRun.LoggedInAsync("NURSE-4444", "nurse");
            var room = (TestRoomViewModel)run.Current;
            await OpenSettings(run);
            await run.Type("pick SelectedPort ComPorts 0", "back");
            run.Server.Change("orders", Order("o-other", 20000001, creator: "user-regional"));

            await run.Type("run NewOrderCommand");
            var order = Assert.IsType<OrderViewModel>(run.Current);
            Assert.True(await AppRun.Until(() => order.ItemsSource?.Count > 0 && order.OrderPoco.EditOrderPermission?.UserRole == Units.Users.Enums.RoleEnum.Nurse));
            await run.Type("run ProceedOrderCommand");
            Assert.Contains(Translator.GetText("AddServicesToOrderString"), run.Alerts);
            await run.Type("run ServicePickUpDoubleClickCommand @ItemsSource[0]", "run ServicePickUpDoubleClickCommand @ItemsSource[1]");
            // The patient is picked and the barcode scanned in the view.
            order.OrderPoco.SelectedPatient = new PatientFioView { Id = "pat-1" };
            order.OrderPoco.Barcode = 12345678;
            Assert.True(await AppRun.Until(() => order.OrderPoco.PreanalyticsLoadingState == PreanalyticsLoadingState.Loaded));
            var proceed = run.Type("run ProceedOrderCommand");
            Assert.True(await AppRun.Until(() => run.Current is PaymentTypeViewModel));
            var cash = run.Type("run SetCashPaymentTypeCommand");
            Assert.True(await AppRun.Until(() => run.Current is PaymentViewModel));
            await run.Type("set UserMoneyAmount 400", "run PayCommand");
            await Task.WhenAll(proceed, cash);

            Assert.True(await AppRun.Until(() => run.Current == room));
            Assert.True(await AppRun.Until(() => room.ItemsSource.Count == 1 && room.FinancialInfoView?.OrdersCount == 1));
            Assert.Equal((370.0, 370.0, 0.0), (room.FinancialInfoView.TotalOrdersAmount, room.FinancialInfoView.CashPaySum, room.FinancialInfoView.CardPaySum));
            // Only with "my orders" off does the other nurse's order join the list.
            await run.Type("set IsMyOrders false");
            Assert.True(await AppRun.Until(() => room.ItemsSource.Count == 2));

            await run.Type($"run SelectionChangedCommand @ItemsSource[{Row(room, 12345678)}]");
            var opened = Assert.IsType<OrderViewModel>(run.Current);
            Assert.True(await AppRun.Until(() => opened.OrderPoco.OrderServiceItemsSource?.Count == 2));
            Assert.Equal((12345678L, OrderStatuses.ProceededOrder), (opened.OrderPoco.Barcode, opened.OrderPoco.Status));
        }

        [Fact]
        public async Task B4_test_room_search_looks_locally_from_three_characters_and_in_the_servers_history_from_five()
        {
            await using var run = await AppRun.LoggedInAsync("NURSE-4444", "nurse");
            var room = (TestRoomViewModel)run.Current;
            run.Server.Change("orders", Order("o1", 30000001));
            run.Server.Change("orders", Order("o2", 30000002, patient: "pat-2"));
            // Last year's order is only on the server.
            run.Server.Store.Put("orders", Order("o-old", 30000099, time: Now - 400L * 86400000));
            Assert.True(await AppRun.Until(() => room.ItemsSource?.Count == 2));

            await run.Type("set SearchText Olena");
            Assert.True(await AppRun.Until(() => room.ItemsSource.Count == 1));
            await run.Type("set SearchText Ol", "set SearchInHistory true", "set SearchText 3000");
            Assert.Equal(30000002, room.ItemsSource.Single().Barcode);

            await run.Type("set SearchText 30000099");
            Assert.True(await AppRun.Until(() => Only(room, 30000099)));
            run.Launcher.Network.InternetConnectionStatus = InternetConnectionStatus.Disconnected;
            await run.Type("set SearchText 30000001");
            Assert.True(await AppRun.Until(() => run.Alerts.Contains(Translator.GetText("FetchOrderError"))));
            Assert.Equal(30000099, room.ItemsSource.Single().Barcode);
            run.Launcher.Network.InternetConnectionStatus = InternetConnectionStatus.InternetConnected;

            await run.Type("run ClearSearchCommand");
            Assert.True(await AppRun.Until(() => room.ItemsSource.Count == 2));
            // The history answer was cached, so a local search finds it now.
            await run.Type("set SearchInHistory false", "set SearchText 30000099");
            Assert.True(await AppRun.Until(() => Only(room, 30000099)));
        }

        [Fact]
        public async Task B5_a_receipt_is_printed_again_except_for_saved_repeat_and_bank_paid_orders()
        {
            await using var run = await AppRun.LoggedInAsync("NURSE-4444", "nurse");
            var room = (TestRoomViewModel)run.Current;
            await OpenSettings(run);
            await run.Type("pick SelectedPort ComPorts 0", "back");
            run.Server.Change("payments", Payment("p-cash", 0, 370));
            run.Server.Change("payments", Payment("p-bank", 2, 250));
            run.Server.Change("orders", Order("o-cash", 40000001, payment: "p-cash", services: new[] { ("svc-cbc", 250.0), ("svc-glucose", 120.0) }));
            run.Server.Change("orders", Order("o-bank", 40000002, payment: "p-bank"));
            run.Server.Change("orders", Order("o-saved", 40000003, status: 1));
            run.Server.Change("orders", Order("o-repeat", 40000004, type: 2));
            Assert.True(await AppRun.Until(() => room.ItemsSource?.Count == 4));
            var register = run.Launcher.FiscalRegister;

            run.Answers.Enqueue("n");
            await run.Type($"row ItemsSource {Row(room, 40000001)} PrintReceiptAgainCommand");
            run.Answers.Enqueue("y");
            await run.Type($"row ItemsSource {Row(room, 40000001)} PrintReceiptAgainCommand");
            Assert.True(await AppRun.Until(() => register.ReceiptCount == 1));
            Assert.Equal(new[] { "SALE", "1001 Complete blood count 250.00 TypeE", "1002 Glucose 120.00 TypeE", "TOTAL 370.00 Cash" }, register.LastReceipt);

            foreach (var barcode in new[] { 40000002, 40000003, 40000004 })
                await run.Type($"row ItemsSource {Row(room, barcode)} PrintReceiptAgainCommand");
            Assert.True(await AppRun.Until(() => run.Alerts.Count == 3));
            Assert.Equal(new[] { "CantPrintReceiptCauseBankPaymentType", "CantPrintReceiptForSavedOrder", "CantPrintReceiptForOrderRepeat" }.Select(Translator.GetText).Order(),
                run.Alerts.Order());
            Assert.Equal(1, register.ReceiptCount);
        }

        [Fact]
        public async Task B6_an_order_is_repeated_under_a_new_barcode_unless_saved_refunded_or_itself_a_repeat()
        {
            await using var run = await AppRun.LoggedInAsync("NURSE-4444", "nurse");
            var room = (TestRoomViewModel)run.Current;
            run.Server.Change("orders", Order("o-src", 50000001, services: new[] { ("svc-cbc", 250.0), ("svc-glucose", 120.0) }));
            run.Server.Change("orders", Order("o-saved", 50000002, status: 1));
            run.Server.Change("orders", Order("o-refunded", 50000003, refundType: 2));
            run.Server.Change("orders", Order("o-repeat", 50000004, type: 2));
            Assert.True(await AppRun.Until(() => room.ItemsSource?.Count == 4));

            foreach (var barcode in new[] { 50000002, 50000003, 50000004 })
                await run.Type($"row ItemsSource {Row(room, barcode)} RepeatOrderCommand");
            Assert.True(await AppRun.Until(() => run.Alerts.Count == 3));
            Assert.Contains(Translator.GetText("CantRepeatSavedOrder"), run.Alerts);
            Assert.Contains(run.Alerts, x => x.Contains("50000003"));
            Assert.Contains(run.Alerts, x => x.Contains("50000004"));

            await run.Type($"row ItemsSource {Row(room, 50000001)} RepeatOrderCommand");
            Assert.True(await AppRun.Until(() => (run.Current as OrderRepeatViewModel)?.OrderPoco?.PreanalyticsLoadingState == PreanalyticsLoadingState.Loaded));
            var repeat = (OrderRepeatViewModel)run.Current;
            Assert.Equal(50000001, repeat.SourceBarcode);
            // The barcode of the source order is taken: the screen stays.
            repeat.OrderPoco.Barcode = 50000001;
            await run.Type("run RepeatOrderCommand");
            Assert.Contains(Translator.GetText("BarcodeAlreadyExistString"), run.Alerts);
            repeat.OrderPoco.Barcode = 50000005;
            await run.Type("run RepeatOrderCommand");

            Assert.Same(room, run.Current);
            var sent = run.Server.Store.Where("orders", o => (long)o["barcode"] == 50000005).Single();
            Assert.Equal((2, 2, "pat-1", 370.0), ((int)sent["order_type"], (int)sent["status"], (string)sent["patient_id"], (double)sent["amount"]));
            Assert.Null((string)sent["payment_id"]);
            Assert.Equal(2, (int)run.Server.Store.Get("orders", "o-src")["status"]);
            Assert.True(await AppRun.Until(() => Row(room, 50000005) >= 0));
        }

        [Fact]
        public async Task B7_board_paints_the_days_callouts_into_the_nurses_shifts_and_flags_an_overlap()
        {
            await using var run = await AppRun.StartAsync();
            var board = await CallCentre(run);

            Assert.Equal(new[] { "Bondar", "Kovalenko" }, board.ItemsSource.Keys.Select(x => x.LastName));
            Assert.Equal((DateTime.Today.AddHours(9), DateTime.Today.AddHours(14), 15), (board.StartDayTime, board.EndDayTime, board.Interval));
            Assert.Equal(new[] { WorkSceduleCellState.Start, WorkSceduleCellState.Middle, WorkSceduleCellState.Middle, WorkSceduleCellState.End, WorkSceduleCellState.Empty },
                Slots(board, "user-mobile-nurse").Skip(4).Take(5).Select(x => x.WorkSceduleCellState));
            Assert.Equal(("call-1", "Petrenko Ivan Olehovych"), (Slot(board, "user-mobile-nurse", 10).CalloutId, Slot(board, "user-mobile-nurse", 10).ClientName));
            // Outside a shift the nurse is busy.
            Assert.Equal(WorkSceduleCellState.Busy, Slot(board, "user-mobile-nurse", 13).WorkSceduleCellState);
            Assert.Equal(WorkSceduleCellState.Busy, Slot(board, "user-bondar", 9, 45).WorkSceduleCellState);
            Assert.Equal("call-1", board.OrdersItemsSource.Single(x => x.Id == "ord-c1").CalloutId);
            Assert.Equal((50.4501, 30.5234, 11), (board.Location.Lat, board.Location.Lon, board.Location.Zoom));

            // Another operator books Kovalenko at 10:30 as well: the board rebuilds and flags the overlap.
            run.Server.Change("callouts", Callout("call-2", "user-mobile-nurse", 10, 30, 30));
            Assert.True(await AppRun.Until(() => Slot(board, "user-mobile-nurse", 10, 30).WorkSceduleCellState == WorkSceduleCellState.StartError));
            Assert.Equal(WorkSceduleCellState.EndError, Slot(board, "user-mobile-nurse", 10, 45).WorkSceduleCellState);
            Assert.Equal(2, board.Callouts["user-mobile-nurse"].Count);
        }

        [Fact]
        public async Task B8_board_search_looks_locally_from_three_characters_and_in_the_servers_history_from_five()
        {
            await using var run = await AppRun.StartAsync();
            run.Server.Store.Put("orders", Order("ord-old", 60000099, department: "dep-callout", time: Now - 400L * 86400000));
            var board = await CallCentre(run);

            // Locally only the department's orders whose callout nurse serves the chosen city are found.
            await run.Type("set SearchText Ivan");
            Assert.True(await AppRun.Until(() => board.OrdersItemsSource.SingleOrDefault()?.Id == "ord-c1"));
            await run.Type("set SearchText Iv", "set SearchInHistory true", "set SearchText 6000");
            Assert.Equal("ord-c1", board.OrdersItemsSource.Single().Id);
            await run.Type("set SearchText 60000099");
            Assert.True(await AppRun.Until(() => board.OrdersItemsSource.SingleOrDefault()?.Id == "ord-old"));

            run.Launcher.Network.InternetConnectionStatus = InternetConnectionStatus.Disconnected;
            await run.Type("set SearchText 60000001");
            Assert.True(await AppRun.Until(() => run.Alerts.Contains(Translator.GetText("FetchOrderError"))));
            Assert.Equal("ord-old", board.OrdersItemsSource.Single().Id);
            run.Launcher.Network.InternetConnectionStatus = InternetConnectionStatus.InternetConnected;
            await run.Type("run ClearSearchCommand");
            Assert.True(await AppRun.Until(() => board.OrdersItemsSource.SingleOrDefault()?.Id == "ord-c1"));
        }

        [Fact]
        public async Task B9_a_new_callout_opens_with_the_address_found_or_from_an_empty_slot_of_a_nurse()
        {
            await using var run = await AppRun.StartAsync();
            var board = await CallCentre(run);

            await run.Type("set AutocompleteText Khreshchatyk");
            Assert.True(await AppRun.Until(() => board.TempLocation != null));
            Assert.Equal("Khreshchatyk St 22, Київ, Ukraine", board.AutocompleteItemsSource.Single().Description);
            await run.Type($"set PickerSelectedDateTime {DateTime.Today.AddHours(11):s}", "run NewCallOutCommand user-bondar");
            var callout = Assert.IsType<CallOrderViewModel>(run.Current);
            Assert.True(await AppRun.Until(() => callout.SelectedResponsibleUser != null && callout.SelectedAddress != null));
            Assert.Equal(("user-bondar", DateTime.Today.AddHours(11), 50.4474), (callout.SelectedResponsibleUser.Id, callout.SelectedDate, callout.SelectedAddress.Latitude));

            await run.Type("back");
            await board.CallOutFromScheduleCommand.ExecuteAsync(Cell(board, "user-bondar", 9));
            Assert.Contains(Translator.GetText("Medsestra otdyhaet"), run.Alerts);
            await board.CallOutFromScheduleCommand.ExecuteAsync(Cell(board, "user-bondar", 12));
            callout = Assert.IsType<CallOrderViewModel>(run.Current);
            Assert.True(await AppRun.Until(() => callout.SelectedResponsibleUser != null));
            Assert.Equal(("user-bondar", DateTime.Today.AddHours(12)), (callout.SelectedResponsibleUser.Id, callout.SelectedDate));

            await run.Type("back", "set SelectedCity null", "run NewCallOutCommand user-bondar");
            Assert.Same(board, run.Current);
            Assert.Contains(Translator.GetText("CityNotSelectedText"), run.Alerts);
        }

        [Fact]
        public async Task B10_an_order_opens_its_callout_or_the_order_screen_when_it_has_none()
        {
            await using var run = await AppRun.StartAsync();
            var board = await CallCentre(run);

            await run.Type("run OpenOrderCalloutCommand @OrdersItemsSource[0]");
            var callout = Assert.IsType<CallOrderViewModel>(run.Current);
            Assert.True(await AppRun.Until(() => callout.SelectedTab?.Id == "ord-c1"));
            await run.Type("back", "run OpenCalloutFromMapCommand call-1");
            Assert.IsType<CallOrderViewModel>(run.Current);
            await run.Type("back", "run OpenCalloutFromMapCommand");
            Assert.True(await AppRun.Until(() => run.Alerts.Contains(Translator.GetText("CalloutNotSelectedString"))));

            // Without a city the list also holds the department's orders that have no callout.
            await run.Type("set SelectedCity null");
            Assert.True(await AppRun.Until(() => board.OrdersItemsSource?.Count == 2));
            await run.Type($"run OpenOrderCalloutCommand @OrdersItemsSource[{board.OrdersItemsSource.ToList().FindIndex(x => x.Id == "ord-c2")}]");
            var order = Assert.IsType<OrderViewModel>(run.Current);
            Assert.True(await AppRun.Until(() => order.OrderPoco.Barcode == 60000002));
        }

        [Fact]
        public async Task B11_a_callout_dragged_to_another_nurse_and_time_moves_there_and_a_refused_move_restores_it()
        {
            await using var run = await AppRun.StartAsync();
            var board = await CallCentre(run);

            await board.DragAndDropCommand.ExecuteAsync(new DragAndDropData { StartItem = Slot(board, "user-mobile-nurse", 10), DestinationItem = Slot(board, "user-bondar", 11) });
            var stored = run.Server.Store.Get("callouts", "call-1");
            Assert.Equal(("user-bondar", Store.IsoDate(DateTime.Today.AddHours(11))), ((string)stored["responsible_user_id"], (string)stored["scheduled_date_time"]));
            Assert.Equal(WorkSceduleCellState.Empty, Slot(board, "user-mobile-nurse", 10).WorkSceduleCellState);
            Assert.Equal(("call-1", WorkSceduleCellState.Start), (Slot(board, "user-bondar", 11).CalloutId, Slot(board, "user-bondar", 11).WorkSceduleCellState));
            Assert.Equal("call-1", board.Callouts["user-bondar"].Single().Id);
            Assert.Empty(board.Callouts["user-mobile-nurse"]);

            // The server no longer knows the callout: the move is refused and the cell shows it again.
            run.Server.Store.Remove("callouts", "call-1");
            var start = Slot(board, "user-bondar", 11);
            await board.DragAndDropCommand.ExecuteAsync(new DragAndDropData { StartItem = start, DestinationItem = Slot(board, "user-mobile-nurse", 12) });
            Assert.Single(run.Alerts);
            Assert.True(start.ShowData);
            Assert.Equal("call-1", Slot(board, "user-bondar", 11).CalloutId);
        }

        [Fact]
        public async Task B12_calls_ring_on_the_board_with_the_callers_name_and_are_answered_rejected_or_dialled()
        {
            await using var run = await AppRun.StartAsync();
            var board = await CallCentre(run);
            // A patient the server knows but this desk has not synced.
            run.Server.Store.Put("patients", new JObject { ["id"] = "pat-3", ["name"] = "Oksana", ["last_name"] = "Hrytsenko", ["phone"] = "+380931234567" });
            await OpenSettings(run);
            await run.Type("set SipAddress 127.0.0.1", "set SipExtension 101", "set SipPassword secret", "run TestSipCommand", "back");
            var phone = run.Launcher.Phone;

            Assert.True(phone.SimulateIncomingCall("+380501112233"));
            Assert.True(await AppRun.Until(() => board.IsIncomingCall && board.CallingPatientName == "Petrenko Ivan Olehovych"));
            await run.Type("run AnswerCallCommand");
            Assert.Equal((CallStateEnum.InCall, true), (phone.CallState, board.IsInCall));
            phone.HangupCall();
            Assert.False(board.IsInCall || board.IsIncomingCall);

            Assert.True(phone.SimulateIncomingCall("+380931234567"));
            Assert.True(await AppRun.Until(() => board.CallingPatientName == "Hrytsenko Oksana"));
            await run.Type("run RejectCallCommand");
            Assert.Equal((CallStateEnum.Rejected, false), (phone.CallState, board.IsIncomingCall));
            Assert.Equal(Translator.GetText("Unknown patient"), board.CallingPatientName);

            await run.Type("run NewCallCommand", "set CallerId 0441234567", "run CallCommand");
            Assert.Equal(("0441234567", CallStateEnum.Ringing), (phone.CurrentCall.Dialed, phone.CallState));
            await run.Type("run EndCallCommand");
            Assert.Equal(CallStateEnum.Cancelled, phone.CallState);
        }
    }
}
