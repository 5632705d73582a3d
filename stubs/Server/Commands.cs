// Stands in for the back-end server (which can't be had here): the command dispatcher behind POST /aldalin
// (and text frames on the WebSocket), doing each command against the JSON store and pushing update_* messages.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace welbeTra.Stubs.Server
{
    /// <summary>
    /// Turns a request envelope into a response envelope. Errors are answered in status.code/message, never by
    /// the HTTP status.
    /// </summary>
    public class Commands
    {
        /// <summary>
        /// A command failure carried to the envelope's status.
        /// </summary>
        public class Failure : Exception
        {
            public int Code { get; }

            public Failure(int code, string key) : base(key) => Code = code;
        }

        /// <summary>
        /// What a handler gets: the request data and the logged-in user.
        /// </summary>
        private class Call
        {
            public JToken Data;
            public JObject User;

            public JObject D => Data as JObject ?? new JObject();
        }

        private const int Proceeded = 2, BarcodeFix = 4;

        private static readonly string[] OrderStatuses = { "NewOrder", "SavedOrder", "ProceededOrder", "CompletedOrder", "BarcodeFix", "CanceledOrder" };

        /// <summary>
        /// Push command sent after a row of the set changes (§5).
        /// </summary>
        private static readonly Dictionary<string, string> PushCommands = new Dictionary<string, string>
        {
            ["patients"] = "update_patient", ["doctors"] = "update_doctor", ["clinics"] = "update_clinic",
            ["regions"] = "update_region", ["cities"] = "update_city", ["companies"] = "update_company",
            ["departments"] = "update_department", ["users"] = "update_user", ["discounts"] = "update_discount",
            ["services"] = "update_service", ["department_service_info"] = "update_department_services_info",
            ["materials"] = "update_material", ["material_categories"] = "update_material_category",
            ["service_categories"] = "update_service_category", ["orders"] = "update_order",
            ["order_refunds"] = "update_order_refund", ["payments"] = "update_payment", ["callouts"] = "update_callout"
        };

        private readonly object _gate = new object();
        private readonly Store _store;
        private readonly Hub _hub;
        private readonly Dictionary<string, Func<Call, JObject>> _handlers = new Dictionary<string, Func<Call, JObject>>();

        public Commands(Store store, Hub hub)
        {
            _store = store;
            _hub = hub;
            Register();
        }

        #region Envelope

        /// <summary>
        /// Runs one request envelope given as text; unreadable JSON is answered with 400 bad_request.
        /// </summary>
        public JObject Handle(string json, string token)
        {
            JToken request;
            try
            {
                request = Store.ParseToken(json);
            }
            catch (Newtonsoft.Json.JsonException)
            {
                request = null;
            }
            return request is JObject envelope ? Handle(envelope, token)
                : new JObject { ["message_id"] = "", ["status"] = new JObject { ["code"] = 400, ["message"] = "bad_request" }, ["data"] = new JObject() };
        }

        /// <summary>
        /// Runs one request envelope, one command at a time; token is the raw Authorization value (timeless token for login, JWT after).
        /// </summary>
        public JObject Handle(JObject request, string token)
        {
            var header = request["header"] as JObject ?? new JObject();
            var command = (string)header["command"] ?? (string)request["command"] ?? "";
            var response = new JObject
            {
                ["message_id"] = "", ["type"] = header["type"] ?? "", ["version"] = header["version"] ?? "1", ["command"] = command
            };
            try
            {
                lock (_gate)
                    response["data"] = Execute(command, request["data"] ?? new JObject(), token) ?? new JObject();
                response["status"] = new JObject { ["code"] = 200, ["message"] = "" };
            }
            catch (Failure failure)
            {
                response["status"] = new JObject { ["code"] = failure.Code, ["message"] = failure.Message };
                response["data"] = new JObject();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine($"{command}: {e}");
                response["status"] = new JObject { ["code"] = 500, ["message"] = "internet_or_server_error" };
                response["data"] = new JObject();
            }
            return response;
        }

        private JObject Execute(string command, JToken data, string token)
        {
            var d = data as JObject ?? new JObject();
            if (command == "activation")
            {
                var code = _store.Where("activation_codes", c => (string)c["code"] == (string)d["activation_code"]).FirstOrDefault()
                           ?? throw new Failure(401, "invalid_activation");
                return new JObject { ["token"] = _store.IssueTimelessToken(code, (string)d["device_id"]), ["cabinet_id"] = code["cabinet_id"] };
            }
            if (command == "login")
            {
                var code = _store.CheckTimelessToken(token) ?? throw new Failure(401, "invalid_activation");
                var user = _store.Where("users", u => string.Equals((string)u["login"], (string)d["login"], StringComparison.OrdinalIgnoreCase)
                                                      && (string)u["password"] == (string)d["password"] && (bool?)u["is_active"] != false)
                               .FirstOrDefault() ?? throw new Failure(401, "invalid_credentials");
                user["last_login"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                _store.Put("users", user);
                return new JObject { ["token"] = _store.IssueJwt(user, (int)code["cabinet_id"]), ["role"] = user["role"] };
            }
            var claims = _store.CheckJwt(token) ?? throw new Failure(401, "unauthorized");
            var me = _store.Get("users", (string)claims["sub"]);
            if (me == null || (bool?)me["is_active"] == false)
                throw new Failure(401, "invalid_credentials");
            if (!_handlers.TryGetValue(command, out var handler))
                throw new Failure(404, "unknown_command");
            return handler(new Call { Data = data, User = me });
        }

        #endregion

        #region Store and push

        /// <summary>
        /// Stores a row with a fresh "updated" and pushes the set's update_* command to every open socket.
        /// </summary>
        public JObject Save(string set, JObject row)
        {
            lock (_gate)
            {
                var stored = _store.Put(set, row);
                if (PushCommands.TryGetValue(set, out var command))
                    _hub.Push(command, set == "callouts" ? WithOrders((JObject)stored.DeepClone()) : Wire(set, (JObject)stored.DeepClone()));
                return stored;
            }
        }

        /// <summary>
        /// Outgoing form of a row: users lose their password, regions list the cities that point at them, a doctor
        /// without clinics has an empty clinic list.
        /// </summary>
        private JObject Wire(string set, JObject row)
        {
            if (set == "users")
                row["password"] = null;
            if (set == "doctors" && row["clinic_ids"] is not JArray)
                row["clinic_ids"] = new JArray();
            if (set == "regions")
                row["city_ids"] = new JArray(_store.Where("cities", c => (string)c["region_id"] == (string)row["id"]).Select(c => c["id"]));
            return row;
        }

        /// <summary>
        /// The SetCallout form of a stored callout: its orders embedded.
        /// </summary>
        private JObject WithOrders(JObject callout)
        {
            callout["orders"] = new JArray(Store.Strings(callout["order_ids"]).Select(id => _store.Get("orders", id)).Where(o => o != null));
            return callout;
        }

        private JArray Rows(string set, IEnumerable<JObject> rows) => new JArray(rows.Select(r => Wire(set, r)));

        private JArray ByIds(string set, IEnumerable<string> ids) => Rows(set, ids.Select(id => _store.Get(set, id)).Where(r => r != null));

        private JArray Page(string set, JObject d) => Rows(set, _store.Page(set, (long?)d["last_updated_after"] ?? 0, (int?)d["count"] ?? 300));

        private static JObject Stamp(JObject row, bool withId = false)
        {
            var answer = new JObject { ["updated"] = row["updated"], ["last_updated"] = row["updated"], ["time"] = row["updated"] };
            if (withId)
                answer["id"] = row["id"];
            return answer;
        }

        private static JObject WithClientId(JObject row) =>
            string.IsNullOrEmpty((string)row["id"]) ? throw new Failure(400, "bad_request") : (JObject)row.DeepClone();

        private JObject Existing(string set, JToken id) => _store.Get(set, (string)id) ?? throw new Failure(404, "not_found");

        private static long Now => DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        private string FullName(string userId)
        {
            var profile = _store.Get("users", userId)?["profile"];
            return profile == null ? null : $"{profile["last_name"]} {profile["name"]}".Trim();
        }

        private void On(string command, Func<Call, JObject> handler) => _handlers[command] = handler;

        #endregion

        private void Register()
        {
            #region Reference data

            foreach (var set in new[] { "patients", "doctors", "clinics", "regions", "cities", "companies", "departments", "users", "discounts",
                         "services", "materials", "service_categories", "material_categories", "orders", "order_refunds", "callouts", "payments" })
            {
                var key = set;
                On("get_updated_" + key, c => new JObject { [key] = Page(key, c.D) });
                On("get_" + key, c => new JObject { [key] = ByIds(key, Store.Strings(c.D["ids"])) });
            }
            On("get_updated_department_services_info", c => new JObject { ["department_service_info"] = Page("department_service_info", c.D) });

            On("get_profile", c => new JObject
            {
                ["id"] = c.User["id"], ["name"] = c.User["profile"]?["name"], ["last_name"] = c.User["profile"]?["last_name"],
                ["paternal_name"] = c.User["profile"]?["paternal_name"], ["company_id"] = c.User["company_id"],
                ["department_ids"] = c.User["department_ids"] ?? new JArray()
            });

            foreach (var (command, set) in new[] { ("save_patient", "patients"), ("save_doctor", "doctors"), ("save_clinic", "clinics"), ("save_duty", "duties") })
                On(command, c => Stamp(Save(set, WithClientId(c.D))));

            foreach (var (name, set) in new[] { ("region", "regions"), ("city", "cities"), ("department", "departments"), ("discount", "discounts"),
                         ("user", "users"), ("material", "materials"), ("material_category", "material_categories"), ("service_category", "service_categories") })
            {
                On("add_" + name, c => Stamp(AddEdit(set, c.D, null), true));
                On("edit_" + name, c => Stamp(AddEdit(set, c.D, Existing(set, c.D["id"])), true));
            }
            On("add_service", c => SaveService(c.D, null));
            On("edit_service", c => SaveService(c.D, Existing("services", c.D["id"])));

            On("find_patient_by_phone", c =>
            {
                var digits = new string(((string)c.D["phone"] ?? "").Where(char.IsDigit).ToArray());
                var found = digits.Length < 5 ? null : _store.All("patients").FirstOrDefault(p =>
                {
                    var own = new string(((string)p["phone"] ?? "").Where(char.IsDigit).ToArray());
                    return own.Length >= 5 && (own.EndsWith(digits) || digits.EndsWith(own));
                });
                return new JObject { ["patient"] = found ?? throw new Failure(404, "patient_not_found") };
            });

            On("get_prinovex_locations", c => new JObject { ["locations"] = new JArray(_store.All("prinovex_locations")) });
            On("change_integration_credentials", c =>
            {
                var department = Existing("departments", c.D["department_id"]);
                if (string.IsNullOrEmpty((string)c.D["login"]))
                    throw new Failure(400, "bad_request");
                department["integration_login"] = c.D["login"];
                department["integration_type"] = 1;
                department["ext_id"] = (string)department["ext_id"] ?? Guid.NewGuid().ToString("N").Substring(0, 8);
                return new JObject { ["ext_id"] = Save("departments", department)["ext_id"] };
            });

            #endregion

            #region Orders and refunds

            On("save_order", c => new JObject { ["last_updated"] = SaveOrder(c, c.D, null)["updated"] });
            On("proceed_order", c =>
            {
                try
                {
                    CheckBarcode(c.D, (long?)c.D["barcode"] ?? 0);
                }
                catch (Failure)
                {
                    // The order is kept for a barcode fix (update_order_barcode).
                    SaveOrder(c, c.D, BarcodeFix);
                    throw;
                }
                var order = SaveOrder(c, c.D, Proceeded);
                PushEarning((string)order["department_id"]);
                return new JObject { ["time"] = order["updated"] };
            });
            On("update_order_barcode", c =>
            {
                var order = Existing("orders", c.D["order_id"]);
                CheckBarcode(order, (long?)c.D["barcode"] ?? 0);
                order["barcode"] = c.D["barcode"];
                if (Store.Enum(order["status"], OrderStatuses) == BarcodeFix)
                    order["status"] = Proceeded;
                return new JObject { ["last_updated"] = Save("orders", order)["updated"] };
            });
            On("update_order_doctor", c =>
            {
                var order = Existing("orders", c.D["order_id"]);
                order["doctor_id"] = c.D["doctor_id"];
                return new JObject { ["last_updated"] = Save("orders", order)["updated"] };
            });
            On("delete_orders", c =>
            {
                foreach (var order in Store.Strings(c.Data).Select(id => _store.Get("orders", id)).Where(o => o != null))
                {
                    order["deleted"] = true;
                    Save("orders", order);
                }
                return new JObject();
            });
            On("search_orders", c =>
            {
                var query = ((string)c.D["query"] ?? "").Trim().ToLowerInvariant();
                var patients = _store.Where("patients", p => new[] { "name", "last_name", "paternal_name", "phone" }
                    .Any(k => ((string)p[k] ?? "").ToLowerInvariant().Contains(query))).Select(p => (string)p["id"]).ToHashSet();
                var found = query.Length == 0 ? new List<JObject>() : _store.Where("orders", o => (bool?)o["deleted"] != true &&
                    ((string)o["barcode"] == query || ((string)o["web_code"] ?? "").ToLowerInvariant() == query || (string)o["id"] == query
                     || patients.Contains((string)o["patient_id"])));
                return new JObject { ["orders"] = new JArray(found.OrderByDescending(o => (long?)o["creation_date_time"] ?? 0).Take(100)) };
            });
            On("get_order", c => new JObject
            {
                ["order"] = Store.Strings(c.Data).Select(id => _store.Get("orders", id)).FirstOrDefault(o => o != null) ?? throw new Failure(404, "not_found")
            });
            On("get_orders", c => new JObject { ["orders"] = new JArray(_store.Where("orders", o => (long)o["updated"] > ((long?)c.D["timestamp"] ?? 0))) });
            On("preanalytics", c =>
            {
                var codes = Store.Strings(c.D["service_codes"]);
                var services = _store.Where("services", s => codes.Contains((string)s["code"]));
                var serviceIds = services.Select(s => (string)s["id"]).ToList();
                var tubes = _store.Where("department_service_info", i => serviceIds.Contains((string)i["service_id"])
                                                                        && (string)i["department_id"] == (string)c.D["department_id"] && (bool?)i["deleted"] != true)
                    .SelectMany(i => Store.Strings(i["material_ids"])).GroupBy(id => id)
                    .Select(g => (Material: _store.Get("materials", g.Key), Count: g.Count())).Where(t => t.Material != null)
                    .Select(t => new JObject
                    {
                        ["ext_id"] = int.TryParse((string)t.Material["ext_id"], out var ext) ? ext : 0,
                        ["name"] = t.Material["name"], ["color"] = t.Material["color"], ["quantity"] = t.Count
                    });
                var questions = services.SelectMany(s => (s["preanalytic_questions"] as JArray ?? new JArray()).Select(q => q.DeepClone()));
                return new JObject { ["questions"] = new JArray(questions), ["tubes"] = new JArray(tubes) };
            });
            On("get_order_result", c =>
            {
                var order = Existing("orders", c.D["order_id"]);
                if (Store.Enum(order["status"], OrderStatuses) != 3)
                    throw new Failure(404, "result_not_ready");
                var rows = ((order["orders_services"] as JArray) ?? new JArray()).Select(s => _store.Get("services", (string)s["service_id"]))
                    .Where(s => s != null).Select(s => new object[] { s["code"], s["name"] }).ToList();
                return new JObject { ["result"] = Convert.ToBase64String(Reports.File(0, $"Order {order["barcode"]}", new[] { "Code", "Service" }, rows)) };
            });

            On("add_order_refund", c => Refund(c, c.D));
            On("add_callout_order_refund", c => Refund(c, c.D));
            On("get_order_refunds", c => new JObject { ["order_refunds"] = ByIds("order_refunds", Store.Strings(c.Data)) });
            On("get_order_refunds_by_orders", c =>
            {
                var orderIds = Store.Strings(c.D["order_ids"]);
                return new JObject { ["order_refunds"] = new JArray(_store.Where("order_refunds", r => orderIds.Contains((string)r["order_id"]))) };
            });

            #endregion

            #region Duties, payments, cashboxes

            On("get_open_duties", c => new JObject { ["duties"] = new JArray(_store.Where("duties", d => ((long?)d["date_end"] ?? 0) == 0)) });
            On("get_duty", c => new JObject { ["duty"] = Existing("duties", c.D["id"]) });

            On("add_payment", c =>
            {
                var payment = WithClientId(c.D);
                if (((long?)payment["creation_date"] ?? 0) == 0)
                    payment["creation_date"] = Now;
                payment["user_id"] = (string)payment["user_id"] ?? (string)c.User["id"];
                payment = Save("payments", payment);
                PushEarning((string)payment["department_id"]);
                return Stamp(payment);
            });

            On("get_transfer_articles", c => new JObject { ["transfer_articles"] = new JArray(_store.All("transfer_articles")) });
            On("get_cashboxes", c =>
            {
                var role = (int?)c.User["role"] ?? 0;
                var departments = Store.Strings(c.User["department_ids"]);
                return new JObject
                {
                    ["cashboxes"] = new JArray(_store.Where("cashboxes", b => role == 1 || role == 2 || role == 5
                        || Store.Enum(b["type"], "User", "Department", "Company") switch
                        {
                            0 => (string)b["owner_id"] == (string)c.User["id"],
                            1 => departments.Contains((string)b["owner_id"]),
                            _ => true
                        }))
                };
            });
            On("get_money_transfers", c =>
            {
                var d = c.D;
                long from = (long?)d["date_start"] ?? 0, to = (long?)d["date_end"] ?? 0;
                var articles = Store.Strings(d["money_article"]);
                int count = (int?)d["count"] ?? 50, page = (int?)d["page"] ?? 0;
                var rows = _store.Where("money_transfers", t =>
                        (long)t["date"] >= from && (to == 0 || (long)t["date"] <= to)
                        && (d["money_transfer_type"] == null || d["money_transfer_type"].Type == JTokenType.Null
                            || Store.Enum(t["money_transfer_type"], "Debit", "Credit", "Transfer") == Store.Enum(d["money_transfer_type"], "Debit", "Credit", "Transfer"))
                        && (articles.Count == 0 || articles.Contains((string)t["money_article"]))
                        && ((string)d["cashbox_sender"] == null || (string)d["cashbox_sender"] == (string)t["cashbox_sender"])
                        && ((string)d["cashbox_receiver"] == null || (string)d["cashbox_receiver"] == (string)t["cashbox_receiver"]))
                    .OrderByDescending(t => (long)t["date"]).ThenByDescending(t => (long)t["updated"]).Skip(page * count).Take(count);
                return new JObject { ["money_transfers"] = new JArray(rows) };
            });
            On("add_money_transfer", c => Stamp(SaveTransfer(c, c.D, null), true));
            On("edit_money_transfer", c => Stamp(SaveTransfer(c, c.D, Existing("money_transfers", c.D["id"]))));
            On("delete_money_transfer", c =>
            {
                var transfer = Existing("money_transfers", c.D["id"]);
                _store.Remove("money_transfers", (string)transfer["id"]);
                return new JObject { ["id"] = transfer["id"], ["updated"] = _store.NextUpdated() };
            });

            #endregion

            #region Callouts

            On("get_callouts", c => new JObject { ["callouts"] = Page("callouts", c.D) });
            On("get_callout", c => new JObject { ["callout"] = Existing("callouts", c.D["id"]) });
            On("add_callout", c => Stamp(SaveCallout(c, c.D, Guid.NewGuid().ToString()), true));
            On("edit_callout", c => Stamp(SaveCallout(c, c.D, (string)Existing("callouts", c.D["id"])["id"])));
            On("edit_callout_responsible_and_date", c =>
            {
                var callout = Existing("callouts", c.D["id"]);
                callout["responsible_user_id"] = c.D["responsible_user_id"];
                callout["scheduled_date_time"] = c.D["scheduled_date_time"];
                if ((int?)callout["status"] == 0 && (string)callout["responsible_user_id"] != null)
                    callout["status"] = 1;
                return Stamp(Save("callouts", callout));
            });
            On("refund_callout", c =>
            {
                var callout = Existing("callouts", c.D["id"]);
                foreach (var order in Store.Strings(callout["order_ids"]).Select(id => _store.Get("orders", id)).Where(o => o != null))
                {
                    foreach (var service in order["orders_services"] as JArray ?? new JArray())
                        service["is_refunded"] = true;
                    order["refund_type"] = 2;
                    Save("orders", order);
                }
                callout["refunded"] = true;
                callout["refund_cashbox_id"] = c.D["cashbox_id"];
                return Stamp(Save("callouts", callout));
            });
            On("delete_callout", c =>
            {
                var callout = Existing("callouts", c.D["id"]);
                foreach (var order in Store.Strings(callout["order_ids"]).Select(id => _store.Get("orders", id)).Where(o => o != null))
                {
                    order["deleted"] = true;
                    Save("orders", order);
                }
                callout["deleted"] = true;
                return Stamp(Save("callouts", callout));
            });

            #endregion

            #region Work schedules

            On("get_work_schedules", c =>
            {
                DateTime from = Store.Date(c.D["from"])?.Date ?? DateTime.MinValue, to = Store.Date(c.D["to"])?.Date ?? DateTime.MaxValue;
                var schedules = Schedules(Store.Strings(c.D["user_ids"]), day => day >= from && day <= to);
                // Only users who work in the period are listed.
                foreach (var idle in schedules.Properties().Where(p => !p.Value.HasValues).ToList())
                    idle.Remove();
                return new JObject { ["work_schedules"] = schedules };
            });
            On("save_work_schedules", c =>
            {
                var day = Store.Date(c.D["date"])?.Date ?? throw new Failure(400, "bad_request");
                SetDay((string)c.D["user_id"], (string)c.D["address_id"], day, c.D["work_schedules"] as JArray ?? new JArray());
                return new JObject();
            });
            On("save_month_work_schedules", c =>
            {
                var d = c.D;
                var month = Store.Date(d["date"]) ?? throw new Failure(400, "bad_request");
                string userId = (string)d["user_id"], dateText = (string)d["date"];
                var template = d["work_schedules"] as JArray ?? new JArray();
                var days = Store.Strings(d["day_numbers"]).Select(int.Parse).Where(n => n >= 1 && n <= DateTime.DaysInMonth(month.Year, month.Month))
                    .Select(n => new DateTime(month.Year, month.Month, n)).ToList();
                foreach (var day in days)
                {
                    if ((bool?)d["override"] != true && _store.Get("work_schedules", userId + "|" + Store.IsoDate(day)) != null)
                        continue;
                    SetDay(userId, (string)d["address_id"], day, new JArray(template.Select(w => new JObject
                    {
                        ["from"] = MoveDate((string)w["from"], (string)w["from"], day), ["to"] = MoveDate((string)w["to"], (string)w["from"], day)
                    })));
                }
                var busy = _store.Where("callouts", k => (string)k["responsible_user_id"] == userId && (bool?)k["deleted"] != true)
                    .Select(k => Store.Date(k["scheduled_date_time"])?.Date).Where(day => day.HasValue && days.Contains(day.Value)).Distinct();
                return new JObject
                {
                    ["work_schedules"] = Schedules(new[] { userId }, day => day.Year == month.Year && day.Month == month.Month),
                    ["days_callouts_exists"] = new JArray(busy.Select(day => Store.IsoDate(day.Value)))
                };
            });

            #endregion

            #region Reports

            On("get_daily_department_earnings", c => new JObject
            {
                ["reports"] = new JArray(_store.Where("departments", d => (bool?)d["is_active"] != false && (int?)d["type"] != 0).Select(d => Reports.Earning(_store, d)))
            });
            foreach (var command in Reports.Commands)
                On(command, c => new JObject { ["report"] = Convert.ToBase64String(Report(command, c.D)) });
            foreach (var command in Reports.MailCommands)
                On(command, c =>
                {
                    var to = Store.Strings(c.D["mail"]);
                    if (to.Count == 0)
                        throw new Failure(400, "empty_mail");
                    var file = Report(Reports.FileCommandOf(command), c.D);
                    _store.Put("mails", new JObject { ["to"] = new JArray(to), ["command"] = command, ["file_type"] = c.D["file_type"], ["attachment"] = file });
                    return new JObject();
                });

            #endregion
        }

        #region Command bodies

        /// <summary>
        /// add_*/edit_* of a server-id entity: add gets a new id; edit keeps a user's password when none is sent;
        /// logins stay unique; a region's city_ids move those cities into it.
        /// </summary>
        private JObject AddEdit(string set, JObject data, JObject old)
        {
            var row = (JObject)data.DeepClone();
            row["id"] = old?["id"] ?? Guid.NewGuid().ToString();
            if (set == "users")
            {
                if (_store.Where("users", u => (string)u["id"] != (string)row["id"]
                                               && string.Equals((string)u["login"], (string)row["login"], StringComparison.OrdinalIgnoreCase)).Any())
                    throw new Failure(400, "login_already_exists");
                if (string.IsNullOrEmpty((string)row["password"]))
                    row["password"] = old?["password"] ?? throw new Failure(400, "bad_request");
            }
            var stored = Save(set, row);
            if (set == "regions")
            {
                var cityIds = Store.Strings(data["city_ids"]);
                foreach (var city in _store.Where("cities", c => cityIds.Contains((string)c["id"]) != ((string)c["region_id"] == (string)stored["id"])))
                {
                    city["region_id"] = cityIds.Contains((string)city["id"]) ? stored["id"] : null;
                    Save("cities", city);
                }
            }
            return stored;
        }

        /// <summary>
        /// add_service/edit_service: the service is kept in its short form, its department rows separately.
        /// Rows get server ids (one row per department), rows left out of an edit are marked deleted.
        /// </summary>
        private JObject SaveService(JObject data, JObject old)
        {
            var service = (JObject)data.DeepClone();
            service.Remove("department_service_info");
            service["id"] = old?["id"] ?? Guid.NewGuid().ToString();
            var id = (string)service["id"];
            service = Save("services", service);
            var current = _store.Where("department_service_info", i => (string)i["service_id"] == id && (bool?)i["deleted"] != true);
            var touched = new JArray();
            foreach (var info in (data["department_service_info"] as JArray ?? new JArray()).OfType<JObject>())
            {
                var row = (JObject)info.DeepClone();
                var same = current.FirstOrDefault(i => old != null && ((string)i["id"] == (string)row["id"] || (string)i["department_id"] == (string)row["department_id"]));
                row["id"] = same?["id"] ?? Guid.NewGuid().ToString();
                row["service_id"] = id;
                row["deleted"] = (bool?)row["deleted"] == true;
                current.Remove(same);
                touched.Add(Save("department_service_info", row));
            }
            foreach (var gone in current)
            {
                gone["deleted"] = true;
                touched.Add(Save("department_service_info", gone));
            }
            return new JObject { ["id"] = id, ["updated"] = service["updated"], ["department_service_info"] = touched };
        }

        /// <summary>
        /// Upserts an order by its client id, its services pointing at it; status is forced when given.
        /// </summary>
        private JObject SaveOrder(Call c, JObject data, int? status)
        {
            var order = WithClientId(data);
            if (status.HasValue)
                order["status"] = status.Value;
            order["creator_id"] = (string)order["creator_id"] ?? (string)c.User["id"];
            order["creator_fullname"] = (string)order["creator_fullname"] ?? FullName((string)order["creator_id"]);
            foreach (var service in order["orders_services"] as JArray ?? new JArray())
                service["order_id"] = order["id"];
            return Save("orders", order);
        }

        /// <summary>
        /// A lab order (type Service) needs a positive barcode no other lab order holds.
        /// </summary>
        private void CheckBarcode(JObject order, long barcode)
        {
            if (Store.Enum(order["order_type"], "Service", "Sell", "Repeat") != 0)
                return;
            if (barcode <= 0 || _store.Where("orders", o => (string)o["id"] != (string)order["id"] && (bool?)o["deleted"] != true
                                                            && Store.Enum(o["order_type"], "Service", "Sell", "Repeat") == 0 && (long?)o["barcode"] == barcode).Any())
                throw new Failure(400, "invalid_barcode");
        }

        /// <summary>
        /// add_order_refund/add_callout_order_refund: stores the refund and marks the refunded services of its
        /// order, whose refund type becomes Full when nothing is left. Only the refund is pushed: its handler
        /// marks the services and works out the refund type on each desk (the order comes with the next sync).
        /// </summary>
        private JObject Refund(Call c, JObject data)
        {
            var refund = WithClientId(data);
            var order = Existing("orders", refund["order_id"]);
            var refunded = (refund["order_refund_services"] as JArray ?? new JArray()).Select(s => (string)s["id"]).ToList();
            var services = order["orders_services"] as JArray ?? new JArray();
            foreach (var service in services.Where(s => refunded.Contains((string)s["id"])))
            {
                service["is_refunded"] = true;
                service["order_refund_id"] = refund["id"];
            }
            order["refund_type"] = services.All(s => (bool?)s["is_refunded"] == true) ? 2 : 1;
            if (((long?)refund["creation_date"] ?? 0) == 0)
                refund["creation_date"] = Now;
            refund["creator_id"] = (string)refund["creator_id"] ?? (string)c.User["id"];
            if (((double?)refund["amount"] ?? 0) == 0)
                refund["amount"] = services.Where(s => refunded.Contains((string)s["id"])).Sum(s => (double?)s["amount"] ?? 0);
            refund = Save("order_refunds", refund);
            _store.Put("orders", order);
            PushEarning((string)order["department_id"]);
            return Stamp(refund);
        }

        /// <summary>
        /// Money transfer with server id; creator, date and the two names are filled in here.
        /// </summary>
        private JObject SaveTransfer(Call c, JObject data, JObject old)
        {
            var transfer = (JObject)data.DeepClone();
            transfer["id"] = old?["id"] ?? Guid.NewGuid().ToString();
            transfer["creator_id"] = (string)transfer["creator_id"] ?? (string)old?["creator_id"] ?? (string)c.User["id"];
            if (((long?)transfer["date"] ?? 0) == 0)
                transfer["date"] = Now;
            transfer["creator_name"] = FullName((string)transfer["creator_id"]);
            transfer["responsible_name"] = FullName((string)transfer["responsible_id"]);
            return _store.Put("money_transfers", transfer);
        }

        /// <summary>
        /// Stores a callout (GetCallout form, order_ids) with its embedded orders; orders it no longer lists are deleted.
        /// </summary>
        private JObject SaveCallout(Call c, JObject data, string id)
        {
            var callout = (JObject)data.DeepClone();
            callout["id"] = id;
            var orders = (callout["orders"] as JArray ?? new JArray()).OfType<JObject>().ToList();
            callout.Remove("orders");
            var orderIds = orders.Select(o => (string)o["id"]).ToList();
            foreach (var dropped in Store.Strings(_store.Get("callouts", id)?["order_ids"]).Except(orderIds).Select(o => _store.Get("orders", o)).Where(o => o != null))
            {
                dropped["deleted"] = true;
                Save("orders", dropped);
            }
            foreach (var order in orders)
                SaveOrder(c, order, null);
            callout["order_ids"] = new JArray(orderIds);
            callout["service_ids"] = callout["service_ids"] as JArray ?? new JArray();
            callout["creator_id"] = (string)callout["creator_id"] ?? (string)c.User["id"];
            callout["creator_full_name"] = FullName((string)callout["creator_id"]);
            callout["creation_date_time"] = (string)callout["creation_date_time"] ?? Store.IsoDate(DateTime.Now);
            return Save("callouts", callout);
        }

        private JObject Schedules(IEnumerable<string> userIds, Func<DateTime, bool> inRange)
        {
            var result = new JObject();
            foreach (var userId in userIds.Where(u => u != null).Distinct())
                result[userId] = new JArray(_store.Where("work_schedules", w => (string)w["user_id"] == userId && inRange(Store.Date(w["day"]).Value))
                    .OrderBy(w => (string)w["day"])
                    .Select(w => new JObject { ["address_id"] = w["address_id"], ["day"] = w["day"], ["day_work_schedules"] = w["day_work_schedules"] }));
            return result;
        }

        /// <summary>
        /// Sets (or with no periods clears) one user's day and pushes update_work_schedules.
        /// </summary>
        private void SetDay(string userId, string addressId, DateTime day, JArray periods)
        {
            if (userId == null)
                throw new Failure(400, "bad_request");
            var id = userId + "|" + Store.IsoDate(day);
            if (periods.Count == 0)
                _store.Remove("work_schedules", id);
            else
                _store.Put("work_schedules", new JObject
                {
                    ["id"] = id, ["user_id"] = userId, ["address_id"] = addressId, ["day"] = Store.IsoDate(day), ["day_work_schedules"] = periods
                });
            _hub.Push("update_work_schedules", new JObject
            {
                ["user_id"] = userId, ["address_id"] = addressId, ["date"] = Store.IsoDate(day), ["work_schedules"] = periods
            });
        }

        /// <summary>
        /// Moves an ISO time by as many days as lie between the template day (of anchor) and day, keeping the
        /// clock time and whatever zone suffix the client wrote.
        /// </summary>
        private static string MoveDate(string iso, string anchor, DateTime day)
        {
            var shift = day.Date - Store.Date(anchor).Value.Date;
            return Store.IsoDate(Store.Date(iso).Value.Add(shift)).Substring(0, 19) + iso.Substring(19);
        }

        private void PushEarning(string departmentId)
        {
            var department = _store.Get("departments", departmentId);
            if (department != null)
                _hub.Push("update_daily_department_earning", Reports.Earning(_store, department));
        }

        private byte[] Report(string command, JObject data)
        {
            var (title, head, rows) = Reports.Select(command, data, _store);
            if (rows.Count == 0)
                throw new Failure(404, "no_data_for_period");
            return Reports.File((int?)data["file_type"] ?? 0, title, head, rows);
        }

        #endregion
    }
}
