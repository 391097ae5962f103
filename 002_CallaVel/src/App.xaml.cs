using System.Windows;

namespace CallaVel
{
    public partial class App : Application
    {
        /// <summary>
        /// Folder for the screenshots of snapshot mode (/snap &lt;dir&gt;); null in a normal run.
        /// </summary>
        public static string SnapDir;
        /// <summary>
        /// Set by /update, which the admin program passes when it starts a downloaded update.
        /// </summary>
        public static bool UpdateMode;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            bool uninstall = false;
            for (int i = 0; i < e.Args.Length; i++)
            {
                string a = e.Args[i].ToLowerInvariant();
                if (a == "/update") UpdateMode = true;
                else if (a == "/uninstall") uninstall = true;
                else if (a == "/snap" && i + 1 < e.Args.Length) SnapDir = e.Args[++i];
            }
            // The installed copy of setup runs with /uninstall from the Windows app list.
            Window w = uninstall ? (Window)new UninstallWindow() : new MainWindow();
            MainWindow = w;
            w.Show();
        }
    }
}
