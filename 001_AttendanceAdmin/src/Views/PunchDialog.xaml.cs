/*
 * Modal form for entering one attendance event on an employee's behalf. It lists the given
 * employees and preselects one, then defaults to today and the current time. On Save it checks the
 * employee, time, date and reason, and posts a single event to /attendance/events. Clicking a chip
 * leaves exactly that event type checked. The dialog closes with DialogResult true only when the
 * post succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using AttendanceAdmin.Models;
using AttendanceAdmin.Services;

namespace AttendanceAdmin.Views;

/// <summary>หน้าต่างใส่เวลาออก-เข้าแทนพนักงาน</summary>
public partial class PunchDialog : Window
{
    public PunchDialog(List<Employee> employees, long? presetEmployee)
    {
        InitializeComponent();
        ThemeManager.Attach(this);

        var options = employees.Select(e => new EmployeeDialog.Option(e.Id, $"{e.FullName} ({e.Code})")).ToList();
        EmployeeBox.ItemsSource = options;
        // FindIndex gives -1 when presetEmployee is null or not in the list, so Math.Max falls
        // back to the first employee.
        EmployeeBox.SelectedIndex = Math.Max(0, options.FindIndex(o => o.Id == presetEmployee));

        DateBox.SelectedDate = DateTime.Today;
        TimeBox.Text = DateTime.Now.ToString("HH:mm", System.Globalization.CultureInfo.InvariantCulture);
        TimeBox.GotKeyboardFocus += (_, _) => TimeBox.SelectAll();
        // A first click into the unfocused box only focuses it and is marked handled, so the caret
        // placed by the click does not undo the SelectAll above.
        TimeBox.PreviewMouseLeftButtonDown += (_, e) =>
        {
            if (!TimeBox.IsKeyboardFocusWithin)
            {
                TimeBox.Focus();
                e.Handled = true;
            }
        };
    }

    private void Type_Click(object sender, RoutedEventArgs e)
    {
        foreach (var b in new[] { InChip, BreakStartChip, BreakEndChip, OutChip })
            b.IsChecked = ReferenceEquals(b, sender);   // เลือกได้แบบเดียว
    }

    private async void Save_Click(object sender, RoutedEventArgs e)
    {
        if ((EmployeeBox.SelectedItem as EmployeeDialog.Option)?.Id is not { } employeeId)
        {
            Ui.Warn(Loc.T("select_employee"));
            return;
        }
        // The text must match hours and minutes as h:mm, and the extra check rejects any span of a
        // full day or more.
        if (!TimeSpan.TryParseExact(Ui.Digits(TimeBox.Text).Trim(), @"h\:mm", System.Globalization.CultureInfo.InvariantCulture, out var time) || time.TotalHours >= 24)
        {
            Ui.Warn(Loc.T("time_invalid"));
            return;
        }
        if (DateBox.SelectedDate is not { } day)
        {
            Ui.Warn(Loc.T("date_required"));
            return;
        }
        // The date part of the picker value is combined with the parsed time; for example, a
        // chosen day plus 9:30 gives 09:30 on that day.
        var when = day.Date + time;
        // Five minutes of slack are allowed: at 10:00, an entry of 10:04 passes and 10:06 is
        // rejected.
        if (when > DateTime.Now.AddMinutes(5))
        {
            Ui.Warn(Loc.T("punch_future"));
            return;
        }
        var note = NoteBox.Text.Trim();
        if (note.Length == 0)
        {
            Ui.Warn(Loc.T("reason_required"));
            return;
        }

        // Disabled while the request runs so a second click cannot post the same event twice;
        // re-enabled whatever the result, so the user can retry after a failure.
        SaveButton.IsEnabled = false;
        // Falls back to in when the In chip or no chip is checked.
        var eventType = BreakStartChip.IsChecked == true ? "break_start" : BreakEndChip.IsChecked == true ? "break_end" : OutChip.IsChecked == true ? "out" : "in";
        var ok = await Ui.Run(async () => await App.Api.PostAsync<OkResult>("/attendance/events", new Dictionary<string, object?>
        {
            ["employee_id"] = employeeId,
            ["event_type"] = eventType,
            ["local_time"] = when.ToString("yyyy-MM-dd HH:mm", System.Globalization.CultureInfo.InvariantCulture),
            ["note"] = note,
        }));
        SaveButton.IsEnabled = true;
        // Setting DialogResult closes the window and makes ShowDialog return true, which the
        // caller uses to reload its list.
        if (ok)
            DialogResult = true;
    }
}
