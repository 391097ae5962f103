/*
 * Represents one leave request and maps its raw status and leave type to localized text and a tone
 * key.
 */
namespace AttendanceAdmin.Models;

public class LeaveRequest
{
    public long Id { get; set; }
    public long EmployeeId { get; set; }
    public string FullName { get; set; } = "";
    public string Initials => NameInitials.Of(FullName);

    /// <summary>"annual" | "sick" | "unpaid" | "other"</summary>
    public string LeaveType { get; set; } = "";
    public string StartDate { get; set; } = "";
    public string EndDate { get; set; } = "";
    /// <summary>
    /// Expected to be pending, approved or rejected; any other value gets the gray tone.
    /// </summary>
    public string Status { get; set; } = "";
    public string? Reason { get; set; }

    /// <summary>
    /// An unrecognized status is shown as its raw value instead of a translated label, and TypeText
    /// below does the same for leave types.
    /// </summary>
    public string StatusText => Status switch
    {
        "pending" => Services.Loc.T("lv_pending"),
        "approved" => Services.Loc.T("lv_approved"),
        "rejected" => Services.Loc.T("lv_rejected"),
        _ => Status,
    };

    /// <summary>Tone key, resolved in XAML.</summary>
    public string Tone => Status switch
    {
        "pending" => "amber",
        "approved" => "green",
        "rejected" => "red",
        _ => "gray",
    };

    public string TypeText => LeaveType switch
    {
        "annual" => Services.Loc.T("lt_annual"),
        "sick" => Services.Loc.T("lt_sick"),
        "unpaid" => Services.Loc.T("lt_unpaid"),
        "other" => Services.Loc.T("lt_other"),
        _ => LeaveType,
    };
}
