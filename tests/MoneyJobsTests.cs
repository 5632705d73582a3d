/*
 * Drives the whole app through AppRun, a scripted session: run.Type sends text commands that set
 * properties, pick list items and run commands on the current screen. run.Server.Change pushes
 * records as if another desk saved them, run.Server.Store holds what the app wrote back, and
 * Launcher.FiscalRegister exposes the register's cash, receipts and reports. Queued run.Answers
 * reply to the yes/no questions the app asks, and run.Alerts collects alerts, so tests count
 * alerts to see whether a step was refused. AppRun.Until waits for a condition and returns whether
 * it came true, since pushes and saves land asynchronously.
 */
using Newtonsoft.Json.Linq;
using welbeTra.Core.Resources;
using welbeTra.Core.Units.Fr.Models;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Payments.Models;
using welbeTra.Core.ViewModels.Cabinet;
using welbeTra.Core.ViewModels.Financial;
using welbeTra.Core.ViewModels.Fr;
using welbeTra.Core.ViewModels.Orders;
using Xunit;

namespace welbeTra.Core.Tests
{
    /// <summary>
    /// Jobs E1–E9 through the program: refunds, the fiscal register from the FR menu, and the
    /// money transfers under Documents.
    /// </summary>
    public class MoneyJobsTests
    {
        // Nurse menu: [2] is the FR group (MoneyIn, XReport, MoneyOut, ZReport, CancelReceipt);
        // admin menu: [2] is Documents (FinancialDocuments).
        private const string Fr = "row MenuItemsSource[2].SubItems ", Documents = "row MenuItemsSource[2].SubItems 0 Command";

        /// <summary>
        /// Unix milliseconds, the form the pushed records use for their dates.
        /// </summary>
        private static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        /// <summary>
        /// The nurse at the test room, with the register's port as the settings screen saves it.
        /// </summary>
        private static async Task<AppRun> Nurse(bool port = true)
        {
            // Logs in with an activation code and a login; the port is saved under SelectedPort,
            // and without it register calls fail, as E6 shows.
            var run = await AppRun.LoggedInAsync("NURSE-4444", "nurse");
            if (port)
                run.Launcher.Settings.Set(new ComPort { Id = "/dev/ttyS0", Name = "ttyS0" }, "SelectedPort");
            return run;
        }

        /// <summary>
        /// Another desk proceeds an order of the nurse with its payment; the push brings it to the list.
        /// </summary>
        private static string Order(AppRun run, string department, long barcode, PaymentType type, int status, params (string Service, double Amount)[] services)
        {
            // The payment's id is the order id plus "-pay", which the order's payment_id points
            // at, so a refund can find the payment to mark.
            var id = Guid.NewGuid().ToString();
            // The order amount is the sum of its services, e.g. 250 + 120 = 370 for the second
            // order in E1.
            var total = services.Sum(s => s.Amount);
            // The payment is pushed before the order that refers to it, with debit_credit 0; a
            // refund later sets it to 1, as E1 checks.
            run.Server.Change("payments", new JObject
            {
                ["id"] = id + "-pay", ["creation_date"] = Now, ["debit_credit"] = 0, ["type"] = (int)type, ["article_id"] = id,
                ["amount"] = total, ["department_id"] = department, ["user_id"] = "user-nurse"
            });
            // status decides how the row behaves: in E1 an order with status 1 is refused for
            // refund and one with status 2 is accepted.
            run.Server.Change("orders", new JObject
            {
                ["id"] = id, ["department_id"] = department, ["creator_id"] = "user-nurse", ["responsible_user_id"] = "user-nurse",
                ["status"] = status, ["creation_date_time"] = Now, ["execution_date_time"] = Now, ["order_type"] = 0, ["barcode"] = barcode,
                ["patient_id"] = "pat-1", ["amount"] = total, ["price"] = total, ["payment_id"] = id + "-pay", ["refund_type"] = 0,
                ["orders_services"] = new JArray(services.Select(s => new JObject
                {
                    ["id"] = Guid.NewGuid().ToString(), ["order_id"] = id, ["service_id"] = s.Service, ["price"] = s.Amount, ["amount"] = s.Amount
                }))
            });
            return id;
        }

        /// <summary>
        /// The row's refund command (its message opens the refund screen, or is refused with an alert).
        /// </summary>
        private static async Task<bool> OpenRefund(AppRun run, string orderId)
        {
            // The cast holds only while the test room screen is current.
            var room = (TestRoomViewModel)run.Current;
            // Remembering the alert count lets the wait below tell a refusal from a screen change.
            var alerts = run.Alerts.Count;
            // The row is found by its id rather than by position, since the list holds every
            // pushed order.
            await run.Type($"row ItemsSource {room.ItemsSource.ToList().FindIndex(o => o.Id == orderId)} RefundOrderCommand");
            // Waits until the refund screen opens or a new alert arrives.
            await AppRun.Until(() => run.Current is OrderRefundViewModel || run.Alerts.Count > alerts);
            return run.Current is OrderRefundViewModel;
        }

        private static OrderRefundType RefundType(TestRoomViewModel room, string orderId) => room.ItemsSource.Single(o => o.Id == orderId).RefundType;

        [Fact]
        public async Task E1_a_cash_order_is_refunded_in_part_then_in_full_with_a_refund_receipt()
        {
            await using var run = await Nurse();
            var room = (TestRoomViewModel)run.Current;
            // Status 1 with barcode 0 is the saved order that is refused below.
            var saved = Order(run, "dep-station-1", 0, PaymentType.Cash, 1, ("svc-cbc", 250));
            var id = Order(run, "dep-station-1", 12345678, PaymentType.Cash, 2, ("svc-cbc", 250), ("svc-glucose", 120));
            // Both pushes must reach the list before any row can be opened.
            Assert.True(await AppRun.Until(() => room.ItemsSource?.Count == 2));

            // A saved order is refused; the register is still empty, so the nurse is told and the refund stops.
            Assert.False(await OpenRefund(run, saved));
            Assert.True(await OpenRefund(run, id));
            // The register holds no cash yet, so this only alerts: two alerts in all, one for the
            // refusal and one here, and no refund is stored.
            await run.Type("run RefundOrderCommand");
            Assert.Equal(2, run.Alerts.Count);
            Assert.Empty(run.Server.Store.All("order_refunds"));

            // Item 0 of the FR group is MoneyIn: 1000 goes into the register, and the app then
            // returns to the room.
            await run.Type(Fr + "0 Command", "set AmountString 1000", "run AddMoneyCommand");
            Assert.True(await AppRun.Until(() => run.Current == room));
            Assert.True(await OpenRefund(run, id));
            // Answers the confirm question the refund asks before it saves.
            run.Answers.Enqueue("y");
            // Row 1 of the refund screen is the 120 service; removing it leaves only the 250 one
            // to refund.
            await run.Type("row ItemsSource 1 RemoveOrderServiceCommand", "set Comment patient left", "run RefundOrderCommand");

            Assert.Same(room, run.Current);
            var refund = Assert.Single(run.Server.Store.All("order_refunds"));
            Assert.Equal((250.0, "patient left"), ((double)refund["amount"], (string)refund["comment"]));
            // The refund marks the order's payment with debit_credit 1, and one duty record is on
            // the server as well.
            Assert.Equal(1, (int)run.Server.Store.Get("payments", (string)refund["payment_id"])["debit_credit"]);
            Assert.Single(run.Server.Store.All("duties"));
            // 1000 put in minus 250 paid back leaves 750, and the refund receipt ends with that
            // total.
            Assert.Equal(750, run.Launcher.FiscalRegister.Cash);
            Assert.Equal("TOTAL 250.00 Cash", run.Launcher.FiscalRegister.LastReceipt.Last());
            Assert.Equal(OrderRefundType.Partial, RefundType(room, id));

            Assert.True(await OpenRefund(run, id));
            run.Answers.Enqueue("y");
            await run.Type("run RefundOrderCommand");
            // The second refund takes the 120 left, so the cash falls from 750 to 630 and the
            // order becomes Full; a fully refunded order then opens no refund screen.
            Assert.Equal(OrderRefundType.Full, RefundType(room, id));
            Assert.Equal(630, run.Launcher.FiscalRegister.Cash);
            Assert.False(await OpenRefund(run, id));
        }

        [Fact]
        public async Task E1_a_refund_the_register_cannot_pay_is_not_recorded()
        {
            await using var run = await Nurse();
            var room = (TestRoomViewModel)run.Current;
            // A 300 refund against a register that never had cash put in.
            var id = Order(run, "dep-station-1", 12345678, PaymentType.Cash, 2, ("svc-tsh", 300));
            Assert.True(await AppRun.Until(() => room.ItemsSource?.Count == 1));

            Assert.True(await OpenRefund(run, id));
            run.Answers.Enqueue("y");
            await run.Type("run RefundOrderCommand");

            // Too little cash is told, and the refund stops there: nothing is asked, saved or printed.
            Assert.Equal(Translator.GetText("CashboxAmountLowerThanNeededAddMoneyToCashbox"), Assert.Single(run.Alerts));
            Assert.Empty(run.Server.Store.All("order_refunds"));
            Assert.False(run.Launcher.FiscalRegister.ReceiptOpen);
            // A count of 0 shows that no receipt was started, not merely that none was closed.
            Assert.Equal(0, run.Launcher.FiscalRegister.ReceiptCount);
        }

        [Fact]
        public async Task E2_a_callout_order_is_refunded_into_a_chosen_cashbox()
        {
            // No register port is set, and the callout refund below still completes.
            await using var run = await Nurse(port: false);
            var room = (TestRoomViewModel)run.Current;
            // The dep-callout department sends the refund on to a cashbox picker instead of
            // finishing on the refund screen; 270 + 400 = 670 is the amount saved later.
            var id = Order(run, "dep-callout", 22345678, PaymentType.Cash, 2, ("svc-cbc", 270), ("svc-home-visit", 400));
            Assert.True(await AppRun.Until(() => room.ItemsSource?.Count == 1));

            Assert.True(await OpenRefund(run, id));
            await run.Type("set Comment visit cancelled", "run RefundOrderCommand");
            var picker = Assert.IsType<CalloutRefundViewModel>(run.Current);
            // Running it with nothing picked alerts and leaves the picker open.
            await run.Type("run SelectCashboxCommand");
            Assert.Single(run.Alerts);
            Assert.Same(picker, run.Current);

            run.Answers.Enqueue("y");
            // Cashbox 0 is cb-company, as the refund record shows; the "y" answers the confirm
            // question.
            await run.Type("pick SelectedCashbox CashboxesItemsSource 0", "run SelectCashboxCommand");
            Assert.True(await AppRun.Until(() => run.Current == room));
            var refund = Assert.Single(run.Server.Store.All("order_refunds"));
            Assert.Equal(("cb-company", 670.0, id), ((string)refund["cashbox_id"], (double)refund["amount"], (string)refund["order_id"]));
            // Unlike E1, no payment is marked with debit_credit 1.
            Assert.DoesNotContain(run.Server.Store.All("payments"), p => (int)p["debit_credit"] == 1);
            // The Full state arrives asynchronously, so the test waits for it.
            Assert.True(await AppRun.Until(() => RefundType(room, id) == OrderRefundType.Full));
        }

        [Fact]
        public async Task E3_E4_cash_goes_into_the_register_and_out_up_to_what_it_holds()
        {
            await using var run = await Nurse();
            var room = run.Current;

            // "abc" is not a number: one alert, and the MoneyIn screen stays open.
            await run.Type(Fr + "0 Command", "set AmountString abc", "run AddMoneyCommand");
            Assert.True(await AppRun.Until(() => run.Alerts.Count == 1));
            Assert.IsType<MoneyInViewModel>(run.Current);
            // A comma decimal separator is accepted, so "1000,50" becomes 1000.5.
            await run.Type("set AmountString 1000,50", "run AddMoneyCommand");
            Assert.True(await AppRun.Until(() => run.Current == room));
            Assert.Equal(1000.5, run.Launcher.FiscalRegister.Cash);

            await run.Type(Fr + "2 Command");
            var moneyOut = Assert.IsType<MoneyOutViewModel>(run.Current);
            // MoneyOut opens showing what the register holds.
            Assert.Equal(1000.5, moneyOut.Amount);
            // 1200 is more than the 1000.5 held, so a second alert comes and the screen stays.
            await run.Type("set AmountString 1200", "run EjectMoneyCommand");
            Assert.True(await AppRun.Until(() => run.Alerts.Count == 2));
            Assert.Same(moneyOut, run.Current);
            await run.Type("set AmountString 400.25", "run EjectMoneyCommand");
            Assert.True(await AppRun.Until(() => run.Current == room));
            // 1000.5 − 400.25 = 600.25 left in the register.
            Assert.Equal(600.25, run.Launcher.FiscalRegister.Cash);
        }

        [Fact]
        public async Task E5_E7_a_receipt_left_open_stops_the_x_report_until_it_is_cancelled()
        {
            await using var run = await Nurse();
            var register = run.Launcher.FiscalRegister;
            // A sale broke off on the register, leaving its receipt open.
            register.PrintOrderOnFr(new[] { new OrderServicePOCO { Code = "1001", Amount = -1 } }, PaymentType.Cash, default);
            Assert.True(register.ReceiptOpen);

            // Item 1 is the X report: with a receipt open it only alerts and prints no report.
            await run.Type(Fr + "1 Command");
            Assert.Single(run.Alerts);
            Assert.Null(register.LastReport);

            // Item 4 cancels the open receipt; the X report then prints with no new alert.
            await run.Type(Fr + "4 Command", Fr + "1 Command");
            Assert.False(register.ReceiptOpen);
            Assert.StartsWith("X report", register.LastReport);
            Assert.Single(run.Alerts);
        }

        [Fact]
        public async Task E6_the_z_report_closes_the_duty_and_an_old_shift_is_offered_one()
        {
            await using var run = await AppRun.StartAsync();
            // An open duty with date_end 0 is pushed before login so that the nurse starts on
            // shift.
            run.Server.Change("duties", new JObject { ["id"] = "duty-1", ["user_id"] = "user-nurse", ["department_id"] = "dep-station-1", ["date_start"] = Now, ["date_end"] = 0 });
            // Logs in step by step instead of through Nurse, so that no port is saved.
            await run.Type("set ActivationCode NURSE-4444", "run ActivateCommand", "set Login nurse", "set Password nurse123", "run LoginCommand");
            Assert.True(await AppRun.Until(() => run.Current is TestRoomViewModel room && room.SyncStatus == Common.Enums.SyncStatus.Synced));

            // No port is set yet: the register fails, the duty is closed anyway.
            await run.Type(Fr + "3 Command");
            Assert.Single(run.Alerts);
            // A non-zero date_end shows the duty was closed even though the register call failed.
            Assert.NotEqual(0, (long)run.Server.Store.Get("duties", "duty-1")["date_end"]);

            run.Launcher.Settings.Set(new ComPort { Id = "/dev/ttyS0", Name = "ttyS0" }, "SelectedPort");
            var register = run.Launcher.FiscalRegister;
            // A shift started 25 hours ago: CheckDuty offers a Z report, the empty queue shows it
            // asked, and "n" declines it, so the shift stays open.
            register.ShiftStart = DateTime.Now.AddHours(-25);
            run.Answers.Enqueue("n");
            await run.Type("call CheckDuty");
            Assert.Empty(run.Answers);
            Assert.True(register.ShiftOpen);

            // At 23.5 hours CheckDuty still asks; "y" runs the Z report and closes the shift.
            register.ShiftStart = DateTime.Now.AddHours(-23.5);
            run.Answers.Enqueue("y");
            await run.Type("call CheckDuty");
            Assert.True(await AppRun.Until(() => !register.ShiftOpen));
            Assert.StartsWith("Z report", register.LastReport);
        }

        [Fact]
        public async Task E8_financial_documents_are_filtered_paged_and_the_filter_remembered()
        {
            await using var run = await AppRun.LoggedInAsync("ADMIN-1111", "admin");
            // 52 records, enough to need more than one page of 50.
            for (var i = 0; i < 52; i++)
                run.Server.Store.Put("money_transfers", new JObject
                {
                    ["date"] = 1738400000000 + i, ["money_transfer_type"] = 1, ["money_article"] = "art-supplies", ["cashbox_sender"] = "cb-company", ["amount"] = 10.0 + i
                });
            await run.Type(Documents);
            var list = Assert.IsType<TransactionsListViewModel>(run.Current);

            // A From date after the To date is refused with an alert.
            await run.Type("set SelectedDateFrom 2025-01-31", "set SelectedDateTo 2025-01-01", "run ApplyFilterCommand");
            Assert.Single(run.Alerts);
            // With the range set and type item 2 picked, one row remains, whose names are looked
            // up from its article and cashboxes.
            await run.Type("set SelectedDateFrom 2025-01-01", "set SelectedDateTo 2025-01-31",
                "pick MoneyTransferList.SelectedMoneyTransferType MoneyTransferList.MoneyTransferTypesItemsSource 2", "run ApplyFilterCommand");
            var row = Assert.Single(list.MoneyTransferList.MoneyTransferItemsSource);
            Assert.Equal(("mt-1", "Cash collection", "Test room Khreshchatyk cashbox", "Company cashbox"),
                (row.Id, row.ArticleName, row.CashboxSenderName, row.CashboxReceiverName));

            // February: a page of 50, the rest by LoadMore; a second filter pages from the start again.
            await run.Type("set SelectedDateTo 2025-02-28", "set MoneyTransferList.SelectedMoneyTransferType null", "run ApplyFilterCommand");
            // The first page stops at 50 rows.
            Assert.Equal(50, list.MoneyTransferList.MoneyTransferItemsSource.Count);
            await run.Type("run LoadMore");
            Assert.True(await AppRun.Until(() => list.MoneyTransferList.MoneyTransferItemsSource.Count == 55));
            // Applying the filter again starts from the first page, so LoadMore brings the list
            // back to 55 rows, not more.
            await run.Type("run ApplyFilterCommand", "run LoadMore");
            Assert.True(await AppRun.Until(() => list.MoneyTransferList.MoneyTransferItemsSource.Count == 55));

            await run.Type("run CloseCommand");
            Assert.True(await AppRun.Until(() => run.Current is not TransactionsListViewModel));
            await run.Type(Documents);
            var again = Assert.IsType<TransactionsListViewModel>(run.Current);
            // Closing the list saved the filter under FinancialInfoListState, and the reopened
            // list restores its dates from it.
            Assert.NotNull(run.Launcher.Settings.Get<JObject>(null, "FinancialInfoListState"));
            Assert.Equal((new DateTime(2025, 1, 1), new DateTime(2025, 2, 28)), (again.SelectedDateFrom, again.SelectedDateTo));
        }

        [Fact]
        public async Task E9_a_money_transfer_is_added_edited_and_deleted()
        {
            await using var run = await AppRun.LoggedInAsync("ADMIN-1111", "admin");
            await run.Type(Documents, "set SelectedDateFrom 2025-01-01", "set SelectedDateTo 2025-01-31", "run ApplyFilterCommand");
            var list = (TransactionsListViewModel)run.Current;
            var rows = list.MoneyTransferList.MoneyTransferItemsSource;

            // Saving with only an amount set alerts; "12,5" is read as 12.5.
            await run.Type("run NewTransactionCommand", "set Amount 12,5", "run SaveTransactionCommand");
            Assert.Single(run.Alerts);
            // Type 1, article 1 and cashbox 0 give the art-supplies article and the cb-company
            // sender checked below.
            await run.Type("pick MoneyTransferList.SelectedMoneyTransferTypeForAddEdit MoneyTransferList.MoneyTransferTypesItemsSource 1",
                "pick SelectedMoneyArticle MoneyTransferList.MoneyArticleItemsSourceForAddEdit 1",
                "pick MoneyTransferList.SelectedSenderCashboxForAddEdit MoneyTransferList.CashboxItemsSource 0",
                "set Comment printer paper", "set SelectedDate 2025-01-15", "run SaveTransactionCommand");
            Assert.Same(list, run.Current);
            var added = run.Server.Store.Where("money_transfers", t => (string)t["comment"] == "printer paper").Single();
            Assert.Equal((12.5, "art-supplies", "cb-company"), ((double)added["amount"], (string)added["money_article"], (string)added["cashbox_sender"]));
            // The new transfer joins the open list, which grows to 4 rows.
            Assert.Equal(4, rows.Count);

            var index = rows.ToList().FindIndex(t => t.Id == (string)added["id"]);
            // Selecting the row by its index loads it into the edit fields; saving updates both
            // the server record and the list row.
            await run.Type($"run SelectionChangedCommand @MoneyTransferList.MoneyTransferItemsSource[{index}]", "set Amount 99.5", "run SaveTransactionCommand");
            Assert.Equal(99.5, (double)run.Server.Store.Get("money_transfers", (string)added["id"])["amount"]);
            Assert.Equal(99.5, rows.Single(t => t.Id == (string)added["id"]).Amount);

            index = rows.ToList().FindIndex(t => t.Id == "mt-2");
            // Deleting mt-2 removes it from the server and from the list, 4 rows becoming 3, and
            // the list screen stays open.
            await run.Type($"run SelectionChangedCommand @MoneyTransferList.MoneyTransferItemsSource[{index}]", "run DeleteTransactionCommand");
            Assert.Null(run.Server.Store.Get("money_transfers", "mt-2"));
            Assert.Equal(3, rows.Count);
            Assert.Same(list, run.Current);
        }
    }
}
