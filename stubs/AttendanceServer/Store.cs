// Stand-in for the attendance backend (stubs/AttendanceServer): the records it keeps, in memory
// for the life of the process, and the attendance rules the reports are built by.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Serialization;

namespace AttendanceServer;

/// <summary>An error the client translates by its code.</summary>
public class Fail(int status, string code, string message) : Exception(message)
{
    public int Status { get; } = status;
    public string Code { get; } = code;
}

public class Org
{
    public long Id { get; set; }
    public string Name { get; set; } = "";
    public string Status { get; set; } = "active";
    public string? SubscriptionEnds { get; set; }
    public string? DortaniaRestaurantId { get; set; }
    public int? MaxEmployees { get; set; }
    public string? Notes { get; set; }
    [JsonIgnore] public long AdminUserId { get; set; }

    public bool IsOwner => Id == 1;
    public int? DaysLeft => Store.ParseDate(SubscriptionEnds) is { } end ? end.DayNumber - Store.Today.DayNumber : null;
    public bool IsActiveNow => IsOwner || Status == "active" && (DaysLeft is null or >= 0);
}

public class User
{
    public long Id { get; set; }
    public long OrgId { get; set; }
    public string Username { get; set; } = "";
    public string Role { get; set; } = "";
    public long? EmployeeId { get; set; }
    public bool IsActive { get; set; } = true;
    [JsonIgnore] public string PasswordHash { get; set; } = "";
}

/// <summary>A Bearer token: a sign-in, a developer inside a client's org, or a support code's.</summary>
public class Session
{
    public string Token { get; } = Store.Secret(32);
    public long UserId { get; init; }
    public long OrgId { get; init; }
    public bool Impersonating { get; init; }
    public bool Support { get; init; }
    public DateTimeOffset Expires { get; init; }
}

public class Employee
{
    public long Id { get; set; }
    [JsonIgnore] public long OrgId { get; set; }
    [JsonIgnore] public string? DortaniaId { get; set; }
    public string Code { get; set; } = "";
    public string FullName { get; set; } = "";
    public string? Phone { get; set; }
    public string? Email { get; set; }
    public string? JobTitle { get; set; }
    public string? Notes { get; set; }
    public bool KioskOnly { get; set; }
    public decimal? BaseSalary { get; set; }
    public string Status { get; set; } = "active";
    public long? DepartmentId { get; set; }
    public long? BranchId { get; set; }
    public long? DefaultShiftId { get; set; }
    public string? HireDate { get; set; }
    public List<int> WeeklyOff { get; set; } = [];
    public int FaceCount { get; set; }
}

public class Department
{
    public long Id { get; set; }
    [JsonIgnore] public long OrgId { get; set; }
    public string Name { get; set; } = "";
}

public class Branch
{
    public long Id { get; set; }
    [JsonIgnore] public long OrgId { get; set; }
    public string Name { get; set; } = "";
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
    public int RadiusM { get; set; } = 150;
}

public class Shift
{
    public long Id { get; set; }
    [JsonIgnore] public long OrgId { get; set; }
    public string Name { get; set; } = "";
    public string Start { get; set; } = "";
    public string End { get; set; } = "";
    public int Grace { get; set; }
    public int BreakMinutes { get; set; }
    public string Label => $"{Name} ({Start}–{End})";
}

public class Device
{
    public long Id { get; set; }
    [JsonIgnore] public long OrgId { get; set; }
    public string Name { get; set; } = "";
    public long? BranchId { get; set; }
    public bool IsActive { get; set; } = true;
    public DateTimeOffset? LastSeenAt { get; set; }
    [JsonIgnore] public string KeyHash { get; set; } = "";
}

public class Punch
{
    public long Id { get; set; }
    [JsonIgnore] public long OrgId { get; set; }
    public long EmployeeId { get; set; }
    public string EventType { get; set; } = "";
    public string Source { get; set; } = "";
    [JsonIgnore] public DateTime Time { get; set; }
    public string? DeviceName { get; set; }
    public string? Ip { get; set; }
    public double? MatchScore { get; set; }
    public string? Note { get; set; }
    [JsonIgnore] public string? EnteredBy { get; set; }
}

public class Leave
{
    public long Id { get; set; }
    [JsonIgnore] public long OrgId { get; set; }
    public long EmployeeId { get; set; }
    public string LeaveType { get; set; } = "";
    public string StartDate { get; set; } = "";
    public string EndDate { get; set; } = "";
    public string Status { get; set; } = "pending";
    public string? Reason { get; set; }
}

public class Document
{
    public long Id { get; set; }
    [JsonIgnore] public long OrgId { get; set; }
    [JsonIgnore] public long EmployeeId { get; set; }
    public string? Title { get; set; }
    public string DocType { get; set; } = "";
    public string? ExpiryDate { get; set; }
    public string? FileName { get; set; }
    [JsonIgnore] public string Mime { get; set; } = "";
    [JsonIgnore] public byte[]? Data { get; set; }
    public bool HasFile => Data != null;
}

public class TrustedDevice
{
    public long Id { get; set; }
    [JsonIgnore] public long UserId { get; set; }
    public string Name { get; set; } = "";
    public DateTimeOffset? CreatedAt { get; set; }
    public DateTimeOffset? LastUsedAt { get; set; }
}

public record Activity(long OrgId, DateTimeOffset CreatedAt, string Action, string? Username);
public record SupportCode(string Code, long OrgId, DateTimeOffset ExpiresAt);

/// <summary>One employee's day, as the reports send it.</summary>
public class DayRow
{
    public string Code { get; set; } = "";
    public string FullName { get; set; } = "";
    public long EmployeeId { get; set; }
    public string Date { get; set; } = "";
    public string? ShiftName { get; set; }
    public string? PlannedShiftName { get; set; }
    public bool Swapped { get; set; }
    public string Status { get; set; } = "";
    public string? LeaveType { get; set; }
    public string? FirstIn { get; set; }
    public string? LastOut { get; set; }
    public bool MissingOut { get; set; }
    public int WorkedMinutes { get; set; }
    public int LateMinutes { get; set; }
    public int EarlyLeaveMinutes { get; set; }
    public int OvertimeMinutes { get; set; }
    public int BreakMinutes { get; set; }
    public int ShortMinutes { get; set; }
    public int RequiredMinutes { get; set; }
}

public class Store
{
    public static DateOnly Today => DateOnly.FromDateTime(DateTime.Now);

    public List<Org> Orgs { get; } = [];
    public List<User> Users { get; } = [];
    public List<Session> Sessions { get; } = [];
    public List<Employee> Employees { get; } = [];
    public List<Department> Departments { get; } = [];
    public List<Branch> Branches { get; } = [];
    public List<Shift> Shifts { get; } = [];
    public List<Device> Devices { get; } = [];
    public List<Punch> Punches { get; } = [];
    public List<Leave> Leaves { get; } = [];
    public List<Document> Documents { get; } = [];
    public List<TrustedDevice> TrustedDevices { get; } = [];
    public List<Activity> Log { get; } = [];
    public List<SupportCode> SupportCodes { get; } = [];
    /// <summary>Failed sign-ins per username, for the 15-minute lockout.</summary>
    public Dictionary<string, List<DateTimeOffset>> Failures { get; } = new(StringComparer.OrdinalIgnoreCase);
    private long _id;

    public long NextId() => ++_id;

    public static string Secret(int bytes) => Convert.ToBase64String(RandomNumberGenerator.GetBytes(bytes))
        .Replace('+', '-').Replace('/', '_').TrimEnd('=');

    /// <summary>A generated password: letters and digits.</summary>
    public static string NewPassword() => "Dt-" + Secret(9)[..10];

    public static string Hash(string password, string? salt = null)
    {
        salt ??= Secret(12);
        var key = Rfc2898DeriveBytes.Pbkdf2(password, Encoding.UTF8.GetBytes(salt), 50_000, HashAlgorithmName.SHA256, 32);
        return salt + ":" + Convert.ToHexString(key);
    }

    public static bool Verify(string password, string hash) =>
        CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(Hash(password, hash.Split(':')[0])), Encoding.UTF8.GetBytes(hash));

    public static DateOnly? ParseDate(string? text) =>
        DateOnly.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;

    public static string Date(DateOnly d) => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

    public void Audit(long orgId, string action, string? username) => Log.Add(new Activity(orgId, DateTimeOffset.UtcNow, action, username));

    // ---------- attendance ----------

    static int Minutes(string hhmm) => TimeOnly.ParseExact(hhmm, "HH:mm", CultureInfo.InvariantCulture) is var t ? t.Hour * 60 + t.Minute : 0;

    /// <summary>
    /// The punches that belong to an employee's day. Under a night shift (end before start),
    /// punches up to the shift's end on the next morning still belong to the day before.
    /// </summary>
    List<Punch> DayPunches(Employee e, Shift? shift, DateOnly day)
    {
        var night = shift != null && Minutes(shift.End) < Minutes(shift.Start);
        int endMin = night ? Minutes(shift!.End) : -1;
        return Punches.Where(p => p.EmployeeId == e.Id).Where(p =>
        {
            var d = DateOnly.FromDateTime(p.Time);
            var m = p.Time.Hour * 60 + p.Time.Minute;
            if (night && d == day.AddDays(1) && m <= endMin) return true;
            return d == day && !(night && m <= endMin);
        }).OrderBy(p => p.Time).ToList();
    }

    public DayRow Day(Employee e, DateOnly day, DateTime now)
    {
        var shift = Shifts.FirstOrDefault(s => s.Id == e.DefaultShiftId);
        var row = new DayRow { Code = e.Code, FullName = e.FullName, EmployeeId = e.Id, Date = Date(day), ShiftName = shift?.Name };
        var date = row.Date;
        var leave = Leaves.FirstOrDefault(l => l.EmployeeId == e.Id && l.Status == "approved"
            && string.CompareOrdinal(l.StartDate, date) <= 0 && string.CompareOrdinal(l.EndDate, date) >= 0);
        var punches = DayPunches(e, shift, day);
        var today = DateOnly.FromDateTime(now);
        var nowMin = now.Hour * 60 + now.Minute;

        if (leave != null) { row.Status = "leave"; row.LeaveType = leave.LeaveType; return row; }
        if (punches.Count == 0)
        {
            var weekday = (int)day.DayOfWeek;
            row.Status = e.WeeklyOff.Contains(weekday) || shift == null ? "off"
                : day > today || day == today && nowMin <= Minutes(shift.Start) + shift.Grace ? "upcoming"
                : day == today ? "not_arrived"
                : "absent";
            return row;
        }

        row.Status = "present";
        // Minutes from the day's midnight, so a night shift's morning punches count past 24 h.
        int At(Punch p) => (DateOnly.FromDateTime(p.Time).DayNumber - day.DayNumber) * 1440 + p.Time.Hour * 60 + p.Time.Minute;
        var first = punches.FirstOrDefault(p => p.EventType == "in") ?? punches[0];
        var lastOut = punches.LastOrDefault(p => p.EventType == "out" && At(p) >= At(first));
        var lastIn = punches.Last(p => p.EventType == "in" || p == first);
        row.FirstIn = first.Time.ToString("HH:mm", CultureInfo.InvariantCulture);

        int? breakStart = null;
        foreach (var p in punches)
        {
            if (p.EventType == "break_start") breakStart = At(p);
            else if (p.EventType == "break_end" && breakStart is { } b) { row.BreakMinutes += At(p) - b; breakStart = null; }
        }

        int start = shift != null ? Minutes(shift.Start) : 0;
        int end = shift != null ? Minutes(shift.End) + (Minutes(shift.End) < start ? 1440 : 0) : 0;
        if (shift != null)
        {
            row.RequiredMinutes = end - start - shift.BreakMinutes;
            var late = At(first) - start;
            row.LateMinutes = late > shift.Grace ? late : 0;
        }
        // An "in" after the last "out" is still open: its check-out is missing once the day is over.
        if (lastOut == null || At(lastIn) > At(lastOut))
        {
            var over = day < today || shift != null && day == today && nowMin > end;
            row.MissingOut = over;
            if (over || lastOut == null) return row;
        }
        row.LastOut = lastOut!.Time.ToString("HH:mm", CultureInfo.InvariantCulture);
        row.WorkedMinutes = Math.Max(0, At(lastOut) - At(first) - row.BreakMinutes);
        if (shift != null)
        {
            row.EarlyLeaveMinutes = Math.Max(0, end - At(lastOut));
            row.OvertimeMinutes = Math.Max(0, row.WorkedMinutes - row.RequiredMinutes);
            row.ShortMinutes = Math.Max(0, row.RequiredMinutes - row.WorkedMinutes);
        }
        return row;
    }

    /// <summary>Lateness here is lateness at the start of the shift, so the arrival figures repeat it.</summary>
    public static object Totals(List<DayRow> rows) => new
    {
        present = rows.Count(r => r.Status == "present"),
        absent = rows.Count(r => r.Status == "absent"),
        leave = rows.Count(r => r.Status == "leave"),
        off = rows.Count(r => r.Status == "off"),
        upcoming = rows.Count(r => r.Status == "upcoming"),
        not_arrived = rows.Count(r => r.Status == "not_arrived"),
        worked_minutes = rows.Sum(r => r.WorkedMinutes),
        late_minutes = rows.Sum(r => r.LateMinutes),
        early_leave_minutes = rows.Sum(r => r.EarlyLeaveMinutes),
        overtime_minutes = rows.Sum(r => r.OvertimeMinutes),
        late_days = rows.Count(r => r.LateMinutes > 0),
        missing_out_days = rows.Count(r => r.MissingOut),
        break_minutes = rows.Sum(r => r.BreakMinutes),
        short_days = rows.Count(r => r.ShortMinutes > 0),
        short_minutes = rows.Sum(r => r.ShortMinutes),
        arrival_late_days = rows.Count(r => r.LateMinutes > 0),
        arrival_late_minutes = rows.Sum(r => r.LateMinutes),
    };
}
