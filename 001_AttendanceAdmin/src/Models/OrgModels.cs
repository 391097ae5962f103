using System.Globalization;
using System.Text.Json.Serialization;
using AttendanceAdmin.Services;

namespace AttendanceAdmin.Models;

public class TokenResult
{
    public bool Ok { get; set; }
    public string? Token { get; set; }
}

/// <summary>A restaurant and what it is worth on its manager account.</summary>
public class OrgRow
{
    public long Id { get; set; }
    public string Name { get; set; } = "";

    /// <summary>
    /// Initials come from the restaurant name.
    /// </summary>
    public string Initials => NameInitials.Of(Name);
    public string RestaurantName { get; set; } = "-";

    public string Status { get; set; } = "active";
    public string? SubscriptionEnds { get; set; }
    public string? DortaniaRestaurantId { get; set; }
    public int? MaxEmployees { get; set; }
    public int Employees { get; set; }
    public int Users { get; set; }
    public DateTimeOffset? LastLogin { get; set; }
    [JsonConverter(typeof(FlexibleBoolConverter))]
    public bool IsActiveNow { get; set; }
    public string? Notes { get; set; }

    /// <summary>Org 1 is the owner's own organization.</summary>
    public bool IsOwner => Id == 1;

    /// <summary>
    /// Calendar days until SubscriptionEnds, or null when it is unset or does not parse.
    /// </summary>
    private int? DaysLeft => Ui.ParseDate(SubscriptionEnds) is { } d
        ? (d.Date - DateTime.Today).Days
        : null;

    public string EndsText => SubscriptionEnds is not null ? Loc.Ltr(SubscriptionEnds) : Loc.T("no_end");
    /// <summary>
    /// Empty when there is no end date. A negative count shows as expired instead of a number.
    /// </summary>
    public string LeftText => DaysLeft is { } d ? (d < 0 ? Loc.T("expired") : Loc.DaysLeft(d)) : "";

    /// <summary>
    /// Suspension outranks the active flag. An org that is neither suspended nor active reads as
    /// expired.
    /// </summary>
    public string StatusText => Status == "suspended" ? Loc.T("org_suspended")
                              : IsActiveNow ? Loc.T("active") : Loc.T("expired");

    /// <summary>Tone key, resolved in XAML where theme colours live.</summary>
    public string StatusTone => Status == "suspended" ? "red"
                              : IsActiveNow ? (DaysLeft is > 14 or null ? "green" : "amber") : "red";

    /// <summary>
    /// The cap is shown only when set. For example, 12 employees under a cap of 20 gives "12 / 20".
    /// </summary>
    public string LimitText => MaxEmployees is { } m ? $"{Employees} / {m}" : Employees.ToString();

    /// <summary>
    /// Converted to local time with an invariant pattern, and "never" when absent.
    /// </summary>
    public string LastLoginText => LastLogin is { } t
        ? Loc.Ltr(t.ToLocalTime().ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture))
        : Loc.T("never");
}

/// <summary>A freshly created restaurant — its manager password is shown once.</summary>
public class OrgCreated
{
    public OrgRow Org { get; set; } = new();
    public NewPasswordResult Admin { get; set; } = new();
}

/// <summary>A one-use code for entering a restaurant without knowing its password.</summary>
public class SupportCodeResult
{
    public string Code { get; set; } = "";
    public DateTimeOffset ExpiresAt { get; set; }
}

/// <summary>One line of a manager's audit trail.</summary>
public class ActivityRow
{
    public DateTimeOffset CreatedAt { get; set; }
    public string Action { get; set; } = "";
    public string? Username { get; set; }

    public string TimeText => Loc.Ltr(CreatedAt.ToLocalTime().ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture));

    /// <summary>The raw action is the fallback for anything not yet worded.</summary>
    public string ActionText => Loc.Has($"act_{Action}") ? Loc.T($"act_{Action}") : Action;
    /// <summary>
    /// A null username is credited to a fixed name, not a dash.
    /// </summary>
    public string UserText => Username ?? "Dortania";
}

/// <summary>The organization a restaurant is already linked to.</summary>
public class LinkedOrgInfo
{
    public long Id { get; set; }
    public string Name { get; set; } = "";
}

/// <summary>Whether a developer is logged in from somewhere.</summary>
public class PresenceInfo
{
    public bool DeveloperActive { get; set; }
}

/// <summary>One restaurant's weight, for the pile-up decision.</summary>
public class DevSummaryInfo
{
    public OrgInfo? Org { get; set; }
    public int Employees { get; set; }
    public int Faces { get; set; }
    public int Records { get; set; }
    public int Devices { get; set; }
    public int Shifts { get; set; }
}

public class WipeResult
{
    public bool Ok { get; set; }
    public string Scope { get; set; } = "";
}

/// <summary>One kiosk that can act without signing in.</summary>
public class TrustedDevice
{
    public long Id { get; set; }
    public string Name { get; set; } = "";
    public DateTimeOffset? CreatedAt { get; set; }

    /// <summary>Missing for gates paired before this was recorded.</summary>
    public DateTimeOffset? LastUsedAt { get; set; }

    /// <summary>
    /// Shared by both timestamps. A missing value reads as "never", and CreatedAt can be missing
    /// too.
    /// </summary>
    private static string Fmt(DateTimeOffset? t) => t is { } v
        ? Loc.Ltr(v.ToLocalTime().ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture))
        : Loc.T("never");

    public string CreatedText => Fmt(CreatedAt);
    public string LastUsedText => Fmt(LastUsedAt);
}
