using System.Globalization;
using System.Windows;

namespace AttendanceAdmin.Models;

/// <summary>One weekday column on the weekly chart.</summary>
public class ChartBar
{
    public string Label { get; set; } = "";

    /// <summary>Presence ratio — the tooltip figure.</summary>
    public int Value { get; set; }
    /// <summary>
    /// Invariant culture keeps the digits the same whatever the UI language.
    /// </summary>
    public string ValueText => Value.ToString(CultureInfo.InvariantCulture);

    /// <summary>Already scaled for the rendered height.</summary>
    public double BarHeight { get; set; }
    public bool IsToday { get; set; }
}

/// <summary>A document that is about to lapse or already has.</summary>
public class ExpiringDoc
{
    public long EmployeeId { get; set; }
    public string FullName { get; set; } = "";
    public string Initials => NameInitials.Of(FullName);
    public string? Title { get; set; }
    public string DocType { get; set; } = "";
    public string ExpiryDate { get; set; } = "";

    /// <summary>Negative when the document has already lapsed.</summary>
    public int DaysLeft { get; set; }

    /// <summary>
    /// A blank or whitespace-only title falls back to the document type.
    /// </summary>
    public string DocText => string.IsNullOrWhiteSpace(Title) ? DocType : Title!;

    public string LeftText => DaysLeft < 0
        ? Services.Loc.T("expired")
        : Services.Loc.DaysLeft(DaysLeft);

    /// <summary>
    /// Zero days left has not lapsed yet. 0 to 7 days is amber, 8 or more is blue.
    /// </summary>
    public string Tone => DaysLeft < 0 ? "red" : DaysLeft <= 7 ? "amber" : "blue";
}
