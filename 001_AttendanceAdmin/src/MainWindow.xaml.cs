/*
 * Hosts the signed-in shell: checking a navigation radio button picks which view fills Host, while
 * header texts for role, theme, organisation and subscription are rebuilt whenever the language or
 * theme changes. The constructor subscribes to static theme, language, session-expiry and busy
 * events and unsubscribes on Closed, so a closed window stops reacting to them. Unless
 * impersonating, a 60-second timer polls presence. The window is left through BackToLogin,
 * LeaveDev_Click or Reopen, and _leaving makes later exits through the first two no-ops. When
 * SnapDir is set, the window instead captures every page in each theme and language, then shuts
 * the application down.
 */
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using AttendanceAdmin.Models;
using AttendanceAdmin.Services;
using AttendanceAdmin.Views;

namespace AttendanceAdmin;

public partial class MainWindow : Window
{
    /// <summary>
    /// Remembers the current page key so a language change can rebuild that page; starts on the
    /// dashboard.
    /// </summary>
    private string _page = "dashboard";

    public MainWindow()
    {
        InitializeComponent();
        ThemeManager.Attach(this);
        LangBox.ItemsSource = Loc.Names;
        LangBox.SelectedIndex = Loc.Instance.Index;

        UserText.Text = App.Api.User?.Username ?? "";
        // The avatar shows the first letter of the username in upper case; an empty username gives
        // "?".
        AvatarText.Text = UserText.Text.Length > 0 ? UserText.Text[..1].ToUpperInvariant() : "?";
        UpdateRole();
        UpdateTheme();
        UpdateOrg();

        ThemeManager.Changed += UpdateTheme;
        Loc.Instance.LanguageChanged += OnLanguageChanged;
        App.Api.SessionExpired += OnSessionExpired;
        Ui.BusyChanged += OnBusyChanged;
        Closed += (_, _) =>
        {
            Loc.Instance.LanguageChanged -= OnLanguageChanged;
            App.Api.SessionExpired -= OnSessionExpired;
            Ui.BusyChanged -= OnBusyChanged;
            ThemeManager.Changed -= UpdateTheme;
        };

        // Checking the dashboard button fires Nav_Checked, which builds the first view.
        Loaded += (_, _) => NavDashboard.IsChecked = true;

        if (App.SnapDir != null) Loaded += async (_, _) => await SnapAllAsync();

        // While impersonating, UpdateOrg has already filled the banner with dev_banner text, and
        // skipping the poll keeps CheckPresence from overwriting it.
        if (App.Api.User?.Impersonating != true)
        {
            var timer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromSeconds(60) };
            timer.Tick += async (_, _) => await CheckPresence();
            timer.Start();
            Closed += (_, _) => timer.Stop();
            Loaded += async (_, _) => await CheckPresence();
        }
    }

    private async Task CheckPresence()
    {
        try
        {
            // The banner shows only when the server reports an active developer, and the leave
            // button stays hidden in this case.
            var p = await App.Api.GetAsync<PresenceInfo>("/auth/presence");
            DevBannerText.Text = Loc.T("dev_inside");
            DevLeaveBtn.Visibility = Visibility.Collapsed;
            DevBanner.Visibility = p.DeveloperActive ? Visibility.Visible : Visibility.Collapsed;
        }
        catch { /* offline or revoked — surfaces on the next call */ }
    }

    private void OnBusyChanged(bool busy)
    {
        var runner = (TranslateTransform)BusyRunner.RenderTransform;
        if (busy)
        {
            BusyBar.Visibility = Visibility.Visible;
            // The runner slides from -260 to the bar width, but at least 400; on a 1200-wide bar
            // it sweeps -260 to 1200 every 1.1 s until busy ends and the null animation below
            // removes it.
            runner.BeginAnimation(TranslateTransform.XProperty,
                new DoubleAnimation(-260, Math.Max(400, BusyBar.ActualWidth),
                    TimeSpan.FromSeconds(1.1)) { RepeatBehavior = RepeatBehavior.Forever });
        }
        else
        {
            BusyBar.Visibility = Visibility.Collapsed;
            runner.BeginAnimation(TranslateTransform.XProperty, null);
        }
    }

    private void UpdateRole()
    {
        RoleText.Text = Loc.T(App.Api.User?.Role == "admin" ? "role_admin" : "role_manager");
    }

    private void UpdateOrg()
    {
        var org = App.Api.User?.Org;

        // Only a non-owner org with a name replaces the brand; the owner org, or a blank name,
        // keeps the brand with the admin_panel subtitle.
        if (org is { IsOwner: false } && !string.IsNullOrWhiteSpace(org.Name))
        {
            OrgTitle.Text = org.Name;
            OrgTitle.ToolTip = org.Name;
            OrgTitle.Visibility = Visibility.Visible;
            BrandTitle.Visibility = Visibility.Collapsed;
            // The subtitle is pinned left-to-right so the Latin product name stays left-aligned
            // under a right-to-left layout.
            BrandSub.Text = "Dortania Attendance";
            BrandSub.FlowDirection = System.Windows.FlowDirection.LeftToRight;
            BrandSub.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            Title = $"{org.Name} — {Loc.T("app_title")}";
        }
        else
        {
            BrandSub.Text = Loc.T("admin_panel");
        }

        if (App.Api.User?.Impersonating == true)
        {
            DevBannerText.Text = Loc.T("dev_banner", org?.Name ?? "");
            DevBanner.Visibility = Visibility.Visible;
        }

        // The Clients page is offered only to an admin of the owner org.
        NavClients.Visibility = org?.IsOwner == true && App.Api.IsAdmin
            ? Visibility.Visible : Visibility.Collapsed;

        // The warning starts at 14 days left: 14 gives sub_ends_in, while 0 or a negative count
        // gives sub_ends_today.
        if (org?.DaysLeft is { } days && days <= 14)
        {
            SubWarnText.Text = days <= 0
                ? Loc.T("sub_ends_today")
                : Loc.T("sub_ends_in", Loc.DaysLeft(days));
            SubWarn.Visibility = Visibility.Visible;
        }
    }

    private void UpdateTheme()
    {
        ThemeIcon.Data = (Geometry)FindResource(ThemeManager.IsDark ? "IconSun" : "IconMoon");
        ThemeText.Text = Loc.T(ThemeManager.IsDark ? "theme_light" : "theme_dark");
    }

    private void Theme_Click(object sender, RoutedEventArgs e) => ThemeManager.Toggle();

    private void OnLanguageChanged()
    {
        UpdateRole();
        UpdateTheme();
        UpdateOrg();
        // Rebuilds the current view so its texts come from the new language.
        ShowPage(_page);
    }

    private void LangBox_Changed(object sender, SelectionChangedEventArgs e)
    {
        // Ignores a cleared selection and the echo of the current index, such as the one raised
        // when the constructor sets SelectedIndex, so settings are saved only on a real change.
        if (LangBox.SelectedIndex < 0 || LangBox.SelectedIndex == Loc.Instance.Index) return;
        Loc.Instance.Index = LangBox.SelectedIndex;   // fires LanguageChanged above
        var s = Settings.Load();
        s.Language = Loc.Instance.Code;
        s.Save();
    }

    private void Nav_Checked(object sender, RoutedEventArgs e)
    {
        // Each nav RadioButton carries its page key in Tag.
        if (sender is RadioButton { Tag: string page }) ShowPage(page);
    }

    private void ShowPage(string page)
    {
        // Returns early if the Host element is not yet available.
        if (Host == null) return;
        _page = page;
        // Unknown keys fall back to the dashboard; every navigation creates a fresh view.
        UserControl view = page switch
        {
            "employees" => new EmployeesView(),
            "shifts" => new ShiftsView(),
            "leaves" => new LeavesView(),
            "punches" => new PunchesView(),
            "monthly" => new MonthlyReportView(),
            "settings" => new SettingsView(),
            "clients" => new ClientsView(),
            _ => new DashboardView(),
        };
        Host.Content = view;
        Ui.FadeIn(view, 14, 240);
    }

    /// <summary>
    /// Walks through every page in all four theme/language combinations and snapshots each.
    /// </summary>
    private async Task SnapAllAsync()
    {
        // A fixed 1600x940 normal window gives every capture the same size.
        WindowState = WindowState.Normal;
        Width = 1600; Height = 940;

        var pages = new List<string>
        {
            "dashboard", "employees", "shifts",
            "punches", "leaves", "monthly", "settings",
        };
        // Clients is captured only when its nav entry is visible.
        if (NavClients.Visibility == Visibility.Visible) pages.Add("clients");

        var lang0 = Loc.Instance.Index;
        var dark0 = ThemeManager.IsDark;
        try
        {
            // Light theme runs first, then dark, each in language index 0 and 1; a capture is
            // named like "en-dark-punches".
            foreach (var dark in new[] { false, true })
            foreach (var lang in new[] { 0, 1 })
            {
                ThemeManager.Apply(dark);
                Loc.Instance.Index = lang;

                foreach (var p in pages)
                {
                    ShowPage(p);
                    // Let data arrive and staggered entrances settle before capture.
                    await Task.Delay(2600);
                    App.SnapWindow(this, $"{(lang == 0 ? "ar" : "en")}-{(dark ? "dark" : "light")}-{p}");
                }
            }
        }
        finally
        {
            // Restores the starting theme and language and shuts down even if a capture throws.
            ThemeManager.Apply(dark0);
            Loc.Instance.Index = lang0;
            Application.Current.Shutdown();
        }
    }

    // Developer impersonation hands back to the owner console — the watcher must
    // never kick an owner out into the tenant login.
    private void OnSessionExpired()
    {
        if (App.OwnerSession.HasValue)
        {
            // Both paths are queued at ApplicationIdle rather than run inside the event.
            Dispatcher.BeginInvoke(new Action(() => LeaveDev_Click(this, new RoutedEventArgs())),
                System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            return;
        }
        Dispatcher.BeginInvoke(new Action(BackToLogin), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
    }

    private void Logout_Click(object sender, RoutedEventArgs e)
    {
        // While impersonating, logging out returns to the owner session instead of the login
        // window.
        if (App.OwnerSession.HasValue) LeaveDev_Click(sender, e);
        else BackToLogin();
    }

    private async void LeaveDev_Click(object sender, RoutedEventArgs e)
    {
        // Deconstructs OwnerSession into the owner token and user; without one this is a plain
        // logout.
        if (App.OwnerSession is not (var owner, var ownerUser))
        {
            BackToLogin();
            return;
        }

        // _leaving blocks a second click or expiry from re-entering; OwnerSession is cleared
        // before the await.
        if (_leaving) return;
        _leaving = true;
        App.OwnerSession = null;
        try { await App.Api.PostAsync<TokenResult>("/auth/developer-leave", new Dictionary<string, object>()); }
        catch { /* if the box is unreachable, fall back to the cached owner token */ }
        // The new window reads its user from the owner session restored here.
        App.Api.SwitchSession(owner, ownerUser);

        var main = new MainWindow();
        Application.Current.MainWindow = main;
        main.Show();
        Close();
    }

    private bool _leaving;

    /// <summary>Tear the shell down and start it over.</summary>
    public void Reopen()
    {
        // Setting _leaving makes a session expiry during the close a no-op instead of opening the
        // login window.
        _leaving = true;
        var main = new MainWindow();
        Application.Current.MainWindow = main;
        main.Show();
        Close();
    }

    private void BackToLogin()
    {
        if (_leaving) return;
        _leaving = true;
        // Clearing the saved token means the next start asks for a login.
        App.Api.Logout();
        var s = Settings.Load();
        s.SetToken(null);
        s.Save();

        var login = new LoginWindow();
        Application.Current.MainWindow = login;
        login.Show();
        Close();
    }
}
