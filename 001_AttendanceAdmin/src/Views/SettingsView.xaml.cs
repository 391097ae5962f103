/*
 * Code-behind for a settings screen with account, users, branches, devices and developer tabs,
 * where every server call goes through App.Api wrapped in Ui.Run. Tab_Checked shows one page at a
 * time and loads users, branches and devices only the first time their tab opens, guarded by the
 * loaded flags, while the developer summary reloads on every visit. The branch list kept in
 * _branches fills the branches table and the branch picker for new devices, and it names the
 * branch of each device, so LoadDevicesAsync fetches branches first. _editingBranch decides
 * whether saving the branch form creates a new branch or updates an existing one.
 */
using System.Net.Http;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using AttendanceAdmin.Models;
using AttendanceAdmin.Services;
using Microsoft.Win32;

namespace AttendanceAdmin.Views;

public partial class SettingsView : UserControl
{
    /// <summary>
    /// Branch opened by double-click for editing. While it is null, Save posts a new branch.
    /// ResetBranchForm clears it.
    /// </summary>
    private Branch? _editingBranch;
    /// <summary>
    /// Each flag is set before its load is awaited, so switching tabs during a slow request does
    /// not start a second load. The flags are never cleared, so later visits keep the first load
    /// unless an action reloads.
    /// </summary>
    private bool _usersLoaded;
    private bool _branchesLoaded;
    private bool _devicesLoaded;
    /// <summary>
    /// Replaced as a whole by LoadBranchesAsync. LoadDevicesAsync looks up each device's BranchId
    /// in it to get a name.
    /// </summary>
    private List<Branch> _branches = new();

    public SettingsView()
    {
        InitializeComponent();
        var u = App.Api.User;
        // The role label is a localization key built from the role, so a "manager" role looks up
        // "role_manager".
        AccountInfo.Text = u == null ? "" : $"{u.Username}  ·  {Loc.T("role_" + u.Role)}";
        VersionText.Text = Loc.T("app_version", Loc.Ltr(Updater.Current.ToString()));
        NewUserRole.SelectedIndex = 0;
        if (!App.Api.IsAdmin)
        {
            // Non-admins never see the users, branches or devices tabs.
            TabUsers.Visibility = TabBranches.Visibility = TabDevices.Visibility = Visibility.Collapsed;
        }
        // Non-developers keep the add-device form but not the device list, and they lose the
        // developer tab.
        if (!IsDeveloper) { DevicesListCard.Visibility = TabDev.Visibility = Visibility.Collapsed; }
    }

    /// <summary>
    /// True while impersonating, or for an admin whose organization flags the user as owner.
    /// </summary>
    private static bool IsDeveloper =>
        App.Api.User is { Impersonating: true } ||
        (App.Api.User?.Org?.IsOwner == true && App.Api.IsAdmin);

    private async void Tab_Checked(object sender, RoutedEventArgs e)
    {
        // Checked can fire while XAML is still loading, before the named pages exist.
        if (AccountPage == null) { return; }
        AccountPage.Visibility = TabAccount.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
        UsersPage.Visibility = TabUsers.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
        BranchesPage.Visibility = TabBranches.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
        DevicesPage.Visibility = TabDevices.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
        DevPage.Visibility = TabDev.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
        // Uses the same tab order as the visibility lines, and falls back to the account page when
        // no other tab is checked.
        FrameworkElement page = TabUsers.IsChecked == true ? UsersPage
            : TabBranches.IsChecked == true ? BranchesPage
            : TabDevices.IsChecked == true ? DevicesPage
            : TabDev.IsChecked == true ? DevPage : AccountPage;
        Ui.FadeIn(page);
        if (page == UsersPage && !_usersLoaded) { _usersLoaded = true; await LoadUsersAsync(); }
        if (page == BranchesPage && !_branchesLoaded) { _branchesLoaded = true; await LoadBranchesAsync(); }
        if (page == DevicesPage && !_devicesLoaded)
        {
            _devicesLoaded = true;
            // Developers get the device table. Other users only need the branch list for the
            // device branch picker.
            if (IsDeveloper) { await LoadDevicesAsync(); } else { await LoadDeviceBranchesAsync(); }
        }
        // No flag here, so the counts are fetched again on every visit.
        if (page == DevPage) { await LoadDevSummaryAsync(); }
    }

    private async void CheckUpdate_Click(object sender, RoutedEventArgs e)
    {
        CheckUpdateButton.IsEnabled = false;
        UpdateStatus.Text = Loc.T("update_checking");
        UpdateStatus.Visibility = Visibility.Visible;
        var server = Settings.Load().ServerUrl;
        var info = await Updater.CheckAsync(server);
        CheckUpdateButton.IsEnabled = true;
        // A null result counts as up to date, and the status line stays visible to say so.
        if (info == null) { UpdateStatus.Text = Loc.T("update_latest"); return; }
        UpdateStatus.Visibility = Visibility.Collapsed;
        // UpdateDialog gets the server URL and runs its own check and prompt.
        await UpdateDialog.CheckAndPromptAsync(Window.GetWindow(this), server);
    }

    private async void ChangePassword_Click(object sender, RoutedEventArgs e)
    {
        // Only the new password is checked locally: at least 8 characters, and both entries must
        // match. The old password is sent as typed.
        if (NewPass.Password.Length < 8) { Ui.Warn(Loc.T("password_rule")); return; }
        if (NewPass.Password != NewPass2.Password) { Ui.Warn(Loc.T("password_mismatch")); return; }

        ChangePassButton.IsEnabled = false;
        TokenResult? result = null;
        var ok = await Ui.Run(async () =>
        {
            result = await App.Api.PostAsync<TokenResult>("/auth/change-password",
                new Dictionary<string, object?>
                {
                    ["old_password"] = OldPass.Password,
                    ["new_password"] = NewPass.Password
                });
        });
        ChangePassButton.IsEnabled = true;
        // On failure the fields stay filled so the user can retry.
        if (!ok) { return; }

        // When the server returns a token, the live API client switches to it. It is written to
        // settings only when the user chose to stay signed in and a token is already stored, so no
        // new stored token is created.
        if (!string.IsNullOrEmpty(result?.Token))
        {
            App.Api.UpdateToken(result!.Token);
            var s = Settings.Load();
            if (s.StaySignedIn && !string.IsNullOrEmpty(s.ProtectedToken))
            {
                s.SetToken(result.Token);
                s.Save();
            }
        }
        OldPass.Clear(); NewPass.Clear(); NewPass2.Clear();
        Ui.Info(Loc.T("password_changed"));
    }

    private async Task LoadUsersAsync()
    {
        // Starts empty so the employee picker is still assigned a list if the second request does
        // not finish.
        List<Employee> employees = new();
        await Ui.Run(async () =>
        {
            UsersTable.ItemsSource = await App.Api.GetAsync<List<UserAccount>>("/auth/users");
            employees = await App.Api.GetAsync<List<Employee>>("/employees?status=active");
        });
        NewUserEmp.ItemsSource = employees
            .Select(x => new EmployeeDialog.Option(x.Id, $"{x.FullName} ({x.Code})")).ToList();
        // With no active employees nothing is selected, so AddUser warns when the employee role is
        // chosen.
        NewUserEmp.SelectedIndex = employees.Count > 0 ? 0 : -1;
    }

    private void Role_Changed(object sender, SelectionChangedEventArgs e)
    {
        if (NewUserEmpPanel == null) { return; }
        // The role comes from the ComboBoxItem Tag. Only "employee" shows the employee picker.
        var role = (NewUserRole.SelectedItem as ComboBoxItem)?.Tag as string;
        NewUserEmpPanel.Visibility = role == "employee" ? Visibility.Visible : Visibility.Collapsed;
    }

    private async void AddUser_Click(object sender, RoutedEventArgs e)
    {
        var username = NewUserName.Text.Trim();
        // A missing Tag falls back to "manager".
        var role = (NewUserRole.SelectedItem as ComboBoxItem)?.Tag as string ?? "manager";
        if (username.Length < 3) { Ui.Warn(Loc.T("username_rule")); return; }
        if (NewUserPass.Password.Length < 8) { Ui.Warn(Loc.T("password_rule")); return; }
        var empId = (NewUserEmp.SelectedItem as EmployeeDialog.Option)?.Id;
        // Only the employee role needs a linked employee. For other roles employee_id is sent as
        // null even if the picker has a selection.
        if (role == "employee" && empId == null) { Ui.Warn(Loc.T("select_employee")); return; }

        var ok = await Ui.Run(async () =>
            await App.Api.PostAsync<UserAccount>("/auth/users", new Dictionary<string, object?>
            {
                ["username"] = username,
                ["password"] = NewUserPass.Password,
                ["role"] = role,
                ["employee_id"] = role == "employee" ? empId : null
            }));
        if (!ok) { return; }
        NewUserName.Clear();
        NewUserPass.Clear();
        // Reloading refreshes both the users table and the employee picker.
        await LoadUsersAsync();
        Ui.Info(Loc.T("user_created", username));
    }

    private UserAccount? SelectedUser()
    {
        // Shows a prompt and returns null when no row is selected, so callers simply return.
        if (UsersTable.SelectedItem is UserAccount u) { return u; }
        Ui.Info(Loc.T("select_user"));
        return null;
    }

    private async void ResetPass_Click(object sender, RoutedEventArgs e)
    {
        if (SelectedUser() is not { } user) { return; }
        if (!Ui.Confirm(Loc.T("confirm_reset", user.Username))) { return; }

        // Generated once before the request, so the value sent to the server is the same one
        // copied and shown.
        var newPassword = NewPassword();
        var ok = await Ui.Run(async () =>
            await App.Api.PutAsync<UserAccount>($"/auth/users/{user.Id}",
                new Dictionary<string, object?> { ["password"] = newPassword }));
        if (!ok) { return; }
        // Clipboard.SetText can throw when another process holds the clipboard. The password is
        // still shown in the message.
        try { Clipboard.SetText(newPassword); } catch { }
        Ui.Info(Loc.T("password_reset_done", user.Username, newPassword));
    }

    private async void ToggleUser_Click(object sender, RoutedEventArgs e)
    {
        if (SelectedUser() is not { } user) { return; }
        // The prompt and the new state both come from the row's current IsActive, and the request
        // sends its negation.
        if (!Ui.Confirm(Loc.T(user.IsActive ? "confirm_disable_user" : "confirm_enable_user", user.Username))) { return; }
        if (await Ui.Run(async () =>
                await App.Api.PutAsync<UserAccount>($"/auth/users/{user.Id}",
                    new Dictionary<string, object?> { ["is_active"] = !user.IsActive })))
        {
            await LoadUsersAsync();
        }
    }

    private void TrustedDevices_Click(object sender, RoutedEventArgs e)
    {
        if (SelectedUser() is not { } user) { return; }
        TrustedDevicesDialog.Show(Window.GetWindow(this)!, user);
    }

    // رمز از منبع امن تولید می‌شود؛ مدیر آن را در کلیپ‌بورد/اعلان می‌بیند.
    private static string NewPassword()
    {
        const string upper = "ABCDEFGHJKLMNPQRSTUVWXYZ", lower = "abcdefghjkmnpqrstuvwxyz", digit = "23456789";
        var pool = upper + lower;
        var chars = new char[10];
        for (int i = 0; i < chars.Length; i++)
        {
            // Positions 4, 7 and 8 always take a digit and the other seven take letters, so the
            // result is "Sz-" plus 10 characters, 13 in all.
            var set = i is 4 or 7 or 8 ? digit : pool;   // رقم الزامی
            chars[i] = set[RandomNumberGenerator.GetInt32(set.Length)];
        }
        return "Sz-" + new string(chars);
    }

    private async Task LoadBranchesAsync()
    {
        // If the request fails, _branches keeps its previous list and the tables are refilled from
        // it.
        await Ui.Run(async () => _branches = await App.Api.GetAsync<List<Branch>>("/branches"));
        BranchesTable.ItemsSource = _branches;
        // The first option has a null Id, so picking it sends a null branch_id for the device.
        var opts = new List<EmployeeDialog.Option> { new(null, Loc.T("no_branch")) };
        opts.AddRange(_branches.Select(b => new EmployeeDialog.Option(b.Id, b.Name)));
        DeviceBranch.ItemsSource = opts;
        DeviceBranch.SelectedIndex = 0;
    }

    /// <summary>
    /// Returns null with bad false when nothing remains after Ui.Digits, a number when it parses,
    /// and null with bad true otherwise. The caller can then tell empty input from invalid input.
    /// </summary>
    private static double? ParseNumber(string text, out bool bad)
    {
        bad = false;
        var t = Ui.Digits(text);
        if (t.Length == 0) { return null; }
        // Invariant culture makes "." the decimal separator whatever the system locale is,
        // matching how Branch_DoubleClick writes the values back.
        if (double.TryParse(t, System.Globalization.NumberStyles.Float,
            System.Globalization.CultureInfo.InvariantCulture, out var v)) { return v; }
        bad = true;
        return null;
    }

    private async void SaveBranch_Click(object sender, RoutedEventArgs e)
    {
        var name = BranchName.Text.Trim();
        if (name.Length == 0) { Ui.Warn(Loc.T("branch_name_required")); return; }
        var lat = ParseNumber(BranchLat.Text, out var badLat);
        var lng = ParseNumber(BranchLng.Text, out var badLng);
        var rad = ParseNumber(BranchRadius.Text, out var badRad);
        // Latitude and longitude must be both set or both empty and within range, and a radius, if
        // given, must be 20 to 5000. For example, latitude 35.7 with an empty longitude is
        // rejected.
        if (badLat || badLng || badRad || (lat is < -90 or > 90) || (lng is < -180 or > 180)
            || (rad is < 20 or > 5000) || (lat == null) != (lng == null))
        {
            Ui.Warn(Loc.T("location_invalid")); return;
        }
        // The radius is cut to an int, so 150.9 is sent as 150. An empty radius is sent as null.
        var body = new Dictionary<string, object?>
        {
            ["name"] = name,
            ["latitude"] = lat,
            ["longitude"] = lng,
            ["radius_m"] = rad == null ? null : (object)(int)rad
        };
        // Copied before the await so the request uses the branch chosen when Save was pressed,
        // even if the form is reset meanwhile.
        var editing = _editingBranch;
        if (!await Ui.Run(async () =>
        {
            if (editing == null) { await App.Api.PostAsync<Branch>("/branches", body); }
            else { await App.Api.PutAsync<Branch>($"/branches/{editing.Id}", body); }
        })) { return; }
        // The form is reset only after a successful save, so a failed save keeps the input.
        ResetBranchForm();
        await LoadBranchesAsync();
    }

    private void Branch_DoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        if (BranchesTable.SelectedItem is not Branch b) { return; }
        _editingBranch = b;
        BranchName.Text = b.Name;
        BranchLat.Text = b.Latitude?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? "";
        BranchLng.Text = b.Longitude?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? "";
        // The radius is written with invariant culture so it parses back the same way on save.
        BranchRadius.Text = b.RadiusM.ToString(System.Globalization.CultureInfo.InvariantCulture);
        BranchSaveText.Text = Loc.T("save");
        BranchCancel.Visibility = Visibility.Visible;
        BranchName.Focus();
    }

    private void CancelBranch_Click(object sender, RoutedEventArgs e) => ResetBranchForm();

    private void ResetBranchForm()
    {
        _editingBranch = null;
        BranchName.Clear();
        BranchLat.Clear();
        BranchLng.Clear();
        // The default radius of 150 lies inside the accepted 20 to 5000.
        BranchRadius.Text = "150";
        BranchSaveText.Text = Loc.T("add_branch");
        BranchCancel.Visibility = Visibility.Collapsed;
    }

    private async Task LoadDeviceBranchesAsync()
    {
        // Shares _branchesLoaded with the branches tab, so branches are fetched at most once
        // between the two.
        if (!_branchesLoaded) { _branchesLoaded = true; await LoadBranchesAsync(); }
    }

    private async Task LoadDevicesAsync()
    {
        // Branches must be present before the name lookup below.
        if (!_branchesLoaded)
        {
            _branchesLoaded = true;
            await LoadBranchesAsync();
        }
        List<KioskDevice> devices = new();
        await Ui.Run(async () => devices = await App.Api.GetAsync<List<KioskDevice>>("/devices"));
        foreach (var d in devices)
        {
            // Shows "-" when BranchId is null or matches no loaded branch.
            d.BranchName = _branches.FirstOrDefault(b => b.Id == d.BranchId)?.Name ?? "-";
        }
        DevicesTable.ItemsSource = devices;
    }

    private async void AddDevice_Click(object sender, RoutedEventArgs e)
    {
        var name = DeviceName.Text.Trim();
        if (name.Length == 0) { Ui.Warn(Loc.T("device_name_required")); return; }
        NewDeviceResult? created = null;
        // Stops both on failure and on an empty response, since the device key below comes from
        // it.
        if (!await Ui.Run(async () => created = await App.Api.PostAsync<NewDeviceResult>("/devices",
            new Dictionary<string, object?>
            {
                ["name"] = name,
                ["branch_id"] = (DeviceBranch.SelectedItem as EmployeeDialog.Option)?.Id
            })) || created == null) { return; }
        DeviceName.Clear();
        try { Clipboard.SetText(created.DeviceKey); } catch { }
        Ui.Info(Loc.T("device_key_shown", created.DeviceKey));
        // Only developers have a device list to refresh.
        if (IsDeveloper) { await LoadDevicesAsync(); }   // فهرست توسعه‌دهنده
    }

    private async void ToggleDevice_Click(object sender, RoutedEventArgs e)
    {
        if (DevicesTable.SelectedItem is not KioskDevice d) { Ui.Info(Loc.T("select_device")); return; }
        // Unlike delete, toggling asks for no confirmation, and it sends the negation of the row's
        // IsActive.
        if (await Ui.Run(async () => await App.Api.PutAsync<KioskDevice>(
            $"/devices/{d.Id}", new Dictionary<string, object?> { ["is_active"] = !d.IsActive })))
        { await LoadDevicesAsync(); }
    }

    private async void DeleteDevice_Click(object sender, RoutedEventArgs e)
    {
        if (DevicesTable.SelectedItem is not KioskDevice d) { Ui.Info(Loc.T("select_device")); return; }
        if (!Ui.Confirm(Loc.T("delete_device_q", d.Name))) { return; }
        // The typed response is ignored; only success triggers the reload.
        if (await Ui.Run(async () => await App.Api.DeleteAsync<TokenResult>($"/devices/{d.Id}")))
        { await LoadDevicesAsync(); }
    }

    // ================= توسعه‌دهنده =================
    private async Task LoadDevSummaryAsync()
    {
        // Cleared first so that a failed request leaves an empty summary instead of old counts.
        DevSummary.Text = "";
        DevSummaryInfo? s = null;
        await Ui.Run(async () => s = await App.Api.GetAsync<DevSummaryInfo>("/dev/summary"));
        if (s == null) { return; }
        // Each count passes through Loc.Ltr before being placed into the localized text.
        DevSummary.Text = Loc.T("dev_summary",
            s.Org?.Name ?? "", Loc.Ltr(s.Employees.ToString()), Loc.Ltr(s.Faces.ToString()),
            Loc.Ltr(s.Records.ToString()), Loc.Ltr(s.Devices.ToString()), Loc.Ltr(s.Shifts.ToString()));
    }

    // ترکیب کامل: هشدار → رمز مالک → تایپ نام → اجرا.
    private async void Wipe_Click(object sender, RoutedEventArgs e)
    {
        // The button Tag gives the wipe scope (records, employees, devices or all) and picks
        // the warning text.
        var scope = (string?)(sender as FrameworkElement)?.Tag ?? "";
        var orgName = App.Api.User?.Org?.Name ?? "";
        // The warning key is built from the scope, for example "wipe_warn_records".
        if (!Ui.Confirm(Loc.T("wipe_warn_" + scope, orgName))) { return; }

        var password = PasswordPrompt.Ask(Window.GetWindow(this)!, Loc.T("owner_confirm"));
        // A null result means the prompt was cancelled, and the wipe stops. The same holds for the
        // name prompt.
        if (password == null) { return; }
        // The typed name is not compared here; it is sent as "confirm" with the request.
        var typed = TextPrompt(Loc.T("wipe_type_name", orgName));
        if (typed == null) { return; }

        WipeResult? result = null;
        if (!await Ui.Run(async () => result = await App.Api.PostAsync<WipeResult>("/dev/wipe",
            new Dictionary<string, object?>
            {
                ["scope"] = scope,
                ["owner_password"] = password,
                ["confirm"] = typed
            }))) { return; }
        Ui.Info(Loc.T("wipe_done"));
        // Reloads the summary so the counts after the wipe are shown.
        await LoadDevSummaryAsync();
    }

    private string? TextPrompt(string message)
    {
        // Builds a modal text-input dialog in code, with the app's card and button styles.
        var box = new TextBox { Margin = new Thickness(0, 10, 0, 14) };
        string? result = null;
        var ok = new Button
        {
            Content = Loc.T("confirm"), Style = (Style)FindResource("DangerButton"), IsDefault = true
        };
        var cancel = new Button
        {
            Content = Loc.T("cancel"), Style = (Style)FindResource("SecondaryButton"),
            IsCancel = true, Margin = new Thickness(8, 0, 8, 0)
        };
        var panel = new StackPanel();
        panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });
        panel.Children.Add(box);
        panel.Children.Add(new StackPanel { Orientation = Orientation.Horizontal, Children = { ok, cancel } });
        var win = new Window
        {
            Title = Loc.T("tab_dev"), Width = 460, SizeToContent = SizeToContent.Height,
            ResizeMode = ResizeMode.NoResize, Owner = Window.GetWindow(this), WindowStartupLocation = WindowStartupLocation.CenterOwner,
            FlowDirection = Loc.Instance.Flow, Background = (Brush)FindResource("PageBrush"),
            Content = new Border
            {
                Style = (Style)FindResource("Card"), Margin = new Thickness(16), Padding = new Thickness(18),
                Child = panel
            }
        };
        ThemeManager.Attach(win);
        // result is set only by OK. IsDefault and IsCancel bind Enter and Escape, and cancelling
        // or closing returns null, while an empty entry returns "".
        ok.Click += (_, _) => { result = box.Text; win.DialogResult = true; };
        // Focus is set on Loaded because the box cannot take focus before it is shown.
        box.Loaded += (_, _) => box.Focus();
        return win.ShowDialog() == true ? result : null;
    }
}
