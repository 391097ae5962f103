using AttendanceAdmin.Services;

namespace AttendanceAdmin.Models;

/// <summary>
/// A Dortania restaurant. <see cref="Employees"/> is how many staff belong to it,
/// so the picker can show what each name is worth.
/// </summary>
public class DortaniaRestaurant
{
    public string RestaurantId { get; set; } = "";
    public string Name { get; set; } = "";
    public int Employees { get; set; }

    /// <summary>Null when the restaurant has no organization of ours.</summary>
    public LinkedOrgInfo? LinkedOrg { get; set; }

    /// <summary>
    /// The text shown for the item wherever it is rendered without a template: the name, then the
    /// staff count.
    /// </summary>
    public override string ToString() => $"{Name}  ({Loc.T("import_count", Employees)})";
}

public class ImportRow
{
    public string FullName { get; set; } = "";
    public string? JobTitle { get; set; }
    /// <summary>
    /// True when the row matches existing staff. The import then updates that record rather than
    /// creating one.
    /// </summary>
    public bool Exists { get; set; }

    public string JobText => JobTitle ?? "-";
    public string StateText => Loc.T(Exists ? "import_update" : "import_new");
    public string Tone => Exists ? "blue" : "green";
}

public class ImportPreview
{
    public int Total { get; set; }
    public int ToCreate { get; set; }
    public int ToUpdate { get; set; }
    public int Created { get; set; }
    public int Updated { get; set; }
    public List<ImportRow> Preview { get; set; } = [];
}
