/*
 * Runs the installer against a throwaway folder under the temp path. The constructor lays out a
 * setup folder (its own exe beside a payload with an exe and a 5000-byte resource in a subfolder)
 * and points the static Installer.SourceDir at it. Dispose deletes the whole root afterwards. The
 * tests cover install progress, cancellation, uninstall, the payload size and folder-name
 * normalization.
 */
using CallaVel;

namespace Program.Tests;

public sealed class InstallerTests : IDisposable
{
    /// <summary>
    /// A new GUID keeps each test's root apart from every other test's.
    /// </summary>
    readonly string _root = Path.Combine(Path.GetTempPath(), "installer-" + Guid.NewGuid().ToString("N"));
    readonly string _target;

    public InstallerTests()
    {
        // A setup folder as the build lays it out: setup's own files, and the payload beside them.
        string source = Path.Combine(_root, "setup");
        Directory.CreateDirectory(Path.Combine(source, "payload", "de"));
        File.WriteAllText(Path.Combine(source, "payload", "AttendanceAdmin.exe"), "exe");
        File.WriteAllBytes(Path.Combine(source, "payload", "de", "AttendanceAdmin.resources.dll"), new byte[5000]);
        File.WriteAllText(Path.Combine(source, "CallaVel.exe"), "setup");
        Installer.SourceDir = source;
        _target = Path.Combine(_root, "Dortania Attendance");
    }

    public void Dispose() => Directory.Delete(_root, true);

    /// <summary>
    /// These are the files expected after an install: the payload keeps its subfolder, and setup's
    /// own exe lands under uninstall.
    /// </summary>
    static readonly string[] Installed =
        { "AttendanceAdmin.exe", Path.Combine("de", "AttendanceAdmin.resources.dll"), Path.Combine("uninstall", "CallaVel.exe") };

    [Fact]
    public void InstallCopiesPayloadAndUninstallerWithProgressEndingAt100()
    {
        var seen = new List<InstallProgress>();
        Installer.Install(_target, false, false, seen.Add, CancellationToken.None);

        Assert.All(Installed, f => Assert.True(File.Exists(Path.Combine(_target, f)), f));
        var last = seen[^1];
        Assert.Equal(100, last.Percent);
        // 5008 is 3 bytes for "exe", plus 5000 for the resource, plus 5 for "setup", so the
        // uninstaller copy counts toward the total.
        Assert.Equal(5008, last.Total);
        Assert.Equal(last.Total, last.Done);
        // The percentages are already in sorted order, so progress never goes backwards.
        Assert.Equal(seen.Select(p => p.Percent).Order(), seen.Select(p => p.Percent));

        // Again over an existing install, as an update does.
        Installer.Install(_target, false, false, _ => { }, CancellationToken.None);
        // Installing over an existing install succeeds and leaves the payload content intact.
        Assert.Equal("exe", File.ReadAllText(Path.Combine(_target, "AttendanceAdmin.exe")));
    }

    [Fact]
    public void CancelledInstallThrows()
    {
        using var cts = new CancellationTokenSource();
        Assert.Throws<OperationCanceledException>(() =>
            Installer.Install(_target, false, false, _ => cts.Cancel(), cts.Token));
        Assert.False(File.Exists(Path.Combine(_target, "uninstall", "CallaVel.exe")));
    }

    [Fact]
    public void UninstallRemovesInstalledFiles()
    {
        Installer.Install(_target, false, false, _ => { }, CancellationToken.None);
        var pct = new List<double>();
        Installer.Uninstall(_target, (p, _) => pct.Add(p));

        // The target folder still exists, since listing it doesn't throw, but nothing is left
        // inside it.
        Assert.Empty(Directory.GetFileSystemEntries(_target));
        Assert.Equal(100, pct[^1]);
    }

    [Fact]
    public void PayloadSizeCountsEveryFileTheInstallWrites()
    {
        // The same 5008 bytes is computed without installing anything.
        Assert.Equal(5008, Installer.PayloadSize());
    }

    [Fact]
    public void NormalizeFolderRules()
    {
        // Blank paths and relative paths are both rejected.
        Assert.Throws<ArgumentException>(() => Installer.NormalizeFolder("  "));
        Assert.Throws<ArgumentException>(() => Installer.NormalizeFolder(Path.Combine("relative", "dir")));

        string sep = Path.DirectorySeparatorChar.ToString();
        // Surrounding spaces and a trailing separator are stripped, and normalizing the result
        // again returns it unchanged.
        string once = Installer.NormalizeFolder("  " + _target + sep + "  ");
        Assert.Equal(_target, once);
        Assert.Equal(once, Installer.NormalizeFolder(once));
    }
}
