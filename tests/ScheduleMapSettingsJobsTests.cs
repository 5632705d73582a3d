/*
 * Drives the work schedule grid, the map pickers and the settings screen of a running app through
 * AppRun, checking what the screens show, what run.Server.Store ends up holding and which alerts
 * appear. Schedule tests build on Month, the first day of the current month: PutDay writes a day's
 * shift into the store before login, Cell finds a day's cell in the grid, and StoredDay reads the
 * record back under the same user|date key. Many commands finish in the background, so tests wait
 * with AppRun.Until on the visible result before the next step. Stopping the server is how fetches
 * and saves are made to fail.
 */
using System.Windows.Input;
using Newtonsoft.Json.Linq;
using welbeTra.Core.Common.Enums;
using welbeTra.Core.Common.Models.POCO;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Departments.Enums;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.Cabinet;
using welbeTra.Core.ViewModels.General;
using welbeTra.Core.ViewModels.Lists;
using welbeTra.Core.ViewModels.Map;
using welbeTra.Core.ViewModels.Orders;
using welbeTra.Core.ViewModels.Units;
using welbeTra.Core.ViewModels.WorkSheduler;
using Xunit;

namespace welbeTra.Core.Tests
{
    /// <summary>
    /// Jobs G1–G4 (the nurses' month schedule), H1–H3 (map pickers) and I1–I3 (settings), through the
    /// program as host/ joins it.
    /// </summary>
    public class ScheduleMapSettingsJobsTests
    {
        /// <summary>
        /// The mobile nurse of the callout department whose row and cells the schedule tests use.
        /// </summary>
        private const string Nurse = "user-mobile-nurse";
        /// <summary>
        /// Day n of the month is Month.AddDays(n - 1), the rule Cell, PutDay, Shift and StoredDay
        /// all follow.
        /// </summary>
        private static readonly DateTime Month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

        #region G. Work schedule

        [Fact]
        public async Task G1_the_month_grid_of_a_callout_department_pages_by_month_filters_by_name_and_alerts_a_failed_fetch()
        {
            // StartAsync without login, so the extra nurse and the day-10 shift are stored before
            // the first fetch.
            await using var run = await AppRun.StartAsync();
            // A second nurse in the callout department, so the grid has two rows to sort and
            // search.
            run.Server.Change("users", JObject.Parse(@"{""id"":""user-mnurse-2"",""login"":""mnurse2"",""password"":""mnurse2123"",""company_id"":""company-1"",
                ""responsible_city_id"":""city-kyiv"",""role"":7,""nurse_category"":2,""is_active"":true,""last_login"":0,""department_ids"":[""dep-callout""],
                ""service_zone"":null,""addresses"":[],""profile"":{""name"":""Olena"",""last_name"":""Bondar"",""paternal_name"":""Ivanivna"",""gender"":2}}"));
            PutDay(run, Nurse, 10, "09:00", "13:00");
            await LogIn(run, "ADMIN-1111", "admin");
            var grid = await Grid(run, 2);

            Assert.All(grid.Departments, d => Assert.Equal(DepartmentTypeEnum.Callout, d.Type));
            // Rows come sorted by last name.
            Assert.Equal(new[] { "Bondar", "Kovalenko" }, grid.ItemsSource.Select(r => r.LastName));
            // Whole weeks from Monday, the same cells in every row.
            Assert.All(grid.ItemsSource, r => Assert.Equal(DayOfWeek.Monday, r.Shedules[0].Date.DayOfWeek));
            // Whole weeks, so a row's cell count is a multiple of 7.
            Assert.Equal(0, grid.ItemsSource[0].Shedules.Count % 7);
            Assert.Equal("09:00 - 13:00", Cell(grid, Nurse, 10).SheduleUnits.Single().IntervalString);

            // The search ignores case: lower-case text still finds the nurse.
            await run.Type("set SearchText kovalenko", "run SearchCommand");
            Assert.Equal(Nurse, Assert.Single(grid.ItemsSource).Id);
            await run.Type("run ClearSearchCommand");
            Assert.Equal(2, grid.ItemsSource.Count);

            await run.Type("run NextMonthCommand");
            Assert.Equal(Month.AddMonths(1).ToString("MMMM, yyyy", Translator.CultureInfo), grid.SelectedDateString);
            // The next month has no stored shifts, so the nurse's row holds no units.
            Assert.Empty(grid.ItemsSource.Single(r => r.Id == Nurse).Shedules.SelectMany(d => d.SheduleUnits));
            await run.Type("run PrevMonthCommand");
            Assert.Single(Cell(grid, Nurse, 10).SheduleUnits);

            // With the server stopped, fetching the next month fails and an alert is shown.
            await run.Server.StopAsync();
            await run.Type("run NextMonthCommand");
            Assert.Equal(Translator.GetText("Error recieving data"), run.Alerts.Last());
        }

        [Fact]
        public async Task G2_a_days_shifts_are_checked_saved_and_redrawn_in_the_cell()
        {
            await using var run = await AppRun.LoggedInAsync("ADMIN-1111", "admin");
            var grid = await Grid(run, 1);
            var cell = Cell(grid, Nurse, 10);
            // Opens is used because the edit command shows the editor in the background.
            var editor = await Opens<EditSheduleViewModel>(run, cell.EditSheduleCommand);

            // No address is chosen, so saving stops at the address alert before shifts are
            // checked.
            await run.Type("run SaveChangesCommand");
            Assert.Equal(Translator.GetText("ChooseAddressErrorText"), run.Alerts.Last());
            await run.Type("pick SelectedAddress UserAddresses 0", "run AddSheduleUnitCommand", "run AddSheduleUnitCommand");
            Shift(editor.SheduleUnits[0], 10, "09:00", "12:00");
            // The second shift ends before it starts, which the next save rejects.
            Shift(editor.SheduleUnits[1], 10, "12:00", "11:00");
            await run.Type("run SaveChangesCommand");
            Assert.Equal(Translator.GetText("SelectedDateStartEqualsOrLessThenEndError"), run.Alerts.Last());
            // Ends count: 9–12 and 12–15 overlap.
            Shift(editor.SheduleUnits[1], 10, "12:00", "15:00");
            await run.Type("run SaveChangesCommand");
            Assert.Equal(Translator.GetText("DateIntersectError"), run.Alerts.Last());

            // Starting at 12:30 leaves half an hour between the shifts, so saving goes through.
            Shift(editor.SheduleUnits[1], 10, "12:30", "15:00");
            await run.Type("run SaveChangesCommand");
            // The same cell object is refilled and the editor closes back to the same grid.
            Assert.True(await AppRun.Until(() => cell.SheduleUnits.Count == 2));
            Assert.Same(grid, run.Current);
            Assert.Equal(new[] { "09:00 - 12:00", "12:30 - 15:00" }, cell.SheduleUnits.Select(u => u.IntervalString));
            Assert.Equal("uaddr-1", cell.AddressId);
            // The server record holds both shifts.
            Assert.Equal(2, ((JArray)StoredDay(run, Nurse, 10)["day_work_schedules"]).Count);
        }

        [Fact]
        public async Task G3_a_day_is_cleared_on_the_server_and_in_the_cell_an_empty_day_or_a_failed_call_only_alerts()
        {
            await using var run = await AppRun.StartAsync();
            PutDay(run, Nurse, 10, "09:00", "13:00");
            PutDay(run, Nurse, 11, "10:00", "12:00");
            await LogIn(run, "ADMIN-1111", "admin");
            var grid = await Grid(run, 1);
            var day10 = Cell(grid, Nurse, 10);

            // Execute starts the clear without waiting for it, so the test waits for the cell to
            // empty.
            day10.ClearSheduleCommand.Execute(null);
            Assert.True(await AppRun.Until(() => day10.SheduleUnits.Count == 0));
            // Clearing deletes the day's record, so Get returns null.
            Assert.Null(StoredDay(run, Nurse, 10));

            // Clearing the now empty day only alerts.
            day10.ClearSheduleCommand.Execute(null);
            Assert.True(await AppRun.Until(() => run.Alerts.Count == 1));
            Assert.Equal(Translator.GetText("SchedulesForCurrentDayEmpty"), run.Alerts[0]);

            await run.Server.StopAsync();
            var day11 = Cell(grid, Nurse, 11);
            // With the server stopped the clear fails; the alert count reaches two and the day-11
            // cell keeps its shift.
            day11.ClearSheduleCommand.Execute(null);
            Assert.True(await AppRun.Until(() => run.Alerts.Count == 2));
            Assert.Single(day11.SheduleUnits);
        }

        [Fact]
        public async Task G4_a_month_template_fills_the_checked_free_days_warns_of_callouts_and_rebuilds_the_row()
        {
            await using var run = await AppRun.StartAsync();
            PutDay(run, Nurse, 10, "09:00", "13:00");
            // A callout for the nurse at 10:00 on day 11, since Month.AddDays(10) is day 11, one
            // of the days filled below.
            run.Server.Store.Put("callouts", new JObject { ["id"] = "co-g4", ["responsible_user_id"] = Nurse, ["scheduled_date_time"] = Iso(Month.AddDays(10).AddHours(10)) });
            await LogIn(run, "ADMIN-1111", "admin");
            var grid = await Grid(run, 1);
            var row = grid.ItemsSource.Single();
            // The cell count is kept to check that the rebuilt row has the same cells.
            var cells = row.Shedules.Count;
            var editor = await Opens<MonthsEditSheduleViewModel>(run, row.EditMonthScheduleCommand);

            // The template offers every day of the month and marks only day 10 as having shifts.
            Assert.Equal(DateTime.DaysInMonth(Month.Year, Month.Month), editor.Days.Count);
            Assert.Equal(new[] { 10 }, editor.Days.Where(d => d.HasShedule).Select(d => d.Date.Day));
            // The editor preselects the address of the existing shift.
            Assert.Equal("uaddr-1", editor.SelectedAddress.Id);
            await run.Type("run SaveChangesCommand");
            // No day is selected, so saving alerts.
            Assert.Equal(Translator.GetText("ChooseDaysAlert"), run.Alerts.Last());

            // Days 10 to 12 are selected; day 10 already has a shift.
            foreach (var day in editor.Days.Where(d => d.Date.Day >= 10 && d.Date.Day <= 12))
                day.IsSelected = true;
            await run.Type("run AddSheduleUnitCommand");
            // Only the shift's times count: they are set on day 1, yet land on days 11 and 12.
            Shift(editor.SheduleUnits[0], 1, "08:00", "14:00");
            await run.Type("run SaveChangesCommand");

            Assert.True(await AppRun.Until(() => run.Current == grid && row.Shedules.Count == cells));
            // The callout on day 11 gives a warning naming day 11, but the shifts are still saved.
            Assert.Equal(string.Format(Translator.GetText("MonthScheduleCalloutsExistString"), 11), run.Alerts.Last());
            // Day 10 keeps its own shift, since only free days are filled.
            Assert.Equal("09:00 - 13:00", Cell(grid, Nurse, 10).SheduleUnits.Single().IntervalString);
            Assert.Equal("08:00 - 14:00", Cell(grid, Nurse, 11).SheduleUnits.Single().IntervalString);
            Assert.Equal("08:00 - 14:00", Cell(grid, Nurse, 12).SheduleUnits.Single().IntervalString);
            // The stored start of day 12 is 08:00 on that day: Month.AddDays(11) plus 8 hours.
            Assert.Equal(Iso(Month.AddDays(11).AddHours(8)), (string)StoredDay(run, Nurse, 12)["day_work_schedules"][0]["from"]);
        }

        #endregion

        #region H. Maps

        [Fact]
        public async Task H1_the_region_editor_takes_the_point_and_zoom_picked_on_the_map()
        {
            await using var run = await AppRun.LoggedInAsync("ADMIN-1111", "admin");
            await Menu(run, "References", "Regions");
            // The result of this wait is not asserted; it only lets the list load before the first
            // row is picked.
            await AppRun.Until(() => ((RegionsListViewModel)run.Current).ItemsSource?.Count > 0);
            await run.Type("run SelectionChangedCommand @ItemsSource[0]");
            var region = Assert.IsType<RegionViewModel>(run.Current);
            var map = await Opens<ChoosePointViewModel>(run, region.ShowMapCommand);
            // The map opens at the region's point and zoom.
            Assert.Equal((region.Lat, region.Lon, region.Zoom), (map.LocationLat, map.LocationLng, map.Zoom));

            // A latitude of 0 counts as no location chosen.
            await run.Type("set LocationLat 0", "run SaveCommand");
            Assert.Equal(Translator.GetText("ChooseLocationErrorText"), run.Alerts.Last());
            // Zoom 0 is rejected once a location is set.
            await run.Type("set LocationLat 50.46", "set Zoom 0", "run SaveCommand");
            Assert.Equal(Translator.GetText("ChooseZoom"), run.Alerts.Last());
            await run.Type("set Zoom 10", "run SaveCommand");
            // Saving the map writes point and zoom back into the region screen and returns to it.
            Assert.True(await AppRun.Until(() => run.Current == region && region.Zoom == 10));
            Assert.Equal(50.46, region.Lat);

            // Only the region's own save puts them into the server's regions set.
            await run.Type("run SaveCommand");
            Assert.True(await AppRun.Until(() => (int?)run.Server.Store.Get("regions", "region-kyiv")["zoom"] == 10));
            Assert.Equal(50.46, (double)run.Server.Store.Get("regions", "region-kyiv")["latitude"]);
        }

        [Fact]
        public async Task H2_a_nurse_added_from_the_grid_gets_her_service_zone_and_address_from_the_maps_and_joins_the_grid()
        {
            await using var run = await AppRun.LoggedInAsync("ADMIN-1111", "admin");
            var grid = await Grid(run, 1);
            var user = await Opens<UserViewModel>(run, grid.AddNewUserCommand);
            await run.Type("pick SelectedRole Roles 5");
            var data = user.UserCompanyDepartmentData;
            // Company, department and responsible city load in turn, each after the previous
            // choice, so each list is awaited before it is set.
            Assert.True(await AppRun.Until(() => data.Companies?.Count > 0));
            data.SelectedCompany = data.Companies.Single();
            Assert.True(await AppRun.Until(() => data.Departments?.Count > 0));
            data.SelectedDepartment = data.Departments.Single(d => d.Id == "dep-callout");
            Assert.True(await AppRun.Until(() => data.ResponsibleCities?.Count > 0));
            data.SelectedResponsibleCity = data.ResponsibleCities.First(c => c.Id == "city-kyiv");
            await run.Type("set Login mnurse3", "set Password nurse3pass", "set ConfirmPassword nurse3pass", "set LastName Andriiko", "set Name Iryna",
                "pick CurrentGender Genders 1", "pick CurrentNurceCategory NurceCategories 1", "set Phone 380501112233");

            await Opens<ChooseServiceZoneViewModel>(run, user.ChooseServiceZone);
            await run.Type("run SaveCommand");
            Assert.Equal(Translator.GetText("ChooseLocationErrorText"), run.Alerts.Last());
            // The zoom typed in the service zone picker becomes the zone's distance, 5000 in the
            // stored record.
            await run.Type("set LocationLat 50.43", "set LocationLng 30.55", "set Zoom 5000", "set Address Pechersk", "run SaveCommand");
            Assert.True(await AppRun.Until(() => user.ServiceZone?.Address == "Pechersk"));

            var point = await Opens<ChoosePointViewModel>(run, user.ChooseAddress);
            // The address picker asks for no zoom.
            Assert.False(point.ChooseZoom);
            await run.Type("set LocationLat 50.42", "set LocationLng 30.54", "set Zoom 16", "set Address Kyiv, Lesi Ukrainky Blvd 26", "run SaveCommand");
            Assert.True(await AppRun.Until(() => user.Address != null));
            // The address is added to the user's list before the user is saved.
            await run.Type("run AddUserAddressCommand", "run SaveCommand");

            Assert.True(await AppRun.Until(() => run.Current == grid && run.Server.Store.Where("users", u => (string)u["login"] == "mnurse3").Count == 1));
            // The live reload on UsersChanged races the server's echo of update_user (both rewrite the
            // nurse's department links), so the grid is read again by paging.
            await run.Type("wait 300", "run NextMonthCommand", "run PrevMonthCommand");
            // Andriiko sorts before Kovalenko, so the new nurse is the first of the two rows.
            Assert.Equal(2, grid.ItemsSource.Count);
            Assert.Equal("Andriiko", grid.ItemsSource[0].LastName);
            var stored = run.Server.Store.Where("users", u => (string)u["login"] == "mnurse3").Single();
            Assert.Equal(5000, (int)stored["service_zone"]["distance"]);
            Assert.Equal("Kyiv, Lesi Ukrainky Blvd 26", (string)stored["addresses"].Single()["description"]);
        }

        [Fact]
        public async Task H3_the_callout_address_is_found_through_the_address_search()
        {
            await using var run = await AppRun.LoggedInAsync("CALL-3333", "headcc");
            var board = (CallCenterDashboardViewModel)run.Current;
            Assert.True(await AppRun.Until(() => board.DepartmentsItemsSource?.Count > 0));
            await run.Type("pick SelectedDepartment DepartmentsItemsSource 0");
            Assert.True(await AppRun.Until(() => board.CitiesItemsSource?.Count > 0));
            await run.Type("pick SelectedCity CitiesItemsSource 0", "run NewCallOutCommand");
            var callout = Assert.IsType<CallOrderViewModel>(run.Current);
            var search = await Opens<ChooseAddressViewModel>(run, callout.ChooseAddress);

            await run.Type("run SaveCommand");
            Assert.Equal(Translator.GetText("ChooseLocationErrorText"), run.Alerts.Last());
            // Four letters ask nothing yet.
            await run.Type("set AutocompleteText Київ", "wait 200");
            // Four letters send no query, so the suggestions stay null.
            Assert.Null(search.AutocompleteItemsSource);
            await run.Type("set AutocompleteText Київ St");
            // The first suggestion is resolved at once; the pick comes after it.
            Assert.True(await AppRun.Until(() => search.AutocompleteItemsSource?.Count == 2 && search.TempLocation != null));
            // Picking a suggestion replaces the temporary location resolved from the first one.
            search.SelectedAutocompletePrediction = search.AutocompleteItemsSource.First(p => p.Description.StartsWith("Volodymyrska"));
            Assert.True(await AppRun.Until(() => search.TempLocation?.Address?.StartsWith("Volodymyrska") == true));
            await run.Type("run SaveCommand");

            // Saving returns to the callout with the address and its coordinates.
            Assert.True(await AppRun.Until(() => run.Current == callout && callout.SelectedAddress != null));
            Assert.StartsWith("Volodymyrska St 10", callout.SelectedAddress.Description);
            Assert.Equal((50.4556, 30.5138), (callout.SelectedAddress.Latitude, callout.SelectedAddress.Longitude));
        }

        #endregion

        #region I. Settings

        [Fact]
        public async Task I1_a_new_language_switches_the_open_screens_and_is_saved_an_unknown_one_is_ignored()
        {
            await using var run = await AppRun.LoggedInAsync("ADMIN-1111", "admin");
            // Translator.CultureInfo is shared by all tests, so finally restores Ukrainian
            // whatever the outcome.
            try
            {
                await Menu(run, "References", "WorkSchedules");
                var grid = (WorkShedulerViewModel)run.Current;
                await Menu(run, "Menu", "Settings");
                var settings = Assert.IsType<SettingsViewModel>(run.Current);
                Assert.False(settings.CanEditPbx);
                // Only Russian and Ukrainian are offered.
                Assert.Equal(new[] { "Русский", "Українська" }, settings.ItemsSource);

                // English is not offered, so saving leaves the language and the open grid's
                // Ukrainian title as they were and returns to the grid.
                await run.Type("set CurrentLanguage English", "run SaveCommand");
                Assert.Same(grid, run.Current);
                Assert.Equal("Графік роботи", grid.Title);

                await Menu(run, "Menu", "Settings");
                // Russian retitles the grid already open, and the choice is stored under
                // CurrentCultureInfoKey.
                await run.Type("set CurrentLanguage Русский", "run SaveCommand");
                Assert.Same(grid, run.Current);
                Assert.Equal("График работы", grid.Title);
                Assert.Equal("Русский", run.Launcher.Settings.Get<string>(null, "CurrentCultureInfoKey"));
            }
            finally
            {
                Translator.CultureInfo = new System.Globalization.CultureInfo("uk-UA");
            }
        }

        [Fact]
        public async Task I2_the_register_takes_the_chosen_port_and_speed_and_prints_a_test_receipt_without_a_port_nothing_prints()
        {
            await using var run = await AppRun.LoggedInAsync("NURSE-4444", "nurse");
            await Menu(run, "Menu", "Settings");
            var settings = (SettingsViewModel)run.Current;
            var register = run.Launcher.FiscalRegister;

            // No port is chosen, so the test prints nothing and shows no alert.
            await run.Type("run TestFrCommand");
            Assert.Equal(0, register.ReceiptCount);
            Assert.Empty(run.Alerts);

            // Speed index 2 is 9600; the choice is stored and passed to the register at once.
            await run.Type("pick SelectedPortSpeed PortsSpeedItemsSource 2");
            Assert.Equal(9600, run.Launcher.Settings.Get(0, "SelectedPortSpeed"));
            Assert.Equal(9600, register.PortSpeed);
            // The ports are the machine's serial devices.
            if (settings.ComPorts.Count == 0)
                return;
            await run.Type("pick SelectedPort ComPorts 0", "run TestFrCommand");
            // The port's Id becomes the register's port number, and one test receipt is printed
            // with "EMPTY" as its first line.
            Assert.Equal(settings.ComPorts[0].Id, register.PortNumber);
            Assert.Equal(1, register.ReceiptCount);
            Assert.Equal("EMPTY", register.LastReceipt[0]);
        }

        [Fact]
        public async Task I3_the_call_centre_registers_the_sip_account_as_typed_and_opens_the_phone_for_a_test_call()
        {
            await using var run = await AppRun.LoggedInAsync("CALL-3333", "headcc");
            await Menu(run, "Menu", "Settings");
            Assert.True(((SettingsViewModel)run.Current).CanEditPbx);

            // Without a password the account is not registered.
            await run.Type("set SipAddress 127.0.0.1", "set SipExtension 305", "run TestSipCommand");
            Assert.Null(run.Launcher.Phone.RegisteredAccount);
            await run.Type("set SipPassword pw305", "run TestSipCommand");
            // The account is written as extension@address.
            Assert.Equal("305@127.0.0.1", run.Launcher.Phone.RegisteredAccount);

            await run.Type("run TestCallCommand");
            // A test call opens the phone screen with no caller.
            Assert.Null(Assert.IsType<PhoneViewModel>(run.Current).CallerId);
        }

        #endregion

        #region Helpers

        private static async Task LogIn(AppRun run, string code, string login)
        {
            // Each test account's password is its login followed by "123".
            await run.Type($"set ActivationCode {code}", "run ActivateCommand", $"set Login {login}", $"set Password {login}123", "run LoginCommand");
            // The wait ends once a cabinet is current and its sync status is Synced, so tests
            // begin on loaded data.
            Assert.True(await AppRun.Until(() => run.Current is BaseCabinetViewModel cabinet && cabinet.SyncStatus == SyncStatus.Synced));
        }

        /// <summary>
        /// Runs an entry of the cabinet's menu, as a click on it does.
        /// </summary>
        private static Task Menu(AppRun run, string group, string item)
            => run.Launcher.Navigation.Stack.OfType<BaseViewModel>().Last(v => v.HasMenu).MenuItemsSource
                .Single(m => m.Title == group).SubItems.Single(m => m.Title == item).Command.ExecuteAsync();

        /// <summary>
        /// Opens References &gt; WorkSchedules and the callout department, and waits for its rows.
        /// </summary>
        private static async Task<WorkShedulerViewModel> Grid(AppRun run, int rows)
        {
            await Menu(run, "References", "WorkSchedules");
            // Departments holds only callout departments, as G1 checks, so index 0 is the callout
            // one.
            await run.Type("pick SelectedDepartment Departments 0");
            var grid = (WorkShedulerViewModel)run.Current;
            // Rows load in the background; the wait must see the expected count or the test fails.
            Assert.True(await AppRun.Until(() => grid.ItemsSource?.Count == rows));
            return grid;
        }

        /// <summary>
        /// Clicks a command that opens a screen (and waits for its result) and waits until the screen shows.
        /// </summary>
        private static async Task<T> Opens<T>(AppRun run, ICommand command)
        {
            // Execute does not wait for the command to finish, so the wait is on the screen it
            // shows.
            command.Execute(null);
            Assert.True(await AppRun.Until(() => run.Current is T));
            // The cast goes through object because T has no constraint.
            return (T)(object)run.Current;
        }

        private static ShedulePOCO Cell(WorkShedulerViewModel grid, string userId, int day)
            => grid.ItemsSource.Single(r => r.Id == userId).Shedules.Single(d => d.Date == Month.AddDays(day - 1));

        private static void Shift(Common.Models.SheduleUnit unit, int day, string from, string to)
        {
            // The time is added to the day's midnight, since the unit holds full date-times.
            unit.SelectedFromDate = Month.AddDays(day - 1).Add(TimeSpan.Parse(from));
            unit.SelectedToDate = Month.AddDays(day - 1).Add(TimeSpan.Parse(to));
        }

        private static void PutDay(AppRun run, string userId, int day, string from, string to)
        {
            // The id joins user id, "|" and the ISO day, the key StoredDay reads back.
            var date = Month.AddDays(day - 1);
            run.Server.Store.Put("work_schedules", new JObject
            {
                ["id"] = userId + "|" + Iso(date), ["user_id"] = userId, ["address_id"] = "uaddr-1", ["day"] = Iso(date),
                ["day_work_schedules"] = new JArray(new JObject { ["from"] = Iso(date.Add(TimeSpan.Parse(from))), ["to"] = Iso(date.Add(TimeSpan.Parse(to))) })
            });
        }

        private static JObject StoredDay(AppRun run, string userId, int day)
            => run.Server.Store.Get("work_schedules", userId + "|" + Iso(Month.AddDays(day - 1)));

        /// <summary>
        /// Local time with no zone, seconds kept and a 24-hour clock, the form the stored schedule
        /// strings are compared in.
        /// </summary>
        private static string Iso(DateTime value) => value.ToString("yyyy-MM-ddTHH:mm:ss");

        #endregion
    }
}
