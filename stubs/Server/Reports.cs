// Stands in for the back-end server (which can't be had here): report rows picked from the store, written as a
// hand-made PDF or as SpreadsheetML (an XML form Excel opens as .xls), and the daily department earnings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Text;
using Newtonsoft.Json.Linq;

namespace welbeTra.Stubs.Server
{
    public static class Reports
    {
        /// <summary>
        /// Commands answered with FileReportResult {report: base64 file}.
        /// </summary>
        public static readonly string[] Commands =
        {
            "get_simple_doctor_report", "get_doctor_report", "get_simple_order_report", "get_order_report", "get_services_report",
            "get_services_grouping_by_creator_report", "get_patients_report", "get_cashboxes_report", "get_money_transfers_report",
            "get_simple_money_transfers_by_departments_report", "get_money_transfers_by_departments_report", "get_simple_nurse_report",
            "get_nurse_report", "get_money_transfers_category_report", "get_discounts_report"
        };

        /// <summary>
        /// Status-only commands that build the same file and hand it to the mail outbox.
        /// </summary>
        public static readonly string[] MailCommands =
        {
            "simple_order_report_to_email", "order_report_to_email", "simple_doctor_report_to_email", "doctor_report_to_email",
            "get_cashboxes_report_to_mail", "get_money_transfers_report_to_mail", "get_simple_money_transfers_by_departments_report_to_mail",
            "get_money_transfers_by_departments_report_to_mail", "get_simple_nurse_report_to_mail", "get_nurse_report_to_mail",
            "get_discounts_report_to_mail", "get_services_report_to_mail", "get_services_grouping_by_creator_report_to_mail", "get_patients_report_to_mail"
        };

        /// <summary>
        /// The file command an e-mail command stands for, e.g. order_report_to_email ⇒ get_order_report.
        /// </summary>
        public static string FileCommandOf(string mailCommand)
        {
            var name = mailCommand.Replace("_to_email", "").Replace("_to_mail", "");
            return name.StartsWith("get_") ? name : "get_" + name;
        }

        #region Row selection

        /// <summary>
        /// Title, column heads and rows of a report. Orders count once sent to the lab (proceeded, completed or
        /// awaiting a barcode fix); refunded services and excluded service codes leave the sums. The nurse report goes
        /// by the order's responsible nurse, the category report by expense (credit) transfers.
        /// </summary>
        public static (string Title, string[] Head, List<object[]> Rows) Select(string command, JObject d, Store store)
        {
            long from = (long?)d["date_start"] ?? 0, to = (long?)d["date_end"] ?? 0;
            if (to == 0)
                to = long.MaxValue;
            var departments = Store.Strings(d["department_ids"]);
            var excludedDiscounts = Store.Strings(d["exclude_discount_ids"]);
            var excludedCodes = Store.Strings(d["exclude_service_codes"]);
            var includedDiscounts = Store.Strings(d["include_discount_ids"]);
            var paymentType = (int?)d["payment_type"];
            var services = store.All("services").ToDictionary(s => (string)s["id"]);
            var payments = store.All("payments").ToDictionary(p => (string)p["id"]);
            bool InDepartment(JToken id) => departments.Count == 0 || departments.Contains((string)id);
            bool InPeriod(JToken time) => (long?)time >= from && (long?)time <= to;
            string Person(string set, JToken id)
            {
                var row = store.Get(set, (string)id);
                var person = set == "users" ? row?["profile"] : row;
                return person == null ? "-" : $"{person["last_name"]} {person["name"]}".Trim();
            }
            string Name(string set, JToken id) => (string)store.Get(set, (string)id)?["name"] ?? "-";
            List<JObject> Lines(JObject order) => (order["orders_services"] as JArray ?? new JArray()).OfType<JObject>()
                .Where(s => (bool?)s["is_refunded"] != true && !excludedCodes.Contains((string)(services.GetValueOrDefault((string)s["service_id"] ?? "")?["code"]))).ToList();
            double Sum(JObject order) => Lines(order).Sum(s => (double?)s["amount"] ?? 0);

            var orders = store.Where("orders", o => (bool?)o["deleted"] != true && Store.Enum(o["status"], "NewOrder", "SavedOrder", "ProceededOrder", "CompletedOrder", "BarcodeFix", "CanceledOrder") is 2 or 3 or 4
                                                    && InDepartment(o["department_id"]) && InPeriod(o["creation_date_time"])
                                                    && !excludedDiscounts.Contains((string)o["discount_id"])
                                                    && (paymentType == null || (int?)payments.GetValueOrDefault((string)o["payment_id"] ?? "")?["type"] == paymentType))
                .OrderBy(o => (long?)o["creation_date_time"]).ToList();
            object[] OrderRow(JObject o, string who) => new object[] { who, Time(o["creation_date_time"]), (string)o["barcode"], Person("patients", o["patient_id"]), Sum(o) };
            var orderHead = new[] { "", "Date", "Barcode", "Patient", "Amount" };

            var transfers = store.Where("money_transfers", t => InPeriod(t["date"])).OrderBy(t => (long)t["date"]).ToList();
            var cashboxes = store.All("cashboxes");
            var departmentBoxes = cashboxes.Where(b => Store.Enum(b["type"], "User", "Department", "Company") == 1 && InDepartment(b["owner_id"]))
                .Select(b => (string)b["id"]).ToList();
            object[] TransferRow(JObject t) => new object[]
            {
                Time(t["date"]), new[] { "Debit", "Credit", "Transfer" }[Store.Enum(t["money_transfer_type"], "Debit", "Credit", "Transfer") % 3],
                Name("transfer_articles", t["money_article"]), Name("cashboxes", t["cashbox_sender"]), Name("cashboxes", t["cashbox_receiver"]), (double?)t["amount"] ?? 0
            };
            var transferHead = new[] { "Date", "Type", "Article", "Sender", "Receiver", "Amount" };

            switch (command)
            {
                case "get_simple_doctor_report":
                case "get_doctor_report":
                {
                    var round = (int?)d["round"] ?? 0;
                    var byDoctor = orders.Where(o => (string)o["doctor_id"] != null).GroupBy(o => (string)o["doctor_id"])
                        .Where(g => g.Sum(Sum) >= ((double?)d["min_amount"] ?? 0)).ToList();
                    if (command == "get_doctor_report")
                        return ("Doctor report", Head(orderHead, "Doctor"), byDoctor.SelectMany(g => g.Select(o => OrderRow(o, Person("doctors", g.Key)))).ToList());
                    return ("Doctor report (totals)", new[] { "Doctor", "Orders", "Amount" },
                        byDoctor.Select(g => new object[] { Person("doctors", g.Key), g.Count(), round > 0 ? Math.Round(g.Sum(Sum) / round) * round : g.Sum(Sum) }).ToList());
                }
                case "get_simple_order_report":
                    return ("Orders (totals)", new[] { "Department", "Orders", "Amount" },
                        orders.GroupBy(o => (string)o["department_id"]).Select(g => new object[] { Name("departments", g.Key), g.Count(), g.Sum(Sum) }).ToList());
                case "get_order_report":
                    return ("Orders", Head(orderHead, "Department"), orders.Select(o => OrderRow(o, Name("departments", o["department_id"]))).ToList());
                case "get_services_report":
                    return ("Services", new[] { "Code", "Service", "Count", "Amount" }, orders.SelectMany(Lines).GroupBy(s => (string)s["service_id"])
                        .Select(g => new object[] { (string)services.GetValueOrDefault(g.Key ?? "")?["code"], Name("services", g.Key), g.Count(), g.Sum(s => (double?)s["amount"] ?? 0) }).ToList());
                case "get_services_grouping_by_creator_report":
                    return ("Services by creator", new[] { "Creator", "Service", "Count", "Amount" }, orders
                        .SelectMany(o => Lines(o).Select(s => (Creator: (string)o["creator_id"], Line: s))).GroupBy(x => (x.Creator, Service: (string)x.Line["service_id"]))
                        .Select(g => new object[] { Person("users", g.Key.Creator), Name("services", g.Key.Service), g.Count(), g.Sum(x => (double?)x.Line["amount"] ?? 0) }).ToList());
                case "get_patients_report":
                    return ("Patients", new[] { "Patient", "Phone", "Orders", "Amount" }, orders.Where(o => (string)o["patient_id"] != null).GroupBy(o => (string)o["patient_id"])
                        .Select(g => new object[] { Person("patients", g.Key), (string)store.Get("patients", g.Key)?["phone"], g.Count(), g.Sum(Sum) }).ToList());
                case "get_simple_nurse_report":
                case "get_nurse_report":
                {
                    var nurses = orders.Where(o => (int?)store.Get("users", (string)o["responsible_user_id"])?["role"] is 6 or 7).GroupBy(o => (string)o["responsible_user_id"]).ToList();
                    if (command == "get_nurse_report")
                        return ("Nurses", Head(orderHead, "Nurse"), nurses.SelectMany(g => g.Select(o => OrderRow(o, Person("users", g.Key)))).ToList());
                    return ("Nurses (totals)", new[] { "Nurse", "Orders", "Amount" }, nurses.Select(g => new object[] { Person("users", g.Key), g.Count(), g.Sum(Sum) }).ToList());
                }
                case "get_discounts_report":
                    return ("Discounts", new[] { "Discount", "Orders", "Discount amount", "Amount" }, orders
                        .Where(o => (string)o["discount_id"] != null && (includedDiscounts.Count == 0 || includedDiscounts.Contains((string)o["discount_id"])))
                        .GroupBy(o => (string)o["discount_id"])
                        .Select(g => new object[] { Name("discounts", g.Key), g.Count(), g.Sum(o => (double?)o["discount_amount"] ?? 0), g.Sum(Sum) }).ToList());
                case "get_cashboxes_report":
                    return ("Cashboxes", new[] { "Cashbox", "Balance" }, cashboxes.Select(b => new object[] { b["name"], Balance(store, (string)b["id"]) }).ToList());
                case "get_money_transfers_report":
                    return ("Money transfers", transferHead, transfers.Select(TransferRow).ToList());
                case "get_money_transfers_by_departments_report":
                    return ("Money transfers by departments", transferHead, transfers
                        .Where(t => departmentBoxes.Contains((string)t["cashbox_sender"]) || departmentBoxes.Contains((string)t["cashbox_receiver"])).Select(TransferRow).ToList());
                case "get_simple_money_transfers_by_departments_report":
                    return ("Money transfers by departments (totals)", new[] { "Cashbox", "In", "Out" }, departmentBoxes
                        .Where(b => transfers.Any(t => (string)t["cashbox_sender"] == b || (string)t["cashbox_receiver"] == b))
                        .Select(b => new object[]
                        {
                            Name("cashboxes", b), transfers.Where(t => (string)t["cashbox_receiver"] == b).Sum(t => (double?)t["amount"] ?? 0),
                            transfers.Where(t => (string)t["cashbox_sender"] == b).Sum(t => (double?)t["amount"] ?? 0)
                        }).ToList());
                case "get_money_transfers_category_report":
                    return ("Expenses by article", new[] { "Article", "Count", "Amount" }, transfers.Where(t => Store.Enum(t["money_transfer_type"], "Debit", "Credit", "Transfer") == 1)
                        .GroupBy(t => (string)t["money_article"])
                        .Select(g => new object[] { Name("transfer_articles", g.Key), g.Count(), g.Sum(t => (double?)t["amount"] ?? 0) }).ToList());
                default:
                    throw new Commands.Failure(404, "unknown_command");
            }
        }

        private static string[] Head(string[] head, string first) => new[] { first }.Concat(head.Skip(1)).ToArray();

        private static string Time(JToken ms) => DateTimeOffset.FromUnixTimeMilliseconds((long?)ms ?? 0).LocalDateTime.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);

        /// <summary>
        /// Money in minus money out of a cashbox: transfers it received or sent, and payments booked to it.
        /// </summary>
        private static double Balance(Store store, string cashboxId) =>
            store.Where("money_transfers", t => (string)t["cashbox_receiver"] == cashboxId).Sum(t => (double?)t["amount"] ?? 0)
            - store.Where("money_transfers", t => (string)t["cashbox_sender"] == cashboxId).Sum(t => (double?)t["amount"] ?? 0)
            + store.Where("payments", p => (string)p["cashbox_id"] == cashboxId).Sum(p => ((int?)p["debit_credit"] == 1 ? -1 : 1) * ((double?)p["amount"] ?? 0));

        #endregion

        #region Daily earnings

        /// <summary>
        /// Today's (server local day) lab orders, refunds and payments of one department. Credit payments count
        /// negative.
        /// </summary>
        public static JObject Earning(Store store, JObject department)
        {
            var id = (string)department["id"];
            var start = new DateTimeOffset(DateTime.Today).ToUnixTimeMilliseconds();
            bool Today(JToken ms) => (long?)ms >= start && (long?)ms < start + 86400000;
            var departmentOrders = store.Where("orders", o => (string)o["department_id"] == id && (bool?)o["deleted"] != true);
            var orders = departmentOrders.Where(o => Today(o["creation_date_time"])
                                                     && Store.Enum(o["status"], "NewOrder", "SavedOrder", "ProceededOrder", "CompletedOrder", "BarcodeFix", "CanceledOrder") is 2 or 3 or 4).ToList();
            var orderIds = departmentOrders.Select(o => (string)o["id"]).ToHashSet();
            var refunds = store.Where("order_refunds", r => orderIds.Contains((string)r["order_id"]) && Today(r["creation_date"]));
            var payments = store.Where("payments", p => (string)p["department_id"] == id && Today(p["creation_date"]));
            double Paid(int? type) => payments.Where(p => type == null || (int?)p["type"] == type)
                .Sum(p => ((int?)p["debit_credit"] == 1 ? -1 : 1) * ((double?)p["amount"] ?? 0));
            return new JObject
            {
                ["department_id"] = id, ["department_name"] = department["name"],
                ["order_count"] = orders.Count, ["order_amount"] = orders.Sum(o => (double?)o["amount"] ?? 0),
                ["refund_count"] = refunds.Count, ["refund_amount"] = refunds.Sum(r => (double?)r["amount"] ?? 0),
                ["total_payment_amount"] = Paid(null), ["cash_payment_amount"] = Paid(0), ["card_payment_amount"] = Paid(1), ["bank_payment_amount"] = Paid(2)
            };
        }

        #endregion

        #region Files

        /// <summary>
        /// file_type 0 ⇒ PDF, 1 ⇒ SpreadsheetML workbook.
        /// </summary>
        public static byte[] File(int fileType, string title, string[] head, List<object[]> rows) =>
            fileType == 1 ? Xls(title, head, rows) : Pdf(title, head, rows);

        private static string Text(object value) => value switch
        {
            null => "",
            double n => n.ToString("0.##", CultureInfo.InvariantCulture),
            JToken t => (string)t ?? "",
            _ => Convert.ToString(value, CultureInfo.InvariantCulture)
        };

        /// <summary>
        /// Plain PDF 1.4: Courier text in padded columns, 60 lines per A4 page; characters outside ASCII print as '?'.
        /// </summary>
        private static byte[] Pdf(string title, string[] head, List<object[]> rows)
        {
            var table = new[] { head }.Concat(rows.Select(r => r.Select(Text).ToArray())).ToList();
            var widths = head.Select((h, i) => Math.Min(30, table.Max(r => r[i].Length))).ToArray();
            string Line(string[] cells) => string.Join("  ", cells.Select((c, i) => (c.Length > widths[i] ? c.Substring(0, widths[i]) : c).PadRight(widths[i])));
            var lines = new List<string> { title, "" , Line(head), new string('-', widths.Sum() + 2 * (widths.Length - 1)) };
            lines.AddRange(table.Skip(1).Select(Line));
            var pages = lines.Select((l, i) => (l, i)).GroupBy(x => x.i / 60, x => x.l).ToList();

            var objects = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                $"<< /Type /Pages /Kids [{string.Join(" ", pages.Select((p, i) => $"{4 + 2 * i} 0 R"))}] /Count {pages.Count} >>",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Courier >>"
            };
            foreach (var page in pages)
            {
                var content = new StringBuilder("BT /F1 9 Tf 11 TL 36 806 Td\n");
                foreach (var line in page)
                    content.Append('(').Append(new string(line.Select(ch => ch < 32 || ch > 126 ? '?' : ch).ToArray())
                        .Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*\n");
                content.Append("ET");
                objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents {objects.Count + 2} 0 R >>");
                objects.Add($"<< /Length {content.Length} >>\nstream\n{content}\nendstream");
            }

            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            var xref = pdf.Length;
            pdf.Append($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
            foreach (var offset in offsets)
                pdf.Append($"{offset:D10} 00000 n \n");
            pdf.Append($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        /// <summary>
        /// SpreadsheetML 2003 workbook with one sheet: title row, head row, then the rows; numbers stay numbers.
        /// </summary>
        private static byte[] Xls(string title, string[] head, List<object[]> rows)
        {
            string Cell(object value) => value is double or int
                ? $"<Cell><Data ss:Type=\"Number\">{Text(value)}</Data></Cell>"
                : $"<Cell><Data ss:Type=\"String\">{SecurityElement.Escape(Text(value))}</Data></Cell>";
            var xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<?mso-application progid=\"Excel.Sheet\"?>\n")
                .Append("<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\">\n")
                .Append("<Worksheet ss:Name=\"Report\"><Table>\n")
                .Append($"<Row>{Cell(title)}</Row>\n<Row>{string.Concat(head.Select(Cell))}</Row>\n");
            foreach (var row in rows)
                xml.Append($"<Row>{string.Concat(row.Select(Cell))}</Row>\n");
            xml.Append("</Table></Worksheet></Workbook>\n");
            return new UTF8Encoding(false).GetBytes(xml.ToString());
        }

        #endregion
    }
}
