/*
 * Drives the app end to end through AppRun, which logs in and types text commands ("run", "set",
 * "pick", "row", "call", "back") at the current view model. It also exposes a stub server store,
 * queued answers for confirmations and the alerts shown. Each test builds data on the stub server
 * or through the screens, waits with AppRun.Until for the asynchronous loads, then checks both the
 * view models and what the server store holds. The helpers at the end compose the common paths: a
 * new order, a new or saved callout on a seeded work schedule, reopening a callout, finishing one,
 * and picking from the autocompletes.
 */
using MvvmCross.Platform;
using Newtonsoft.Json.Linq;
using welbeTra.Core.Units.Callouts.Enums;
using welbeTra.Core.Units.Callouts.Services.Abstractions;
using welbeTra.Core.Units.Orders.Enums;
using welbeTra.Core.Units.Orders.Models;
using welbeTra.Core.Units.Orders.Services.Abstractions;
using welbeTra.Core.ViewModels.Cabinet;
using welbeTra.Core.ViewModels.Orders;
using welbeTra.Stubs.Server;
using Xunit;

namespace welbeTra.Core.Tests
{
    /// <summary>
    /// Jobs D1–D11: lab orders at the test-room desk (nurse) and call-centre callouts (headcc),
    /// driven through the program as host/ joins it.
    /// </summary>
    public class OrderJobsTests
    {
        #region Test-room orders (D1–D6)

        [Fact]
        public async Task D1_D2_an_order_is_composed_and_saved_as_a_draft_that_opens_again()
        {
            // Each test gets its own run, disposed when the test ends, so no state carries between
            // tests.
            await using var run = await AppRun.LoggedInAsync("NURSE-4444", "nurse");
            var screen = await NewOrder(run);
            var order = screen.OrderPoco;

            // Blood count, TSH, and blood count again (not added twice); the pensioner discount covers the blood count only.
            await run.Type("run ServicePickUpDoubleClickCommand @ItemsSource[0]", "run ServicePickUpDoubleClickCommand @ItemsSource[2]",
                "run ServicePickUpDoubleClickCommand @ItemsSource[0]", "pick OrderPoco.SelectedDiscount OrderPoco.DiscountsItemsSource 0",
                "set OrderPoco.DiscountNumber 77");
            // Pick types partial text and takes the first suggestion the autocomplete returns.
            await Pick(run, "OrderPoco.Patient", "Petrenko Iv");
            await Pick(run, "OrderPoco.Doctor", "Lik");
            // Until polls, because preanalytics and totals load asynchronously; 525 is the price
            // of 550 less the 25 discount.
            Assert.True(await AppRun.Until(() => order.PreanalyticsLoadingState == PreanalyticsLoadingState.Loaded && order.Amount == 525));
            // Three double-clicks leave two services, because adding index 0 a second time is
            // ignored.
            Assert.Equal(new[] { "svc-cbc", "svc-tsh" }, order.OrderServiceItemsSource.Select(x => x.ServiceId));
            Assert.Equal((550d, 25d, 2), (order.Price, order.DiscountAmount, order.TotalWorkingDays));
            Assert.Equal(new[] { 11, 12 }, order.PreanalyticsTubesItemsSource.Select(x => x.ExtId));
            // An answer stays when another service reloads the preanalytics; removing that service recounts the totals.
            order.PreanalyticsQuestionsItemsSource[0].Answer = "no";
            // Adding the service at index 1 raises the amount from 525 to 633, so it adds 108 with
            // no discount.
            await run.Type("run ServicePickUpDoubleClickCommand @ItemsSource[1]");
            Assert.True(await AppRun.Until(() => order.Amount == 633 && order.PreanalyticsLoadingState == PreanalyticsLoadingState.Loaded));
            Assert.Equal("no", order.PreanalyticsQuestionsItemsSource[0].Answer);
            // Row 2 is the service just added; removing it brings the amount back to 525 with two
            // rows.
            await run.Type("row OrderPoco.OrderServiceItemsSource 2 RemoveOrderServiceCommand");
            Assert.Equal((525d, 2), (order.Amount, order.OrderServiceItemsSource.Count));

            await run.Type("run SaveOrderCommand");
            var room = Assert.IsType<TestRoomViewModel>(run.Current);
            Assert.True(await AppRun.Until(() => room.ItemsSource?.Count == 1));
            var saved = run.Server.Store.All("orders").Single();
            // A saved draft is stored with status 1, and the amount keeps the discount.
            Assert.Equal((1, "pat-1", "doc-1", 525d), ((int)saved["status"], (string)saved["patient_id"], (string)saved["doctor_id"], (double)saved["amount"]));

            // The server's echo of the save rewrites the order's rows; a user reopens it after that.
            await Task.Delay(500);
            await run.Type("run SelectionChangedCommand @ItemsSource[0]");
            var again = ((OrderViewModel)run.Current).OrderPoco;
            // The discount is waited on as the sign that the reopened form has finished loading.
            Assert.True(await AppRun.Until(() => again.SelectedDiscount != null));
            Assert.Equal(("Petrenko Ivan Olehovych", "doc-1", "77", 525d), (again.SelectedPatient.ToString(), again.SelectedDoctor.Id, again.DiscountNumber, again.Amount));
            Assert.Equal(2, again.OrderServiceItemsSource.Count);
            // The answer given before saving survives the reopen; the other question stays
            // unanswered.
            Assert.Equal(new[] { "no", null }, again.PreanalyticsQuestionsItemsSource.Select(x => x.Answer));
        }

        [Fact]
        public async Task D3_proceeding_checks_the_order_takes_the_payment_opens_the_duty_and_prints_the_receipt()
        {
            await using var run = await AppRun.LoggedInAsync("NURSE-4444", "nurse");
            // The port lets the fiscal register print; the next test leaves it unset so that the
            // register fails.
            await SetComPort(run);
            var screen = await NewOrder(run);
            var order = screen.OrderPoco;

            // An empty order is refused before the services are added, which gives the first of
            // the four alerts below.
            await run.Type("run ProceedOrderCommand", "run ServicePickUpDoubleClickCommand @ItemsSource[0]", "run ServicePickUpDoubleClickCommand @ItemsSource[2]");
            Assert.True(await AppRun.Until(() => order.PreanalyticsLoadingState == PreanalyticsLoadingState.Loaded));
            // Barcode 123 is refused as incorrect; 12345678 passes, so the next proceed stops on
            // the missing patient.
            await run.Type("set OrderPoco.Barcode 123", "run ProceedOrderCommand", "set OrderPoco.Barcode 12345678", "run ProceedOrderCommand");
            await Pick(run, "OrderPoco.Patient", "Petrenko Iv");
            // TSH has questions: a comment is asked for, then the unanswered question is confirmed (no, then yes).
            run.Answers.Enqueue("n");
            await run.Type("run ProceedOrderCommand", "set OrderPoco.Comment fasting", "run ProceedOrderCommand");
            // Each refused proceed adds one alert in this order and leaves the order screen open.
            Assert.Equal(new[] { "AddServicesToOrderString", "EnterCorrectBarcodeString", "SelectPatientPleaseString", "AddCommentToOrderString" }
                .Select(Resources.Translator.GetText), run.Alerts);
            Assert.Same(screen, run.Current);

            // Two yes answers are queued for the confirmations the successful proceed goes
            // through.
            run.Answers.Enqueue("y");
            run.Answers.Enqueue("y");
            await run.Type("run ProceedOrderCommand", "run SetCardPaymentTypeCommand");
            // Both the payment and the return to the test room finish asynchronously, hence the
            // poll.
            Assert.True(await AppRun.Until(() => run.Current is TestRoomViewModel && run.Server.Store.All("orders").Count == 1));

            var proceeded = run.Server.Store.All("orders").Single();
            var payment = run.Server.Store.All("payments").Single();
            // Status 2 marks a proceeded order, which keeps the typed barcode and points at the
            // stored payment.
            Assert.Equal((2, 12345678L, (string)payment["id"]), ((int)proceeded["status"], (long)proceeded["barcode"], (string)proceeded["payment_id"]));
            // No discount was picked here, so the full 550 is paid.
            Assert.Equal((550d, "user-nurse"), ((double)payment["amount"], (string)payment["user_id"]));
            // The desk's duty is opened and left open, which date_end 0 shows.
            Assert.Single(run.Server.Store.All("duties"), d => (string)d["department_id"] == "dep-station-1" && (long)d["date_end"] == 0);
            Assert.Equal((1, 550d), (run.Launcher.FiscalRegister.ReceiptCount, run.Launcher.FiscalRegister.CardSales));
            // The barcode is remembered: the next order offers the one after it.
            Assert.Equal(12345679, (await NewOrder(run)).OrderPoco.Barcode);
        }

        [Fact]
        public async Task D4_the_payment_type_is_chosen_and_the_change_worked_out_a_register_fault_cancels_the_receipt()
        {
            // No COM port is set in this test, so the register has nothing to print to.
            await using var run = await AppRun.LoggedInAsync("NURSE-4444", "nurse");
            await NewOrder(run);
            await run.Type("run ServicePickUpDoubleClickCommand @ItemsSource[1]", "set OrderPoco.Barcode 1234567890");
            await Pick(run, "OrderPoco.Patient", "Petrenko Ol");
            run.Answers.Enqueue("n");
            await run.Type("run ProceedOrderCommand", "run SetCardPaymentTypeCommand");
            var types = Assert.IsType<PaymentTypeViewModel>(run.Current);
            // This order allows cash and card but not bank payment.
            Assert.Equal((true, true, false), (types.CashPayAllowed, types.CardPayAllowed, types.BankPayAllowed));

            // Paying 100 on a 120 order would give change of −20, so the payment is refused and
            // the screen stays.
            await run.Type("run SetCashPaymentTypeCommand", "set UserMoneyAmount 100", "run PayCommand");
            var cash = Assert.IsType<PaymentViewModel>(run.Current);
            Assert.Equal(Resources.Translator.GetText("ChangeAmountLessThanZeroCheckUserAmountValueString"), run.Alerts.Single());
            // The comma is read as the decimal separator: 200.5 − 120 gives 80.5 change.
            await run.Type("set UserMoneyAmount 200,5");
            Assert.Equal(80.5, cash.ChangeAmount);

            // No COM port is set: the register fails, the receipt is cancelled, the order stays proceeded.
            await run.Type("run PayCommand");
            // The second alert comes from the register fault.
            Assert.True(await AppRun.Until(() => run.Current is TestRoomViewModel && run.Alerts.Count == 2));
            // The order stays proceeded and the 120 payment stays stored, even though no receipt
            // was printed.
            Assert.Equal((2, 120d), ((int)run.Server.Store.All("orders").Single()["status"], (double)run.Server.Store.All("payments").Single()["amount"]));
            Assert.Equal((0, false), (run.Launcher.FiscalRegister.ReceiptCount, run.Launcher.FiscalRegister.ReceiptOpen));
        }

        [Fact]
        public async Task D3_D5_a_barcode_the_lab_holds_sets_barcode_fix_and_the_nurse_fixes_it()
        {
            await using var run = await AppRun.LoggedInAsync("NURSE-4444", "nurse");
            // A proceeded order elsewhere already holds 11111111, so this order's barcode clashes
            // with it.
            run.Server.Store.Put("orders", new JObject { ["id"] = "elsewhere", ["barcode"] = 11111111, ["order_type"] = 0, ["status"] = 2 });
            await NewOrder(run);
            await run.Type("run ServicePickUpDoubleClickCommand @ItemsSource[1]", "set OrderPoco.Barcode 11111111");
            await Pick(run, "OrderPoco.Patient", "Petrenko Ol");
            run.Answers.Enqueue("y");
            await run.Type("run ProceedOrderCommand", "run SetCardPaymentTypeCommand");
            // Proceeding still succeeds, but the order lands in the BarcodeFix status.
            Assert.True(await AppRun.Until(() => run.Current is TestRoomViewModel room && room.ItemsSource.FirstOrDefault()?.Status == OrderStatuses.BarcodeFix));
            var room = (TestRoomViewModel)run.Current;

            // The nurse opens it: the barcode it holds is already used here, a new one goes through.
            await run.Type("run SelectionChangedCommand @ItemsSource[0]");
            var fix = (OrderViewModel)run.Current;
            // The edit permission is waited on as the sign that the order has loaded.
            Assert.True(await AppRun.Until(() => fix.OrderPoco.EditOrderPermission != null));
            await run.Type("run ProceedOrderCommand");
            // Proceeding again with the held barcode is refused.
            Assert.Equal(Resources.Translator.GetText("BarcodeAlreadyExistString"), run.Alerts.Last());
            await run.Type("set OrderPoco.Barcode 22222222", "run ProceedOrderCommand");
            // A free barcode moves the order to ProceededOrder, and the room's list reflects it.
            Assert.True(await AppRun.Until(() => run.Current is TestRoomViewModel && room.ItemsSource[0].Status == OrderStatuses.ProceededOrder));
            var fixedOrder = run.Server.Store.Get("orders", fix.OrderPoco.Id);
            Assert.Equal((2, 22222222L), ((int)fixedOrder["status"], (long)fixedOrder["barcode"]));
        }

        [Fact]
        public async Task D5_the_call_centre_changes_the_doctor_of_a_proceeded_order()
        {
            // Starting without a login lets the server data change first; LogIn then logs in on
            // this same run.
            await using var run = await AppRun.StartAsync();
            // A proceeded order in the callout department, with doctor doc-2 and executing now.
            run.Server.Change("orders", new JObject
            {
                ["id"] = "desk-order", ["department_id"] = "dep-callout", ["patient_id"] = "pat-1", ["doctor_id"] = "doc-2", ["barcode"] = 33333333,
                ["status"] = 2, ["order_type"] = 0, ["execution_date_time"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), ["orders_services"] = new JArray()
            });
            await LogIn(run, "CALL-3333", "headcc");
            var board = (CallCenterDashboardViewModel)run.Current;
            // The department's first city is chosen and the day's callout orders load; without a city the search also
            // finds the department's orders that have no callout.
            var dayList = board.OrdersItemsSource;
            await run.Type("pick SelectedDepartment DepartmentsItemsSource 0");
            // Comparing against the earlier list reference detects that the department pick
            // reloaded the orders.
            Assert.True(await AppRun.Until(() => board.SelectedCity != null && board.OrdersItemsSource != dayList));
            await run.Type("set SelectedCity null", "set SearchText Petrenko");
            Assert.True(await AppRun.Until(() => board.OrdersItemsSource?.Count == 1));
            await run.Type("run OpenOrderCalloutCommand @OrdersItemsSource[0]");
            var screen = (OrderViewModel)run.Current;
            Assert.True(await AppRun.Until(() => screen.OrderPoco.SelectedDoctor?.Id == "doc-2"));

            await Pick(run, "OrderPoco.Doctor", "Lik");
            await run.Type("run ProceedOrderCommand");
            // Proceeding an already proceeded order returns straight to the board.
            Assert.Same(board, run.Current);
            var changed = run.Server.Store.Get("orders", "desk-order");
            // Only the doctor changes; the barcode and the proceeded status are kept.
            Assert.Equal(("doc-1", 33333333L, 2), ((string)changed["doctor_id"], (long)changed["barcode"], (int)changed["status"]));
        }

        [Fact]
        public async Task D6_the_order_form_and_the_agreement_get_their_print_data()
        {
            await using var run = await AppRun.LoggedInAsync("NURSE-4444", "nurse");
            await NewOrder(run);
            await run.Type("run ServicePickUpDoubleClickCommand @ItemsSource[0]", "run ServicePickUpDoubleClickCommand @ItemsSource[1]",
                "set OrderPoco.Barcode 1234567890", "run PrintOrderCommand");
            // Printing without a patient is refused with a single alert.
            Assert.Equal(Resources.Translator.GetText("SelectPatientPleaseString"), run.Alerts.Single());
            await Pick(run, "OrderPoco.Patient", "Petrenko Iv");
            await Pick(run, "OrderPoco.Doctor", "Lik");

            await run.Type("run PrintOrderCommand");
            var form = Assert.IsType<PrintOrderViewModel>(run.Current);
            Assert.Equal(("Petrenko Ivan Olehovych", "Likarenko Serhii Ivanovych", "Test room Khreshchatyk", "1234567890"),
                (form.PatientFullName, form.DoctorFullName, form.DepartmentName, form.Barcode));
            // The two services come to 370, and a web access code of 10 characters is generated.
            Assert.Equal((370d, "Demo Lab Company", 10), (form.Amount, form.Company.Name, form.WebAccessCode.Length));
            Assert.Equal(new[] { "1001", "1002" }, form.ItemsSource.Select(x => x.Code));

            // "back" returns to the order screen, which still holds the filled order.
            await run.Type("back", "run PrintAgreementCommand");
            var agreement = Assert.IsType<PrintAgreementViewModel>(run.Current);
            // The agreement lists both services and shows the birthday in short form.
            Assert.Equal(("Petrenko Ivan Olehovych", "01.06.1980", "+380501112233", 2), (agreement.PatientFullName, agreement.PatientBirthdayShort, agreement.PatientPhoneShort, agreement.ItemsSource.Count));
        }

        #endregion

        #region Call-centre callouts (D7–D11)

        [Fact]
        public async Task D7_D8_a_callout_is_created_with_order_tabs_and_services_for_a_nurse_free_at_that_time()
        {
            await using var run = await AppRun.LoggedInAsync("CALL-3333", "headcc");
            var screen = await NewCallout(run);
            // The department, city and nurse come from the board's picks in NewCallout.
            Assert.Equal(("dep-callout", "city-kyiv", "user-mobile-nurse"), (screen.SelectedDepartment.Id, screen.SelectedCity.Id, screen.SelectedResponsibleUser.Id));
            // Start and end follow the nurse's seeded shift of 08:00–18:00 on Day.
            Assert.Equal((Day.AddHours(8), Day.AddHours(18)), (screen.StartDate, screen.EndDate));

            await run.Type("run SaveOrderCalloutCommand");
            // Saving a callout whose tab has no patient is refused.
            Assert.Equal(Resources.Translator.GetText("NoPatientInCalloutOrderString"), run.Alerts.Last());

            // The first tab's patient brings her address; a second tab gets the other patient.
            await Pick(run, "SelectedTab.Patient", "Petrenko Iv");
            // Picking the patient fills the callout address with her stored address.
            Assert.True(await AppRun.Until(() => screen.SelectedAddress?.Id == "paddr-1"));
            Assert.Equal("22", screen.BuildingNumber);
            await run.Type("run ServicePickUpDoubleClickCommand @ServicesItemsSource[0]", "run AddNewTabCommand");
            await Pick(run, "SelectedTab.Patient", "Petrenko Ol");
            await run.Type("run ServicePickUpDoubleClickCommand @ServicesItemsSource[0]", "set AddressComment flat 5");
            // Every callout service is selected by copying the whole list.
            screen.SelectedCalloutServices = new(screen.CalloutServicesItemsSource);
            // Order services 540 plus callout services 400 give the total of 940.
            Assert.Equal((2, 540d, 400d, 940d, 30), (screen.ItemsSource.Count, screen.OrderServicesAmount, screen.CalloutServicesPrice, screen.TotalAmount, screen.SelectedCalloutLength));

            // D8: no nurse works the next day; at 19:00 the nurse's shift is over.
            await run.Type($"set SelectedDate {Day.AddDays(1).AddHours(10):s}");
            // No schedule is seeded for the next day, so no nurse is offered.
            Assert.True(await AppRun.Until(() => screen.UserItemsSource?.Count == 0));
            await run.Type($"set SelectedDate {Day.AddHours(19):s}");
            // At 19:00 the nurse is still listed, but saving is refused below as busy.
            Assert.True(await AppRun.Until(() => screen.UserItemsSource?.Count == 1 && screen.ItemsSource.All(x => x.PreanalyticsLoadingState == PreanalyticsLoadingState.Loaded)));
            await run.Type("run SaveOrderCalloutCommand");
            Assert.True(await AppRun.Until(() => run.Alerts.Last() == Resources.Translator.GetText("NurceBusyAtThisMomentString")));

            // 10:00 falls inside the shift, so the save goes through and returns to the board.
            await run.Type($"set SelectedDate {Day.AddHours(10):s}", "run SaveOrderCalloutCommand");
            Assert.True(await AppRun.Until(() => run.Current is CallCenterDashboardViewModel));
            var callout = run.Server.Store.All("callouts").Single();
            Assert.Equal(("user-mobile-nurse", "paddr-1", "flat 5", 940d), ((string)callout["responsible_user_id"], (string)callout["address"]["id"], (string)callout["address"]["comment"], (double)callout["total_amount"]));
            // Only the callout services are listed here; the lab services stay on the orders.
            Assert.Equal(new[] { "svc-home-visit" }, Store.Strings(callout["service_ids"]));
            Assert.Equal(new[] { "pat-1", "pat-2" }, Store.Strings(callout["order_ids"]).Select(id => (string)run.Server.Store.Get("orders", id)["patient_id"]).OrderBy(x => x));
            // The callout's two orders are also in the local cache.
            Assert.Equal(2, (await Mvx.Resolve<ICalloutOrderCacheService>().GetCalloutOrders((string)callout["id"])).Count);
        }

        [Fact]
        public async Task D7_D9_an_opened_callout_loses_a_tab_and_is_saved_then_deleted()
        {
            await using var run = await AppRun.LoggedInAsync("CALL-3333", "headcc");
            var id = await SavedCallout(run);
            var screen = await OpenCallout(run, id);
            // The selected tab is the one DeleteCalloutCommand removes.
            var gone = screen.SelectedTab.Id;

            await run.Type("run DeleteCalloutCommand", "run SaveOrderCalloutCommand");
            Assert.True(await AppRun.Until(() => run.Current is CallCenterDashboardViewModel));
            // The removed tab's order is marked deleted, and the callout keeps only the other
            // order.
            Assert.True((bool)run.Server.Store.Get("orders", gone)["deleted"]);
            Assert.Equal(new[] { screen.ItemsSource.Single().Id }, Store.Strings(run.Server.Store.Get("callouts", id)["order_ids"]));

            screen = await OpenCallout(run, id);
            Assert.Single(screen.ItemsSource);
            await run.Type("call Refund");
            // An unfinished callout cannot be refunded.
            Assert.Equal(Resources.Translator.GetText("CannotRefundNotFinishedCalloutString"), run.Alerts.Last());
            run.Answers.Enqueue("n");
            // The "n" answer declines the delete, so the screen stays.
            await run.Type("run DeleteCommand");
            Assert.Same(screen, run.Current);
            run.Answers.Enqueue("y");
            await run.Type("run DeleteCommand");
            Assert.True(await AppRun.Until(() => run.Current is CallCenterDashboardViewModel));
            Assert.True((bool)run.Server.Store.Get("callouts", id)["deleted"]);
            // After the delete, both the callout and its order are gone from the local caches.
            Assert.Null(await Mvx.Resolve<ICalloutCacheService>().GetCalloutEntity(id));
            Assert.Null(await Mvx.Resolve<IOrderCacheService>().GetOrder(screen.ItemsSource.Single().Id));
        }

        [Fact]
        public async Task D10_a_finished_callout_is_refunded_once_into_a_cashbox_and_is_not_deleted()
        {
            await using var run = await AppRun.LoggedInAsync("CALL-3333", "headcc");
            var id = await SavedCallout(run);
            await Finish(run, id);
            var screen = await OpenCallout(run, id);

            run.Answers.Enqueue("y");
            // The yes answer does not help: a finished callout cannot be deleted. Refund then
            // opens the refund screen.
            await run.Type("run DeleteCommand", "call Refund");
            Assert.Equal(Resources.Translator.GetText("CannotDeleteCompletedOrInProgressCallout"), run.Alerts.Last());
            var refund = Assert.IsType<CalloutRefundViewModel>(run.Current);
            // Two cashboxes are offered.
            Assert.True(await AppRun.Until(() => refund.CashboxesItemsSource?.Count == 2));
            await run.Type("run SelectCashboxCommand");
            // Confirming with no cashbox picked is refused.
            Assert.Equal(Resources.Translator.GetText("SelectCashboxPleaseString"), run.Alerts.Last());
            // Index 1 is the callout cashbox, which the server records below.
            await run.Type("pick SelectedCashbox CashboxesItemsSource 1", "run SelectCashboxCommand");
            // The refund returns to the callout screen and marks it refunded.
            Assert.True(await AppRun.Until(() => screen.Refunded));
            Assert.Same(screen, run.Current);
            Assert.Equal("cb-callout", (string)run.Server.Store.Get("callouts", id)["refund_cashbox_id"]);
            Assert.True((await Mvx.Resolve<ICalloutCacheService>().GetCalloutEntity(id)).Refunded);

            await run.Type("call Refund");
            // A second refund is refused.
            Assert.Equal(Resources.Translator.GetText("CalloutAlreadyRefunded"), run.Alerts.Last());
        }

        [Fact]
        public async Task D11_the_address_picker_the_order_refund_and_the_repeated_order_open_from_a_callout()
        {
            await using var run = await AppRun.LoggedInAsync("CALL-3333", "headcc");
            var id = await SavedCallout(run);
            var screen = await OpenCallout(run, id);

            // A saved (not yet proceeded) order is not refunded.
            run.Answers.Enqueue("y");
            await run.Type("row ItemsSource 0 RefundOrderCommand");
            // The refund of an order that is only saved is refused.
            Assert.True(await AppRun.Until(() => run.Alerts.LastOrDefault() == Resources.Translator.GetText("CantRefundSavedOrder")));
            await Finish(run, id);
            screen = await OpenCallout(run, id);
            run.Answers.Enqueue("y");
            // After Finish proceeds the orders, the same refund opens the refund screen.
            await run.Type("row ItemsSource 0 RefundOrderCommand");
            Assert.True(await AppRun.Until(() => run.Current is OrderRefundViewModel));
            await run.Type("back", "row ItemsSource 0 RepeatOrderCommand");
            // Repeating an order adds a third tab and selects it.
            Assert.True(await AppRun.Until(() => screen.ItemsSource.Count == 3));
            var repeat = screen.ItemsSource[2];
            Assert.Same(repeat, screen.SelectedTab);
            // The repeat is a new order with its own id, of type Repeat and status NewOrder,
            // carrying the one service.
            Assert.Equal((OrderTypes.Repeat, OrderStatuses.NewOrder, 1), (repeat.OrderType, repeat.Status, repeat.OrderServiceItemsSource.Count));
            Assert.NotEqual(screen.ItemsSource[0].Id, repeat.Id);

            // Saving the map picker before any location is found is refused, while the calendar
            // flag set by the first command stays on.
            await run.Type("run EditSelectedDateCommand", "run ChooseAddress", "run SaveCommand");
            Assert.True(screen.ShowOpenCalendar);
            Assert.Equal(Resources.Translator.GetText("ChooseLocationErrorText"), run.Alerts.Last());
            await run.Type("set AutocompleteText Volodymyrska");
            // Typing a street gives the picker a location once the search answers.
            Assert.True(await AppRun.Until(() => ((ViewModels.Map.ChooseAddressViewModel)run.Current).TempLocation != null));
            await run.Type("run SaveCommand");
            Assert.Same(screen, run.Current);
            Assert.Equal(("Volodymyrska St 10, Київ, Ukraine", 50.4556), (screen.SelectedAddress.Description, screen.SelectedAddress.Latitude));
            // The chosen address is put first in the patient's address list.
            Assert.Same(screen.SelectedAddress, screen.PatientAddresses.First());
        }

        #endregion

        #region Helpers

        private static async Task<OrderViewModel> NewOrder(AppRun run)
        {
            await run.Type("run NewOrderCommand");
            var screen = (OrderViewModel)run.Current;
            // The screen is ready once its three services and one discount have loaded.
            Assert.True(await AppRun.Until(() => screen.ItemsSource?.Count == 3 && screen.OrderPoco.DiscountsItemsSource.Count == 1));
            return screen;
        }

        /// <summary>
        /// The callout day: outside the ±10 days of schedules the board keeps, so they are asked for.
        /// </summary>
        private static readonly DateTime Day = DateTime.Today.AddDays(14);

        /// <summary>
        /// The mobile nurse works 08:00–18:00 on Day; the board starts a callout for her at 10:00 in Kyiv.
        /// </summary>
        private static async Task<CallOrderViewModel> NewCallout(AppRun run)
        {
            // One schedule for the nurse on Day, keyed "user|date", with a single 08:00–18:00
            // interval.
            run.Server.Store.Put("work_schedules", new JObject
            {
                ["id"] = "user-mobile-nurse|" + Store.IsoDate(Day), ["user_id"] = "user-mobile-nurse", ["address_id"] = "uaddr-1", ["day"] = Store.IsoDate(Day),
                ["day_work_schedules"] = new JArray(new JObject { ["from"] = Store.IsoDate(Day.AddHours(8)), ["to"] = Store.IsoDate(Day.AddHours(18)) })
            });
            var board = (CallCenterDashboardViewModel)run.Current;
            await run.Type("pick SelectedDepartment DepartmentsItemsSource 0");
            // The department pick loads two cities, and the second one is taken below.
            Assert.True(await AppRun.Until(() => board.CitiesItemsSource?.Count == 2));
            // The callout is started for the mobile nurse at 10:00 on Day, inside her shift.
            await run.Type("pick SelectedCity CitiesItemsSource 1", $"set PickerSelectedDateTime {Day.AddHours(10):s}", "run NewCallOutCommand user-mobile-nurse");
            var screen = (CallOrderViewModel)run.Current;
            // The screen is ready once the nurse, the one service and the start date are set.
            Assert.True(await AppRun.Until(() => screen.SelectedResponsibleUser != null && screen.ServicesItemsSource?.Count == 1 && screen.StartDate != null));
            return screen;
        }

        /// <summary>
        /// A saved callout: two tabs (each patient with a blood count) and the home visit.
        /// </summary>
        private static async Task<string> SavedCallout(AppRun run)
        {
            var screen = await NewCallout(run);
            await Pick(run, "SelectedTab.Patient", "Petrenko Iv");
            await run.Type("run ServicePickUpDoubleClickCommand @ServicesItemsSource[0]", "run AddNewTabCommand");
            await Pick(run, "SelectedTab.Patient", "Petrenko Ol");
            await run.Type("run ServicePickUpDoubleClickCommand @ServicesItemsSource[0]");
            screen.SelectedCalloutServices = new(screen.CalloutServicesItemsSource);
            // The save waits until the address is filled and every tab's preanalytics have loaded.
            Assert.True(await AppRun.Until(() => screen.SelectedAddress != null && screen.ItemsSource.All(x => x.PreanalyticsLoadingState == PreanalyticsLoadingState.Loaded)));
            await run.Type("run SaveOrderCalloutCommand");
            Assert.True(await AppRun.Until(() => run.Current is CallCenterDashboardViewModel));
            // Single assumes the store held no callout before this one.
            return (string)run.Server.Store.All("callouts").Single()["id"];
        }

        private static async Task<CallOrderViewModel> OpenCallout(AppRun run, string id)
        {
            // OpenCalloutFromMapCommand is run on the board, so an open callout screen is left
            // first.
            if (run.Current is CallOrderViewModel)
                await run.Type("back");
            await run.Type($"run OpenCalloutFromMapCommand {id}");
            var screen = (CallOrderViewModel)run.Current;
            // The callout has loaded once a tab and its callout services are set.
            Assert.True(await AppRun.Until(() => screen.SelectedTab != null && screen.SelectedCalloutServices != null));
            return screen;
        }

        /// <summary>
        /// The nurse's device proceeds the orders and finishes the callout.
        /// </summary>
        private static async Task Finish(AppRun run, string id)
        {
            var callout = run.Server.Store.Get("callouts", id);
            foreach (var orderId in Store.Strings(callout["order_ids"]))
            {
                var order = run.Server.Store.Get("orders", orderId);
                // Status 2 proceeds each order, as the nurse's device would.
                order["status"] = 2;
                // Adding the order's position in the store to 44440000 gives each order a distinct
                // barcode.
                order["barcode"] = 44440000 + run.Server.Store.All("orders").IndexOf(order);
                run.Server.Store.Put("orders", order);
            }
            // Status 3 is the one the cache reports below as Finished.
            callout["status"] = 3;
            // The orders are only written to the store, while the callout goes through Change; the
            // wait below checks that the app saw it.
            run.Server.Change("callouts", callout);
            var cache = Mvx.Resolve<ICalloutCacheService>();
            // .Result blocks on each poll of the cache until the finished status arrives.
            Assert.True(await AppRun.Until(() => cache.GetCalloutEntity(id).Result?.Status == CalloutStatusEnum.Finished));
        }

        /// <summary>
        /// As AppRun.LoggedInAsync, on a run whose server was prepared first.
        /// </summary>
        private static async Task LogIn(AppRun run, string code, string login)
        {
            // The password is the login followed by "123".
            await run.Type($"set ActivationCode {code}", "run ActivateCommand", $"set Login {login}", $"set Password {login}123", "run LoginCommand");
            // Login is complete once a cabinet screen is shown and its sync has finished.
            Assert.True(await AppRun.Until(() => run.Current is BaseCabinetViewModel cabinet && cabinet.SyncStatus == Common.Enums.SyncStatus.Synced));
        }

        /// <summary>
        /// Menu > Settings: the register's COM port (the register opens its port on the change).
        /// </summary>
        private static async Task SetComPort(AppRun run)
        {
            // The settings entry is taken by position in the menu.
            await ((BaseCabinetViewModel)run.Current).MenuItemsSource[0].SubItems[0].Command.ExecuteAsync();
            await run.Type("pick SelectedPort ComPorts 0", "back");
        }

        /// <summary>
        /// Types into a patient or doctor box ("OrderPoco.Patient") and picks the first suggestion.
        /// </summary>
        private static async Task Pick(AppRun run, string box, string text)
        {
            // For "OrderPoco.Patient" the owner is "OrderPoco." and the kind is "Patient". Without
            // a dot, LastIndexOf gives −1, so the owner is empty and the kind is the whole box.
            var owner = box.Substring(0, box.LastIndexOf('.') + 1);
            var kind = box.Substring(owner.Length);
            // For the example this builds "OrderPoco.PatientsAutocomplete".
            var list = $"{owner}{kind}sAutocomplete";
            // The text goes into "OrderPoco.PatientAutocompleteText", and the first suggestion is
            // picked into "OrderPoco.SelectedPatient".
            await run.Type($"set {box}AutocompleteText {text}");
            Assert.True(await AppRun.Until(() => Value(run.Current, list) is System.Collections.IList { Count: > 0 }));
            await run.Type($"pick {owner}Selected{kind} {list} 0");
        }

        private static object Value(object target, string path)
        {
            // Each dotted segment is read by reflection. A missing property or a null value yields
            // null, which the Until check in Pick treats as not ready yet.
            foreach (var name in path.Split('.'))
                target = target?.GetType().GetProperty(name)?.GetValue(target);
            return target;
        }

        #endregion
    }
}
