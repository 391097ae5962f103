/*
 * Shows a live clock and a time-of-day greeting, then loads the daily attendance report for the
 * picker's date into count-up tiles, a table and an animated rate bar. After that main load it
 * starts a background load of a seven-day chart and expiring-document alerts without waiting for
 * it. The _ready and _settingDate flags gate the picker's change handler, so that neither early
 * selection events nor the code's own date write-back start a second fetch.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using AttendanceAdmin.Models;
using AttendanceAdmin.Services;

namespace AttendanceAdmin.Views;

public partial class DashboardView : UserControl
{
    private readonly System.Windows.Threading.DispatcherTimer _clock = new()
        { Interval = System.TimeSpan.FromSeconds(1) };
    private bool _ready;
    private bool _settingDate; // prevents a reload loop when we normalize the picker

    public DashboardView()
    {
        InitializeComponent();

        // Live clock
        _clock.Tick += (_, _) => Tick();
        _clock.Start();
        // Stopping the timer on unload keeps Tick from firing for a view that is no longer shown.
        Unloaded += (_, _) => _clock.Stop();

        // Until _ready is set, DateBox_Changed ignores selection changes. The side load is
        // discarded rather than awaited, so the tiles appear first.
        Loaded += async (_, _) => { SetGreeting(); _ready = true; await LoadAsync(); _ = LoadSideAsync(); };
    }

    private void Tick()
    {
        var now = System.DateTime.Now;
        ClockText.Text = now.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
        // The pattern uses an Arabic comma. In left-to-right cultures it is swapped for ", ", and
        // in right-to-left cultures it stays as is.
        DateText.Text = now.ToString("dddd، d MMMM yyyy", Loc.Instance.Culture).Replace("، ", Loc.Instance.IsRtl ? "، " : ", ");
    }

    private async Task LoadSideAsync()
    {
        // 7-day attendance chart (parallel daily reports) + alerts from expiring documents
        try
        {
            var today = System.DateTime.Today;
            // With i from 0 to 6 this gives six days ago through today, oldest first.
            var days = System.Linq.Enumerable.Range(0, 7)
                .Select(i => today.AddDays(i - 6)).ToList();
            var reports = await System.Threading.Tasks.Task.WhenAll(days.Select(d =>
                App.Api.GetAsync<DailyReport>("/attendance/reports/daily?date=" + Ui.Date(d))));

            // A floor of 1 avoids dividing by zero when nobody was present all week.
            int max = System.Math.Max(1, reports.Max(r => r.Totals.Present));
            // Bars run from 4 to 100 units. For example, 20 present with a weekly max of 40 gives
            // 4 + 48 = 52.
            WeekChart.ItemsSource = System.Linq.Enumerable.Select(days, (d, i) => new ChartBar
            {
                Label = d.ToString("dd/MM", System.Globalization.CultureInfo.InvariantCulture),
                Value = reports[i].Totals.Present,
                BarHeight = 4 + 96.0 * reports[i].Totals.Present / max,
                IsToday = d == today
            }).ToList();
        }
        catch (ApiException) { }

        // Separate try blocks let alerts load even if the chart requests fail. Failures leave the
        // previous content in place.
        try
        {
            var docs = await App.Api.GetAsync<List<ExpiringDoc>>("/attendance/reports/expiring-documents?days=30");
            // At most six alerts are listed. The empty-state text shows only when none came back.
            AlertsList.ItemsSource = docs.Take(6).ToList();
            NoAlertsText.Visibility = docs.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        }
        catch (ApiException) { }
    }

    private void SetGreeting()
    {
        var user = App.Api.User?.Username ?? "";
        GreetText.Text = Loc.T(System.DateTime.Now.Hour < 12 ? "greet_morning" : "greet_evening") + "، " + user;
        if (!Loc.Instance.IsRtl) GreetText.Text = GreetText.Text.Replace("،", ",");
    }

    private async Task LoadAsync()
    {
        await Ui.Run(async () =>
        {
            var d = DateBox.SelectedDate;
            // With no date picked the query is omitted, and the date the server resolves is
            // written back below.
            var q = d.HasValue ? "?date=" + Ui.Date(d.Value) : "";
            var r = await App.Api.GetAsync<DailyReport>("/attendance/reports/daily" + q);

            Ui.CountUp(PresentText, r.Totals.Present);
            Ui.CountUp(AbsentText, r.Totals.Absent);
            Ui.CountUp(LateText, r.Totals.LateDays + r.Totals.NotArrived);
            Ui.CountUp(LeaveText, r.Totals.Leave);
            Ui.CountUp(OffText, r.Totals.Off);

            Table.ItemsSource = r.Rows;

            int considered = r.Totals.Present + r.Totals.Absent;
            // Leave and off days are excluded. For example, 30 present and 10 absent gives 0.75,
            // shown as "75%" with the bar scaled to 0.75. No considered staff gives 0.
            double rate = considered > 0 ? (double)r.Totals.Present / considered : 0;
            RatePct.Text = string.Create(CultureInfo.InvariantCulture, $"{System.Math.Round(rate * 100)}%");
            // RateBar's RenderTransform must be a ScaleTransform, or the cast below throws.
            var an = new DoubleAnimation(rate, System.TimeSpan.FromMilliseconds(700))
            { EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut } };
            ((ScaleTransform)RateBar.RenderTransform).BeginAnimation(ScaleTransform.ScaleXProperty, an);

            SubText.Text = Loc.T("dash_sub", r.Date);

            // Reflect the resolved date in the picker (no event loop)
            if (!DateBox.SelectedDate.HasValue && Ui.ParseDate(r.Date) is { } shown)
            {
                // The flag makes the SelectionChanged raised by this assignment skip reloading.
                _settingDate = true;
                DateBox.SelectedDate = shown;
                _settingDate = false;
            }
        });
    }

    private async void DateBox_Changed(object sender, SelectionChangedEventArgs e)
    {
        if (_ready && !_settingDate) await LoadAsync();
    }

    /// <summary>
    /// Refresh reloads only the main report, not the chart or alerts.
    /// </summary>
    private async void Refresh_Click(object sender, RoutedEventArgs e) => await LoadAsync();
}
