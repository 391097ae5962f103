using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Windows;

namespace AttendanceAdmin.Services;

/// <summary>A release offered by the server: GET /api/updates/latest.</summary>
public class ReleaseInfo
{
    public string Version { get; set; } = "";
    public bool Mandatory { get; set; }
    public string? NotesText { get; set; }
    public string FileName { get; set; } = "update.zip";
    /// <summary>Hex SHA-256 of the release file.</summary>
    public string Sha256 { get; set; } = "";
}

/// <summary>
/// Checks the server for a newer version, downloads it (a zip of the setup program's folder)
/// and hands over to setup in update mode.
/// </summary>
public static class Updater
{
    private const string SetupExe = "CallaVel.exe";
    private static readonly HttpClient Http = new() { Timeout = TimeSpan.FromMinutes(10) };

    public static Version Current { get; } = CurrentVersion();

    private static Version CurrentVersion()
    {
        var v = typeof(Updater).Assembly.GetName().Version ?? new Version(1, 0, 0);
        return new Version(v.Major, v.Minor, Math.Max(0, v.Build));
    }

    private static string Route(string server, string name) => ApiClient.BaseUrl(server) + "/api/updates/" + name;

    /// <summary>Null when nothing newer is offered, and on any failure.</summary>
    public static async Task<ReleaseInfo?> CheckAsync(string server)
    {
        try
        {
            var info = await Http.GetFromJsonAsync<ReleaseInfo>(Route(server, "latest"), ApiClient.Json);
            return info != null && System.Version.TryParse(info.Version, out var v) && v > Current ? info : null;
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex);
            return null;
        }
    }

    /// <summary>
    /// Downloads and unpacks the release, reporting 0-100. Returns the path of its setup program.
    /// A file whose SHA-256 differs from the offer throws InvalidOperationException.
    /// </summary>
    public static async Task<string> DownloadAsync(string server, ReleaseInfo info, IProgress<double> progress, CancellationToken ct)
    {
        var dir = Path.Combine(Path.GetTempPath(), "DortaniaAttendance", "update");
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
        Directory.CreateDirectory(dir);
        var zip = Path.Combine(Path.GetDirectoryName(dir)!, Path.GetFileName(info.FileName));

        using var response = await Http.GetAsync(Route(server, "file"), HttpCompletionOption.ResponseHeadersRead, ct);
        response.EnsureSuccessStatusCode();
        var total = response.Content.Headers.ContentLength ?? 0;
        using var sha = IncrementalHash.CreateHash(HashAlgorithmName.SHA256);
        await using (var file = File.Create(zip))
        await using (var body = await response.Content.ReadAsStreamAsync(ct))
        {
            var buffer = new byte[81920];
            long done = 0;
            int n;
            while ((n = await body.ReadAsync(buffer, ct)) > 0)
            {
                await file.WriteAsync(buffer.AsMemory(0, n), ct);
                sha.AppendData(buffer, 0, n);
                done += n;
                if (total > 0) progress.Report(done * 100.0 / total);
            }
        }
        if (!string.Equals(Convert.ToHexString(sha.GetHashAndReset()), info.Sha256, StringComparison.OrdinalIgnoreCase))
            throw new InvalidOperationException(Loc.T("update_bad_file"));
        ZipFile.ExtractToDirectory(zip, dir, true);
        progress.Report(100);
        return Path.Combine(dir, SetupExe);
    }

    /// <summary>Starts the downloaded setup in update mode and closes the app, so its files are free.</summary>
    public static void RunInstaller(string path)
    {
        // Setup writes to Program Files and the machine's registry, so it asks for elevation.
        Process.Start(new ProcessStartInfo(path, "/update") { UseShellExecute = true, Verb = "runas" });
        Application.Current.Shutdown();
    }
}
