/*
 * Holds one employee's attendance for a single date as raw fields, and derives the display text,
 * weekday name and tone key that a row binds to. Minutes and status are turned into text by the Ui
 * and Loc services rather than formatted here.
 */
using System.Runtime.CompilerServices;
using System.Windows;

namespace AttendanceAdmin.Models;

public class DayRow
{
    public string Code { get; set; } = "";
    public string FullName { get; set; } = "";

    public string Initials => NameInitials.Of(FullName);
    public long EmployeeId { get; set; }
    public string Date { get; set; } = "";
    public string? ShiftName { get; set; }
    public string Status { get; set; } = "";
    public string? LeaveType { get; set; }
    public string? FirstIn { get; set; }
    public string? LastOut { get; set; }
    public bool MissingOut { get; set; }

    /// <summary>Worked minutes less breaks — the net figure.</summary>
    public int WorkedMinutes { get; set; }
    public int LateMinutes { get; set; }
    public int EarlyLeaveMinutes { get; set; }
    public int OvertimeMinutes { get; set; }

    /// <summary>Off the clock during the working day.</summary>
    public int BreakMinutes { get; set; }
    /// <summary>Net worked below the day's required hours.</summary>
    public int ShortMinutes { get; set; }
    public int RequiredMinutes { get; set; }

    public string BreakText => Services.Ui.Hours(BreakMinutes);
    public string EarlyText => Services.Ui.Minutes(EarlyLeaveMinutes);
    public string ShortText => Services.Ui.Minutes(ShortMinutes);
    public string StatusText => Services.Ui.StatusText(Status);

    /// <summary>A present day that fell short shows amber.</summary>
    public string Tone => Status switch
    {
        "present" => ShortMinutes > 0 ? "amber" : "green",
        "absent"  => "red",
        "not_arrived" => "amber",
        "leave"   => "blue",
        _         => "gray",
    };
    /// <summary>
    /// Yields an empty string when Date does not parse. The weekday is named in the Loc culture
    /// rather than the system culture.
    /// </summary>
    public string DayName => (Services.Ui.ParseDate(Date))?
        .ToString("dddd", Services.Loc.Instance.Culture) ?? "";

    /// <summary>True when the row's shift was swapped in from elsewhere.</summary>
    public bool Swapped { get; set; }
    public string? PlannedShiftName { get; set; }

    /// <summary>
    /// The swapped marker needs a shift name to attach to, so with ShiftName null the text is a
    /// dash even when Swapped is set.
    /// </summary>
    public string ShiftText => Swapped && ShiftName != null
        ? $"{ShiftName} · {Services.Loc.T("swapped")}"
        : ShiftName ?? "-";
    public string FirstInText => FirstIn ?? "-";
    /// <summary>
    /// MissingOut takes precedence over LastOut, so a row flagged as missing its checkout shows
    /// that notice even if a LastOut value is present.
    /// </summary>
    public string LastOutText => MissingOut ? Services.Loc.T("no_checkout") : LastOut ?? "-";
    public string WorkedText => Services.Ui.Hours(WorkedMinutes);
    public string LateText => Services.Ui.Minutes(LateMinutes);
    public string OvertimeText => Services.Ui.Minutes(OvertimeMinutes);
}
