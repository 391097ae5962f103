/*
 * Lists attendance events for a date range, optionally for one employee. Users can add an event
 * through PunchDialog, and admins can delete the selected one. On first load the view fetches the
 * employees, builds the filter list with an all entry and loads the table. Only after that does it
 * wire the date and employee change handlers, so the initial setup does not trigger extra reloads.
 * Every change, refresh, add or delete reruns LoadAsync, which rebuilds the query and replaces the
 * table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using AttendanceAdmin.Models;
using AttendanceAdmin.Services;

namespace AttendanceAdmin.Views;

/// <summary>รายการเวลาออก-เข้า — เพิ่ม/ลบ</summary>
public partial class PunchesView : UserControl
{
    private List<Employee> _employees = new();
    /// <summary>
    /// Set on the first Loaded event; WPF can raise Loaded again when the control is re-added to
    /// the visual tree, and this guard keeps the fetch and handler wiring from running twice.
    /// </summary>
    private bool _ready;

    public PunchesView()
    {
        InitializeComponent();
        // The default range covers seven days ending today.
        FromBox.SelectedDate = DateTime.Today.AddDays(-6);
        ToBox.SelectedDate = DateTime.Today;
        if (!App.Api.IsAdmin)
            DeleteButton.Visibility = Visibility.Collapsed;

        Loaded += async (_, _) =>
        {
            if (_ready) return;
            _ready = true;
            await Ui.Run(async () => _employees = await App.Api.GetAsync<List<Employee>>("/employees"));
            // The option with a null Id means no employee filter, so LoadAsync leaves employee_id
            // out of the query.
            var options = new List<EmployeeDialog.Option> { new(null, Loc.T("filter_all")) };
            options.AddRange(_employees.Select(e => new EmployeeDialog.Option(e.Id, $"{e.FullName} ({e.Code})")));
            EmployeeBox.ItemsSource = options;
            EmployeeBox.SelectedIndex = 0;
            await LoadAsync();
            FromBox.SelectedDateChanged += async (_, _) => await LoadAsync();
            ToBox.SelectedDateChanged += async (_, _) => await LoadAsync();
            EmployeeBox.SelectionChanged += async (_, _) => await LoadAsync();
        };
    }

    private async Task LoadAsync()
    {
        var from = FromBox.SelectedDate ?? DateTime.Today;
        var to = ToBox.SelectedDate ?? DateTime.Today;
        // An inverted range only warns; the table keeps its previous rows.
        if (to < from)
        {
            Ui.Warn(Loc.T("range_invalid"));
            return;
        }
        var path = $"/attendance/events?from={Ui.Date(from)}&to={Ui.Date(to)}";
        if ((EmployeeBox.SelectedItem as EmployeeDialog.Option)?.Id is { } employeeId)
            path += $"&employee_id={employeeId}";

        var list = new List<PunchEvent>();
        // When the request does not succeed, the method returns before touching the table, so the
        // previous rows and count stay shown.
        if (!await Ui.Run(async () => list = await App.Api.GetAsync<List<PunchEvent>>(path)))
            return;
        Table.ItemsSource = list;
        CountText.Text = Loc.T("punch_count", list.Count);
    }

    private async void Refresh_Click(object sender, RoutedEventArgs e) => await LoadAsync();

    private async void Add_Click(object sender, RoutedEventArgs e)
    {
        // Only active employees are offered, and the current filter becomes the preset; with the
        // all option, or a filtered employee who is not active, the dialog selects its first
        // entry.
        var dialog = new PunchDialog(_employees.Where(x => x.Status == "active").ToList(),
            (EmployeeBox.SelectedItem as EmployeeDialog.Option)?.Id) { Owner = Window.GetWindow(this) };
        if (dialog.ShowDialog() == true)
            await LoadAsync();
    }

    private async void Delete_Click(object sender, RoutedEventArgs e)
    {
        if (Table.SelectedItem is not PunchEvent punch)
        {
            Ui.Info(Loc.T("select_punch"));
            return;
        }
        // The confirmation names the event type, employee and time so the user can see which row
        // will be removed.
        if (!Ui.Confirm(Loc.T("confirm_delete_punch", punch.TypeText, punch.FullName, punch.TimeText)))
            return;
        if (await Ui.Run(async () => await App.Api.DeleteAsync<OkResult>($"/attendance/events/{punch.Id}")))
            await LoadAsync();
    }
}
