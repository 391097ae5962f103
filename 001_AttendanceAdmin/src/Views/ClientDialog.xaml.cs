/*
 * Creates or edits a client organisation. The constructor fills the restaurant picker with display
 * options and keeps a parallel id list in its Tag, so entry i of one matches id i of the other.
 * Save_Click validates the form, reads the id back by selected index and builds a request body,
 * then posts to /owner/orgs or puts to /owner/orgs/{id}. On success DialogResult becomes true, and
 * for a new org Created holds the server's response.
 */
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using AttendanceAdmin.Models;
using AttendanceAdmin.Services;

namespace AttendanceAdmin.Views;

public partial class ClientDialog : Window
{
    private readonly OrgRow? _org;

    /// <summary>
    /// Set only when a new org is created.
    /// </summary>
    public OrgCreated? Created { get; private set; }

    public ClientDialog(OrgRow? org, List<DortaniaRestaurant> restaurants)
    {
        InitializeComponent();
        ThemeManager.Attach(this);
        _org = org;

        TitleText.Text = Loc.T(org == null ? "new_client" : "edit_client");

        // Entry 0 is "no link" and pairs with a null id.
        var opts = new List<EmployeeDialog.Option> { new(null, Loc.T("no_link")) };
        var ids = new List<string?> { null };
        // Offers restaurants that are unlinked or already linked to this org.
        foreach (var r in restaurants.Where(r => r.LinkedOrg == null || r.LinkedOrg.Id == org?.Id))
        {
            // Each option's value equals its index in the list.
            opts.Add(new(opts.Count, $"{r.Name}  ({Loc.T("import_count", r.Employees)})"));
            ids.Add(r.RestaurantId);
        }
        // A linked restaurant missing from the list gets its own entry, so saving keeps the link.
        if (org?.DortaniaRestaurantId is { } linked && !ids.Contains(linked))
        {
            opts.Add(new(opts.Count, linked));
            ids.Add(linked);
        }
        RestaurantBox.ItemsSource = opts;
        RestaurantBox.Tag = ids;
        // The org's id is in the list, and a null id matches entry 0.
        RestaurantBox.SelectedIndex = Math.Max(0, ids.IndexOf(org?.DortaniaRestaurantId));

        if (org == null)
        {
            EndBox.SelectedDate = DateTime.Today.AddMonths(1);
        }
        else
        {
            // The admin username is asked only for new orgs; the owner org has no end date to
            // edit.
            AdminPanel.Visibility = Visibility.Collapsed;
            NameBox.Text = org.Name;
            EndBox.SelectedDate = Ui.ParseDate(org.SubscriptionEnds);
            MaxBox.Text = org.MaxEmployees?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? "";
            NotesBox.Text = org.Notes ?? "";
            if (org.IsOwner) EndPanel.Visibility = Visibility.Collapsed;
        }

        Loaded += (_, _) => NameBox.Focus();
    }

    private async void Save_Click(object sender, RoutedEventArgs e)
    {
        var name = NameBox.Text.Trim();
        if (name.Length == 0) { Ui.Warn(Loc.T("client_name_required")); return; }

        int? max = null;
        var maxText = Ui.Digits(MaxBox.Text);
        if (maxText.Length > 0)
        {
            // NumberStyles.None rejects signs and separators. Values above int.MaxValue fail to
            // parse, and 0 is refused. Empty text means no limit: omitted on create, null on edit.
            if (!int.TryParse(maxText, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out var m) || m < 1)
            {
                Ui.Warn(Loc.T("max_invalid"));
                return;
            }
            max = m;
        }

        var ids = (List<string?>)RestaurantBox.Tag;
        // A selected index of -1 yields no restaurant.
        var rid = RestaurantBox.SelectedIndex >= 0 ? ids[RestaurantBox.SelectedIndex] : null;

        var body = new Dictionary<string, object?>
        {
            ["name"] = name,
            ["notes"] = NotesBox.Text.Trim(),
        };
        // On create these keys are left out when empty; on edit they are always sent, so editing
        // with an empty max sends max_employees as null.
        if (max.HasValue || _org != null) body["max_employees"] = max;
        if (rid != null || _org != null) body["dortania_restaurant_id"] = rid;
        // The developer's own tenant is never time-limited.
        if (_org?.IsOwner != true && EndBox.SelectedDate is { } d)
            body["subscription_ends"] = Ui.Date(d);

        SaveButton.IsEnabled = false;
        bool ok;
        if (_org == null)
        {
            var admin = AdminBox.Text.Trim();
            // Accepts 3 to 64 letters, digits, underscore, dot, hyphen or @; "ab" fails on length
            // and "a b" on the space.
            if (!System.Text.RegularExpressions.Regex.IsMatch(admin, @"^[A-Za-z0-9_.\-@]{3,64}$"))
            {
                // Re-enabled here because this early return skips the re-enable below.
                SaveButton.IsEnabled = true;
                Ui.Warn(Loc.T("admin_username_hint"));
                return;
            }
            body["admin_username"] = admin;
            // Ui.Run reports success; the button is re-enabled either way, and only success closes
            // the dialog.
            ok = await Ui.Run(async () =>
            {
                Created = await App.Api.PostAsync<OrgCreated>("/owner/orgs", body);
            });
        }
        else
        {
            ok = await Ui.Run(async () =>
            {
                await App.Api.PutAsync<OrgRow>($"/owner/orgs/{_org.Id}", body);
            });
        }
        SaveButton.IsEnabled = true;

        if (ok) DialogResult = true;
    }
}
