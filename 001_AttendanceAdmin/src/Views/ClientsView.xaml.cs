/*
 * Shows the owner's list of client organizations and runs account actions on the selected one.
 * LoadAsync fetches the organizations and an optional Dortania restaurant list, fills each row's
 * RestaurantName and binds the grid; every action handler reloads through it after a successful
 * change. Each handler first calls Selected(), which shows a notice and returns null when no row
 * is selected. It then sends the request through Ui.Run and either reloads or shows credentials,
 * codes or keys in SecretDialog. Enter_Click stores the owner's session before switching the API
 * client to the organization's session.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using AttendanceAdmin.Models;
using AttendanceAdmin.Services;

namespace AttendanceAdmin.Views;

public partial class ClientsView : UserControl
{
    /// <summary>
    /// Loaded can fire again when the control is re-added to the visual tree, so this flag limits
    /// the automatic load to the first time; Refresh_Click reloads on demand.
    /// </summary>
    private bool _ready;
    /// <summary>
    /// Replaced on every LoadAsync and passed to ClientDialog, so the dialogs see the list from the
    /// most recent load, or an empty list if that fetch failed.
    /// </summary>
    private List<DortaniaRestaurant> _restaurants = new();

    public ClientsView()
    {
        InitializeComponent();
        Loaded += async (_, _) => { if (_ready) return; _ready = true; await LoadAsync(); };
    }

    private async Task LoadAsync()
    {
        // Starts empty so the loop and binding below still have a list if the lambda ends before
        // assigning it; the result of Ui.Run is not checked here.
        var orgs = new List<OrgRow>();
        await Ui.Run(async () =>
        {
            orgs = await App.Api.GetAsync<List<OrgRow>>("/owner/orgs");
            // Dortania restaurants are optional — the grid still loads if Dortania is
            // not configured or the restaurant list cannot be fetched.
            try { _restaurants = await App.Api.GetAsync<List<DortaniaRestaurant>>("/owner/dortania/restaurants"); }
            catch (ApiException) { _restaurants = new List<DortaniaRestaurant>(); }
        });
        // Shows the matching restaurant name, else the raw Dortania id, else "-". An id with no match
        // in the list, such as when the list is empty, is shown as-is.
        foreach (var o in orgs)
            o.RestaurantName = _restaurants.FirstOrDefault(r => r.RestaurantId == o.DortaniaRestaurantId)?.Name
                               ?? (o.DortaniaRestaurantId ?? "-");
        // Assigning a new list replaces the rows, so any selection is cleared after each reload.
        Table.ItemsSource = orgs;
    }

    /// <summary>
    /// Every action handler starts here; a null return means the user has already been told to pick
    /// a row.
    /// </summary>
    private OrgRow? Selected()
    {
        if (Table.SelectedItem is OrgRow o) return o;
        Ui.Info(Loc.T("select_client"));
        return null;
    }

    private async void Refresh_Click(object s, RoutedEventArgs e) => await LoadAsync();

    private async void Add_Click(object s, RoutedEventArgs e)
    {
        // A null organization puts the dialog in create mode.
        var d = new ClientDialog(null, _restaurants) { Owner = Window.GetWindow(this) };
        if (d.ShowDialog() != true) return;
        // Created is only checked after the dialog returns OK; the generated admin login is shown
        // once, and the list reloads whether or not it was set.
        if (d.Created is { } c)
            SecretDialog.Show(Window.GetWindow(this),
                Loc.T("client_created", c.Org.Name),
                new[] { (Loc.T("username"), c.Admin.Username), (Loc.T("password"), c.Admin.Password) },
                Loc.T("shown_once"), null);
        await LoadAsync();
    }

    private async void Edit_Click(object s, RoutedEventArgs e) => await EditSelected();
    private async void Table_DoubleClick(object s, MouseButtonEventArgs e) => await EditSelected();

    private async Task EditSelected()
    {
        // Shared by the Edit button and a double-click on a row; the list reloads only when the
        // dialog returns OK.
        if (Selected() is not { } org) return;
        var d = new ClientDialog(org, _restaurants) { Owner = Window.GetWindow(this) };
        if (d.ShowDialog() == true) await LoadAsync();
    }

    private async void Renew_Click(object s, RoutedEventArgs e)
    {
        if (Selected() is not { } org) return;
        if (org.IsOwner) { Ui.Info(Loc.T("owner_no_sub")); return; }
        // The button Tag holds the month count as text ("1", "3" or "12") from the XAML.
        var months = int.Parse((string)((FrameworkElement)s).Tag, CultureInfo.InvariantCulture);
        var baseDate = Ui.ParseDate(org.SubscriptionEnds);
        // A renewal extends a future end date and restarts an expired or unparseable one from
        // today. Example: with an end 2 months ahead, 3 months gives that end plus 3 months; with
        // an end in the past, 3 months gives today plus 3 months.
        var start = baseDate is null || baseDate < DateTime.Today ? DateTime.Today : baseDate.Value;
        // The same formatted text appears in the confirmation and is sent in the request, so the
        // user confirms exactly the date that is stored; the request also sets the status to
        // active.
        var newEnd = Ui.Date(start.AddMonths(months));
        if (!Ui.Confirm(Loc.T("confirm_renew", org.Name, newEnd))) return;
        if (await Ui.Run(async () => await App.Api.PutAsync<OrgRow>($"/owner/orgs/{org.Id}",
            new Dictionary<string, object?> { ["subscription_ends"] = newEnd, ["status"] = "active" })))
            await LoadAsync();
    }

    private async void Toggle_Click(object s, RoutedEventArgs e)
    {
        if (Selected() is not { } org) return;
        if (org.IsOwner) { Ui.Info(Loc.T("owner_no_sub")); return; }
        // Only the exact status "suspended" leads to reactivation; any other status, including an
        // unexpected one, leads to suspension.
        var suspend = org.Status != "suspended";
        if (!Ui.Confirm(Loc.T(suspend ? "confirm_suspend" : "confirm_activate", org.Name))) return;
        if (await Ui.Run(async () => await App.Api.PutAsync<OrgRow>($"/owner/orgs/{org.Id}",
            new Dictionary<string, object?> { ["status"] = suspend ? "suspended" : "active" })))
            await LoadAsync();
    }

    private async void Reset_Click(object s, RoutedEventArgs e)
    {
        if (Selected() is not { } org) return;
        // The owner must re-enter their password; null means the prompt was cancelled.
        var owner = PasswordPrompt.Ask(Window.GetWindow(this), Loc.T("owner_confirm"));
        if (owner is null) return;
        NewPasswordResult? result = null;
        // Stops when Ui.Run reports failure or the server returns no body, so the dialog is never
        // shown with missing credentials.
        if (!await Ui.Run(async () =>
            result = await App.Api.PostAsync<NewPasswordResult>($"/owner/orgs/{org.Id}/reset-password",
                new Dictionary<string, object?> { ["owner_password"] = owner }))
            || result is null) return;
        SecretDialog.Show(Window.GetWindow(this), Loc.T("support_new_pass", result.Username),
            new[] { (Loc.T("username"), result.Username), (Loc.T("password"), result.Password) },
            Loc.T("shown_once"), null);
    }

    private async void Code_Click(object s, RoutedEventArgs e)
    {
        if (Selected() is not { } org) return;
        var owner = PasswordPrompt.Ask(Window.GetWindow(this), Loc.T("owner_confirm"));
        if (owner is null) return;
        SupportCodeResult? result = null;
        if (!await Ui.Run(async () =>
            result = await App.Api.PostAsync<SupportCodeResult>($"/owner/orgs/{org.Id}/support-code",
                new Dictionary<string, object?> { ["owner_password"] = owner }))
            || result is null) return;
        SecretDialog.Show(Window.GetWindow(this), Loc.T("support_code_for", org.Name),
            new[] { (Loc.T("support_code"), result.Code) }, Loc.T("support_code_use"), result.ExpiresAt);
    }

    private async void AddDevice_Click(object s, RoutedEventArgs e)
    {
        if (Selected() is not { } org) return;
        NewDeviceResult? created = null;
        if (!await Ui.Run(async () => created = await App.Api.PostAsync<NewDeviceResult>(
            $"/owner/orgs/{org.Id}/devices", new Dictionary<string, object?> { ["name"] = Loc.T("door_device") })) || created is null) return;
        // Any clipboard exception is discarded so the key is still shown in the dialog below.
        try { Clipboard.SetText(created.DeviceKey); } catch { }
        SecretDialog.Show(Window.GetWindow(this), Loc.T("add_device") + " — " + org.Name,
            new[] { (Loc.T("device_key"), created.DeviceKey) }, Loc.T("device_key_use"), null);
    }

    private async void Enter_Click(object s, RoutedEventArgs e)
    {
        if (Selected() is not { } org) return;
        // The owner's token and user are captured before the switch; if either is missing, the
        // method returns without prompting.
        var ownerToken = App.Api.Token;
        if (ownerToken is null || App.Api.User is not { } ownerUser) return;
        var owner = PasswordPrompt.Ask(Window.GetWindow(this), Loc.T("owner_confirm"));
        if (owner is null) return;
        LoginResult? result = null;
        if (!await Ui.Run(async () => result = await App.Api.PostAsync<LoginResult>(
            $"/owner/orgs/{org.Id}/enter", new Dictionary<string, object?> { ["owner_password"] = owner }))
            || result is null) return;

        // Keep the owner session so the app can switch back.
        App.OwnerSession = (ownerToken, ownerUser);
        // From here, App.Api calls run under the organization's session until App.OwnerSession is
        // used to switch back.
        App.Api.SwitchSession(result.Token, result.User);

        // Reopen is only called when the view is hosted in a MainWindow.
        if (Window.GetWindow(this) is MainWindow main) main.Reopen();
    }

    private async void Activity_Click(object s, RoutedEventArgs e)
    {
        if (Selected() is not { } org) return;
        var rows = new List<ActivityRow>();
        // A failed fetch returns before any window is built.
        if (!await Ui.Run(async () => rows = await App.Api.GetAsync<List<ActivityRow>>($"/owner/orgs/{org.Id}/activity")))
            return;
        // The grid is built in code with a fixed height, read-only rows and three columns bound to
        // ActivityRow's display properties.
        var grid = new DataGrid { ItemsSource = rows, IsReadOnly = true, AutoGenerateColumns = false, Height = 420 };
        grid.Columns.Add(new DataGridTextColumn { Header = Loc.T("col_time"), Binding = new System.Windows.Data.Binding("TimeText"), Width = 150 });
        grid.Columns.Add(new DataGridTextColumn { Header = Loc.T("activity"), Binding = new System.Windows.Data.Binding("ActionText"), Width = new DataGridLength(1, DataGridLengthUnitType.Star) });
        grid.Columns.Add(new DataGridTextColumn { Header = Loc.T("username"), Binding = new System.Windows.Data.Binding("UserText"), Width = 160 });
        // FindResource throws if "PageBrush" or "Card" cannot be found; the window's flow
        // direction follows the current language.
        var win = new Window
        {
            Title = Loc.T("activity") + " — " + org.Name, Width = 640,
            SizeToContent = SizeToContent.Height, Owner = Window.GetWindow(this),
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            FlowDirection = Loc.Instance.Flow,
            Background = (System.Windows.Media.Brush)FindResource("PageBrush"),
            Content = new Border
            {
                Style = (Style)FindResource("Card"), Margin = new Thickness(16), Padding = new Thickness(6),
                Child = grid,
            },
        };
        // The theme is attached before ShowDialog, which blocks until the window is closed.
        ThemeManager.Attach(win);
        win.ShowDialog();
    }
}
