using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using AttendanceAdmin.Models;
using AttendanceAdmin.Services;
using Microsoft.Win32;

namespace AttendanceAdmin.Views;

/// <summary>
/// The month's attendance per employee: print it, export it to CSV, or open one employee's days.
/// </summary>
public partial class MonthlyReportView : UserControl
{
    private MonthlyReport? _report;
    /// <summary>The month the shown report was loaded for.</summary>
    private string _month = "";
    private bool _ready;

    public MonthlyReportView()
    {
        InitializeComponent();
        // The last 12 months, current first. Setting SelectedIndex raises Month_Changed while
        // _ready is still false, so nothing loads before the view is shown.
        MonthBox.ItemsSource = Enumerable.Range(0, 12).Select(i => Ui.Month(DateTime.Today.AddMonths(-i))).ToList();
        MonthBox.SelectedIndex = 0;
        Loaded += async (_, _) => { if (_ready) return; _ready = true; await LoadAsync(); };
    }

    private static string Org => App.Api.User?.Org?.Name ?? "";

    private async Task LoadAsync()
    {
        if (MonthBox.SelectedItem is not string month) return;
        MonthlyReport? report = null;
        if (!await Ui.Run(async () => report = await App.Api.GetAsync<MonthlyReport>($"/attendance/reports/monthly?month={month}"))
            || report is null) return;
        _report = report;
        _month = month;
        Table.ItemsSource = report.Employees;
        EmptyText.Visibility = report.Employees.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
    }

    private async void Month_Changed(object sender, SelectionChangedEventArgs e)
    {
        if (_ready) await LoadAsync();
    }

    private void Print_Click(object sender, RoutedEventArgs e)
    {
        if (_report is not { Employees.Count: > 0 } report) { Ui.Info(Loc.T("no_data")); return; }
        ReportPrinter.PrintMonthly(Org, _month, report.Employees);
    }

    private void Export_Click(object sender, RoutedEventArgs e)
    {
        if (_report is not { Employees.Count: > 0 } report) { Ui.Info(Loc.T("no_data")); return; }
        var dlg = new SaveFileDialog { Filter = "CSV|*.csv", FileName = $"attendance-{_month}.csv" };
        if (dlg.ShowDialog() != true) return;
        try
        {
            // The byte order mark lets Excel read Arabic names as UTF-8.
            File.WriteAllText(dlg.FileName, report.ToCsv(), new UTF8Encoding(true));
            Ui.Info(Loc.T("file_saved"));
        }
        catch (Exception ex)
        {
            Ui.Warn(Loc.T("save_failed", ex.Message));
        }
    }

    private void Table_DoubleClick(object sender, MouseButtonEventArgs e) => ShowEmployee();
    private void Show_Click(object sender, RoutedEventArgs e) => ShowEmployee();

    /// <summary>The selected employee's days of the month, with their own print.</summary>
    private void ShowEmployee()
    {
        if (Table.SelectedItem is not MonthlyEmployee emp) { Ui.Info(Loc.T("select_employee")); return; }
        var days = emp.Days ?? [];
        var month = _month;
        var grid = new DataGrid { ItemsSource = days, IsReadOnly = true, AutoGenerateColumns = false, Height = 440 };
        foreach (var (key, path) in new[]
        {
            ("col_date", "Date"), ("col_day", "DayName"), ("col_shift", "ShiftText"), ("col_in", "FirstInText"),
            ("col_out", "LastOutText"), ("col_worked", "WorkedText"), ("col_late", "LateText"), ("col_short", "ShortText"),
            ("col_status", "StatusText"),
        })
            grid.Columns.Add(new DataGridTextColumn { Header = Loc.T(key), Binding = new Binding(path), Width = new DataGridLength(1, DataGridLengthUnitType.Star) });

        var print = new Button
        {
            Content = Loc.T("print_pdf"), Style = (Style)FindResource("PrimaryButton"),
            HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0, 12, 0, 0),
        };
        print.Click += (_, _) => ReportPrinter.PrintEmployee(Org, month, emp, days);
        var panel = new StackPanel();
        panel.Children.Add(new TextBlock { Text = Loc.T("month_summary"), Style = (Style)FindResource("FieldLabel") });
        panel.Children.Add(new TextBlock
        {
            Margin = new Thickness(0, 0, 0, 10),
            Text = $"{Loc.T("m_present")}: {emp.Present}  ·  {Loc.T("m_absent")}: {emp.Absent}  ·  {Loc.T("m_leave")}: {emp.Leave}  ·  " +
                   $"{Loc.T("m_late_total")}: {emp.LateSummary}  ·  {Loc.T("col_worked")}: {emp.WorkedText}",
        });
        panel.Children.Add(grid);
        panel.Children.Add(print);

        var win = new Window
        {
            Title = Loc.T("employee_month", emp.FullName, ReportPrinter.MonthTitle(month)), Width = 940,
            SizeToContent = SizeToContent.Height, Owner = Window.GetWindow(this),
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            Background = (Brush)FindResource("PageBrush"),
            Content = new Border { Style = (Style)FindResource("Card"), Margin = new Thickness(16), Padding = new Thickness(12), Child = panel },
        };
        ThemeManager.Attach(win);
        win.ShowDialog();
    }
}
