namespace AttendanceAdmin.Models;

/// <summary>
/// Two-letter initials for avatar circles, taken from the first two words of a name.
/// </summary>
public static class NameInitials
{
    public static string Of(string? name)
    {
        // Only spaces split words. For example, "Ana Maria Lopez" gives "AM".
        var parts = (name ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Null, empty or all-space names give "?".
        if (parts.Length == 0) return "?";
        var first = parts[0][..1];
        // Case is kept as written.
        return parts.Length > 1 ? first + parts[1][..1] : first;
    }
}
