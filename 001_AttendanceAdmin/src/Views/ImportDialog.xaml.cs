/*
 * Lets a user pick a restaurant from the integration, preview what an import would create or
 * update, and then run it. On load the restaurant list is filled and the first entry is selected,
 * and that selection change triggers the preview. Import posts the same request without dry_run
 * and then refreshes the preview. The owner reads Changed after the dialog closes to decide
 * whether to reload.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using AttendanceAdmin.Models;
using AttendanceAdmin.Services;

namespace AttendanceAdmin.Views;

public partial class ImportDialog : Window
{
    /// <summary>
    /// Set to true only after an actual import finishes — disposing this
    /// dialog must not refresh the table every time.
    /// </summary>
    public bool Changed { get; private set; }

    /// <summary>
    /// This is null when nothing is selected or the list is empty.
    /// </summary>
    private DortaniaRestaurant? Selected => RestaurantBox.SelectedItem as DortaniaRestaurant;

    public ImportDialog()
    {
        InitializeComponent();
        ThemeManager.Attach(this);
        Loaded += async (_, _) =>
        {
            var restaurants = new List<DortaniaRestaurant>();
            // If Ui.Run reports failure, the box stays empty and no preview is ever requested.
            if (!await Ui.Run(async () => restaurants = await App.Api.GetAsync<List<DortaniaRestaurant>>(
                "/integrations/dortania/restaurants")))
            {
                return;
            }
            RestaurantBox.ItemsSource = restaurants;
            if (restaurants.Count == 0)
            {
                SummaryText.Text = Loc.T("import_no_restaurants");
            }
            else
            {
                // A preview is read-only, so loading it automatically for the
                // first restaurant costs nothing and saves a needless click.
                RestaurantBox.SelectedIndex = 0;
            }
        };
    }

    private async void Restaurant_Changed(object sender, SelectionChangedEventArgs e) => await PreviewAsync();

    private async Task PreviewAsync()
    {
        // The button is disabled and the old rows are cleared before the request, so a stale
        // preview cannot be imported while the new one is pending.
        ImportButton.IsEnabled = false;
        PreviewTable.ItemsSource = null;
        if (Selected is not { } restaurant) return;

        ImportPreview? preview = null;
        // With dry_run set to true, the server is asked to report what an import would do, and
        // nothing is applied here.
        await Ui.Run(async () => preview = await App.Api.PostAsync<ImportPreview>("/integrations/dortania/import",
            new Dictionary<string, object?> { ["restaurant_id"] = restaurant.RestaurantId, ["dry_run"] = true }));
        // A reply for a restaurant that is no longer selected is dropped.
        if (preview == null || Selected != restaurant) return;

        PreviewTable.ItemsSource = preview.Preview;
        // Example: Total 5, ToCreate 3 and ToUpdate 2 pass those three numbers into
        // import_summary. Total 0 shows import_none and leaves the button disabled.
        SummaryText.Text = preview.Total == 0
            ? Loc.T("import_none")
            : Loc.T("import_summary", preview.Total, preview.ToCreate, preview.ToUpdate);
        ImportButton.IsEnabled = preview.Total > 0;
    }

    private async void Import_Click(object sender, RoutedEventArgs e)
    {
        if (Selected is not { } restaurant) return;
        if (!Ui.Confirm(Loc.T("import_confirm", restaurant.Name))) return;

        // Disabling the button blocks a second submit while the request runs; it is re-enabled
        // only if the call fails or returns nothing.
        ImportButton.IsEnabled = false;
        ImportPreview? result = null;
        // This is the preview endpoint again, but without the dry_run key.
        if (!await Ui.Run(async () => result = await App.Api.PostAsync<ImportPreview>("/integrations/dortania/import",
               new Dictionary<string, object?> { ["restaurant_id"] = restaurant.RestaurantId })) || result == null)
        {
            ImportButton.IsEnabled = true;
            return;
        }

        Changed = true;
        Ui.Info(Loc.T("import_done", result.Created, result.Updated));
        // Re-previewing shows the state after the import, and if nothing remains, Total 0 keeps
        // the button disabled.
        await PreviewAsync();
    }
}
