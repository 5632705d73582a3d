/*
 * Drives the whole app through an AppRun harness against an in-process server store: steps such as
 * "set Field value" and "run Command" go to the current screen, and the tests then check which
 * view model is current, its menu text, its sync and socket status, and row counts read straight
 * from the app's SQLite file. Server data is seeded and changed through run.Server, and restarts
 * and network loss go through run.Launcher. Waits use AppRun.Until polling rather than fixed
 * delays, because screens change and syncs finish after the awaited steps return.
 */
using Microsoft.Data.Sqlite;
using MvvmCross.Platform;
using Newtonsoft.Json.Linq;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Network.Rest.Abstractions;
using welbeTra.Core.Common.Network.WS.Enums;
using welbeTra.Core.ViewModels;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.Cabinet;
using welbeTra.Core.ViewModels.General;
using Xunit;

namespace welbeTra.Core.Tests
{
    /// <summary>
    /// Jobs A1–A6 and A8–A11: the first screen, activation, login, each cabinet's menu, session start and first
    /// sync, token renewal, automatic logout, change user and exit, unexpected errors.
    /// </summary>
    public class StartJobsTests
    {
        /// <summary>
        /// Menu fragments for the theory rows, flattened by Menu below. Groups are joined by " | ",
        /// so " DiscountTypes" appended after Reports becomes the last item of the Reports group
        /// rather than a group of its own.
        /// </summary>
        private const string Main = "Menu: Settings ChangeUser Exit";
        private const string Lists = "Services Materials Discounts Patients Doctors Clinics";
        private const string Reports = "Reports: OrdersReport DoctorsReport CashboxReportString DebitCreditReport CreditReport NurceReportString ServicesReport PatientsReportTitle";

        [Fact]
        public async Task A_fresh_device_is_activated_then_a_nurse_logs_in_to_the_test_room()
        {
            await using var run = await AppRun.StartAsync();
            Assert.IsType<ActivationViewModel>(run.Current);

            // A wrong code keeps the activation screen and raises exactly one alert.
            await run.Type("set ActivationCode WRONG-0000", "run ActivateCommand");
            Assert.IsType<ActivationViewModel>(run.Current);
            Assert.Single(run.Alerts);

            await run.Type("set ActivationCode NURSE-4444", "run ActivateCommand");
            // Right after activation the screen's menu is the lone "Settings" entry, a group with
            // no sub-items.
            Assert.Equal("Settings", Menu(run));

            await run.Type("set Login nurse", "set Password wrong", "run LoginCommand");
            Assert.IsType<LoginViewModel>(run.Current);
            // Alerts accumulate over the run: the activation alert plus this failed login make 2.
            Assert.Equal(2, run.Alerts.Count);

            await run.Type("set Password nurse123", "run LoginCommand");
            var room = Assert.IsType<TestRoomViewModel>(run.Current);
            // The cabinet appears before its first sync ends, so this polls for Synced.
            Assert.True(await AppRun.Until(() => room.SyncStatus == SyncStatus.Synced));
        }

        [Theory]
        [InlineData("ADMIN-1111", "admin", typeof(AdministratorViewModel), 0, 0,
            Main + " | References: Departments Regions Users WorkSchedules " + Lists + " | Documents: FinancialDocuments | " + Reports + " DiscountTypes")]
        [InlineData("DIRECTOR-2222", "director", typeof(DirectorViewModel), 0, 0,
            Main + " | References: Departments Users WorkSchedules " + Lists + " | Documents: FinancialDocuments | " + Reports + " DiscountTypes")]
        [InlineData("CALL-3333", "headcc", typeof(CallCenterDashboardViewModel), 1, 1,
            Main + " | References: Users WorkSchedules " + Lists + " | Documents: FinancialDocuments | " + Reports)]
        [InlineData("CALL-3333", "operator", typeof(CallCenterDashboardViewModel), 1, 1,
            Main + " | References: WorkSchedules " + Lists)]
        [InlineData("NURSE-4444", "nurse", typeof(TestRoomViewModel), 1, 0,
            Main + " | References: " + Lists + " | FrMenu: FrMoneyInMenuItem FrXReportMenuItem FrMoneyOutMenuItem FrZReportMenuItem CancelReceiptMenuItem")]
        public async Task Each_cabinet_opens_with_its_menu_and_syncs_its_data_and_a_restart_returns_to_it(
            string code, string login, Type cabinet, int documents, int callouts, string menu)
        {
            // Documents are seeded before activation so that the first sync of this cabinet pulls
            // them.
            await using var run = await AppRun.StartAsync();
            AddDocuments(run);
            await run.Type($"set ActivationCode {code}", "run ActivateCommand", $"set Login {login}", $"set Password {login}123", "run LoginCommand");
            var screen = Assert.IsAssignableFrom<BaseCabinetViewModel>(run.Current);
            Assert.IsType(cabinet, screen);
            Assert.Equal(menu, Menu(run));
            // Every sub-item of every group must have a command.
            Assert.All(screen.MenuItemsSource.SelectMany(group => group.SubItems), item => Assert.NotNull(item.Command));
            Assert.True(await AppRun.Until(() => screen.SyncStatus == SyncStatus.Synced));
            Assert.Equal(SocketStatus.Connected, screen.SocketStatus);
            Assert.Equal("Version " + run.Launcher.Platform.Version, screen.VersionString);
            // Expected rows after the first sync. For the nurse row (documents 1, callouts 0):
            // Patients 2, Users 8, Orders 2 (old and today's), Payments 1, Duties 1, Callouts 0.
            // Admin and director get no documents, and both call-center rows get one callout.
            Assert.Equal(new long[] { 2, 8, 2 * documents, documents, documents, callouts },
                new[] { "Patients", "Users", "Orders", "Payments", "Duties", "Callouts" }.Select(table => Count(run, table)));

            // The new session drops the documents older than 33 days.
            run.Launcher.Start();
            // Start builds a new session, so this waits for the cabinet type to be current again
            // and synced, not just for any screen.
            Assert.True(await AppRun.Until(() => run.Current?.GetType() == cabinet && ((BaseCabinetViewModel)run.Current).SyncStatus == SyncStatus.Synced));
            Assert.Equal(menu, Menu(run));
            // For the nurse the Orders count goes from 2 to 1 here, since order-old is 40 days
            // back.
            Assert.Equal(documents, Count(run, "Orders"));
        }

        [Fact]
        public async Task Change_user_restarts_on_login_and_a_user_of_other_departments_finds_the_documents_cleaned_and_exit_closes()
        {
            await using var run = await AppRun.LoggedInAsync("NURSE-4444", "nurse");
            AddDocuments(run);
            // Both seeded orders must be cached before the server copies are removed below.
            Assert.True(await AppRun.Until(() => Count(run, "Orders") == 2));
            // The server no longer holds the orders, so only a clean removes today's from the cache.
            run.Server.Store.Remove("orders", "order-1");
            run.Server.Store.Remove("orders", "order-old");

            // Goes back to login through the menu and signs in as the given user. Both users used
            // here land on the test room.
            async Task ChangeUserTo(string login)
            {
                await Item(run, "Menu", "ChangeUser").Command.ExecuteAsync();
                Assert.True(await AppRun.Until(() => run.Current is LoginViewModel));
                await run.Type($"set Login {login}", $"set Password {login}123", "run LoginCommand");
                Assert.True(await AppRun.Until(() => run.Current is TestRoomViewModel room && room.SyncStatus == SyncStatus.Synced));
            }

            await ChangeUserTo("nurse");
            // The same nurse keeps today's order; only order-old is gone.
            Assert.Equal(1, Count(run, "Orders"));
            await ChangeUserTo("regional");
            // A user of other departments finds the cached orders cleaned, while the 8 users stay.
            Assert.Equal(0, Count(run, "Orders"));
            Assert.Equal(8, Count(run, "Users"));

            await Item(run, "Menu", "Exit").Command.ExecuteAsync();
            Assert.True(run.Launcher.Closed);
            // Exit closes the launcher but leaves the saved credentials in settings.
            Assert.NotNull(run.Launcher.Settings.Get<JObject>(key: "Credentials"));
        }

        [Fact]
        public async Task An_expired_token_is_renewed_by_a_silent_login_when_the_socket_reopens_after_the_network_returns()
        {
            await using var run = await AppRun.StartAsync();
            // The client takes a token as expired 20 s before its end, so this one serves about a second.
            run.Server.Store.JwtLifetime = TimeSpan.FromSeconds(22);
            await run.Type("set ActivationCode DIRECTOR-2222", "run ActivateCommand", "set Login director", "set Password director123", "run LoginCommand");
            var screen = (BaseCabinetViewModel)run.Current;
            Assert.True(await AppRun.Until(() => screen.SyncStatus == SyncStatus.Synced));
            // The server's last_login before renewal, compared at the end to prove a second,
            // silent login took place.
            var lastLogin = (long)run.Server.Store.Get("users", "user-director")["last_login"];
            var token = Mvx.Resolve<ITokenService>().JWToken;
            // Polls with 3000 as the limit, longer than the default, until the stored token counts
            // as invalid.
            Assert.True(await AppRun.Until(() => !token.IsValid, 3000));

            // Dropping and restoring the network closes and reopens the socket, which is what
            // triggers the renewal.
            run.Launcher.Network.InternetConnectionStatus = InternetConnectionStatus.Disconnected;
            Assert.True(await AppRun.Until(() => screen.SocketStatus == SocketStatus.Disconnected));
            run.Launcher.Network.InternetConnectionStatus = InternetConnectionStatus.InternetConnected;
            Assert.True(await AppRun.Until(() => screen.SocketStatus == SocketStatus.Connected && screen.SyncStatus == SyncStatus.Synced));
            Assert.True((long)run.Server.Store.Get("users", "user-director")["last_login"] > lastLogin);
            // No alert is raised, so the user never sees the renewal.
            Assert.Empty(run.Alerts);
        }

        [Fact]
        public async Task A_rejected_user_is_logged_out_to_login_and_a_revoked_device_to_activation()
        {
            await using var run = await AppRun.LoggedInAsync("CALL-3333", "operator");
            var user = run.Server.Store.Get("users", "user-operator");
            // Deactivating the user on the server makes the next sync's calls fail with
            // invalid_credentials.
            user["is_active"] = false;
            run.Server.Store.Put("users", user);
            // The socket reopens when the network returns; the sync's calls are refused with invalid_credentials.
            var screen = (BaseCabinetViewModel)run.Current;
            run.Launcher.Network.InternetConnectionStatus = InternetConnectionStatus.Disconnected;
            Assert.True(await AppRun.Until(() => screen.SocketStatus == SocketStatus.Disconnected));
            run.Launcher.Network.InternetConnectionStatus = InternetConnectionStatus.InternetConnected;
            Assert.True(await AppRun.Until(() => run.Current is LoginViewModel));
            // Logout keeps the timeless token, so the device stays activated and only the user
            // must log in again.
            Assert.NotNull(run.Launcher.Settings.Get<string>(key: "TimelessToken"));

            user["is_active"] = true;
            run.Server.Store.Put("users", user);
            await run.Type("set Login operator", "set Password operator123", "run LoginCommand");
            Assert.True(await AppRun.Until(() => run.Current is CallCenterDashboardViewModel cc && cc.SyncStatus == SyncStatus.Synced));
            // Removing the activation code revokes the device for the next start.
            run.Server.Store.Remove("activation_codes", "act-callcenter");

            run.Launcher.Start();
            Assert.True(await AppRun.Until(() => run.Current is ActivationViewModel));
            // A revoked device loses its timeless token and its cached data, as the Patients count
            // of 0 shows.
            Assert.True(string.IsNullOrEmpty(run.Launcher.Settings.Get<string>(key: "TimelessToken")));
            Assert.Equal(0, Count(run, "Patients"));
        }

        [Fact]
        public async Task A_sync_item_that_throws_reaches_the_exception_handler_and_is_retried_until_it_succeeds()
        {
            await using var run = await AppRun.StartAsync();
            var company = run.Server.Store.Get("companies", "company-1");
            var name = company["name"];
            // Replacing the company name with a JSON object breaks that sync item. The alert names
            // the failing path, and status stays short of Synced.
            company["name"] = new JObject();
            run.Server.Store.Put("companies", company);
            await run.Type("set ActivationCode ADMIN-1111", "run ActivateCommand", "set Login admin", "set Password admin123", "run LoginCommand");
            var screen = (BaseCabinetViewModel)run.Current;
            Assert.True(await AppRun.Until(() => run.Alerts.Count > 0));
            Assert.Contains("companies[0].name", run.Alerts[0]);
            Assert.NotEqual(SyncStatus.Synced, screen.SyncStatus);

            company["name"] = name;
            run.Server.Store.Put("companies", company);
            // After the name is restored the item is retried on its own and the sync completes
            // without another login.
            Assert.True(await AppRun.Until(() => screen.SyncStatus == SyncStatus.Synced));
            Assert.Equal(1, Count(run, "Companies"));
        }

        /// <summary>
        /// The server holds an order of 40 days ago, an order of today with its payment and the nurse's open duty in
        /// the first test room, and a callout of the home-visit department.
        /// </summary>
        private static void AddDocuments(AppRun run)
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            // 86,400,000 ms is one day, so this is 40 days back. The L suffix keeps the product in
            // long: 40 × 86,400,000 = 3,456,000,000 exceeds int.MaxValue (2,147,483,647).
            run.Server.Change("orders", Order("order-old", now - 40 * 86400000L));
            run.Server.Store.Put("duties", new JObject { ["id"] = "duty-1", ["user_id"] = "user-nurse", ["department_id"] = "dep-station-1", ["date_start"] = now, ["date_end"] = 0 });
            run.Server.Change("payments", new JObject
            {
                ["id"] = "payment-1", ["creation_date"] = now, ["debit_credit"] = 0, ["type"] = 0, ["amount"] = 100,
                ["department_id"] = "dep-station-1", ["user_id"] = "user-nurse"
            });
            // Today's order refers by payment_id to payment-1, which was added just before it.
            run.Server.Change("orders", Order("order-1", now, "payment-1"));
            run.Server.Change("callouts", new JObject
            {
                ["id"] = "callout-1", ["order_ids"] = new JArray(), ["department_id"] = "dep-callout", ["city_id"] = "city-kyiv",
                ["creator_id"] = "user-head-cc", ["responsible_user_id"] = "user-mobile-nurse", ["status"] = 0, ["service_ids"] = new JArray(),
                ["scheduled_date_time"] = DateTime.Today.AddHours(10).ToString("s"), ["deleted"] = false
            });
            // The mobile nurse works in two departments and has a shift today: her schedule comes back for both.
            var nurse = run.Server.Store.Get("users", "user-mobile-nurse");
            nurse["department_ids"] = new JArray("dep-callout", "dep-station-1");
            run.Server.Store.Put("users", nurse);
            // The id joins the user id and today's midnight in "s" form (yyyy-MM-ddTHH:mm:ss) with
            // "|". The single shift runs 09:00–13:00 local time.
            run.Server.Store.Put("work_schedules", new JObject
            {
                ["id"] = "user-mobile-nurse|" + DateTime.Today.ToString("s"), ["user_id"] = "user-mobile-nurse", ["address_id"] = "uaddr-1", ["day"] = DateTime.Today.ToString("s"),
                ["day_work_schedules"] = new JArray(new JObject { ["from"] = DateTime.Today.AddHours(9).ToString("s"), ["to"] = DateTime.Today.AddHours(13).ToString("s") })
            });
        }

        /// <summary>
        /// Builds a completed order (status 2) of the first station, created and executed at the
        /// same time. Without a paymentId, payment_id holds a JSON null.
        /// </summary>
        private static JObject Order(string id, long executed, string paymentId = null) => new JObject
        {
            ["id"] = id, ["orders_services"] = new JArray(), ["department_id"] = "dep-station-1", ["creator_id"] = "user-nurse",
            ["responsible_user_id"] = "user-nurse", ["status"] = 2, ["creation_date_time"] = executed, ["execution_date_time"] = executed,
            ["patient_id"] = "pat-1", ["payment_id"] = paymentId, ["amount"] = 100, ["price"] = 100, ["working_days"] = 1, ["deleted"] = false
        };

        /// <summary>
        /// The current screen's menu: "Group: Item Item | ..." (a single item stands alone).
        /// </summary>
        private static string Menu(AppRun run) => string.Join(" | ", ((BaseViewModel)run.Current).MenuItemsSource.Select(group =>
            group.SubItems == null ? group.Title : group.Title + ": " + string.Join(" ", group.SubItems.Select(i => i.Title))));

        /// <summary>
        /// Single throws if the group or the item is absent or appears twice, and also if the group
        /// has no sub-items.
        /// </summary>
        private static Units.Menu.Models.CoreMenuItem Item(AppRun run, string group, string title) =>
            ((BaseViewModel)run.Current).MenuItemsSource.Single(g => g.Title == group).SubItems.Single(i => i.Title == title);

        private static long Count(AppRun run, string table)
        {
            // Opens the app's database file read-only with pooling off, so the file is not held
            // open once the connection is disposed.
            using var connection = new SqliteConnection($"Data Source={Path.Combine(run.Launcher.DataFolder, "aldaLin.db")};Mode=ReadOnly;Pooling=False");
            connection.Open();
            using var command = connection.CreateCommand();
            // The table name is quoted as an identifier and comes only from the tests' own
            // strings.
            command.CommandText = $"select count(*) from \"{table}\"";
            // SQLite returns count(*) as a 64-bit integer, hence the cast to long.
            return (long)command.ExecuteScalar();
        }
    }
}
