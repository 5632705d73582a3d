/*
 * Checks that changes made on the server reach this client's SQLite cache and open screens, and
 * that saves made while the server is down are replayed later. Each test logs in through AppRun,
 * edits rows in the fake server's store and passes them to Change or Push, then polls with
 * AppRun.Until until the cache or a view model shows the result. The cache is read straight from
 * the database file by Sql. The offline tests act inside RestartServerAsync, inspect the
 * OfflineRequests table, and then make one ordinary save so a reply arrives and the queue drains.
 */
using Microsoft.Data.Sqlite;
using Newtonsoft.Json.Linq;
using welbeTra.Core.Common.Database.DbView;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.Cabinet;
using welbeTra.Core.ViewModels.Lists;
using welbeTra.Core.ViewModels.Orders;
using Xunit;

namespace welbeTra.Core.Tests
{
    /// <summary>
    /// Jobs J1–J7: a change another desk makes on the server reaches this client as an update_* push that
    /// rewrites the SQLite cache and refreshes the screens that listen. Job A7: saves made while the server
    /// is away are queued in OfflineRequests and replayed in priority order once it is back; a refused one stays with its status.
    /// </summary>
    public class PushOfflineJobsTests
    {
        /// <summary>
        /// Current time in Unix milliseconds, the unit the pushed payloads use for dates; one day
        /// is 86400000 of these, which is how ord-3 is placed on another day.
        /// </summary>
        private static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        [Fact]
        public async Task A_patient_push_rewrites_the_patient_its_addresses_and_its_own_relationships()
        {
            // Every test logs in to its own run, and await using disposes it when the test ends.
            await using var run = await AppRun.LoggedInAsync("ADMIN-1111", "admin");
            // The stored row is edited field by field and then handed to Change, so fields the
            // test does not touch keep their server values.
            var patient = run.Server.Store.Get("patients", "pat-1");
            patient["last_name"] = "Kovalenko";
            patient["relationships"] = new JArray();
            patient["addresses"] = JArray.FromObject(new[] { new { id = "paddr-9", latitude = 50.1, longitude = 30.2, description = "Kyiv, Lva Tolstoho 3" } });
            run.Server.Change("patients", patient);
            // pat-9 is new and links to pat-2, which gives the expected relationship row "pat-9
            // pat-2".
            run.Server.Change("patients", JObject.FromObject(new { id = "pat-9", name = "Maria", last_name = "Shevchenko", gender = 2,
                relationships = new[] { new { relationship_type = 1, patient_id = "pat-2" } } }));
            // This push has no id, and the final assertion expects no patient row to be created
            // from it.
            run.Server.Push("update_patient", JObject.FromObject(new { name = "Nobody", last_name = "Nobody" }));

            // Relationships are written last. pat-1 drops its own link; pat-2's link to pat-1 is pat-2's and stays.
            Assert.True(await AppRun.Until(() => Sql(run, "SELECT PatientId, PatientRelatedId FROM Relationships ORDER BY PatientId").SequenceEqual(new[] { "pat-2 pat-1", "pat-9 pat-2" })));
            // These three checks do not poll because relationships are written last; once the
            // relationship rows match, the patient and address rows are already in place.
            Assert.Equal(new[] { "Kovalenko" }, Sql(run, "SELECT LastName FROM Patients WHERE Id = 'pat-1'"));
            Assert.Equal(new[] { "paddr-9" }, Sql(run, "SELECT AddressId FROM PatientAddresses WHERE PatientId = 'pat-1'"));
            Assert.Empty(Sql(run, "SELECT Id FROM Patients WHERE Name = 'Nobody'"));
        }

        [Fact]
        public async Task Reference_pushes_rewrite_their_rows_and_links_in_the_cache()
        {
            await using var run = await AppRun.LoggedInAsync("ADMIN-1111", "admin");
            // Each tuple names a set and a row, a field to overwrite with a new value, a cache
            // query, and the single row that query must return. Sql formats numbers with the
            // invariant culture, so 999.5 is expected as "999.5" and zoom 7 as "7".
            var changes = new (string Set, string Id, string Field, object Value, string Query, string Expected)[]
            {
                ("doctors", "doc-1", "clinic_ids", new[] { "clinic-2" }, "SELECT ClinicId FROM DoctorClinics WHERE DoctorId = 'doc-1'", "clinic-2"),
                ("clinics", "clinic-1", "name", "Clinic J2", "SELECT Name FROM Clinics WHERE Id = 'clinic-1'", "Clinic J2"),
                ("regions", "region-lviv", "name_en", "Lviv J2", "SELECT NameEn FROM Regions WHERE Id = 'region-lviv'", "Lviv J2"),
                ("cities", "city-lviv", "zoom", 7, "SELECT Zoom FROM Cities WHERE Id = 'city-lviv'", "7"),
                ("companies", "company-1", "name", "Company J2", "SELECT Name FROM Companies", "Company J2"),
                // The operator has no service zone: the rest of the user is still written.
                ("users", "user-operator", "department_ids", new[] { "dep-station-1" }, "SELECT DepartmentId FROM UserDepartments WHERE UserId = 'user-operator'", "dep-station-1"),
                ("discounts", "disc-pensioner", "department_ids", new[] { "dep-station-2" }, "SELECT DepartmentId FROM DiscountDepartments", "dep-station-2"),
                ("services", "svc-tsh", "component_ids", new[] { "svc-cbc" }, "SELECT ComponentId FROM ServiceComponent WHERE ServiceId = 'svc-tsh'", "svc-cbc"),
                ("service_categories", "scat-hormones", "name", "Hormones J2", "SELECT Name FROM ServiceCategories WHERE Id = 'scat-hormones'", "Hormones J2"),
                ("materials", "mat-swab", "name", "Swab J2", "SELECT Name FROM Materials WHERE Id = 'mat-swab'", "Swab J2"),
                ("material_categories", "mcat-consumables", "name", "Consumables J2", "SELECT Name FROM MaterialCategories WHERE Id = 'mcat-consumables'", "Consumables J2"),
                ("department_service_info", "dsi-1", "price", 999.5, "SELECT Price FROM DepartmentServiceInfo WHERE Id = 'dsi-1'", "999.5"),
                ("department_service_info", "dsi-2", "deleted", true, "SELECT COUNT(*) FROM DepartmentServiceInfo WHERE Id = 'dsi-2'", "0"),
            };
            // All changes are sent before any waiting, so the pushes can arrive in any
            // interleaving.
            foreach (var change in changes)
            {
                var row = run.Server.Store.Get(change.Set, change.Id);
                row[change.Field] = JToken.FromObject(change.Value);
                run.Server.Change(change.Set, row);
            }
            // The payment is built from scratch rather than taken from the store, so it shows that
            // a push can insert a row the cache never held.
            run.Server.Change("payments", JObject.FromObject(new { id = "pay-9", creation_date = Now, type = 1, amount = 12.5, department_id = "dep-station-1", user_id = "user-nurse" }));
            // A doctor push without an id; the last assertion expects nothing to be inserted for
            // it.
            run.Server.Push("update_doctor", JObject.FromObject(new { name = "No id" }));

            Assert.True(await AppRun.Until(() => Sql(run, "SELECT Amount FROM Payments WHERE Id = 'pay-9'").SequenceEqual(new[] { "12.5" })));
            foreach (var change in changes)
                Assert.True(await AppRun.Until(() => Sql(run, change.Query).SequenceEqual(new[] { change.Expected })), change.Query);
            Assert.Empty(Sql(run, "SELECT Id FROM Doctors WHERE Name = 'No id'"));
        }

        [Fact]
        public async Task A_department_push_merges_into_the_filtered_departments_list()
        {
            await using var run = await AppRun.LoggedInAsync("ADMIN-1111", "admin");
            // Open the departments list and filter it by "room"; exactly two departments match at
            // the start.
            await Open(run, "Departments");
            await run.Type("set SearchText room", "run SearchCommand");
            var list = (DepartmentsListViewModel)run.Current;
            Assert.True(await AppRun.Until(() => Ids(list.ItemsSource).Count == 2));

            // dep-station-2 is renamed but still contains "room", so it stays in the filtered list
            // under its new name.
            var renamed = run.Server.Store.Get("departments", "dep-station-2");
            renamed["name"] = "Test room Brovary 2";
            run.Server.Change("departments", renamed);
            // A copy of that row with a new id and a matching name must be added to the open list.
            var added = (JObject)renamed.DeepClone();
            added["id"] = "dep-new";
            added["name"] = "Fresh room";
            run.Server.Change("departments", added);
            // No longer matches the search, so it leaves the list.
            var unmatched = run.Server.Store.Get("departments", "dep-station-1");
            unmatched["name"] = "Khreshchatyk lab";
            run.Server.Change("departments", unmatched);

            // The expected names are the renamed department and the new one; dep-station-1 has
            // left the list.
            Assert.True(await AppRun.Until(() => list.ItemsSource.ToArray().Select(d => d.Name).ToHashSet().SetEquals(new[] { "Fresh room", "Test room Brovary 2" })));
            // The department that left the list is still updated in the cache.
            Assert.Equal(new[] { "Khreshchatyk lab" }, Sql(run, "SELECT Name FROM Departments WHERE Id = 'dep-station-1'"));
        }

        [Fact]
        public async Task Order_and_refund_pushes_merge_into_the_test_room_list_and_takings()
        {
            // The nurse logs in to the test room screen.
            await using var run = await AppRun.LoggedInAsync("NURSE-4444", "nurse");
            var room = (TestRoomViewModel)run.Current;
            // J3 through the department observer: the room's pay types and tax type follow the push.
            var department = run.Server.Store.Get("departments", "dep-station-1");
            // The assertion below expects tax_type 2 to appear on the room as TaxTypeEnum.TypeB,
            // with cash payment turned off.
            department["tax_type"] = 2;
            department["cash_pay_allowed"] = false;
            run.Server.Change("departments", department);
            Assert.True(await AppRun.Until(() => room.CurrentDepartment is { CashPayAllowed: false, TaxType: Units.Departments.Enums.TaxTypeEnum.TypeB }));

            // A 300 payment of type 0. The takings panel is expected to show it as cash and to
            // count one order.
            run.Server.Change("payments", JObject.FromObject(new { id = "pay-1", creation_date = Now, type = 0, amount = 300.0, department_id = "dep-station-1", user_id = "user-nurse" }));
            // ord-1 belongs to the nurse and is paid, ord-2 was created by another user, and ord-3
            // belongs to the nurse but is dated two days back.
            run.Server.Change("orders", Order("ord-1", "user-nurse", "pay-1", Now));
            run.Server.Change("orders", Order("ord-2", "user-regional", null, Now));
            run.Server.Change("orders", Order("ord-3", "user-nurse", null, Now - 2 * 86400000L));
            Assert.True(await AppRun.Until(() => room.FinancialInfoView is { CashPaySum: 300, OrdersCount: 1 }));
            // All three orders reach the cache, even though the room's list shows only some of
            // them.
            Assert.True(await AppRun.Until(() => Sql(run, "SELECT COUNT(*) FROM Orders").SequenceEqual(new[] { "3" })));
            // "My orders" is on, and ord-3 is another day.
            Assert.True(await AppRun.Until(() => Ids(room.ItemsSource).SetEquals(new[] { "ord-1" })));

            // The refund returns one 150 service of the 300 order, so the order's refund type is
            // expected to be Partial.
            run.Server.Change("order_refunds", JObject.FromObject(new { id = "ref-1", order_id = "ord-1", creation_date = Now, amount = 150.0,
                order_refund_services = new[] { new { id = "ord-1-s1", order_id = "ord-1", service_id = "svc-cbc", price = 150.0, amount = 150.0, is_refunded = true, order_refund_id = "ref-1" } } }));
            Assert.True(await AppRun.Until(() => room.ItemsSource.FirstOrDefault()?.RefundType == OrderRefundType.Partial));
            Assert.True(await AppRun.Until(() => room.FinancialInfoView.RefundsCount == 1));

            // With "My orders" off, ord-2 joins the list, but ord-3 stays out because it is from
            // another day.
            await run.Type("set IsMyOrders false");
            Assert.True(await AppRun.Until(() => Ids(room.ItemsSource).SetEquals(new[] { "ord-1", "ord-2" })));
            // Marking ord-2 as deleted must drop it from the list and remove both its order row
            // and its service rows from the cache.
            var gone = run.Server.Store.Get("orders", "ord-2");
            gone["deleted"] = true;
            run.Server.Change("orders", gone);
            Assert.True(await AppRun.Until(() => Ids(room.ItemsSource).SetEquals(new[] { "ord-1" })));
            Assert.Empty(Sql(run, "SELECT Id FROM Orders WHERE Id = 'ord-2' UNION SELECT Id FROM OrderService WHERE OrderId = 'ord-2'"));
        }

        /// <summary>
        /// J7 puts a nurse on the day's grid, so J5 (a callout on that nurse) and the board's part of J3
        /// (its city list) are seen on the same board.
        /// </summary>
        [Fact]
        public async Task Schedule_callout_and_department_pushes_rebuild_the_dispatch_board()
        {
            // The call-centre head lands on the dispatch board; picking its first department loads
            // a city list of two.
            await using var run = await AppRun.LoggedInAsync("CALL-3333", "headcc");
            var board = (CallCenterDashboardViewModel)run.Current;
            await run.Type("pick SelectedDepartment DepartmentsItemsSource 0");
            Assert.True(await AppRun.Until(() => board.CitiesItemsSource?.Count == 2));
            // Index 1 of that city list is expected to be city-kyiv, which is the city used by the
            // callout below.
            await run.Type("pick SelectedCity CitiesItemsSource 1");
            Assert.Equal("city-kyiv", board.SelectedCity.Id);

            var today = DateTime.Today;
            // Builds a work schedule push for the mobile nurse for today, one entry per period;
            // calling it with no periods sends an empty day.
            JObject Day(params object[] periods) => JObject.FromObject(new { user_id = "user-mobile-nurse", address_id = "uaddr-1", date = today, work_schedules = periods });
            // A shift from 08:00 to 14:00 puts the nurse on the board's grid.
            run.Server.Push("update_work_schedules", Day(new { from = today.AddHours(8), to = today.AddHours(14) }));
            Assert.True(await AppRun.Until(() => board.Users?.Select(u => u.Id).SequenceEqual(new[] { "user-mobile-nurse" }) == true));

            // The order is written to the server store with Put rather than Change, so the
            // callout's order_ids can refer to it.
            var order = Order("co-ord-1", "user-head-cc", null, Now);
            order["department_id"] = "dep-callout";
            run.Server.Store.Put("orders", order);
            // The callout is scheduled at 09:00, inside the nurse's shift, and carries the order
            // id created above.
            var callout = JObject.FromObject(new { id = "co-1", department_id = "dep-callout", city_id = "city-kyiv", responsible_user_id = "user-mobile-nurse",
                execution_time = 30, scheduled_date_time = today.AddHours(9), address = new { id = "caddr-1", latitude = 50.45, longitude = 30.52, description = "Kyiv, Khreshchatyk 1" },
                service_ids = new[] { "svc-home-visit" }, order_ids = new[] { "co-ord-1" } });
            run.Server.Change("callouts", callout);
            // Callouts are grouped by the responsible user's id, and that nurse must have exactly
            // one.
            Assert.True(await AppRun.Until(() => board.Callouts?.GetValueOrDefault("user-mobile-nurse")?.Single().Id == "co-1"));
            Assert.True(await AppRun.Until(() => Ids(board.OrdersItemsSource).SequenceEqual(new[] { "co-ord-1" })));

            // Marking the callout as deleted must empty the board's callouts and orders and remove
            // both rows from the cache.
            callout["deleted"] = true;
            run.Server.Change("callouts", callout);
            Assert.True(await AppRun.Until(() => board.Callouts?.Count == 0 && board.OrdersItemsSource?.Count == 0));
            Assert.Empty(Sql(run, "SELECT Id FROM Callouts UNION SELECT Id FROM Orders WHERE Id = 'co-ord-1'"));

            // A cleared day takes the nurse off the grid.
            run.Server.Push("update_work_schedules", Day());
            // The cleared day is expected to set Users to null, not to an empty collection.
            Assert.True(await AppRun.Until(() => board.Users == null));

            // Adding a third city to the selected department must grow the board's city list from
            // two to three.
            var department = run.Server.Store.Get("departments", "dep-callout");
            department["city_ids"] = new JArray("city-kyiv", "city-brovary", "city-lviv");
            run.Server.Change("departments", department);
            Assert.True(await AppRun.Until(() => board.CitiesItemsSource?.Count == 3));
        }

        [Fact]
        public async Task An_earning_push_merges_one_department_and_recomputes_the_directors_totals()
        {
            // The director's screen starts with three department entries.
            await using var run = await AppRun.LoggedInAsync("DIRECTOR-2222", "director");
            var director = (DirectorViewModel)run.Current;
            Assert.True(await AppRun.Until(() => director.DepartmentInfos?.Count == 3));
            // This earning push has no department id. Later checks expect the totals to match only
            // the second push, so its 7 orders and 700 must not be counted.
            run.Server.Push("update_daily_department_earning", JObject.FromObject(new { department_id = (string)null, order_count = 7, order_amount = 700.0 }));
            run.Server.Push("update_daily_department_earning", JObject.FromObject(new { department_id = "dep-station-1", department_name = "Test room Khreshchatyk",
                order_count = 3, order_amount = 900.0, refund_count = 1, refund_amount = 100.0, total_payment_amount = 800.0, card_payment_amount = 300.0, cash_payment_amount = 500.0 }));

            // The director's totals equal dep-station-1's pushed figures, and the entry count
            // stays at three, so the push merged into an existing entry.
            Assert.True(await AppRun.Until(() => director.OrdersCount == 3));
            Assert.Equal(3, director.DepartmentInfos.Count);
            Assert.Equal(3, director.DepartmentInfos.Single(d => d.Id == "dep-station-1").OrderCount);
            // The amounts are cast to int so that all four can be compared as one tuple.
            Assert.Equal((900, 100, 800, 500), ((int)director.OrdersAmount, (int)director.RefundsAmount, (int)director.TotalPaymentsAmount, (int)director.CashPaymentAmount));
        }

        [Fact]
        public async Task Saves_made_while_the_server_is_down_are_queued_then_replayed_in_priority_order()
        {
            // Everything inside RestartServerAsync runs while the server is unreachable.
            await using var run = await AppRun.LoggedInAsync("NURSE-4444", "nurse");
            await run.RestartServerAsync(async () =>
            {
                await Open(run, "Doctors");
                // The 200 ms wait gives the chosen region time to load its cities before one is
                // picked.
                await run.Type("run AddNewDoctorCommand", "set LastName Hrytsenko", "set Name Oleh", "pick SelectedRegion Regions 0", "wait 200",
                    "pick SelectedCity Cities 0", "run SaveCommand", "back");
                await Open(run, "Patients");
                // The first patient save has no last name and is expected to raise the one alert.
                await run.Type("run AddNewPatientCommand", "set Name Iryna", "pick CurrentGender Genders 1", "set SelectedDate 1990-05-06", "run SaveCommand");
                // The missing last name is refused before anything is sent or queued.
                Assert.Single(run.Alerts);
                // With a last name added, the save succeeds offline and the alert count stays at
                // one.
                await run.Type("set LastName Savchenko", "run SaveCommand");
                Assert.Single(run.Alerts);
                // Both records are written to the local cache at once, even though neither has
                // reached the server.
                Assert.Equal(new[] { "Hrytsenko", "Savchenko" }, Sql(run, "SELECT LastName FROM Doctors WHERE LastName = 'Hrytsenko' UNION SELECT LastName FROM Patients WHERE LastName = 'Savchenko'"));
                // The patient save gets priority 0 and the doctor save gets priority 1, so the
                // patient sorts first although it was made second.
                Assert.Equal(new[] { "save_patient 0", "save_doctor 1" }, Sql(run, "SELECT Command, Priority FROM OfflineRequests ORDER BY Priority"));
            });

            // The server is back with a fresh store; the next reply the user gets reopens the socket.
            await run.Type("run AddNewPatientCommand", "set LastName Bondar", "set Name Ivan", "pick CurrentGender Genders 0", "set SelectedDate 1985-01-02", "run SaveCommand");
            // The queue must be empty once the replay ends.
            Assert.True(await AppRun.Until(() => Sql(run, "SELECT Id FROM OfflineRequests").Count == 0));
            // Finds the single server row in a set with the given last name; Single also fails if
            // the replay saved a row twice.
            JObject Saved(string set, string lastName) => run.Server.Store.Where(set, r => (string)r["last_name"] == lastName).Single();
            // The patient's server timestamp is earlier than the doctor's, which shows that
            // priority 0 was replayed first.
            Assert.True((long)Saved("patients", "Savchenko")["updated"] < (long)Saved("doctors", "Hrytsenko")["updated"]);
            Assert.NotNull(Saved("patients", "Bondar"));
        }

        [Fact]
        public async Task A_replay_the_server_refuses_stays_queued_with_its_status_and_the_sync_still_ends()
        {
            // The nurse starts on the test room screen; the assertion inside the offline block
            // uses it to check that the order flow returns here.
            await using var run = await AppRun.LoggedInAsync("NURSE-4444", "nurse");
            var room = (TestRoomViewModel)run.Current;
            await run.RestartServerAsync(async () =>
            {
                await run.Type("run NewOrderCommand");
                var order = (OrderViewModel)run.Current;
                // The order screen loads three services; the second one is added, and the barcode
                // is set to the value that will clash later.
                Assert.True(await AppRun.Until(() => order.ItemsSource?.Count == 3));
                await run.Type("run ServicePickUpDoubleClickCommand @ItemsSource[1]", "set OrderPoco.Barcode 33333333");
                // The patient is set directly on the order model instead of through a picker.
                order.OrderPoco.SelectedPatient = new PatientFioView { Id = "pat-1" };
                // Offline the preanalytics can't load: the nurse goes on without them, then pays by card.
                run.Answers.Enqueue("y");
                run.Answers.Enqueue("y");
                await run.Type("run ProceedOrderCommand", "run SetCardPaymentTypeCommand");
                // A finished order returns the nurse to the room, and proceed_order is left in the
                // queue.
                Assert.True(await AppRun.Until(() => run.Current == room));
                Assert.Contains("proceed_order", Sql(run, "SELECT Command FROM OfflineRequests"));
            });

            // Another desk gave the lab the same barcode meanwhile; the next reply reopens the socket.
            run.Server.Store.Put("orders", new JObject { ["id"] = "elsewhere", ["barcode"] = 33333333, ["order_type"] = 0, ["status"] = 2 });
            await Open(run, "Patients");
            await run.Type("run AddNewPatientCommand", "set LastName Bondar", "set Name Ivan", "pick CurrentGender Genders 0", "set SelectedDate 1985-01-02", "run SaveCommand");
            // The wait's result is not asserted; the next checks decide the outcome.
            await AppRun.Until(() => Sql(run, "SELECT Command FROM OfflineRequests WHERE ServerStatus IS NOT NULL").Count == 1);
            // Only the refused proceed_order is left queued; the patient save that triggered the
            // sync is not left behind.
            Assert.Equal(new[] { "proceed_order" }, Sql(run, "SELECT Command FROM OfflineRequests"));
            // ServerStatus holds the server's JSON reply, and its code field is 400.
            Assert.Equal(400, (int)JObject.Parse(Sql(run, "SELECT ServerStatus FROM OfflineRequests").Single())["code"]);
            // The refusal does not stop the sync: the room still reaches Synced.
            Assert.True(await AppRun.Until(() => room.SyncStatus == SyncStatus.Synced));
        }

        /// <summary>
        /// Builds an order payload with two services of 150 each, adding up to its amount of 300.
        /// Every order gets the same barcode, and the time is used for both creation and execution.
        /// A null payment leaves the order unpaid.
        /// </summary>
        private static JObject Order(string id, string creator, string payment, long time) => JObject.FromObject(new
        {
            id, department_id = "dep-station-1", creator_id = creator, status = 2, order_type = 0, barcode = 10000001L, payment_id = payment,
            creation_date_time = time, execution_date_time = time, patient_id = "pat-1", amount = 300.0,
            orders_services = new[] { new { id = id + "-s1", order_id = id, service_id = "svc-cbc", amount = 150.0 }, new { id = id + "-s2", order_id = id, service_id = "svc-glucose", amount = 150.0 } }
        });

        private static async Task Open(AppRun run, string title)
        {
            // Searches the sub-items of every menu for the title, treating a null SubItems as
            // empty; First throws if no menu has that title.
            var item = ((BaseViewModel)run.Current).MenuItemsSource.SelectMany(m => m.SubItems ?? new()).First(i => i.Title == title);
            await item.Command.ExecuteAsync();
            // Waits until the current view model's type name starts with the title, as with
            // "Departments" and DepartmentsListViewModel. The wait's result is not checked, so a
            // screen that never opens fails at the test's next step.
            await AppRun.Until(() => run.Current.GetType().Name.StartsWith(title));
        }

        /// <summary>
        /// A null collection gives an empty set. ToArray copies the rows before they are read, so a
        /// push that changes the collection cannot break the enumeration, and Id is read through
        /// dynamic so any row type can be used.
        /// </summary>
        private static HashSet<string> Ids<T>(ICollection<T> rows) => rows == null ? new HashSet<string>() : rows.ToArray().Select(r => (string)((dynamic)r).Id).ToHashSet();

        /// <summary>
        /// Rows of a query on the client's SQLite cache, columns joined by spaces.
        /// </summary>
        private static List<string> Sql(AppRun run, string query)
        {
            // Each call opens its own connection to aldaLin.db in the launcher's data folder,
            // reading the same file the client writes.
            using var connection = new SqliteConnection("Data Source=" + Path.Combine(run.Launcher.DataFolder, "aldaLin.db"));
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = query;
            using var reader = command.ExecuteReader();
            var rows = new List<string>();
            while (reader.Read())
                rows.Add(string.Join(" ", Enumerable.Range(0, reader.FieldCount).Select(i => Convert.ToString(reader.GetValue(i), System.Globalization.CultureInfo.InvariantCulture))));
            return rows;
        }
    }
}
