// Stand-in for the attendance backend (stubs/AttendanceServer): every route the admin program calls,
// on an in-memory store that lives as long as the process. Run it on a loopback address:
//   dotnet run --project stubs/AttendanceServer -- --urls http://127.0.0.1:5080 --owner-password <password>
// Org 1 ("Dortania Software", never expiring) and its admin account "owner" are created at start,
// with the given password, else a generated one printed at start. The restaurant app's staff
// lists are read from the JSON file of --restaurants <file> (restaurants.json is a sample), and an
// update release from the folder of --updates <dir>: its release.json ({"version", "file_name",
// "mandatory", "notes_text"}) beside the file it names. Document files are kept in memory.
// There is no kiosk side and no face enrolment.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using AttendanceServer;

Server.Build(args).Run();

namespace AttendanceServer
{
    public record Ctx(Session S, User User, Org Org)
    {
        public bool IsAdmin => S.Impersonating || User.Role == "admin";
        public bool IsDeveloper => S.Impersonating || Org.IsOwner && User.Role == "admin";
        public bool IsOwnerAdmin => !S.Impersonating && Org.IsOwner && User.Role == "admin";
    }

    public enum Need { Any, Admin, Developer, Owner }

    public record Restaurant(string RestaurantId, string Name, List<RestaurantEmployee> Employees);
    public record RestaurantEmployee(string Id, string FullName, string? JobTitle);

    public static class Server
    {
        static readonly JsonSerializerOptions Json = new() { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower };
        static readonly string[] FileTypes = ["application/pdf", "image/png", "image/webp", "image/jpeg"];

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Configuration.AddCommandLine(args, new Dictionary<string, string>
                { ["--owner-password"] = "OwnerPassword", ["--restaurants"] = "Restaurants", ["--updates"] = "Updates" });
            builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower);
            var app = builder.Build();
            var config = app.Configuration;
            var store = new Store();

            var password = config["OwnerPassword"];
            if (string.IsNullOrEmpty(password))
            {
                password = Store.NewPassword();
                Console.WriteLine($"Owner account: owner / {password}");
            }
            var owner = new User { Id = store.NextId(), OrgId = 1, Username = "owner", Role = "admin", PasswordHash = Store.Hash(password) };
            store.Orgs.Add(new Org { Id = 1, Name = "Dortania Software", AdminUserId = owner.Id });
            store.Users.Add(owner);
            Map(app, store, config);
            return app;
        }

        static IResult Err(int status, string code, string message) => Results.Json(new { error = code, message }, Json, statusCode: status);
        static Fail Forbidden() => new(403, "forbidden", "You do not have permission for this action.");
        static Fail NotFound() => new(404, "not_found", "Record not found.");
        static Fail Bad(string message) => new(400, "bad_request", message);

        // ---------- request helpers ----------

        static bool Has(JsonObject b, string key) => b.ContainsKey(key);
        static T? Get<T>(JsonObject b, string key) => b[key] is { } n ? n.GetValue<T>() : default;
        static string Text(JsonObject b, string key) => (Get<string>(b, key) ?? "").Trim();
        static JsonObject Node(object value) => JsonSerializer.SerializeToNode(value, value.GetType(), Json)!.AsObject();
        static JsonArray Nodes<T>(IEnumerable<T> items, Func<T, JsonObject> map) => new(items.Select(i => (JsonNode)map(i)).ToArray());

        static string? DateField(JsonObject b, string key) =>
            Get<string>(b, key) is { } d ? Store.Date(Store.ParseDate(d) ?? throw Bad("Dates are yyyy-MM-dd.")) : null;

        static string Bearer(HttpContext h) =>
            h.Request.Headers.Authorization.ToString() is var header && header.StartsWith("Bearer ", StringComparison.Ordinal) ? header[7..] : "";

        static string HmTime(string text) =>
            Regex.IsMatch(text, @"^([01]\d|2[0-3]):[0-5]\d$") ? text : throw Bad("Times are HH:mm.");

        static void CheckPassword(User user, string? password)
        {
            if (password == null || !Store.Verify(password, user.PasswordHash))
                throw new Fail(400, "wrong_password", "The password is incorrect.");
        }

        static void Map(WebApplication app, Store store, IConfiguration config)
        {
            Ctx Auth(HttpContext h)
            {
                var token = Bearer(h);
                var s = store.Sessions.FirstOrDefault(x => x.Token == token && !x.Support);
                if (s == null || s.Expires < DateTimeOffset.UtcNow)
                {
                    if (s != null) store.Sessions.Remove(s);
                    throw new Fail(401, "unauthorized", "Your session has expired.");
                }
                var user = store.Users.First(u => u.Id == s.UserId);
                var org = store.Orgs.First(o => o.Id == s.OrgId);
                if (!user.IsActive) throw new Fail(401, "unauthorized", "This account is disabled.");
                if (!s.Impersonating && !org.IsActiveNow) throw new Fail(403, "subscription_inactive", "The subscription has ended.");
                return new Ctx(s, user, org);
            }

            // Runs one call under the store's lock: signed in, allowed, and errors as {error, message}.
            IResult Api(HttpContext h, Need need, Func<Ctx, object> work)
            {
                lock (store)
                {
                    try
                    {
                        var c = Auth(h);
                        if (!c.S.Impersonating && c.User.Role == "employee" ||
                            need == Need.Admin && !c.IsAdmin || need == Need.Developer && !c.IsDeveloper || need == Need.Owner && !c.IsOwnerAdmin)
                            throw Forbidden();
                        var result = work(c);
                        return result as IResult ?? Results.Json(result, Json);
                    }
                    catch (Fail f) { return Err(f.Status, f.Code, f.Message); }
                    catch (Exception ex) when (ex is InvalidOperationException or FormatException or JsonException)
                    {
                        return Err(400, "bad_request", ex.Message);
                    }
                }
            }

            IResult Open(Func<object> work)
            {
                lock (store)
                {
                    try { return Results.Json(work(), Json); }
                    catch (Fail f) { return Err(f.Status, f.Code, f.Message); }
                }
            }

            object OrgInfo(Org o) => new { id = o.Id, name = o.Name, is_owner = o.IsOwner, days_left = o.DaysLeft, subscription_ends = o.SubscriptionEnds, status = o.Status };
            object UserInfo(Session s)
            {
                var u = store.Users.First(x => x.Id == s.UserId);
                return new { id = u.Id, username = u.Username, role = s.Impersonating ? "admin" : u.Role, impersonating = s.Impersonating, org = OrgInfo(store.Orgs.First(o => o.Id == s.OrgId)) };
            }
            Session NewSession(User u, long orgId, bool impersonating = false, bool support = false)
            {
                var s = new Session
                {
                    UserId = u.Id, OrgId = orgId, Impersonating = impersonating, Support = support,
                    Expires = DateTimeOffset.UtcNow + (support ? TimeSpan.FromMinutes(30) : impersonating ? TimeSpan.FromHours(8) : TimeSpan.FromDays(30)),
                };
                store.Sessions.Add(s);
                return s;
            }
            void Revoke(long userId, Session? keep = null) => store.Sessions.RemoveAll(s => s.UserId == userId && s != keep && !s.Impersonating);
            string SetNewPassword(User u)
            {
                var pw = Store.NewPassword();
                u.PasswordHash = Store.Hash(pw);
                Revoke(u.Id);
                return pw;
            }

            Employee Emp(Ctx c, long id) => store.Employees.FirstOrDefault(e => e.Id == id && e.OrgId == c.Org.Id) ?? throw NotFound();
            JsonObject EmpJson(Ctx c, Employee e)
            {
                var n = Node(e);
                if (!c.IsAdmin) n["base_salary"] = null;
                return n;
            }
            int ActiveEmployees(long orgId, long exceptId = 0) => store.Employees.Count(e => e.OrgId == orgId && e.Status == "active" && e.Id != exceptId);
            void CheckLimit(Org org, int adding, long exceptId = 0)
            {
                if (org.MaxEmployees is { } max && ActiveEmployees(org.Id, exceptId) + adding > max)
                    throw new Fail(409, "employee_limit", "The employee limit of the subscription is reached.");
            }
            void ApplyEmployee(Ctx c, Employee e, JsonObject b)
            {
                if (Has(b, "code")) e.Code = Text(b, "code");
                if (Has(b, "full_name")) e.FullName = Text(b, "full_name");
                if (e.Code.Length == 0 || e.FullName.Length == 0) throw Bad("Code and name are required.");
                if (store.Employees.Any(x => x.OrgId == c.Org.Id && x.Id != e.Id && x.Code == e.Code))
                    throw new Fail(409, "conflict", "An employee with this code exists.");
                if (Has(b, "phone")) e.Phone = Get<string>(b, "phone");
                if (Has(b, "email")) e.Email = Get<string>(b, "email");
                if (Has(b, "job_title")) e.JobTitle = Get<string>(b, "job_title");
                if (Has(b, "notes")) e.Notes = Get<string>(b, "notes");
                if (Has(b, "kiosk_only")) e.KioskOnly = Get<bool>(b, "kiosk_only");
                if (Has(b, "status")) e.Status = Text(b, "status") is "inactive" ? "inactive" : "active";
                if (Has(b, "department_id")) e.DepartmentId = Own(store.Departments.Select(d => (d.Id, d.OrgId)), Get<long?>(b, "department_id"));
                if (Has(b, "branch_id")) e.BranchId = Own(store.Branches.Select(d => (d.Id, d.OrgId)), Get<long?>(b, "branch_id"));
                if (Has(b, "default_shift_id")) e.DefaultShiftId = Own(store.Shifts.Select(d => (d.Id, d.OrgId)), Get<long?>(b, "default_shift_id"));
                if (Has(b, "hire_date")) e.HireDate = DateField(b, "hire_date");
                if (Has(b, "weekly_off")) e.WeeklyOff = b["weekly_off"]!.AsArray().Select(x => x!.GetValue<int>()).Where(x => x is >= 0 and <= 6).Distinct().ToList();
                // Managers never send the salary; a missing key keeps the stored one.
                if (Has(b, "base_salary") && c.IsAdmin) e.BaseSalary = Get<decimal?>(b, "base_salary");
                long? Own(IEnumerable<(long Id, long OrgId)> rows, long? id) =>
                    id is null || rows.Contains((id.Value, c.Org.Id)) ? id : throw Bad("Unknown reference.");
            }

            // ---------- A: authentication ----------

            app.MapPost("/api/auth/login", (JsonObject b) => Open(() =>
            {
                var username = Text(b, "username");
                var fails = store.Failures.TryGetValue(username, out var f) ? f : store.Failures[username] = [];
                fails.RemoveAll(t => t < DateTimeOffset.UtcNow.AddMinutes(-15));
                if (fails.Count >= 5) throw new Fail(429, "too_many_attempts", "Too many failed attempts.");
                var user = store.Users.FirstOrDefault(u => string.Equals(u.Username, username, StringComparison.OrdinalIgnoreCase));
                if (user == null || !Store.Verify(Get<string>(b, "password") ?? "", user.PasswordHash))
                {
                    fails.Add(DateTimeOffset.UtcNow);
                    if (user != null) store.Audit(user.OrgId, "login_failed", user.Username);
                    throw new Fail(401, "unauthorized", "wrong username or password");
                }
                if (!user.IsActive) throw new Fail(403, "forbidden", "This account is disabled.");
                if (!store.Orgs.First(o => o.Id == user.OrgId).IsActiveNow) throw new Fail(403, "subscription_inactive", "The subscription has ended.");
                fails.Clear();
                store.Audit(user.OrgId, "login", user.Username);
                var s = NewSession(user, user.OrgId);
                return new { token = s.Token, user = UserInfo(s) };
            }));
            app.MapGet("/api/auth/me", (HttpContext h) => Api(h, Need.Any, c => UserInfo(c.S)));
            app.MapGet("/api/auth/presence", (HttpContext h) => Api(h, Need.Any, c => new
            {
                developer_active = store.Sessions.Any(s => s.Impersonating && s.OrgId == c.Org.Id && s.Expires > DateTimeOffset.UtcNow),
            }));
            // Sent without a token too, after the developer session lapsed: then there is nothing to end.
            app.MapPost("/api/auth/developer-leave", (HttpContext h) => Open(() =>
            {
                var token = Bearer(h);
                store.Sessions.RemoveAll(s => s.Token == token && s.Impersonating);
                return new { ok = true };
            }));
            app.MapPost("/api/auth/change-password", (HttpContext h, JsonObject b) => Api(h, Need.Any, c =>
            {
                CheckPassword(c.User, Get<string>(b, "old_password"));
                var next = Get<string>(b, "new_password") ?? "";
                if (next.Length < 8) throw Bad("The new password needs at least 8 characters.");
                c.User.PasswordHash = Store.Hash(next);
                store.TrustedDevices.RemoveAll(t => t.UserId == c.User.Id);
                Revoke(c.User.Id);
                store.Audit(c.Org.Id, "change_password", c.User.Username);
                return new { ok = true, token = NewSession(c.User, c.User.OrgId).Token };
            }));

            // ---------- B: users ----------

            JsonObject Account(User u)
            {
                var n = Node(u);
                n["full_name"] = store.Employees.FirstOrDefault(e => e.Id == u.EmployeeId)?.FullName;
                return n;
            }
            User OrgUser(Ctx c, long id) => store.Users.FirstOrDefault(u => u.Id == id && u.OrgId == c.Org.Id) ?? throw NotFound();

            app.MapGet("/api/auth/users", (HttpContext h) => Api(h, Need.Admin, c => Nodes(store.Users.Where(u => u.OrgId == c.Org.Id), Account)));
            app.MapPost("/api/auth/users", (HttpContext h, JsonObject b) => Api(h, Need.Admin, c =>
            {
                var username = Text(b, "username");
                var pw = Get<string>(b, "password") ?? "";
                var role = Text(b, "role");
                if (username.Length < 3 || pw.Length < 8 || role is not ("admin" or "manager" or "employee")) throw Bad("Username, password or role is not valid.");
                if (store.Users.Any(u => string.Equals(u.Username, username, StringComparison.OrdinalIgnoreCase)))
                    throw new Fail(409, "conflict", "This username is taken.");
                long? empId = role == "employee" ? Emp(c, Get<long?>(b, "employee_id") ?? throw Bad("Pick the employee.")).Id : null;
                var user = new User { Id = store.NextId(), OrgId = c.Org.Id, Username = username, Role = role, EmployeeId = empId, PasswordHash = Store.Hash(pw) };
                store.Users.Add(user);
                store.Audit(c.Org.Id, "create", c.User.Username);
                return Account(user);
            }));
            app.MapPut("/api/auth/users/{id:long}", (HttpContext h, long id, JsonObject b) => Api(h, Need.Admin, c =>
            {
                var user = OrgUser(c, id);
                if (Get<string>(b, "password") is { } pw)
                {
                    if (pw.Length < 8) throw Bad("The password needs at least 8 characters.");
                    user.PasswordHash = Store.Hash(pw);
                    Revoke(user.Id);
                    store.Audit(c.Org.Id, "password_reset", c.User.Username);
                }
                if (Has(b, "is_active"))
                {
                    var active = Get<bool>(b, "is_active");
                    if (!active && user.Id == c.User.Id) throw new Fail(403, "cannot_change_self", "You can't disable your own account.");
                    user.IsActive = active;
                    if (!active) Revoke(user.Id);
                }
                return Account(user);
            }));
            app.MapGet("/api/auth/users/{id:long}/trusted-devices", (HttpContext h, long id) => Api(h, Need.Admin, c =>
                store.TrustedDevices.Where(t => t.UserId == OrgUser(c, id).Id).ToList()));
            app.MapDelete("/api/auth/users/{id:long}/trusted-devices/{deviceId:long}", (HttpContext h, long id, long deviceId) => Api(h, Need.Admin, c =>
            {
                var user = OrgUser(c, id);
                if (store.TrustedDevices.RemoveAll(t => t.Id == deviceId && t.UserId == user.Id) == 0) throw NotFound();
                return new { ok = true };
            }));

            // ---------- C, D, E: employees and lookups ----------

            app.MapGet("/api/employees", (HttpContext h, string? q, string? status) => Api(h, Need.Any, c => Nodes(
                store.Employees.Where(e => e.OrgId == c.Org.Id && (status == null || e.Status == status)
                    && (string.IsNullOrWhiteSpace(q) || e.FullName.Contains(q.Trim(), StringComparison.CurrentCultureIgnoreCase)
                        || e.Code.Contains(q.Trim(), StringComparison.CurrentCultureIgnoreCase))),
                e => EmpJson(c, e))));
            app.MapGet("/api/employees/{id:long}", (HttpContext h, long id) => Api(h, Need.Any, c =>
            {
                var n = EmpJson(c, Emp(c, id));
                n["documents"] = Nodes(store.Documents.Where(d => d.EmployeeId == id), Node);
                return n;
            }));
            app.MapPost("/api/employees", (HttpContext h, JsonObject b) => Api(h, Need.Any, c =>
            {
                var e = new Employee { OrgId = c.Org.Id };
                ApplyEmployee(c, e, b);
                if (e.Status == "active") CheckLimit(c.Org, 1);
                e.Id = store.NextId();
                store.Employees.Add(e);
                store.Audit(c.Org.Id, "create", c.User.Username);
                return EmpJson(c, e);
            }));
            app.MapPut("/api/employees/{id:long}", (HttpContext h, long id, JsonObject b) => Api(h, Need.Any, c =>
            {
                var e = Emp(c, id);
                var before = e.Status;
                // Validated on a copy, so a refused change leaves the record as it was.
                var copy = JsonSerializer.Deserialize<Employee>(JsonSerializer.Serialize(e, Json), Json)!;
                copy.Id = e.Id;
                copy.OrgId = e.OrgId;
                ApplyEmployee(c, copy, b);
                if (before != "active" && copy.Status == "active") CheckLimit(c.Org, 1, e.Id);
                ApplyEmployee(c, e, b);
                store.Audit(c.Org.Id, "update", c.User.Username);
                return EmpJson(c, e);
            }));

            app.MapGet("/api/departments", (HttpContext h) => Api(h, Need.Any, c => store.Departments.Where(d => d.OrgId == c.Org.Id).ToList()));
            app.MapPost("/api/departments", (HttpContext h, JsonObject b) => Api(h, Need.Admin, c =>
            {
                var name = Text(b, "name");
                if (name.Length == 0) throw Bad("The name is required.");
                if (store.Departments.Any(d => d.OrgId == c.Org.Id && string.Equals(d.Name, name, StringComparison.CurrentCultureIgnoreCase)))
                    throw new Fail(409, "conflict", "This department exists.");
                var dept = new Department { Id = store.NextId(), OrgId = c.Org.Id, Name = name };
                store.Departments.Add(dept);
                return dept;
            }));

            app.MapGet("/api/branches", (HttpContext h) => Api(h, Need.Any, c => store.Branches.Where(x => x.OrgId == c.Org.Id).ToList()));
            Branch ApplyBranch(Branch br, JsonObject b)
            {
                br.Name = Text(b, "name");
                br.Latitude = Get<double?>(b, "latitude");
                br.Longitude = Get<double?>(b, "longitude");
                br.RadiusM = Get<int?>(b, "radius_m") ?? 150;
                if (br.Name.Length == 0 || br.Latitude is null != br.Longitude is null || br.Latitude is < -90 or > 90
                    || br.Longitude is < -180 or > 180 || br.RadiusM is < 20 or > 5000) throw Bad("The branch is not valid.");
                return br;
            }
            app.MapPost("/api/branches", (HttpContext h, JsonObject b) => Api(h, Need.Admin, c =>
            {
                var br = ApplyBranch(new Branch { Id = store.NextId(), OrgId = c.Org.Id }, b);
                store.Branches.Add(br);
                return br;
            }));
            app.MapPut("/api/branches/{id:long}", (HttpContext h, long id, JsonObject b) => Api(h, Need.Admin, c =>
                ApplyBranch(store.Branches.FirstOrDefault(x => x.Id == id && x.OrgId == c.Org.Id) ?? throw NotFound(), b)));

            app.MapGet("/api/shifts", (HttpContext h) => Api(h, Need.Any, c => store.Shifts.Where(s => s.OrgId == c.Org.Id).ToList()));
            app.MapPost("/api/shifts", (HttpContext h, JsonObject b) => Api(h, Need.Any, c =>
            {
                var shift = new Shift
                {
                    Id = store.NextId(), OrgId = c.Org.Id, Name = Text(b, "name"),
                    Start = HmTime(Text(b, "start")), End = HmTime(Text(b, "end")),
                    Grace = Get<int>(b, "grace"), BreakMinutes = Get<int>(b, "break_minutes"),
                };
                if (shift.Name.Length == 0 || shift.Grace < 0 || shift.BreakMinutes < 0) throw Bad("The shift is not valid.");
                store.Shifts.Add(shift);
                return shift;
            }));

            // ---------- F: kiosk devices ----------

            object NewDevice(long orgId, string name, long? branchId)
            {
                if (name.Length == 0) throw Bad("The name is required.");
                var key = Store.Secret(24);
                var device = new Device { Id = store.NextId(), OrgId = orgId, Name = name, BranchId = branchId, KeyHash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(key))) };
                store.Devices.Add(device);
                return new { id = device.Id, name = device.Name, device_key = key };
            }
            Device OrgDevice(Ctx c, long id) => store.Devices.FirstOrDefault(d => d.Id == id && d.OrgId == c.Org.Id) ?? throw NotFound();

            app.MapGet("/api/devices", (HttpContext h) => Api(h, Need.Developer, c => store.Devices.Where(d => d.OrgId == c.Org.Id).ToList()));
            app.MapPost("/api/devices", (HttpContext h, JsonObject b) => Api(h, Need.Admin, c =>
            {
                var branch = Get<long?>(b, "branch_id");
                if (branch != null && !store.Branches.Any(x => x.Id == branch && x.OrgId == c.Org.Id)) throw Bad("Unknown branch.");
                return NewDevice(c.Org.Id, Text(b, "name"), branch);
            }));
            app.MapPut("/api/devices/{id:long}", (HttpContext h, long id, JsonObject b) => Api(h, Need.Developer, c =>
            {
                var d = OrgDevice(c, id);
                if (Has(b, "is_active")) d.IsActive = Get<bool>(b, "is_active");
                return d;
            }));
            app.MapDelete("/api/devices/{id:long}", (HttpContext h, long id) => Api(h, Need.Developer, c =>
            {
                store.Devices.Remove(OrgDevice(c, id));
                return new { ok = true };
            }));

            // ---------- G: punches ----------

            JsonObject PunchJson(Punch p)
            {
                var n = Node(p);
                n["full_name"] = store.Employees.FirstOrDefault(e => e.Id == p.EmployeeId)?.FullName ?? "";
                n["local_time"] = p.Time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                return n;
            }
            app.MapGet("/api/attendance/events", (HttpContext h, string from, string to, long? employee_id) => Api(h, Need.Any, c =>
            {
                var (f, t) = (Store.ParseDate(from) ?? throw Bad("from is yyyy-MM-dd."), Store.ParseDate(to) ?? throw Bad("to is yyyy-MM-dd."));
                return Nodes(store.Punches.Where(p => p.OrgId == c.Org.Id && (employee_id == null || p.EmployeeId == employee_id)
                        && DateOnly.FromDateTime(p.Time) >= f && DateOnly.FromDateTime(p.Time) <= t)
                    .OrderByDescending(p => p.Time), PunchJson);
            }));
            app.MapPost("/api/attendance/events", (HttpContext h, JsonObject b) => Api(h, Need.Any, c =>
            {
                var e = Emp(c, Get<long>(b, "employee_id"));
                if (e.Status != "active") throw Bad("The employee is inactive.");
                var type = Text(b, "event_type");
                if (type is not ("in" or "out" or "break_start" or "break_end")) throw Bad("Unknown event type.");
                if (!DateTime.TryParseExact(Text(b, "local_time"), ["yyyy-MM-dd HH:mm", "yyyy-MM-dd HH:mm:ss"], CultureInfo.InvariantCulture, DateTimeStyles.None, out var time))
                    throw Bad("local_time is yyyy-MM-dd HH:mm.");
                if (time > DateTime.Now.AddMinutes(5)) throw Bad("The time is in the future.");
                store.Punches.Add(new Punch
                {
                    Id = store.NextId(), OrgId = c.Org.Id, EmployeeId = e.Id, EventType = type, Source = "manual",
                    Time = time, Note = Get<string>(b, "note"), EnteredBy = c.User.Username,
                });
                store.Audit(c.Org.Id, "manual_punch", c.User.Username);
                return new { ok = true };
            }));
            app.MapDelete("/api/attendance/events/{id:long}", (HttpContext h, long id) => Api(h, Need.Admin, c =>
            {
                if (store.Punches.RemoveAll(p => p.Id == id && p.OrgId == c.Org.Id) == 0) throw NotFound();
                store.Audit(c.Org.Id, "delete_punch", c.User.Username);
                return new { ok = true };
            }));

            // ---------- H: leaves ----------

            JsonObject LeaveJson(Leave l)
            {
                var n = Node(l);
                n["full_name"] = store.Employees.FirstOrDefault(e => e.Id == l.EmployeeId)?.FullName ?? "";
                return n;
            }
            app.MapGet("/api/attendance/leaves", (HttpContext h, string? status) => Api(h, Need.Any, c =>
                Nodes(store.Leaves.Where(l => l.OrgId == c.Org.Id && (string.IsNullOrEmpty(status) || l.Status == status))
                    .OrderByDescending(l => l.StartDate), LeaveJson)));
            app.MapPost("/api/attendance/leaves/{id:long}/decide", (HttpContext h, long id, JsonObject b) => Api(h, Need.Any, c =>
            {
                var leave = store.Leaves.FirstOrDefault(l => l.Id == id && l.OrgId == c.Org.Id) ?? throw NotFound();
                var status = Text(b, "status");
                if (status is not ("approved" or "rejected")) throw Bad("The decision is approved or rejected.");
                if (leave.Status != "pending") throw new Fail(409, "conflict", "This request is already decided.");
                leave.Status = status;
                return LeaveJson(leave);
            }));
            app.MapPost("/api/attendance/leaves", (HttpContext h, JsonObject b) => Api(h, Need.Any, c =>
            {
                var e = Emp(c, Get<long>(b, "employee_id"));
                var (start, end) = (Store.ParseDate(Get<string>(b, "start_date")), Store.ParseDate(Get<string>(b, "end_date")));
                var type = Text(b, "leave_type");
                if (start is null || end is null || end < start || type is not ("annual" or "sick" or "unpaid" or "other"))
                    throw Bad("The leave is not valid.");
                var leave = new Leave
                {
                    Id = store.NextId(), OrgId = c.Org.Id, EmployeeId = e.Id, LeaveType = type,
                    StartDate = Store.Date(start.Value), EndDate = Store.Date(end.Value), Reason = Get<string>(b, "reason"),
                    Status = Get<bool>(b, "approve") ? "approved" : "pending",
                };
                store.Leaves.Add(leave);
                return LeaveJson(leave);
            }));

            // ---------- I: reports ----------

            IEnumerable<Employee> Active(Ctx c) => store.Employees.Where(e => e.OrgId == c.Org.Id && e.Status == "active");
            app.MapGet("/api/attendance/reports/daily", (HttpContext h, string? date) => Api(h, Need.Any, c =>
            {
                var at = DateTime.Now;
                var day = date == null ? DateOnly.FromDateTime(at) : Store.ParseDate(date) ?? throw Bad("date is yyyy-MM-dd.");
                var rows = Active(c).Select(e => store.Day(e, day, at)).ToList();
                return new { date = Store.Date(day), totals = Store.Totals(rows), rows };
            }));
            app.MapGet("/api/attendance/reports/monthly", (HttpContext h, string month, long? employee_id) => Api(h, Need.Any, c =>
            {
                if (!DateOnly.TryParseExact(month + "-01", "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var first))
                    throw Bad("month is yyyy-MM.");
                var days = Enumerable.Range(0, DateTime.DaysInMonth(first.Year, first.Month)).Select(first.AddDays).ToList();
                var people = employee_id is { } id ? [Emp(c, id)] : Active(c).ToList();
                var at = DateTime.Now;
                return new
                {
                    month,
                    employees = people.Select(e =>
                    {
                        var rows = days.Select(d => store.Day(e, d, at)).ToList();
                        return new { code = e.Code, full_name = e.FullName, employee_id = e.Id, totals = Store.Totals(rows), days = rows };
                    }).ToList(),
                };
            }));
            app.MapGet("/api/attendance/reports/expiring-documents", (HttpContext h, int? days) => Api(h, Need.Any, c =>
            {
                var today = DateOnly.FromDateTime(DateTime.Now);
                return (from d in store.Documents
                        join e in Active(c) on d.EmployeeId equals e.Id
                        let end = Store.ParseDate(d.ExpiryDate)
                        where end != null && end.Value.DayNumber - today.DayNumber <= (days ?? 30)
                        let left = end.Value.DayNumber - today.DayNumber
                        orderby left
                        select new { employee_id = e.Id, full_name = e.FullName, title = d.Title, doc_type = d.DocType, expiry_date = d.ExpiryDate, days_left = left }).ToList();
            }));

            // ---------- J: documents ----------

            Document Doc(Ctx c, long id, long docId) =>
                store.Documents.FirstOrDefault(d => d.Id == docId && d.EmployeeId == Emp(c, id).Id) ?? throw NotFound();
            app.MapPost("/api/employees/{id:long}/documents", (HttpContext h, long id, JsonObject b) => Api(h, Need.Any, c =>
            {
                var doc = new Document
                {
                    Id = store.NextId(), OrgId = c.Org.Id, EmployeeId = Emp(c, id).Id, DocType = Text(b, "doc_type"), Title = Get<string>(b, "title"),
                    ExpiryDate = DateField(b, "expiry_date"),
                };
                if (doc.DocType.Length == 0) throw Bad("The document type is required.");
                store.Documents.Add(doc);
                return doc;
            }));
            app.MapDelete("/api/employees/{id:long}/documents/{docId:long}", (HttpContext h, long id, long docId) => Api(h, Need.Any, c =>
            {
                store.Documents.Remove(Doc(c, id, docId));
                return new { ok = true };
            }));
            app.MapPost("/api/employees/{id:long}/documents/{docId:long}/file", async (HttpContext h, long id, long docId) =>
            {
                const int Max = 10 * 1024 * 1024;
                using var body = new MemoryStream();
                await h.Request.Body.CopyToAsync(body);
                return Api(h, Need.Any, c =>
                {
                    var doc = Doc(c, id, docId);
                    if (body.Length > Max) throw new Fail(413, "file_too_large", "The file is larger than 10 MB.");
                    var mime = h.Request.Headers["X-File-Type"].ToString();
                    if (!FileTypes.Contains(mime)) throw new Fail(415, "bad_file_type", "Unsupported file.");
                    doc.Data = body.ToArray();
                    doc.Mime = mime;
                    doc.FileName = Uri.UnescapeDataString(h.Request.Headers["X-File-Name"].ToString());
                    return new { ok = true };
                });
            });
            app.MapGet("/api/employees/{id:long}/documents/{docId:long}/file", (HttpContext h, long id, long docId) => Api(h, Need.Any, c =>
            {
                var doc = Doc(c, id, docId);
                return doc.Data is { } data ? Results.File(data, doc.Mime, doc.FileName) : throw NotFound();
            }));

            // ---------- K: owner console ----------

            var restaurants = config["Restaurants"] is { Length: > 0 } list
                ? JsonSerializer.Deserialize<List<Restaurant>>(File.ReadAllText(list), new JsonSerializerOptions(Json) { ReadCommentHandling = JsonCommentHandling.Skip })
                : null;
            JsonObject OrgRow(Org o)
            {
                var n = Node(o);
                n["employees"] = ActiveEmployees(o.Id);
                n["users"] = store.Users.Count(u => u.OrgId == o.Id);
                n["last_login"] = store.Log.LastOrDefault(a => a.OrgId == o.Id && a.Action == "login")?.CreatedAt;
                n["is_active_now"] = o.IsActiveNow;
                n.Remove("days_left");
                n.Remove("is_owner");
                return n;
            }
            Org TargetOrg(long id) => store.Orgs.FirstOrDefault(o => o.Id == id) ?? throw NotFound();
            List<Restaurant> Restaurants() => restaurants ?? throw new Fail(503, "dortania_unavailable", "The restaurant app's database is not configured.");
            object RestaurantJson(Restaurant r)
            {
                var linked = store.Orgs.FirstOrDefault(o => o.DortaniaRestaurantId == r.RestaurantId);
                return new { restaurant_id = r.RestaurantId, name = r.Name, employees = r.Employees.Count, linked_org = linked == null ? null : new { id = linked.Id, name = linked.Name } };
            }
            void ApplyOrg(Org o, JsonObject b)
            {
                if (Has(b, "name")) o.Name = Text(b, "name");
                if (Has(b, "notes")) o.Notes = Get<string>(b, "notes");
                if (Has(b, "max_employees")) o.MaxEmployees = Get<int?>(b, "max_employees") is not { } m ? null : m > 0 ? m : throw Bad("The employee limit is above zero.");
                if (Has(b, "dortania_restaurant_id"))
                {
                    var rid = Get<string>(b, "dortania_restaurant_id");
                    if (rid != null && store.Orgs.Any(x => x.Id != o.Id && x.DortaniaRestaurantId == rid))
                        throw new Fail(409, "conflict", "This restaurant is linked to another client.");
                    o.DortaniaRestaurantId = rid;
                }
                if (Has(b, "subscription_ends") || Has(b, "status"))
                {
                    if (o.IsOwner) throw Bad("The owner's organization has no subscription.");
                    if (Has(b, "subscription_ends")) o.SubscriptionEnds = DateField(b, "subscription_ends");
                    if (Has(b, "status")) o.Status = Text(b, "status") is "suspended" ? "suspended" : "active";
                }
                if (o.Name.Length == 0) throw Bad("The name is required.");
            }

            app.MapGet("/api/owner/orgs", (HttpContext h) => Api(h, Need.Owner, c => Nodes(store.Orgs, OrgRow)));
            app.MapGet("/api/owner/dortania/restaurants", (HttpContext h) => Api(h, Need.Owner, c => Restaurants().Select(RestaurantJson).ToList()));
            app.MapPost("/api/owner/orgs", (HttpContext h, JsonObject b) => Api(h, Need.Owner, c =>
            {
                var username = Text(b, "admin_username");
                if (!Regex.IsMatch(username, @"^[A-Za-z0-9_.\-@]{3,64}$")) throw Bad("The admin username is not valid.");
                if (store.Users.Any(u => string.Equals(u.Username, username, StringComparison.OrdinalIgnoreCase)))
                    throw new Fail(409, "conflict", "This username is taken.");
                var org = new Org { Id = store.NextId() };
                ApplyOrg(org, b);
                var pw = Store.NewPassword();
                var admin = new User { Id = store.NextId(), OrgId = org.Id, Username = username, Role = "admin", PasswordHash = Store.Hash(pw) };
                org.AdminUserId = admin.Id;
                store.Orgs.Add(org);
                store.Users.Add(admin);
                store.Audit(org.Id, "org_create", null);
                return new { org = OrgRow(org), admin = new { username, password = pw } };
            }));
            app.MapPut("/api/owner/orgs/{id:long}", (HttpContext h, long id, JsonObject b) => Api(h, Need.Owner, c =>
            {
                var org = TargetOrg(id);
                var copy = JsonSerializer.Deserialize<Org>(JsonSerializer.Serialize(org, Json), Json)!;
                copy.Id = org.Id;
                ApplyOrg(copy, b);
                ApplyOrg(org, b);
                store.Audit(org.Id, "org_update", null);
                return OrgRow(org);
            }));
            app.MapPost("/api/owner/orgs/{id:long}/reset-password", (HttpContext h, long id, JsonObject b) => Api(h, Need.Owner, c =>
            {
                CheckPassword(c.User, Get<string>(b, "owner_password"));
                var admin = store.Users.FirstOrDefault(u => u.Id == TargetOrg(id).AdminUserId) ?? throw NotFound();
                var pw = SetNewPassword(admin);
                store.Audit(id, "password_reset", null);
                return new { username = admin.Username, password = pw };
            }));
            app.MapPost("/api/owner/orgs/{id:long}/support-code", (HttpContext h, long id, JsonObject b) => Api(h, Need.Owner, c =>
            {
                CheckPassword(c.User, Get<string>(b, "owner_password"));
                var code = new SupportCode(RandomNumberGenerator.GetInt32(0, 100_000_000).ToString("D8"), TargetOrg(id).Id, DateTimeOffset.UtcNow.AddMinutes(15));
                store.SupportCodes.Add(code);
                store.Audit(id, "support_code", null);
                return new { code = code.Code, expires_at = code.ExpiresAt };
            }));
            app.MapPost("/api/owner/orgs/{id:long}/devices", (HttpContext h, long id, JsonObject b) => Api(h, Need.Owner, c =>
                NewDevice(TargetOrg(id).Id, Text(b, "name"), null)));
            app.MapPost("/api/owner/orgs/{id:long}/enter", (HttpContext h, long id, JsonObject b) => Api(h, Need.Owner, c =>
            {
                CheckPassword(c.User, Get<string>(b, "owner_password"));
                var s = NewSession(c.User, TargetOrg(id).Id, impersonating: true);
                store.Audit(id, "developer_enter", null);
                return new { token = s.Token, user = UserInfo(s) };
            }));
            app.MapGet("/api/owner/orgs/{id:long}/activity", (HttpContext h, long id) => Api(h, Need.Owner, c =>
                store.Log.Where(a => a.OrgId == TargetOrg(id).Id).Reverse()
                    .Select(a => new { created_at = a.CreatedAt, action = a.Action, username = a.Username }).ToList()));

            // ---------- L: developer tools ----------

            app.MapGet("/api/dev/summary", (HttpContext h) => Api(h, Need.Developer, c =>
            {
                var staff = store.Employees.Where(e => e.OrgId == c.Org.Id).ToList();
                return new
                {
                    org = OrgInfo(c.Org), employees = staff.Count, faces = staff.Sum(e => e.FaceCount),
                    records = store.Punches.Count(p => p.OrgId == c.Org.Id), devices = store.Devices.Count(d => d.OrgId == c.Org.Id),
                    shifts = store.Shifts.Count(s => s.OrgId == c.Org.Id),
                };
            }));
            app.MapPost("/api/dev/wipe", (HttpContext h, JsonObject b) => Api(h, Need.Developer, c =>
            {
                var scope = Text(b, "scope");
                if (scope is not ("records" or "faces" or "employees" or "devices" or "all")) throw Bad("Unknown scope.");
                // Inside a client's org this is the developer's own password.
                CheckPassword(c.User, Get<string>(b, "owner_password"));
                if (Get<string>(b, "confirm") != c.Org.Name) throw new Fail(400, "confirm_mismatch", "Client name does not match.");
                var org = c.Org.Id;
                var staff = store.Employees.Where(e => e.OrgId == org).Select(e => e.Id).ToHashSet();
                try
                {
                    var dir = config["BackupDir"] is { Length: > 0 } d ? d : Path.Combine(Path.GetTempPath(), "attendance-backups");
                    Directory.CreateDirectory(dir);
                    File.WriteAllText(Path.Combine(dir, $"org{org}-{DateTime.UtcNow:yyyyMMddHHmmss}-{scope}.json"), JsonSerializer.Serialize(new
                    {
                        employees = store.Employees.Where(e => e.OrgId == org), punches = store.Punches.Where(p => p.OrgId == org),
                        leaves = store.Leaves.Where(l => l.OrgId == org), shifts = store.Shifts.Where(s => s.OrgId == org),
                        branches = store.Branches.Where(x => x.OrgId == org), devices = store.Devices.Where(x => x.OrgId == org),
                        departments = store.Departments.Where(x => x.OrgId == org), users = store.Users.Where(u => u.OrgId == org),
                    }, Json));
                }
                catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
                {
                    throw new Fail(500, "backup_failed", "Backup failed — nothing was deleted.");
                }
                if (scope is "records" or "employees" or "all")
                {
                    store.Punches.RemoveAll(p => p.OrgId == org);
                    store.Leaves.RemoveAll(l => l.OrgId == org);
                }
                if (scope is "faces" or "employees" or "all")
                    foreach (var e in store.Employees.Where(e => e.OrgId == org)) e.FaceCount = 0;
                if (scope is "employees" or "all")
                {
                    store.Documents.RemoveAll(d => staff.Contains(d.EmployeeId));
                    store.Users.RemoveAll(u => u.EmployeeId is { } id && staff.Contains(id));
                    store.Employees.RemoveAll(e => e.OrgId == org);
                }
                if (scope is "devices" or "all") store.Devices.RemoveAll(d => d.OrgId == org);
                if (scope == "all")
                {
                    store.Shifts.RemoveAll(s => s.OrgId == org);
                    store.Branches.RemoveAll(x => x.OrgId == org);
                    store.Departments.RemoveAll(x => x.OrgId == org);
                    var keep = store.Orgs.First(o => o.Id == org).AdminUserId;
                    store.Users.RemoveAll(u => u.OrgId == org && u.Id != keep && u.Id != c.User.Id);
                }
                return new { ok = true, scope };
            }));

            // ---------- M: import from the restaurant app ----------

            // A client sees only the restaurant it is linked to; the owner's organization sees all.
            IEnumerable<Restaurant> TenantRestaurants(Ctx c)
            {
                if (!c.Org.IsOwner && c.Org.DortaniaRestaurantId == null) throw new Fail(409, "not_linked", "This account isn't linked to a restaurant.");
                return Restaurants().Where(r => c.Org.IsOwner || r.RestaurantId == c.Org.DortaniaRestaurantId);
            }
            app.MapGet("/api/integrations/dortania/restaurants", (HttpContext h) => Api(h, Need.Admin, c =>
                TenantRestaurants(c).Select(RestaurantJson).ToList()));
            app.MapPost("/api/integrations/dortania/import", (HttpContext h, JsonObject b) => Api(h, Need.Admin, c =>
            {
                var id = Get<string>(b, "restaurant_id");
                var r = TenantRestaurants(c).FirstOrDefault(x => x.RestaurantId == id) ?? throw NotFound();
                var staff = store.Employees.Where(e => e.OrgId == c.Org.Id).ToList();
                var matches = r.Employees.Select(p => (p, e: staff.FirstOrDefault(e => e.DortaniaId == p.Id)
                    ?? staff.FirstOrDefault(e => e.DortaniaId == null && string.Equals(e.FullName, p.FullName, StringComparison.CurrentCultureIgnoreCase)))).ToList();
                int toCreate = matches.Count(m => m.e == null), toUpdate = matches.Count - toCreate;
                var dry = Get<bool>(b, "dry_run");
                if (!dry)
                {
                    CheckLimit(c.Org, toCreate);
                    foreach (var (p, e) in matches)
                    {
                        var target = e ?? new Employee { Id = store.NextId(), OrgId = c.Org.Id, Code = p.Id };
                        target.DortaniaId = p.Id;
                        target.FullName = p.FullName;
                        target.JobTitle = p.JobTitle;
                        if (e == null) store.Employees.Add(target);
                    }
                    store.Audit(c.Org.Id, "import", c.User.Username);
                }
                return new
                {
                    total = matches.Count, to_create = toCreate, to_update = toUpdate,
                    created = dry ? 0 : toCreate, updated = dry ? 0 : toUpdate,
                    preview = matches.Select(m => new { full_name = m.p.FullName, job_title = m.p.JobTitle, exists = m.e != null }).ToList(),
                };
            }));

            // ---------- N: support codes ----------

            app.MapPost("/api/support/session", (JsonObject b) => Open(() =>
            {
                var code = store.SupportCodes.FirstOrDefault(s => s.Code == Text(b, "code") && s.ExpiresAt > DateTimeOffset.UtcNow)
                           ?? throw new Fail(400, "invalid_code", "The support code is wrong, used or expired.");
                store.SupportCodes.Remove(code);
                var org = TargetOrg(code.OrgId);
                var session = NewSession(store.Users.First(u => u.Id == org.AdminUserId), org.Id, support: true);
                store.Audit(org.Id, "support_session", null);
                return new
                {
                    token = session.Token, org = new { id = org.Id, name = org.Name },
                    accounts = store.Users.Where(u => u.OrgId == org.Id && u.Role != "employee").Select(u => new { id = u.Id, username = u.Username, role = u.Role }).ToList(),
                };
            }));
            app.MapPost("/api/support/reset", (HttpContext h, JsonObject b) => Open(() =>
            {
                var token = Bearer(h);
                var s = store.Sessions.FirstOrDefault(x => x.Token == token && x.Support && x.Expires > DateTimeOffset.UtcNow)
                        ?? throw new Fail(401, "unauthorized", "The support session has expired.");
                var user = store.Users.FirstOrDefault(u => u.Id == Get<long>(b, "user_id") && u.OrgId == s.OrgId && u.Role != "employee") ?? throw NotFound();
                var pw = SetNewPassword(user);
                store.Audit(s.OrgId, "support_reset", null);
                return new { username = user.Username, password = pw };
            }));

            // ---------- updates ----------

            (JsonObject Info, string File)? Release()
            {
                var dir = config["Updates"];
                if (string.IsNullOrEmpty(dir) || !File.Exists(Path.Combine(dir, "release.json"))) return null;
                var info = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "release.json")))!.AsObject();
                var file = Path.GetFullPath(Path.Combine(dir, (string)info["file_name"]!));
                if (!File.Exists(file)) return null;
                info["sha256"] = Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(file)));
                return (info, file);
            }
            app.MapGet("/api/updates/latest", () => Release() is { } r ? Results.Json(r.Info, Json) : Err(404, "not_found", "No release is offered."));
            app.MapGet("/api/updates/file", () => Release() is { } r
                ? Results.File(r.File, "application/zip", Path.GetFileName(r.File))
                : Err(404, "not_found", "No release is offered."));
        }
    }
}
