using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;

namespace CallaVel
{
    public sealed class InstallProgress
    {
        public double Percent;
        public string Status;
        public string File;
        public long Done;
        public long Total;
    }

    /// <summary>
    /// The work behind the setup windows. The payload (the admin program's build) sits in
    /// payload\ beside setup; setup's own files become the uninstaller in the install folder's
    /// uninstall\ folder. Registry and shortcut steps run on Windows only.
    /// </summary>
    public static class Installer
    {
        const string AppName = "Dortania Attendance";
        const string ExeName = "AttendanceAdmin.exe";
        const string UninstallDir = "uninstall";
        const string UninstallKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\" + AppName;

        /// <summary>
        /// The folder setup runs from: payload\ and setup's own files are read from here.
        /// </summary>
        public static string SourceDir = AppContext.BaseDirectory;

        public static readonly string DefaultFolder =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), AppName);

        static string PayloadDir { get { return Path.Combine(SourceDir, "payload"); } }

        /// <summary>
        /// The version of the admin program in the payload, else setup's own.
        /// </summary>
        public static string Version
        {
            get
            {
                string dll = Path.Combine(PayloadDir, Path.ChangeExtension(ExeName, ".dll"));
                string v = File.Exists(dll) ? FileVersionInfo.GetVersionInfo(dll).ProductVersion : null;
                if (string.IsNullOrEmpty(v)) v = typeof(Installer).Assembly.GetName().Version.ToString(3);
                return v.Split('+')[0];
            }
        }

        public static string ExistingFolder()
        {
            try
            {
                if (!OperatingSystem.IsWindows()) return null;
                using (var key = Registry.LocalMachine.OpenSubKey(UninstallKey))
                {
                    var dir = key == null ? null : key.GetValue("InstallLocation") as string;
                    return !string.IsNullOrEmpty(dir) && Directory.Exists(dir) ? dir : null;
                }
            }
            catch (Exception ex) { Log("registry read failed: " + ex.Message); return null; }
        }

        /// <summary>
        /// For the uninstaller: the install folder it was copied into, else the registered one.
        /// </summary>
        public static string InstalledFolder()
        {
            try
            {
                string own = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                string parent = Path.GetDirectoryName(own);
                if (Path.GetFileName(own) == UninstallDir && parent != null && File.Exists(Path.Combine(parent, ExeName)))
                    return parent;
            }
            catch (Exception ex) { Log("install folder lookup failed: " + ex.Message); }
            return ExistingFolder();
        }

        /// <summary>
        /// The trimmed full path without a trailing separator. Throws on an empty, relative or
        /// invalid path.
        /// </summary>
        public static string NormalizeFolder(string path)
        {
            string p = (path ?? "").Trim();
            if (p.Length == 0) throw new ArgumentException("The folder path is empty.");
            if (!Path.IsPathFullyQualified(p)) throw new ArgumentException("The folder path is not absolute.");
            string full = Path.GetFullPath(p);
            string root = Path.GetPathRoot(full);
            foreach (var part in full.Substring(root.Length).Split(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar))
                if (part.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                    throw new ArgumentException("The folder path has characters a folder name can't hold.");
            return full.Length > root.Length ? full.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) : full;
        }

        /// <summary>
        /// Every file the install copies: (source, path relative to the install folder).
        /// </summary>
        static List<Tuple<string, string>> Files()
        {
            var list = new List<Tuple<string, string>>();
            if (Directory.Exists(PayloadDir))
                foreach (var f in Directory.GetFiles(PayloadDir, "*", SearchOption.AllDirectories))
                    list.Add(Tuple.Create(f, Path.GetRelativePath(PayloadDir, f)));
            foreach (var f in Directory.GetFiles(SourceDir))
                list.Add(Tuple.Create(f, Path.Combine(UninstallDir, Path.GetFileName(f))));
            return list;
        }

        public static long PayloadSize()
        {
            return Files().Sum(f => new FileInfo(f.Item1).Length);
        }

        public static void Install(string folder, bool desktop, bool start, Action<InstallProgress> progress, CancellationToken ct)
        {
            Log("install to " + folder);
            var files = Files();
            long total = files.Sum(f => new FileInfo(f.Item1).Length), done = 0;
            Directory.CreateDirectory(folder);
            foreach (var f in files)
            {
                ct.ThrowIfCancellationRequested();
                string dest = Path.Combine(folder, f.Item2);
                Directory.CreateDirectory(Path.GetDirectoryName(dest));
                File.Copy(f.Item1, dest, true);
                done += new FileInfo(f.Item1).Length;
                // The last 2% are left for registration and shortcuts.
                progress(new InstallProgress
                {
                    Percent = total > 0 ? done * 98.0 / total : 98, Status = "Copying files...",
                    File = Path.GetFileName(f.Item2), Done = done, Total = total
                });
            }
            ct.ThrowIfCancellationRequested();
            if (OperatingSystem.IsWindows())
            {
                progress(new InstallProgress { Percent = 98, Status = "Registering...", Done = done, Total = total });
                string uninstaller = Path.Combine(folder, UninstallDir, Path.GetFileName(Environment.ProcessPath));
                using (var key = Registry.LocalMachine.CreateSubKey(UninstallKey))
                {
                    key.SetValue("DisplayName", AppName);
                    key.SetValue("Publisher", "Dortania Software");
                    key.SetValue("DisplayVersion", Version);
                    key.SetValue("DisplayIcon", Path.Combine(folder, ExeName));
                    key.SetValue("InstallLocation", folder);
                    key.SetValue("UninstallString", "\"" + uninstaller + "\" /uninstall");
                }
                progress(new InstallProgress { Percent = 99, Status = "Creating shortcuts...", Done = done, Total = total });
                foreach (var lnk in Shortcuts())
                {
                    bool want = lnk.Item1 == Environment.SpecialFolder.CommonDesktopDirectory ? desktop : start;
                    if (want) CreateShortcut(lnk.Item2, Path.Combine(folder, ExeName), folder);
                }
            }
            progress(new InstallProgress { Percent = 100, Status = "Done", Done = done, Total = total });
            Log("install finished");
        }

        static IEnumerable<Tuple<Environment.SpecialFolder, string>> Shortcuts()
        {
            foreach (var sf in new[] { Environment.SpecialFolder.CommonDesktopDirectory, Environment.SpecialFolder.CommonPrograms })
                yield return Tuple.Create(sf, Path.Combine(Environment.GetFolderPath(sf), AppName + ".lnk"));
        }

        static void CreateShortcut(string lnk, string target, string workDir)
        {
            dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
            dynamic sc = shell.CreateShortcut(lnk);
            sc.TargetPath = target;
            sc.WorkingDirectory = workDir;
            sc.IconLocation = target;
            sc.Save();
        }

        /// <summary>
        /// Removes shortcuts, registration and files, but not the running uninstaller. A failing
        /// item is logged and skipped.
        /// </summary>
        public static void Uninstall(string folder, Action<double, string> progress)
        {
            Log("uninstall " + folder);
            progress(0, "Removing shortcuts...");
            if (OperatingSystem.IsWindows())
            {
                foreach (var lnk in Shortcuts()) Try(() => File.Delete(lnk.Item2));
                progress(5, "Removing registration...");
                Try(() => Registry.LocalMachine.DeleteSubKeyTree(UninstallKey, false));
            }
            if (folder != null && Directory.Exists(folder))
            {
                string own = AppContext.BaseDirectory;
                var files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                    .Where(f => !f.StartsWith(own, StringComparison.OrdinalIgnoreCase)).ToArray();
                for (int i = 0; i < files.Length; i++)
                {
                    string f = files[i];
                    progress(10 + 90.0 * i / files.Length, "Removing " + Path.GetFileName(f));
                    Try(() => File.Delete(f));
                }
                // Deepest folders first, so each is empty when its turn comes.
                foreach (var d in Directory.GetDirectories(folder, "*", SearchOption.AllDirectories).OrderByDescending(d => d.Length))
                    if (!own.StartsWith(d + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase) && !Directory.EnumerateFileSystemEntries(d).Any())
                        Try(() => Directory.Delete(d));
            }
            progress(100, "Done");
        }

        static void Try(Action a)
        {
            try { a(); }
            catch (Exception ex) { Log("step failed: " + ex.Message); }
        }

        /// <summary>
        /// Deletes the install folder, the uninstaller in it too, once this process has exited.
        /// </summary>
        public static void ScheduleSelfDelete(string folder)
        {
            if (folder == null || !OperatingSystem.IsWindows()) return;
            string script = "Wait-Process -Id " + Environment.ProcessId + " -ErrorAction SilentlyContinue; " +
                "Remove-Item -LiteralPath '" + folder.Replace("'", "''") + "' -Recurse -Force";
            Try(() => Process.Start(new ProcessStartInfo("powershell.exe")
            {
                Arguments = "-NoProfile -NonInteractive -Command \"" + script + "\"",
                CreateNoWindow = true, UseShellExecute = false,
                // Started from inside the folder, its own working folder would keep it from being deleted.
                WorkingDirectory = Path.GetTempPath()
            }));
        }

        public static void Log(string text)
        {
            try
            {
                File.AppendAllText(Path.Combine(Path.GetTempPath(), AppName + " setup.log"),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "  " + text + Environment.NewLine);
            }
            catch { }
        }

        public static void LaunchApp(string folder)
        {
            Try(() => Process.Start(new ProcessStartInfo(Path.Combine(folder, ExeName)) { WorkingDirectory = folder, UseShellExecute = true }));
        }

        public static void Open(string url)
        {
            Try(() => Process.Start(new ProcessStartInfo(url) { UseShellExecute = true }));
        }
    }
}
