/*
 * Models kiosk devices, the result of registering one, and punch events for the access log. Each
 * type exposes localized display text and tone keys derived from its raw fields.
 */
using System.Globalization;
using AttendanceAdmin.Services;

namespace AttendanceAdmin.Models;

/// <summary>A kiosk device registered to a branch.</summary>
public class KioskDevice
{
    public long Id { get; set; }
    public string Name { get; set; } = "";
    public long? BranchId { get; set; }
    public string BranchName { get; set; } = "-";
    public bool IsActive { get; set; }
    public DateTimeOffset? LastSeenAt { get; set; }

    /// <summary>
    /// Converts to the machine's local time before formatting, so the same instant reads
    /// differently across time zones.
    /// </summary>
    public string LastSeenText => LastSeenAt is { } t
        ? Loc.Ltr(t.ToLocalTime().ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture))
        : Loc.T("never");

    public string StatusText => Loc.T(IsActive ? "active" : "inactive");
    public string StatusTone => IsActive ? "green" : "red";
}

/// <summary>A registered kiosk device and its one-time enrollment key.</summary>
public class NewDeviceResult
{
    public long Id { get; set; }
    public string Name { get; set; } = "";
    public string DeviceKey { get; set; } = "";
}

/// <summary>One recorded punch for the access log.</summary>
public class PunchEvent
{
    public long Id { get; set; }
    public long EmployeeId { get; set; }
    public string FullName { get; set; } = "";
    public string Initials => NameInitials.Of(FullName);
    public string EventType { get; set; } = "";
    public string Source { get; set; } = "";
    public string LocalTime { get; set; } = "";
    public double? MatchScore { get; set; }
    public string? DeviceName { get; set; }
    public string? Ip { get; set; }
    public string? Note { get; set; }

    /// <summary>"2026-05-11 08:30" from the local timestamp.</summary>
    public string TimeText => Loc.Ltr(LocalTime.Length >= 16 ? LocalTime[..16] : LocalTime);

    /// <summary>
    /// Any event type outside the four known ones is looked up with the out label, so only four
    /// label keys are ever requested.
    /// </summary>
    public string TypeText => Loc.T($"ev_{(EventType is "in" or "out" or "break_start" or "break_end" ? EventType : "out")}");
    public string TypeTone => EventType switch
    {
        "in" => "green",
        "break_start" => "amber",
        "break_end" => "amber",
        _ => "blue",
    };

    /// <summary>
    /// Unlike TypeText, this key is built straight from Source with no fallback.
    /// </summary>
    public string SourceText => Loc.T($"src_{Source}");
    public string SourceTone => Source == "manual" ? "amber" : "gray";

    /// <summary>
    /// Treats the score as a fraction, so 0.873 becomes 87%.
    /// </summary>
    public string MatchText => MatchScore is { } m
        ? Loc.Ltr($"{m * 100:0}%")
        : "-";

    public string DeviceText
    {
        get
        {
            // Only the case where both values are null returns a dash. Otherwise the non-empty
            // values are joined with a middle dot, so a device with only an IP shows just the IP.
            if (DeviceName is null && Ip is null) return "-";
            var parts = new[] { DeviceName, Ip }.Where(x => !string.IsNullOrEmpty(x));
            return Loc.Ltr(string.Join(" · ", parts));
        }
    }
}
