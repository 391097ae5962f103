/*
 * Holds the user's preferences and sign-in token as JSON in settings.json under the roaming
 * application-data folder. Load and Save catch every exception and only write it to debug output,
 * so a missing or unreadable file yields defaults and a failed write is just logged. The token is
 * kept encrypted with Windows DPAPI for the current user. SetToken encrypts it and Base64-encodes
 * it into ProtectedToken, and GetToken reverses both steps.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace AttendanceAdmin.Services;

public class Settings
{
    public const string DefaultServerUrl = "https://server.example/attendance";

    public string ServerUrl { get; set; } = DefaultServerUrl;
    public string Username { get; set; } = "";
    public string Language { get; set; } = "ar";
    public string Theme { get; set; } = "light";
    public bool StaySignedIn { get; set; } = true;
    public string ProtectedToken { get; set; } = "";

    static string FilePath => Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
        "AttendanceAdmin", "settings.json");

    public static Settings Load()
    {
        try
        {
            if (File.Exists(FilePath))
                return JsonSerializer.Deserialize<Settings>(File.ReadAllText(FilePath)) ?? new Settings();
        }
        catch (System.Exception ex) { System.Diagnostics.Debug.WriteLine(ex); }
        return new Settings();
    }

    public void Save()
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(this));
        }
        catch (System.Exception ex) { System.Diagnostics.Debug.WriteLine(ex); }
    }

    public void SetToken(string? token)
    {
        // A null or empty token clears the stored value, and an encryption failure also leaves it
        // empty rather than keeping an older one.
        if (string.IsNullOrEmpty(token)) { ProtectedToken = ""; return; }
        try
        {
            var bytes = ProtectedData.Protect(Encoding.UTF8.GetBytes(token), null, DataProtectionScope.CurrentUser);
            ProtectedToken = Convert.ToBase64String(bytes);
        }
        catch (System.Exception ex) { System.Diagnostics.Debug.WriteLine(ex); ProtectedToken = ""; }
    }

    public string? GetToken()
    {
        // Returns null when nothing is stored or when decoding or decryption fails, as when
        // another Windows user wrote the file.
        if (string.IsNullOrEmpty(ProtectedToken)) return null;
        try
        {
            var bytes = ProtectedData.Unprotect(Convert.FromBase64String(ProtectedToken), null, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(bytes);
        }
        catch (System.Exception ex) { System.Diagnostics.Debug.WriteLine(ex); return null; }
    }
}
