/*
 * Lists shifts from the server and adds new ones. The first Loaded event fills the table from
 * /shifts. Add_Click checks the input, posts the shift, clears the name and reloads the table so
 * it shows the server's list.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using AttendanceAdmin.Models;
using AttendanceAdmin.Services;

namespace AttendanceAdmin.Views;

public partial class ShiftsView : UserControl
{
    /// <summary>
    /// Accepts 24-hour HH:mm only: 09:30 and 23:59 match, while 24:00 and 9:30 do not.
    /// </summary>
    private static readonly Regex TimePattern = new(@"^([01]\d|2[0-3]):[0-5]\d$");
    private bool _ready;

    public ShiftsView()
    {
        InitializeComponent();
        // Loaded can fire again when the view is re-added to the visual tree, so the flag limits
        // the fetch to the first time.
        Loaded += async (_, _) => { if (_ready) return; _ready = true; await LoadAsync(); };
    }

    private async Task LoadAsync()
    {
        await Ui.Run(async () => Table.ItemsSource = await App.Api.GetAsync<List<Shift>>("/shifts"));
    }

    private async void Add_Click(object sender, RoutedEventArgs e)
    {
        var name = NameBox.Text.Trim();
        var start = Ui.Digits(StartBox.Text);
        var end = Ui.Digits(EndBox.Text);
        if (name.Length == 0 || !TimePattern.IsMatch(start) || !TimePattern.IsMatch(end)) { Ui.Warn(Loc.T("shift_invalid")); return; }
        // NumberStyles.None accepts digits only, so a sign, space or separator fails and both
        // values are non-negative.
        if (!int.TryParse(Ui.Digits(GraceBox.Text), NumberStyles.None, CultureInfo.InvariantCulture, out var grace)
            || !int.TryParse(Ui.Digits(BreakBox.Text), NumberStyles.None, CultureInfo.InvariantCulture, out var breakMinutes))
        { Ui.Warn(Loc.T("numbers_invalid")); return; }
        // A false result from Ui.Run leaves the form filled in and skips the reload.
        if (!await Ui.Run(async () => await App.Api.PostAsync<Shift>("/shifts", new { name, start, end, grace, breakMinutes }))) return;
        NameBox.Text = "";
        await LoadAsync();
    }
}
