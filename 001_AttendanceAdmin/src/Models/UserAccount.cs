using System.Text.Json.Serialization;
using AttendanceAdmin.Services;

namespace AttendanceAdmin.Models;

public class UserAccount
{
    public long Id { get; set; }
    public string Username { get; set; } = "";
    public string Role { get; set; } = "";
    public long? EmployeeId { get; set; }
    public string? FullName { get; set; }
    [JsonConverter(typeof(FlexibleBoolConverter))]
    public bool IsActive { get; set; } = true;

    /// <summary>Avatar circle initials.</summary>
    public string Initials => NameInitials.Of(Username);

    /// <summary>
    /// The key is composed from the raw role, so "manager" looks up "role_manager".
    /// </summary>
    public string RoleText => Loc.T($"role_{Role}");

    /// <summary>Tone key, resolved in XAML where theme colours live.</summary>
    public string RoleTone => Role switch
    {
        "admin" => "blue",
        "manager" => "green",
        _ => "gray",
    };

    /// <summary>Linked employee name, or a dash for standalone accounts.</summary>
    public string EmployeeText => FullName ?? "-";

    public string StatusText => Loc.T(IsActive ? "active" : "inactive");
    public string StatusTone => IsActive ? "green" : "red";
}
