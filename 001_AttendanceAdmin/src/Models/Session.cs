namespace AttendanceAdmin.Models;

/// <summary>The signed-in account, from login or /auth/me.</summary>
public class UserInfo
{
    public long Id { get; set; }
    public string Username { get; set; } = "";
    /// <summary>"admin", "manager" or "employee".</summary>
    public string Role { get; set; } = "";
    public OrgInfo? Org { get; set; }
    /// <summary>True for a developer's session inside a client's account.</summary>
    public bool Impersonating { get; set; }
}

public class OrgInfo
{
    public long Id { get; set; }
    public string Name { get; set; } = "";
    public bool IsOwner { get; set; }
    /// <summary>Days until the subscription ends; null when it has no end.</summary>
    public int? DaysLeft { get; set; }
}

public class LoginResult
{
    public string Token { get; set; } = "";
    public UserInfo User { get; set; } = new();
}

/// <summary>A generated password, shown once.</summary>
public class NewPasswordResult
{
    public string Username { get; set; } = "";
    public string Password { get; set; } = "";
}

public class ApiError
{
    public string? Error { get; set; }
    public string? Message { get; set; }
}

public class OkResult
{
    public bool Ok { get; set; }
}

/// <summary>A support code's session: its organization and the accounts it may reset.</summary>
public class SupportSession
{
    public string Token { get; set; } = "";
    public OrgInfo Org { get; set; } = new();
    public List<SupportAccount> Accounts { get; set; } = [];
}

public class SupportAccount
{
    public long Id { get; set; }
    public string Username { get; set; } = "";
}
