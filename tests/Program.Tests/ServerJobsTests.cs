/*
 * Starts the real server in-process on a loopback port as a shared class fixture and drives it
 * through ApiClient, with the paths and bodies the admin pages send. The fixture also serves an
 * update release from a temp folder. Every test that needs a tenant creates a fresh organization
 * with a unique name through NewClient and signs in its generated admin, so tests sharing the one
 * server don't see each other's data. The flows covered are sign-in, password change, users,
 * employees, documents, punches and leave feeding the monthly report, owner entry, support codes,
 * staff import, data wipe and the updater.
 */
using System.IO.Compression;
using System.Text.Json;
using AttendanceAdmin.Models;
using AttendanceAdmin.Services;
using Server = AttendanceServer.Server;
using Microsoft.AspNetCore.Builder;

namespace Program.Tests;

/// <summary>The stand-in server on a loopback port, with the sample restaurants and an update release to offer.</summary>
public sealed class StandIn : IAsyncLifetime
{
    /// <summary>
    /// This password is passed to the server on its command line, so Owner() can sign in with it.
    /// </summary>
    public const string OwnerPassword = "owner-pass-1";
    /// <summary>
    /// Filled in only after start, with the address actually bound.
    /// </summary>
    public string Url { get; private set; } = "";
    /// <summary>
    /// Holds release.json and the setup zip that the server offers as an update.
    /// </summary>
    public readonly string Updates = Path.Combine(Path.GetTempPath(), $"updates-{Guid.NewGuid():N}");
    WebApplication? _app;

    /// <summary>
    /// Rewrites release.json; with $$ the single braces are literal JSON and only {{version}} is
    /// interpolated.
    /// </summary>
    public void Offer(string version) => File.WriteAllText(Path.Combine(Updates, "release.json"),
        $$"""{"version": "{{version}}", "file_name": "setup.zip", "mandatory": false, "notes_text": ""}""");

    public async Task InitializeAsync()
    {
        Directory.CreateDirectory(Updates);
        // The zip's single entry holds the text "setup", which the updater test reads back after
        // download.
        using (var zip = ZipFile.Open(Path.Combine(Updates, "setup.zip"), ZipArchiveMode.Create))
        using (var setup = new StreamWriter(zip.CreateEntry("CallaVel.exe").Open()))
            setup.Write("setup");
        Offer("9.9.9");
        // Port 0 lets the system pick a free port, the restaurant list comes from the test output
        // folder, and backups go to temp.
        _app = Server.Build(["--urls", "http://127.0.0.1:0", "--owner-password", OwnerPassword,
            "--restaurants", Path.Combine(AppContext.BaseDirectory, "restaurants.json"), "--updates", Updates, "--BackupDir=" + Path.GetTempPath()]);
        await _app.StartAsync();
        // After StartAsync, Urls holds the real address with the chosen port.
        Url = _app.Urls.First();
    }

    public async Task DisposeAsync()
    {
        // The server is stopped before its updates folder is deleted.
        await _app!.StopAsync();
        Directory.Delete(Updates, true);
    }
}

/// <summary>
/// The admin program's jobs as its pages call the server: the same ApiClient, paths and bodies.
/// </summary>
public sealed class ServerJobsTests(StandIn server) : IClassFixture<StandIn>, IDisposable
{
    /// <summary>
    /// Static because xUnit makes a new instance per test, and incremented with Interlocked so each
    /// org name stays unique.
    /// </summary>
    static int _orgs;

    public void Dispose() => Loc.Instance.Set("en");

    /// <summary>
    /// Each sign-in gets its own ApiClient, so sessions are independent of each other.
    /// </summary>
    async Task<ApiClient> SignIn(string username, string password)
    {
        var api = new ApiClient();
        await api.LoginAsync(server.Url, username, password);
        return api;
    }

    Task<ApiClient> Owner() => SignIn("owner", StandIn.OwnerPassword);

    /// <summary>A new client organization, as ClientDialog adds it, and its admin signed in.</summary>
    async Task<(ApiClient Api, OrgCreated Created)> NewClient(int? maxEmployees = null, string? restaurant = null)
    {
        // Puts the client in English, since the tests compare English messages.
        Loc.Instance.Set("en");
        // For example, "Cafe 3" gets the admin username "Cafe.3.admin".
        var name = $"Cafe {Interlocked.Increment(ref _orgs)}";
        var body = new Dictionary<string, object?>
        {
            ["name"] = name, ["notes"] = "", ["subscription_ends"] = Ui.Date(DateTime.Today.AddMonths(1)),
            ["admin_username"] = name.Replace(' ', '.') + ".admin",
        };
        if (maxEmployees != null) body["max_employees"] = maxEmployees;
        if (restaurant != null) body["dortania_restaurant_id"] = restaurant;
        // The owner creates the org, and the reply carries the generated admin credentials used to
        // sign in.
        var created = await (await Owner()).PostAsync<OrgCreated>("/owner/orgs", body);
        return (await SignIn(created.Admin.Username, created.Admin.Password), created);
    }

    /// <summary>
    /// A full employee body; base_salary is a decimal, so 1500.5 round-trips exactly.
    /// </summary>
    static Dictionary<string, object?> EmployeeBody(string code, string name, long? shiftId) => new()
    {
        ["code"] = code, ["full_name"] = name, ["phone"] = "", ["email"] = null, ["job_title"] = "Cook", ["notes"] = "",
        ["kiosk_only"] = false, ["status"] = "active", ["department_id"] = null, ["branch_id"] = null,
        ["default_shift_id"] = shiftId, ["hire_date"] = "2025-01-15", ["weekly_off"] = Array.Empty<int>(), ["base_salary"] = 1500.5m,
    };

    [Fact]
    public async Task SignInResumeAndWrongPassword()
    {
        Loc.Instance.Set("en");
        var owner = await Owner();
        // The owner account is an admin and belongs to the owner organization.
        Assert.True(owner.IsAdmin);
        Assert.True(owner.User!.Org!.IsOwner);

        var resumed = new ApiClient();
        // Resuming with a live token restores the user, while an unknown token returns false and
        // clears the token.
        Assert.True(await resumed.ResumeAsync(server.Url, owner.Token!));
        Assert.Equal("owner", resumed.User!.Username);
        Assert.False(await resumed.ResumeAsync(server.Url, "revoked"));
        Assert.Null(resumed.Token);

        var failed = new ApiClient();
        var expired = false;
        failed.SessionExpired += () => expired = true;
        // A wrong password gives 401 without raising SessionExpired, since there was no session to
        // expire, and the user stays null.
        var error = await Assert.ThrowsAsync<ApiException>(() => failed.LoginAsync(server.Url, "owner", "wrong-password"));
        Assert.Equal((401, "Wrong username or password."), (error.Status, error.Message.Split('\n')[0]));
        Assert.False(expired);
        Assert.Null(failed.User);
        // Login to a plain http address that isn't loopback fails with the code "insecure".
        Assert.Equal("insecure", (await Assert.ThrowsAsync<ApiException>(() => failed.LoginAsync("http://192.0.2.1", "owner", "x"))).Code);
    }

    [Fact]
    public async Task ChangingThePasswordSignsOutTheOtherSessions()
    {
        var (api, created) = await NewClient();
        var other = await SignIn(created.Admin.Username, created.Admin.Password);
        var expired = false;
        other.SessionExpired += () => expired = true;

        // A wrong old password fails with its own code, and the client stays signed in rather than
        // treating it as expiry.
        var wrong = await Assert.ThrowsAsync<ApiException>(() => api.PostAsync<TokenResult>("/auth/change-password",
            new Dictionary<string, object?> { ["old_password"] = "nope", ["new_password"] = "long-enough-1" }));
        Assert.Equal("wrong_password", wrong.Code);
        Assert.NotNull(api.User);

        var result = await api.PostAsync<TokenResult>("/auth/change-password",
            new Dictionary<string, object?> { ["old_password"] = created.Admin.Password, ["new_password"] = "long-enough-1" });
        // The change returns a new token, and the client must switch to it because the server
        // signs out the other sessions.
        api.UpdateToken(result.Token!);
        Assert.Equal(created.Org.Name, (await api.GetAsync<UserInfo>("/auth/me")).Org!.Name);

        // The other session's old token now gets 401, which raises SessionExpired and clears its
        // user.
        Assert.Equal(401, (await Assert.ThrowsAsync<ApiException>(() => other.GetAsync<UserInfo>("/auth/me"))).Status);
        Assert.True(expired);
        Assert.Null(other.User);
    }

    [Fact]
    public async Task AdminAddsAndListsUsers()
    {
        var (api, created) = await NewClient();
        await api.PostAsync<UserAccount>("/auth/users", new Dictionary<string, object?>
            { ["username"] = created.Org.Name.Replace(' ', '.') + ".sara", ["password"] = "password-1", ["role"] = "manager", ["employee_id"] = null });
        var users = await api.GetAsync<List<UserAccount>>("/auth/users");
        // The listed roles are the admin made with the org plus the new manager.
        Assert.Equal(["admin", "manager"], users.Select(u => u.Role).Order());
    }

    [Fact]
    public async Task EmployeesAreAddedSearchedEditedAndCapped()
    {
        // A cap of one employee, so the second add below is refused.
        var (api, _) = await NewClient(maxEmployees: 1);
        // ShiftsView posts an anonymous object, so breakMinutes goes out as break_minutes.
        var breakMinutes = 30;
        await api.PostAsync<Shift>("/shifts", new { name = "Morning", start = "09:00", end = "17:00", grace = 10, breakMinutes });
        var shift = Assert.Single(await api.GetAsync<List<Shift>>("/shifts"));
        // The label joins the name and the times with an en dash.
        Assert.Equal(("Morning (09:00–17:00)", 30), (shift.Label, shift.BreakMinutes));

        var created = await api.PostAsync<Employee>("/employees", EmployeeBody("E1", "Sara Ali", shift.Id));
        // The search "sara a" matches "Sara Ali", and the shift and decimal salary come back
        // unchanged.
        var found = Assert.Single(await api.GetAsync<List<Employee>>("/employees?q=" + Uri.EscapeDataString("sara a")));
        Assert.Equal((created.Id, shift.Id, 1500.5m), (found.Id, found.DefaultShiftId, found.BaseSalary));

        // The second employee exceeds the cap and fails with employee_limit and its English
        // message.
        var limit = await Assert.ThrowsAsync<ApiException>(() => api.PostAsync<Employee>("/employees", EmployeeBody("E2", "Omar", null)));
        Assert.Equal(("employee_limit", "You've reached the employee limit of your subscription."), (limit.Code, limit.Message));

        var edit = EmployeeBody("E1", "Sara Ali", shift.Id);
        edit["status"] = "inactive";
        await api.PutAsync<Employee>($"/employees/{created.Id}", edit);
        // Once the employee is inactive, the active filter returns nothing.
        Assert.Empty(await api.GetAsync<List<Employee>>("/employees?status=active"));
    }

    [Fact]
    public async Task ADocumentFileIsUploadedAndFetchedBackWithItsName()
    {
        var (api, _) = await NewClient();
        var emp = await api.PostAsync<Employee>("/employees", EmployeeBody("E1", "Sara Ali", null));
        // EmployeeDialog adds the document, then its file, and opens it under the name it was sent with.
        // EmployeeDocument carries a WPF Visibility, which can't load here, so its id is read from the JSON.
        var doc = (await api.PostAsync<JsonElement>($"/employees/{emp.Id}/documents", new Dictionary<string, object?>
            { ["doc_type"] = "passport", ["title"] = null, ["expiry_date"] = Ui.Date(DateTime.Today.AddYears(1)) })).GetProperty("id").GetInt64();
        byte[] pdf = [0x25, 0x50, 0x44, 0x46, 1, 2, 3];
        // The name holds non-ASCII letters and a semicolon, and the round trip must keep it
        // intact.
        await api.PostBytesAsync<OkResult>($"/employees/{emp.Id}/documents/{doc}/file", pdf, "جواز سفر; 1.pdf", "application/pdf");

        var (data, name) = await api.GetBytesAsync($"/employees/{emp.Id}/documents/{doc}/file", "document");
        Assert.Equal(pdf, data);
        Assert.Equal("جواز سفر; 1.pdf", name);
    }

    [Fact]
    public async Task PunchesAndLeavesMakeTheMonthlyReport()
    {
        var (api, _) = await NewClient();
        await api.PostAsync<Shift>("/shifts", new { name = "Day", start = "09:00", end = "17:00", grace = 10, breakMinutes = 30 });
        var shift = (await api.GetAsync<List<Shift>>("/shifts"))[0];
        var emp = await api.PostAsync<Employee>("/employees", EmployeeBody("E1", "Sara Ali", shift.Id));
        // The first day of last month, so the whole reported month is in the past and Days[0] is
        // this date.
        var day = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-1);

        // PunchDialog's manual entries, then the punch log as PunchesView asks for it.
        foreach (var (type, time) in new[] { ("in", "09:25"), ("out", "17:30") })
            await api.PostAsync<OkResult>("/attendance/events", new Dictionary<string, object?>
                { ["employee_id"] = emp.Id, ["event_type"] = type, ["local_time"] = $"{Ui.Date(day)} {time}", ["note"] = "forgot" });
        var punches = await api.GetAsync<List<PunchEvent>>($"/attendance/events?from={Ui.Date(day)}&to={Ui.Date(day)}&employee_id={emp.Id}");
        // The log lists the newest event first, so the clock-out comes before the clock-in.
        Assert.Equal(["out", "in"], punches.Select(p => p.EventType));
        Assert.All(punches, p => Assert.Equal("manual", p.Source));

        // LeavesView's manual leave is approved at once.
        var leave = await api.PostAsync<LeaveRequest>("/attendance/leaves", new
        {
            employee_id = emp.Id, leave_type = "sick", start_date = Ui.Date(day.AddDays(1)), end_date = Ui.Date(day.AddDays(1)),
            reason = (string?)null, approve = true,
        });
        Assert.Contains(await api.GetAsync<List<LeaveRequest>>("/attendance/leaves?status=approved"), l => l.Id == leave.Id);

        var report = await api.GetAsync<MonthlyReport>($"/attendance/reports/monthly?month={Ui.Month(day)}");
        var row = Assert.Single(report.Employees);
        Assert.Equal(DateTime.DaysInMonth(day.Year, day.Month), row.Days.Count);
        // 09:25 is past 09:00 plus 10 minutes of grace, yet the day still counts as present with
        // both times shown.
        Assert.Equal(("present", "09:25", "17:30"), (row.Days[0].Status, row.Days[0].FirstInText, row.Days[0].LastOutText));
        Assert.Equal(("leave", "sick"), (row.Days[1].Status, row.Days[1].LeaveType));
        // One present day and one leave day; the report has a row for every day of the month.
        Assert.Equal((1, 1), (row.Present, row.Leave));
        // The CSV row starts with the code, the name and the present count.
        Assert.Contains("E1,Sara Ali,1,", report.ToCsv());
    }

    [Fact]
    public async Task OwnerEntersAClientAndLeaves()
    {
        var (tenant, created) = await NewClient();
        var owner = await Owner();
        // Keeps the owner's token and user so the client can switch back after leaving.
        var ownerSession = (owner.Token!, owner.User!);

        // A wrong owner password refuses entry, and the owner stays signed in.
        var wrong = await Assert.ThrowsAsync<ApiException>(() => owner.PostAsync<LoginResult>($"/owner/orgs/{created.Org.Id}/enter",
            new Dictionary<string, object?> { ["owner_password"] = "nope" }));
        Assert.Equal(("wrong_password", "The current password is incorrect."), (wrong.Code, wrong.Message));
        Assert.NotNull(owner.User);

        var entered = await owner.PostAsync<LoginResult>($"/owner/orgs/{created.Org.Id}/enter",
            new Dictionary<string, object?> { ["owner_password"] = StandIn.OwnerPassword });
        // The client now acts as an impersonating admin of the tenant org, and the tenant's
        // presence check shows the developer there.
        owner.SwitchSession(entered.Token, entered.User);
        var me = await owner.GetAsync<UserInfo>("/auth/me");
        Assert.Equal((true, "admin", created.Org.Name), (me.Impersonating, me.Role, me.Org!.Name));
        Assert.True((await tenant.GetAsync<PresenceInfo>("/auth/presence")).DeveloperActive);

        // Leaving clears that presence, and then the saved owner session is restored.
        await owner.PostAsync<TokenResult>("/auth/developer-leave", new Dictionary<string, object>());
        Assert.False((await tenant.GetAsync<PresenceInfo>("/auth/presence")).DeveloperActive);
        owner.SwitchSession(ownerSession.Item1, ownerSession.Item2);
        var orgs = await owner.GetAsync<List<OrgRow>>("/owner/orgs");
        Assert.Contains(orgs, o => o.Id == created.Org.Id && o.IsActiveNow);
        // The org's activity log records the entry.
        Assert.Contains(await owner.GetAsync<List<ActivityRow>>($"/owner/orgs/{created.Org.Id}/activity"), a => a.Action == "developer_enter");
    }

    [Fact]
    public async Task SupportCodeLetsTheClientResetAPasswordOnce()
    {
        var (_, created) = await NewClient();
        // The owner issues a one-time support code after confirming with the owner password.
        var code = await (await Owner()).PostAsync<SupportCodeResult>($"/owner/orgs/{created.Org.Id}/support-code",
            new Dictionary<string, object?> { ["owner_password"] = StandIn.OwnerPassword });

        // SupportDialog's own client, with no one signed in.
        var support = new ApiClient();
        // Sets the server address without signing in.
        support.UseServer(server.Url);
        var session = await support.PostAsync<SupportSession>("/support/session", new Dictionary<string, object?> { ["code"] = code.Code });
        Assert.Equal(created.Org.Name, session.Org.Name);
        // The session token obtained from the code is what authorizes the reset.
        support.UpdateToken(session.Token);
        var reset = await support.PostAsync<NewPasswordResult>("/support/reset",
            new Dictionary<string, object?> { ["user_id"] = Assert.Single(session.Accounts).Id });

        // The new org has only its admin account, and the reset password signs that admin in.
        Assert.Equal(created.Admin.Username, (await SignIn(reset.Username, reset.Password)).User!.Username);
    }

    [Fact]
    public async Task ImportPreviewsThenAddsTheRestaurantsStaff()
    {
        // The org is linked to restaurant R-101, and the list returns only that restaurant.
        var (api, _) = await NewClient(restaurant: "R-101");
        var restaurant = Assert.Single(await api.GetAsync<List<DortaniaRestaurant>>("/integrations/dortania/restaurants"));
        var body = new Dictionary<string, object?> { ["restaurant_id"] = restaurant.RestaurantId, ["dry_run"] = true };
        // A dry run previews two new staff and creates no employees.
        var preview = await api.PostAsync<ImportPreview>("/integrations/dortania/import", body);
        Assert.Equal((2, 2, 0), (preview.Total, preview.ToCreate, preview.ToUpdate));
        Assert.Empty(await api.GetAsync<List<Employee>>("/employees"));

        // Without dry_run the import is real and creates both staff; another dry run then shows
        // every row as existing.
        body.Remove("dry_run");
        Assert.Equal(2, (await api.PostAsync<ImportPreview>("/integrations/dortania/import", body)).Created);
        body["dry_run"] = true;
        Assert.All((await api.PostAsync<ImportPreview>("/integrations/dortania/import", body)).Preview, r => Assert.True(r.Exists));
    }

    [Fact]
    public async Task DeveloperWipesAClientsData()
    {
        var (tenant, created) = await NewClient();
        await tenant.PostAsync<Shift>("/shifts", new { name = "Day", start = "09:00", end = "17:00", grace = 0, breakMinutes = 0 });
        var owner = await Owner();
        var entered = await owner.PostAsync<LoginResult>($"/owner/orgs/{created.Org.Id}/enter",
            new Dictionary<string, object?> { ["owner_password"] = StandIn.OwnerPassword });
        owner.SwitchSession(entered.Token, entered.User);

        // Through the entered session, the summary shows the one shift the tenant added.
        Assert.Equal(1, (await owner.GetAsync<DevSummaryInfo>("/dev/summary")).Shifts);

        // The wipe needs a scope, the owner password and the org name as confirmation, and
        // afterwards the shift count is 0.
        await owner.PostAsync<WipeResult>("/dev/wipe", new Dictionary<string, object?>
            { ["scope"] = "all", ["owner_password"] = StandIn.OwnerPassword, ["confirm"] = created.Org.Name });
        Assert.Equal(0, (await owner.GetAsync<DevSummaryInfo>("/dev/summary")).Shifts);
    }

    [Fact]
    public async Task UpdaterOffersDownloadsAndChecksTheRelease()
    {
        Loc.Instance.Set("en");
        var info = await Updater.CheckAsync(server.Url);
        Assert.Equal("9.9.9", info!.Version);
        var percent = new List<double>();
        // The download unpacks the setup exe from the zip, and the progress values end at 100.
        var setup = await Updater.DownloadAsync(server.Url, info, new SyncProgress(percent.Add), CancellationToken.None);
        Assert.Equal(("CallaVel.exe", "setup"), (Path.GetFileName(setup), File.ReadAllText(setup)));
        Assert.Equal(100, percent[^1]);

        // A hash that doesn't match makes the download throw with the localized bad-file text.
        info.Sha256 = "00";
        var bad = await Assert.ThrowsAsync<InvalidOperationException>(() => Updater.DownloadAsync(server.Url, info, new SyncProgress(_ => { }), CancellationToken.None));
        Assert.Equal(Loc.T("update_bad_file"), bad.Message);
        // An unreachable server gives null rather than an exception.
        Assert.Null(await Updater.CheckAsync("http://127.0.0.1:9"));

        // Offering the running version gives no update, and 9.9.9 is restored afterwards because
        // the fixture is shared.
        server.Offer(Updater.Current.ToString());
        Assert.Null(await Updater.CheckAsync(server.Url));
        server.Offer("9.9.9");
    }

    /// <summary>Reports on the calling thread, so the values are all there when the call returns.</summary>
    sealed class SyncProgress(Action<double> report) : IProgress<double>
    {
        /// <summary>
        /// Calls the callback directly, whereas Progress&lt;T&gt; posts it to a captured context or
        /// the thread pool.
        /// </summary>
        public void Report(double value) => report(value);
    }
}
