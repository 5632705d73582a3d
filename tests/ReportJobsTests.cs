/*
 * Drives each report settings screen of a logged-in cabinet through typed commands on an AppRun,
 * against records written into run.Server by Seed before the screen opens. A test usually triggers
 * a validation alert first, then builds a file, which is read back from the launcher's last saved
 * path or the last mail's attachment and searched for text that must appear or be absent. It then
 * mails the report and checks the command and recipients recorded in the server's mails set, and
 * finally chooses a period or selection with no data. Confirmation prompts are answered from
 * run.Answers, which must be filled before the command that asks. F11 starts the launcher again to
 * check that settings kept in settings.json fill the screens on the next visit.
 */
using System.Collections;
using Newtonsoft.Json.Linq;
using welbeTra.Core.Resources;
using welbeTra.Core.ViewModels.Abstract;
using welbeTra.Core.ViewModels.Cabinet;
using welbeTra.Core.ViewModels.Financial;
using welbeTra.Core.ViewModels.Reports;
using Xunit;

namespace welbeTra.Core.Tests
{
    /// <summary>
    /// Jobs F1–F11: each report screen, opened from the menu, has the server stand-in build its file from orders,
    /// payments and transfers stored as another desk would; the file is saved or opened, or the report e-mailed,
    /// and the settings are there on the next visit.
    /// </summary>
    public class ReportJobsTests
    {
        /// <summary>
        /// From is 30 days back and To is tomorrow, so every record Seed dates now falls inside the
        /// period, while the order dated 40 days back falls before From; both are day strings in
        /// the form the "set" command takes.
        /// </summary>
        private static readonly string From = DateTime.Today.AddDays(-30).ToString("yyyy-MM-dd");
        private static readonly string To = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");
        /// <summary>
        /// A two-day period long before any seeded date; appending "run ExecuteCommand" to it gives
        /// the no-data alert on each screen that has date fields.
        /// </summary>
        private static readonly string[] Empty = { "set SelectedDateFrom 2001-01-01", "set SelectedDateTo 2001-01-02" };

        [Fact]
        public async Task F1_orders_report_of_the_chosen_period_and_departments_is_saved_as_pdf_and_mailed()
        {
            // await using disposes the run when the test ends, also when an assertion throws.
            await using var run = await Director("OrdersReport");
            // No departments are chosen yet, so the command stops at the department alert.
            await run.Type("pick SelectedReportType ReportTypes 1", $"set SelectedDateFrom {From}", $"set SelectedDateTo {To}", "set PdfSelected true", "run ExecuteCommand");
            Assert.Equal(Text("SelectDepartmentString"), run.Alerts.Last());

            Departments(run, "dep-station-1", "dep-station-2");
            // The answers go into the queue before the command that asks for them, since the queue
            // is read while that command runs.
            Answer(run, "y", "y");
            await run.Type("run ExecuteCommand");
            Assert.EndsWith(".pdf", run.Launcher.Files.LastSaved);
            Assert.StartsWith("%PDF", Saved(run));
            // Only orders of the chosen departments and period appear: 11119999 belongs to the
            // callout department, which is not chosen, and 11114444 is dated 40 days back, before
            // From.
            Has(Saved(run), "11112222", "11113333", "Test room Brovary", "!11114444", "!11119999");

            Answer(run, "y");
            // Report type 0 sends the simple-report command, and the comma-separated Email text
            // reaches the server as two recipients.
            await run.Type("pick SelectedReportType ReportTypes 0", "set Email a@lab.example, b@lab.example", "run SendToMailCommand");
            // Assert.Single also shows that mailing stored one entry in the mails set, not one per
            // address.
            Assert.Equal("simple_order_report_to_email a@lab.example b@lab.example", Assert.Single(Mails(run)));

            Answer(run, "y");
            // Departments stay chosen from before, so the 2001 period alone leads to the no-data
            // alert.
            await run.Type(Empty.Append("run ExecuteCommand").ToArray());
            Assert.Equal(Text("NoDataForCurrentPeriodString"), run.Alerts.Last());
        }

        [Fact]
        public async Task F2_doctor_totals_keep_doctors_above_the_minimum_rounded_and_are_mailed_in_full()
        {
            await using var run = await Director("DoctorsReport");
            Departments(run, "dep-station-1", "dep-station-2");
            // From and To are typed swapped, so From lies after To and the period alert comes
            // first.
            await run.Type("pick SelectedReportType ReportTypes 0", $"set SelectedDateFrom {To}", $"set SelectedDateTo {From}", "set XlsSelected true", "run ExecuteCommand");
            Assert.Equal(Text("WrongPeriodDataString"), run.Alerts.Last());

            Answer(run, "y");
            // With a minimum of 350 and rounding to 100, the file must hold a total of 400 and
            // leave out a doctor whose total falls short.
            await run.Type($"set SelectedDateFrom {From}", $"set SelectedDateTo {To}", "set MinimalAmount 350", "set RoundTo 100", "run ExecuteCommand");
            Assert.EndsWith(".xls", run.Launcher.Files.LastSaved);
            Has(Saved(run), "Likarenko Serhii", "<Data ss:Type=\"Number\">400</Data>", "!Terapevt");

            Answer(run, "y");
            await run.Type("pick SelectedReportType ReportTypes 1", "set Email doc@lab.example", "run SendToMailCommand");
            Assert.Equal("doctor_report_to_email doc@lab.example", Assert.Single(Mails(run)));

            Answer(run, "y");
            // A minimum of 100000 leaves no doctor, so the report counts as empty although the
            // period has orders.
            await run.Type("set MinimalAmount 100000", "run ExecuteCommand");
            Assert.Equal(Text("NoDataForCurrentPeriodString"), run.Alerts.Last());
        }

        [Fact]
        public async Task F3_cashbox_balances_are_saved_and_mailed_from_the_administrator_cabinet()
        {
            // The administrator cabinet is opened directly, since this report is reached from its
            // menu rather than the director's.
            await using var run = await AppRun.LoggedInAsync("ADMIN-1111", "admin");
            Seed(run);
            await Open(run, "Reports", "CashboxReportString");
            // Neither PDF nor XLS is chosen, so the command stops at the file-type alert.
            await run.Type("run ExecuteCommand");
            Assert.Equal(Text("NoFileTypeSelected"), run.Alerts.Last());

            await run.Type("set XlsSelected true", "run ExecuteCommand");
            // Company: 1500 collected − 800 rent − 40 supplies; Khreshchatyk: −1500 − 100 + 370 paid in cash.
            Has(Saved(run), "Company cashbox</Data></Cell><Cell><Data ss:Type=\"Number\">660<", "Khreshchatyk cashbox</Data></Cell><Cell><Data ss:Type=\"Number\">-1230<");

            await run.Type("set Email cash@lab.example", "run SendToMailCommand");
            Assert.Equal("get_cashboxes_report_to_mail cash@lab.example", Assert.Single(Mails(run)));

            // Each stored cashbox is removed from run.Server.Store directly, so the next run finds
            // no balances to report.
            foreach (var cashbox in run.Server.Store.All("cashboxes"))
                run.Server.Store.Remove("cashboxes", (string)cashbox["id"]);
            await run.Type("run ExecuteCommand");
            Assert.Equal(Text("NoDataForCurrentPeriodString"), run.Alerts.Last());
        }

        [Fact]
        public async Task F4_debit_credit_report_by_company_and_by_departments_simple_and_full()
        {
            await using var run = await Director("DebitCreditReport");
            // Report type 2 goes by departments and needs them, so with none chosen it stops at
            // the department alert.
            await run.Type("pick SelectedReportType ReportTypes 2", $"set SelectedDateFrom {From}", $"set SelectedDateTo {To}", "set XlsSelected true", "run ExecuteCommand");
            Assert.Equal(Text("SelectDepartmentString"), run.Alerts.Last());

            // Type 0 reports for the whole company and runs without departments; it lists the
            // transfer articles and leaves out cash collection.
            await run.Type("pick SelectedReportType ReportTypes 0", "run ExecuteCommand");
            Has(Saved(run), "Rent", "Supplies", "Other income", "!Cash collection");
            Departments(run, "dep-station-1");
            // Type 1 with only station-1 chosen: its cashbox shows 0 received and 100 paid out,
            // the rent transfer mt-a sent from cb-station-1.
            await run.Type("pick SelectedReportType ReportTypes 1", "run ExecuteCommand");
            Has(Saved(run), "Khreshchatyk cashbox</Data></Cell><Cell><Data ss:Type=\"Number\">0</Data></Cell><Cell><Data ss:Type=\"Number\">100<", "!Home visits");
            Departments(run, "dep-callout");
            // Type 2 with only the callout department: its 70 of other income went into
            // cb-callout, while rent left station-1's cashbox, so rent is absent.
            await run.Type("pick SelectedReportType ReportTypes 2", "run ExecuteCommand");
            Has(Saved(run), "Other income", "!Rent");

            await run.Type("set Email money@lab.example", "run SendToMailCommand");
            // The mail command follows the report type chosen last, here type 2.
            Assert.Equal("get_money_transfers_by_departments_report_to_mail money@lab.example", Assert.Single(Mails(run)));

            await run.Type(Empty.Append("run ExecuteCommand").ToArray());
            Assert.Equal(Text("NoDataForCurrentPeriodString"), run.Alerts.Last());
        }

        [Fact]
        public async Task F5_credit_report_of_a_month_holds_the_expenses_by_article()
        {
            await using var run = await Director("CreditReport");
            // Period type 1 is a month and needs one chosen, so it stops at the month alert.
            await run.Type("pick SelectedReportPeriodType ReportPeriodTypes 1", "set XlsSelected true", "run ExecuteCommand");
            Assert.Equal(Text("SelectMonthString"), run.Alerts.Last());

            // SelectedMonthIndex is zero-based: in March, for instance, Month is 3 and the index
            // typed is 2.
            await run.Type($"set SelectedMonthIndex {DateTime.Today.Month - 1}", "run ExecuteCommand");
            Has(Saved(run), "Rent", "Supplies", "!Other income");
            // Choosing the month also sets SelectedDateFrom to its first day.
            Assert.Equal(new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1), ((CreditReportSettingsViewModel)run.Current).SelectedDateFrom);

            // Month % 12 is the index of the following month, wrapping to 0 in December; no
            // transfers are seeded in it.
            await run.Type($"set SelectedMonthIndex {DateTime.Today.Month % 12}", "run ExecuteCommand");
            Assert.Equal(Text("NoDataForCurrentPeriodString"), run.Alerts.Last());
        }

        [Fact]
        public async Task F6_nurse_report_goes_by_the_responsible_nurse_and_the_payment_type()
        {
            await using var run = await Director("NurceReportString");
            // All three departments are chosen, so only the missing report type can stop the first
            // run.
            Departments(run, "dep-station-1", "dep-station-2", "dep-callout");
            await run.Type($"set SelectedDateFrom {From}", $"set SelectedDateTo {To}", "set XlsSelected true", "run ExecuteCommand");
            Assert.Equal(Text("SelectReportTypeString"), run.Alerts.Last());

            // Type 1 groups by the responsible nurse, so the callout order stands under the mobile
            // nurse and the operator who created it is not in the file.
            await run.Type("pick SelectedReportType ReportTypes 1", "run ExecuteCommand");
            // The callout order was created by the operator for the mobile nurse.
            Has(Saved(run), "Shevchuk Natalia", "Kovalenko Maria", "11119999", "11112222", "!Dzvinko");
            // Payment type index 1 keeps only the order paid by pay-2, whose type is 1, so
            // 11113333 stays and the other two go.
            await run.Type("pick SelectedPaymentType PaymentTypesItemsSource 1", "run ExecuteCommand");
            Has(Saved(run), "11113333", "!11112222", "!11119999");

            await run.Type("pick SelectedReportType ReportTypes 0", "set Email nurses@lab.example", "run SendToMailCommand");
            Assert.Equal("get_simple_nurse_report_to_mail nurses@lab.example", Assert.Single(Mails(run)));

            // Index 2 matches no seeded payment, giving the no-data alert.
            await run.Type("pick SelectedPaymentType PaymentTypesItemsSource 2", "run ExecuteCommand");
            Assert.Equal(Text("NoDataForCurrentPeriodString"), run.Alerts.Last());
        }

        [Fact]
        public async Task F7_services_report_simple_and_by_creator_is_saved_and_mailed()
        {
            await using var run = await Director("ServicesReport");
            Departments(run, "dep-station-1", "dep-callout");
            // The dates were never set, so the command stops at the period-dates alert.
            await run.Type("pick SelectedReportType ReportTypes 0", "set XlsSelected true", "run ExecuteCommand");
            Assert.Equal(Text("SelectPeriodDatesString"), run.Alerts.Last());

            await run.Type($"set SelectedDateFrom {From}", $"set SelectedDateTo {To}", "run ExecuteCommand");
            // TSH was ordered only in station-2, which is not chosen here.
            Has(Saved(run), "Complete blood count", "Glucose", "Home visit", "!TSH");
            // Type 1 groups by creator: the nurse created the station orders and the operator the
            // callout order.
            await run.Type("pick SelectedReportType ReportTypes 1", "run ExecuteCommand");
            Has(Saved(run), "Shevchuk Natalia", "Dzvinko Taras");

            await run.Type("set Email services@lab.example", "run SendToMailCommand");
            Assert.Equal("get_services_grouping_by_creator_report_to_mail services@lab.example", Assert.Single(Mails(run)));
            // The attachment counts one blood count: station-1's order of today; station-2's is
            // not chosen and the 40-day-old one is outside the period.
            Has(Attachment(run), "Shevchuk Natalia", "Dzvinko Taras", "Home visit", "!TSH", "Complete blood count</Data></Cell><Cell><Data ss:Type=\"Number\">1<");
            // A successful mail keeps the typed address in settings.json of the launcher's data
            // folder.
            Assert.Contains("services@lab.example", File.ReadAllText(Path.Combine(run.Launcher.DataFolder, "settings.json")));

            await run.Type(Empty.Append("run ExecuteCommand").ToArray());
            Assert.Equal(Text("NoDataForCurrentPeriodString"), run.Alerts.Last());
        }

        [Fact]
        public async Task F8_patients_report_lists_the_patients_of_the_departments_and_is_mailed()
        {
            await using var run = await Director("PatientsReportTitle");
            // Period and file type are valid, so only the missing departments stop the command.
            await run.Type($"set SelectedDateFrom {From}", $"set SelectedDateTo {To}", "set XlsSelected true", "run ExecuteCommand");
            Assert.Equal(Text("SelectDepartmentString"), run.Alerts.Last());

            Departments(run, "dep-station-2");
            await run.Type("run ExecuteCommand");
            // Choosing station-2 alone limits the list to the patients of its orders, with their
            // phone numbers.
            Has(Saved(run), "Petrenko Olena", "+380671234567", "!Petrenko Ivan");

            await run.Type("set Email not-a-mail", "run SendToMailCommand");
            // An invalid address is caught before any mail is stored, and the alert names the
            // typed text.
            Assert.Equal(string.Format(Text("EmailNotValidString"), "not-a-mail"), run.Alerts.Last());
            await run.Type("set Email patients@lab.example", "run SendToMailCommand");
            Assert.Equal("get_patients_report_to_mail patients@lab.example", Assert.Single(Mails(run)));
            Has(Attachment(run), "Petrenko Olena", "!Petrenko Ivan");

            // The office department has no seeded orders, so its run gives no data.
            Departments(run, "dep-office");
            await run.Type("run ExecuteCommand");
            Assert.Equal(Text("NoDataForCurrentPeriodString"), run.Alerts.Last());
        }

        [Fact]
        public async Task F9_discount_types_report_holds_the_included_discounts_and_is_mailed()
        {
            await using var run = await Director("DiscountTypes");
            Departments(run, "dep-station-1", "dep-station-2");
            await run.Type($"set SelectedDateFrom {From}", $"set SelectedDateTo {To}", "set XlsSelected true", "run ExecuteCommand");
            // Departments, dates and file type are set, but the report period type is not, so that
            // alert comes first.
            Assert.Equal(Text("SelectReportPeriodTypeString"), run.Alerts.Last());

            // Choose fills SelectedDiscounts from the Discounts list in the same way Departments
            // fills the departments.
            Choose(run, "SelectedDiscounts", "Discounts", "disc-pensioner");
            await run.Type("pick SelectedReportPeriodType ReportPeriodTypes 0", "run ExecuteCommand");
            // The pensioner discount was given once, on ord-1 in station-1.
            Has(Saved(run), "Pensioner 10%</Data></Cell><Cell><Data ss:Type=\"Number\">1<");

            await run.Type("set Email discounts@lab.example", "run SendToMailCommand");
            Assert.Equal("get_discounts_report_to_mail discounts@lab.example", Assert.Single(Mails(run)));

            // Station-2's order carries no discount, so with it alone the report is empty.
            Departments(run, "dep-station-2");
            await run.Type("run ExecuteCommand");
            Assert.Equal(Text("NoDataForCurrentPeriodString"), run.Alerts.Last());
        }

        [Fact]
        public async Task F10_an_opened_pdf_report_is_shown_from_a_temporary_file_deleted_on_close()
        {
            await using var run = await Director("CashboxReportString");
            // With "n" as the answer, the PDF is shown in ReportViewViewModel rather than saved,
            // as the checks below show.
            Answer(run, "n");
            await run.Type("set PdfSelected true", "run ExecuteCommand");
            var view = Assert.IsType<ReportViewViewModel>(run.Current);
            Assert.Equal(Text("CashboxReportString"), view.Title);
            // OpenFileUrl is a local file path that can be read while the view is open.
            Assert.Contains("Home visits cashbox", File.ReadAllText(view.OpenFileUrl));
            Assert.Null(run.Launcher.Files.LastSaved);

            // Going back to the settings screen deletes the temporary file.
            await run.Type("back");
            Assert.IsType<CashboxAmountReportSettingsViewModel>(run.Current);
            Assert.False(File.Exists(view.OpenFileUrl));
        }

        [Fact]
        public async Task F11_report_and_list_settings_are_kept_after_success_only_and_fill_the_next_visit()
        {
            await using var run = await Director("OrdersReport");
            Departments(run, "dep-station-1");
            Answer(run, "y");
            // Empty's dates come first in the list, so this run ends with the no-data alert, and
            // nothing of the report is stored.
            await run.Type(Empty.Concat(new[] { "pick SelectedReportType ReportTypes 1", "set XlsSelected true", "set Email a@lab.example", "run ExecuteCommand" }).ToArray());
            Assert.DoesNotContain("OrderReportState", File.ReadAllText(Path.Combine(run.Launcher.DataFolder, "settings.json")));
            Answer(run, "y");
            // With a valid period the run succeeds and stores the screen's settings; "back" then
            // leaves the screen.
            await run.Type($"set SelectedDateFrom {From}", $"set SelectedDateTo {To}", "run ExecuteCommand", "back");

            await Open(run, "Documents", "FinancialDocuments");
            // Applying the filter is what stores the list's dates.
            await run.Type($"set SelectedDateFrom {From}", $"set SelectedDateTo {To}", "run ApplyFilterCommand", "back");

            // Starting the launcher again must bring back the director cabinet; the screens opened
            // below are then filled from what was stored.
            run.Launcher.Start();
            Assert.True(await AppRun.Until(() => run.Current is DirectorViewModel));
            await Open(run, "Reports", "OrdersReport");
            var report = (OrderReportSettingsViewModel)run.Current;
            Assert.Equal(new[] { "dep-station-1" }, report.SelectedDepartments.Select(d => d.Id));
            Assert.Equal((DateTime.Parse(From), DateTime.Parse(To), "a@lab.example", true), (report.SelectedDateFrom.Value, report.SelectedDateTo.Value, report.Email, report.XlsSelected));
            // The report type chosen at index 1 comes back as ReportTypeEnum.Full.
            Assert.Equal(Units.Reports.Enums.ReportTypeEnum.Full, report.SelectedReportType.Type);

            await run.Type("back");
            await Open(run, "Documents", "FinancialDocuments");
            var list = (TransactionsListViewModel)run.Current;
            Assert.Equal((DateTime.Parse(From), DateTime.Parse(To)), (list.SelectedDateFrom.Value, list.SelectedDateTo.Value));
        }

        #region Helpers

        /// <summary>
        /// The director (all departments) with the stored data, on the report screen opened from the menu.
        /// </summary>
        private static async Task<AppRun> Director(string report)
        {
            // Seed runs before Open, so the screen loads its lists once the records exist.
            var run = await AppRun.LoggedInAsync("DIRECTOR-2222", "director");
            Seed(run);
            await Open(run, "Reports", report);
            return run;
        }

        /// <summary>
        /// As other desks would store them: today a Khreshchatyk order (blood count and glucose, pensioner discount,
        /// cash) and a Brovary order (TSH, a refunded blood count, card), both the nurse's, and a home-visit order
        /// the operator made for the mobile nurse; a Khreshchatyk order 40 days ago; today rent (100) and supplies
        /// (40) paid out and other income (70) received.
        /// </summary>
        private static void Seed(AppRun run)
        {
            // Both are Unix milliseconds in UTC; old lies 40 days back, before From.
            long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), old = DateTimeOffset.UtcNow.AddDays(-40).ToUnixTimeMilliseconds();
            // Records go in through run.Server.Change rather than straight into the store;
            // JObject.Parse accepts the single-quoted strings and unquoted names used below.
            void Put(string set, string json) => run.Server.Change(set, JObject.Parse(json));
            // In the interpolated strings doubled braces are literal JSON braces; the appended
            // lines without $ use single braces.
            Put("payments", $"{{id:'pay-1',type:0,amount:370,debit_credit:0,department_id:'dep-station-1',cashbox_id:'cb-station-1',creation_date:{now}}}");
            Put("payments", $"{{id:'pay-2',type:1,amount:300,debit_credit:0,department_id:'dep-station-2',creation_date:{now}}}");
            // Shared by the three nurse orders: the same user created each and is responsible for
            // it.
            const string nurse = "creator_id:'user-nurse',responsible_user_id:'user-nurse',status:2";
            Put("orders", $"{{id:'ord-1',{nurse},department_id:'dep-station-1',creation_date_time:{now},barcode:11112222,patient_id:'pat-1',doctor_id:'doc-1',payment_id:'pay-1',discount_id:'disc-pensioner',discount_amount:37," +
                          "orders_services:[{id:'os-1',service_id:'svc-cbc',amount:250},{id:'os-2',service_id:'svc-glucose',amount:120}]}");
            Put("orders", $"{{id:'ord-2',{nurse},department_id:'dep-station-2',creation_date_time:{now},barcode:11113333,patient_id:'pat-2',doctor_id:'doc-2',payment_id:'pay-2'," +
                          "orders_services:[{id:'os-3',service_id:'svc-tsh',amount:300},{id:'os-4',service_id:'svc-cbc',amount:250,is_refunded:true}]}");
            // ord-3 is dated old and has no payment, so it counts only where the period reaches 40
            // days back.
            Put("orders", $"{{id:'ord-3',{nurse},department_id:'dep-station-1',creation_date_time:{old},barcode:11114444,patient_id:'pat-2',doctor_id:'doc-1',orders_services:[{{id:'os-5',service_id:'svc-cbc',amount:250}}]}}");
            // The callout order is created by the operator, given to the mobile nurse, and has no
            // doctor or payment.
            Put("orders", $"{{id:'ord-9',creator_id:'user-operator',responsible_user_id:'user-mobile-nurse',status:3,department_id:'dep-callout',creation_date_time:{now},barcode:11119999,patient_id:'pat-1'," +
                          "orders_services:[{id:'os-9',service_id:'svc-home-visit',amount:400}]}");
            // Type 1 transfers leave cashbox_sender and type 0 ones enter cashbox_receiver, as the
            // F4 checks show.
            Put("money_transfers", $"{{id:'mt-a',date:{now},money_transfer_type:1,money_article:'art-rent',cashbox_sender:'cb-station-1',amount:100}}");
            Put("money_transfers", $"{{id:'mt-b',date:{now},money_transfer_type:1,money_article:'art-supplies',cashbox_sender:'cb-company',amount:40}}");
            Put("money_transfers", $"{{id:'mt-c',date:{now},money_transfer_type:0,money_article:'art-income',cashbox_receiver:'cb-callout',amount:70}}");
        }

        private static async Task Open(AppRun run, string group, string item)
        {
            // The current screen is kept so the wait below ends once navigation has replaced it.
            var screen = run.Current;
            // Single throws when the group or item title is missing or repeated, failing the test
            // at once.
            await ((BaseViewModel)screen).MenuItemsSource.Single(g => g.Title == group).SubItems.Single(i => i.Title == item).Command.ExecuteAsync();
            Assert.True(await AppRun.Until(() => run.Current != screen));
        }

        /// <summary>
        /// Picks the departments with these ids, as the view's list box does.
        /// </summary>
        private static void Departments(AppRun run, params string[] ids) => Choose(run, "SelectedDepartments", "Departments", ids);

        private static void Choose(AppRun run, string selected, string list, params string[] ids)
        {
            var screen = run.Current;
            // A new list of the selected property's own type is built, so the setter receives a
            // new object instead of a changed one.
            var chosen = (IList)Activator.CreateInstance(screen.GetType().GetProperty(selected).PropertyType);
            // Rows come from the screen's own list, so the chosen rows are the objects it shows
            // and keep its order, not the order of the ids.
            foreach (var row in (IList)screen.GetType().GetProperty(list).GetValue(screen))
                if (ids.Contains((string)row.GetType().GetProperty("Id").GetValue(row)))
                    chosen.Add(row);
            screen.GetType().GetProperty(selected).SetValue(screen, chosen);
        }

        private static void Answer(AppRun run, params string[] answers)
        {
            foreach (var answer in answers)
                run.Answers.Enqueue(answer);
        }

        /// <summary>
        /// Reads the file the launcher saved last; with no saved file the path is null and
        /// ReadAllText throws.
        /// </summary>
        private static string Saved(AppRun run) => File.ReadAllText(run.Launcher.Files.LastSaved);

        /// <summary>
        /// The text holds each part, and none of those written "!part".
        /// </summary>
        private static void Has(string text, params string[] parts)
        {
            // A leading "!" marks text that must be absent.
            foreach (var part in parts)
                if (part.StartsWith("!"))
                    Assert.DoesNotContain(part.Substring(1), text);
                else
                    Assert.Contains(part, text);
        }

        /// <summary>
        /// One string per stored mail: the command, then every recipient, separated by spaces,
        /// matching the strings the tests compare.
        /// </summary>
        private static List<string> Mails(AppRun run) =>
            run.Server.Store.All("mails").Select(m => $"{m["command"]} {string.Join(" ", m["to"].Select(t => (string)t))}").ToList();

        /// <summary>
        /// The file attached to the last recorded mail.
        /// </summary>
        private static string Attachment(AppRun run) =>
            System.Text.Encoding.UTF8.GetString((byte[])run.Server.Store.All("mails").Last()["attachment"]);

        /// <summary>
        /// Resource text for the current culture, so expected alerts match whatever language is
        /// set.
        /// </summary>
        private static string Text(string key) => Translator.GetText(key);

        #endregion
    }
}
