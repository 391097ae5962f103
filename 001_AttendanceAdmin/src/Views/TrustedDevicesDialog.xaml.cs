/*
 * Modal list of one user's trusted devices, with revoke. Show builds the window for that user.
 * Every Loaded event fetches the devices. A successful delete fetches them again, so the table and
 * the empty-state text stay current.
 */
using System.Windows;
using AttendanceAdmin.Models;
using AttendanceAdmin.Services;

namespace AttendanceAdmin.Views;

public partial class TrustedDevicesDialog : Window
{
    private readonly UserAccount _user;

    /// <summary>
    /// The constructor is private, so the dialog is opened only through Show.
    /// </summary>
    private TrustedDevicesDialog(UserAccount user)
    {
        InitializeComponent();
        ThemeManager.Attach(this);
        _user = user;
        TitleText.Text = Loc.T("trusted_title", user.Username);
        Loaded += async (_, _) => await LoadAsync();
    }

    private async Task LoadAsync()
    {
        // Starts empty, so a failed fetch still ends with an empty table and the empty-state text
        // shown.
        var items = new List<TrustedDevice>();
        await Ui.Run(async () => items = await App.Api.GetAsync<List<TrustedDevice>>($"/auth/users/{_user.Id}/trusted-devices"));
        Table.ItemsSource = items;
        EmptyText.Visibility = items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
    }

    private async void Revoke_Click(object sender, RoutedEventArgs e)
    {
        if (Table.SelectedItem is not TrustedDevice device)
        {
            Ui.Info(Loc.T("trusted_select"));
            return;
        }
        if (!Ui.Confirm(Loc.T("trusted_revoke_q", device.Name, _user.Username))) return;
        // The list reloads only when the delete succeeded; after a failure the old rows stay.
        if (await Ui.Run(async () => await App.Api.DeleteAsync<OkResult>($"/auth/users/{_user.Id}/trusted-devices/{device.Id}")))
            await LoadAsync();
    }

    public static void Show(Window? owner, UserAccount user)
    {
        var window = new TrustedDevicesDialog(user);
        // A null owner leaves the window without an owner.
        if (owner != null) window.Owner = owner;
        window.ShowDialog();
    }
}
