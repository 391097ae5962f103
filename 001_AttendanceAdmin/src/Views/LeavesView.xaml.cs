/*
 * Lists leave requests filtered by status, lets a manager approve or reject pending ones, and
 * registers a leave through a window built in code. The Tag of the selected filter item becomes
 * the status query. Each successful decision or new leave reloads the list. Field labels and the
 * leave types come from Loc keys, and the styles come from resources.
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

public partial class LeavesView : UserControl
{
    /// <summary>
    /// Besides making the first load run once, this flag makes Filter_Changed ignore the
    /// SelectionChanged raised when the constructor sets FilterBox.SelectedIndex, before the view
    /// has loaded.
    /// </summary>
    private bool _ready;

    public LeavesView()
    {
        InitializeComponent();
        FilterBox.SelectedIndex = 0;
        Loaded += async (_, _) =>
        {
            if (_ready) return;
            _ready = true;
            await LoadAsync();
        };
    }

    private async Task LoadAsync()
    {
        await Ui.Run(async () =>
        {
            // Example: an item tagged "pending" requests "/attendance/leaves?status=pending", and
            // an item without a string Tag requests the unfiltered list.
            var status = (FilterBox.SelectedItem as ComboBoxItem)?.Tag as string ?? "";
            var path = "/attendance/leaves" + (status.Length > 0 ? $"?status={status}" : "");
            Table.ItemsSource = await App.Api.GetAsync<List<LeaveRequest>>(path);
        });
    }

    private async void Filter_Changed(object sender, SelectionChangedEventArgs e)
    {
        if (_ready) await LoadAsync();
    }

    private async void Approve_Click(object sender, RoutedEventArgs e) => await Decide("approved", "confirm_approve");

    private async void Reject_Click(object sender, RoutedEventArgs e) => await Decide("rejected", "confirm_reject");

    private async Task Decide(string status, string confirmKey)
    {
        if (Table.SelectedItem is not LeaveRequest leave)
        {
            Ui.Info(Loc.T("select_leave"));
            return;
        }
        // Only pending requests can be decided; any other status shows a message without calling
        // the API.
        if (leave.Status != "pending")
        {
            Ui.Info(Loc.T("already_decided"));
            return;
        }
        if (!Ui.Confirm(Loc.T(confirmKey, leave.FullName, leave.StartDate, leave.EndDate))) return;

        // The body is an object with a single status property, "approved" or "rejected". The list
        // reloads only when Ui.Run reports success.
        if (await Ui.Run(async () => await App.Api.PostAsync<LeaveRequest>(
            $"/attendance/leaves/{leave.Id}/decide", new { status }))) await LoadAsync();
    }

    /// <summary>
    /// Manually registering a leave. The request is created already
    /// approved — the manager is deciding once, here.
    /// </summary>
    private async void Add_Click(object sender, RoutedEventArgs e)
    {
        var emps = new List<Employee>();
        // Only active employees are offered. If the fetch leaves the list empty, the user gets
        // no_data and no window opens.
        await Ui.Run(async () => emps = await App.Api.GetAsync<List<Employee>>("/employees?status=active"));
        if (emps.Count == 0)
        {
            Ui.Info(Loc.T("no_data"));
            return;
        }

        // Reuses EmployeeDialog.Option to pair each employee id with a "Name (Code)" label, and
        // preselects the first entry.
        var empBox = new ComboBox
        {
            ItemsSource = emps.Select(x => new EmployeeDialog.Option(
                x.Id, x.FullName + " (" + x.Code + ")")).ToList(),
            SelectedIndex = 0,
        };
        var typeBox = new ComboBox();
        // Each item's Tag holds the raw type sent to the API, and its Content is the localized
        // "lt_" + type label.
        foreach (var type in new[] { "annual", "sick", "unpaid", "other" })
        {
            typeBox.Items.Add(new ComboBoxItem { Content = Loc.T("lt_" + type), Tag = type });
        }
        typeBox.SelectedIndex = 0;
        var from = new DatePicker { SelectedDate = DateTime.Today };
        var to = new DatePicker { SelectedDate = DateTime.Today };
        var reason = new TextBox();

        var submit = new Button
        {
            Style = (Style)FindResource("PrimaryButton"),
            Content = Loc.T("save"),
            IsDefault = true,
            Margin = new Thickness(0, 16, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Left,
        };

        var panel = new StackPanel();
        panel.Children.Add(Label("col_employee")); panel.Children.Add(empBox);
        panel.Children.Add(Label("col_type")); panel.Children.Add(typeBox);
        panel.Children.Add(Label("f_from")); panel.Children.Add(from);
        panel.Children.Add(Label("f_to")); panel.Children.Add(to);
        panel.Children.Add(Label("col_reason")); panel.Children.Add(reason);
        panel.Children.Add(submit);

        var win = new Window
        {
            Title = Loc.T("add_leave"),
            Width = 440,
            SizeToContent = SizeToContent.Height,
            ResizeMode = ResizeMode.NoResize,
            Owner = Window.GetWindow(this),
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            FlowDirection = Loc.Instance.Flow,
            Background = (System.Windows.Media.Brush)FindResource("PageBrush"),
            Content = new Border
            {
                Style = (Style)FindResource("Card"),
                Margin = new Thickness(16),
                Padding = new Thickness(18),
                Child = panel,
            },
        };
        ThemeManager.Attach(win);

        // The window closes only when the POST succeeds: setting DialogResult to true closes it
        // and makes ShowDialog return true. On failure or a bad range it stays open for
        // correction.
        submit.Click += async (_, _) =>
        {
            // The Option Id is nullable, so an entry without one sends nothing.
            if (empBox.SelectedItem is not EmployeeDialog.Option opt || opt.Id is not { } id) return;
            // An empty From date falls back to today, and an empty To date falls back to From.
            // Example: From on the 10th with To blank gives a one-day leave on the 10th.
            var f = from.SelectedDate ?? DateTime.Today;
            var t = to.SelectedDate ?? f;
            if (t < f) { Ui.Warn(Loc.T("range_invalid")); return; }
            if (await Ui.Run(async () => await App.Api.PostAsync<LeaveRequest>("/attendance/leaves", new
            {
                employee_id = id,
                leave_type = (typeBox.SelectedItem as ComboBoxItem)?.Tag as string ?? "annual",
                start_date = Ui.Date(f),
                end_date = Ui.Date(t),
                reason = string.IsNullOrWhiteSpace(reason.Text) ? null : reason.Text.Trim(),
                approve = true,
            }))) win.DialogResult = true;
        };

        if (win.ShowDialog() == true)
        {
            // If the filter is already at index 1, no SelectionChanged fires, so the explicit
            // LoadAsync makes sure the new leave shows.
            FilterBox.SelectedIndex = 1;
            await LoadAsync();
        }

        // This local function is declared after its uses, which C# allows. It builds a styled
        // label from a Loc key.
        TextBlock Label(string k) => new() { Text = Loc.T(k), Style = (Style)FindResource("FieldLabel") };
    }
}
