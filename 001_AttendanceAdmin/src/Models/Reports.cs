/*
 * Carries the daily and monthly attendance reports. Totals aggregates counts and minutes,
 * DailyReport pairs them with the day's rows, and MonthlyEmployee wraps one employee's totals and
 * days with display properties. MonthlyReport can write its employees out as a CSV table with
 * localized headers.
 */
namespace AttendanceAdmin.Models;

public class Totals
{
    public int Present { get; set; }
    public int Absent { get; set; }
    public int Leave { get; set; }
    public int Off { get; set; }
    public int Upcoming { get; set; }
    public int NotArrived { get; set; }
    public int WorkedMinutes { get; set; }
    public int LateMinutes { get; set; }
    public int EarlyLeaveMinutes { get; set; }
    public int OvertimeMinutes { get; set; }
    public int LateDays { get; set; }
    public int MissingOutDays { get; set; }
    public int BreakMinutes { get; set; }
    public int ShortDays { get; set; }
    public int ShortMinutes { get; set; }
    /// <summary>Late for the START of the shift.</summary>
    public int ArrivalLateDays { get; set; }
    public int ArrivalLateMinutes { get; set; }
}
public class DailyReport
{
    public string Date { get; set; } = "";
    public Totals Totals { get; set; } = new();
    public List<DayRow> Rows { get; set; } = [];
}

public class MonthlyEmployee
{
    public string Code { get; set; } = "";
    public string FullName { get; set; } = "";
    public string Initials => NameInitials.Of(FullName);
    public long EmployeeId { get; set; }
    public Totals Totals { get; set; } = new();
    public List<DayRow> Days { get; set; }

    /// <summary>
    /// Flattens Totals so each column reads a top-level property.
    /// </summary>
    public int Present => Totals.Present;
    public int Absent => Totals.Absent;
    public int Leave => Totals.Leave;
    public int LateDays => Totals.LateDays;
    public string LateText => Services.Ui.Hours(Totals.LateMinutes);
    public string WorkedText => Services.Ui.Hours(Totals.WorkedMinutes);
    public string OvertimeText => Services.Ui.Hours(Totals.OvertimeMinutes);
    public int MissingOutDays => Totals.MissingOutDays;

    public string BreakText => Services.Ui.Hours(Totals.BreakMinutes);
    public string ArrivalLateText => Services.Ui.Hours(Totals.ArrivalLateMinutes);

    // Tone keys, resolved in XAML.
    public string AbsentTone => Totals.Absent > 0 ? "red" : "gray";
    public string LateTone => Totals.LateDays > 0 ? "amber" : "gray";
    /// <summary>
    /// Combines the count and the duration: 3 late days gives "3 · " followed by the Hours text of
    /// the late minutes, and with no late days it is just 0.
    /// </summary>
    public string LateSummary => Totals.LateDays > 0
        ? $"{Totals.LateDays} · {Services.Ui.Hours(Totals.LateMinutes)}"
        : "0";
}
public class MonthlyReport
{
    public string Month { get; set; } = "";
    public List<MonthlyEmployee> Employees { get; set; } = [];

    /// <summary>
    /// The table for Excel: one row per employee, durations in whole minutes.
    /// </summary>
    public string ToCsv()
    {
        var sb = new System.Text.StringBuilder();
        string[] headers = ["col_code", "col_employee", "m_present", "m_absent", "m_leave", "m_late_count",
            "csv_late_min", "csv_worked_min", "csv_ot_min", "m_no_checkout"];
        // Header labels come from Loc, so the CSV header follows the current language, and they
        // pass through Cell just like the data.
        sb.AppendLine(string.Join(",", headers.Select(k => Cell(Services.Loc.T(k)))));
        foreach (var e in Employees)
        {
            var t = e.Totals;
            // The order must match the headers one to one. Durations are raw minute counts, not
            // the Hours text the grid shows.
            object[] cells = [e.Code, e.FullName, t.Present, t.Absent, t.Leave, t.LateDays,
                t.LateMinutes, t.WorkedMinutes, t.OvertimeMinutes, t.MissingOutDays];
            // Each cell is escaped by Cell, so a name a"b is written as "a""b" and plain values
            // pass through unchanged.
            sb.AppendLine(string.Join(",", cells.Select(c => Cell(c.ToString() ?? ""))));
        }
        return sb.ToString();
    }

    /// <summary>A field with a comma, quote or line break is quoted, its quotes doubled.</summary>
    private static string Cell(string value) =>
        value.IndexOfAny([',', '"', '\n', '\r']) >= 0 ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
}
