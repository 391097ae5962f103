/*
 * Describes an employee record, a detailed form that adds attached documents, and the department,
 * shift and branch lookups. EmployeeDocument turns its expiry date into a day count against today
 * and maps that count to a state text and a tone key. Branch formats its coordinates for display.
 */
using System.Globalization;
using System.Text.Json;
using System.Windows;
using AttendanceAdmin.Services;

namespace AttendanceAdmin.Models;

public class Employee
{
    public long Id { get; set; }
    public string Code { get; set; } = "";
    public string FullName { get; set; } = "";
    public string? Phone { get; set; }
    public string? Email { get; set; }
    public string? JobTitle { get; set; }
    public string? Notes { get; set; }
    /// <summary>Tablet punch only: the employee may not punch from their phone.</summary>
    public bool KioskOnly { get; set; }
    /// <summary>Sent to admins only.</summary>
    public decimal? BaseSalary { get; set; }
    /// <summary>"active" or "inactive".</summary>
    public string Status { get; set; } = "active";
    public long? DepartmentId { get; set; }
    public long? BranchId { get; set; }
    public long? DefaultShiftId { get; set; }
    public string? HireDate { get; set; }
    /// <summary>Days off, 0 = Sunday to 6 = Saturday.</summary>
    public List<int> WeeklyOff { get; set; } = [];
    public int FaceCount { get; set; }
}

public class EmployeeDetail : Employee
{
    public List<EmployeeDocument> Documents { get; set; } = [];
}

/// <summary>
/// A document on file, with its title, optional scan and expiry date.
/// </summary>
public class EmployeeDocument
{
    public long Id { get; set; }
    public string? Title { get; set; }
    public string DocType { get; set; } = "";
    public string? ExpiryDate { get; set; }
    public bool HasFile { get; set; }
    public string? FileName { get; set; }

    public Visibility OpenVisibility
        => HasFile ? Visibility.Visible : Visibility.Collapsed;

    public string FileText => HasFile ? Loc.Ltr(FileName) : "-";

    /// <summary>
    /// Counts whole days from today to the expiry date, and is null when ExpiryDate is missing or
    /// does not parse, so undated documents fall into the null branches below. An expiry of today
    /// gives 0, which is not yet counted as lapsed.
    /// </summary>
    private int? DaysLeft => Ui.ParseDate(ExpiryDate) is { } d
        ? (d.Date - DateTime.Today).Days
        : null;

    public string ExpiryText => ExpiryDate ?? "-";
    public string TitleText => Loc.Ltr(Title);

    /// <summary>The state the row's tone expresses, spelled out.</summary>
    public string StateText => DaysLeft switch
    {
        null => Loc.T("doc_no_expiry"),
        < 0 => Loc.T("expired"),
        <= 30 => Loc.DaysLeft(DaysLeft.Value),
        _ => Loc.T("doc_valid"),
    };

    /// <summary>
    /// Uses finer bands than StateText: 3 days left gives amber, 20 gives blue and 45 gives green,
    /// while StateText shows a day count for anything from 0 to 30.
    /// </summary>
    public string Tone => DaysLeft switch
    {
        null => "gray",
        < 0 => "red",
        <= 7 => "amber",
        <= 30 => "blue",
        _ => "green",
    };
}
public class Department
{
    public long Id { get; set; }
    public string Name { get; set; } = "";
}

public class Shift
{
    public long Id { get; set; }
    public string Label { get; set; } = "";
    public string Name { get; set; } = "";
    public string Start { get; set; } = "";
    public string End { get; set; } = "";
    public int Grace { get; set; }
    public int BreakMinutes { get; set; }
}

public class Branch
{
    public long Id { get; set; }
    public string Name { get; set; } = "";
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
    /// <summary>
    /// Defaults to 150 when not set.
    /// </summary>
    public int RadiusM { get; set; } = 150;

    /// <summary>
    /// Needs both coordinates. The invariant culture keeps a dot as the decimal separator, and the
    /// format keeps up to five decimals and drops trailing zeros, so 24.50000 prints as 24.5.
    /// </summary>
    public string LocationText => Latitude is { } lat && Longitude is { } lon
        ? Loc.Ltr($"{lat.ToString("0.#####", CultureInfo.InvariantCulture)}, " +
          $"{lon.ToString("0.#####", CultureInfo.InvariantCulture)}")
        : Loc.T("no_location");
}
