/*
 * Modal window that shows one or more labelled values, each in a large read-only box with its own
 * copy button, plus a note. When an expiry time is given, a one-second timer updates a countdown
 * until it reaches zero. At that point the expired text is shown instead. The constructor is
 * private, so Show is the way to open the window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using AttendanceAdmin.Services;

namespace AttendanceAdmin.Views;

/// <summary>แสดงรหัส/พาสเวิร์ด — กดคัดลอกได้ และนับถอยหลังถ้ามีเวลาหมดอายุ</summary>
public partial class SecretDialog : Window
{
    /// <summary>
    /// Started only when an expiry is given; stopped at expiry or when the window closes.
    /// </summary>
    private readonly DispatcherTimer _timer = new() { Interval = TimeSpan.FromSeconds(1) };

    private SecretDialog(string title, IEnumerable<(string Label, string Value)> lines, string note, DateTimeOffset? expires)
    {
        InitializeComponent();
        ThemeManager.Attach(this);
        TitleText.Text = title;
        NoteText.Text = note;

        foreach (var (label, value) in lines)
        {
            Lines.Children.Add(new TextBlock { Text = label, Foreground = (Brush)FindResource("MutedBrush"), FontSize = 12.5, Margin = new Thickness(0, 8, 0, 4) });
            var copy = new Button { Content = Loc.T("copy"), Style = (Style)FindResource("SecondaryButton"), Padding = new Thickness(12, 6, 12, 6) };
            // Forced left-to-right so the value reads in order even inside a right-to-left layout.
            var box = new TextBox { Text = value, IsReadOnly = true, FlowDirection = FlowDirection.LeftToRight, FontFamily = new FontFamily("Consolas"), FontSize = 22, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 10, 0) };
            copy.Click += (_, _) => { try { Clipboard.SetText(value); } catch { } };
            var row = new DockPanel();
            DockPanel.SetDock(copy, Dock.Right);
            // The copy button is added first and docked right, so the box, as the last child,
            // fills the remaining width.
            row.Children.Add(copy);
            row.Children.Add(box);
            Lines.Children.Add(row);
        }

        if (expires is { } end)
        {
            CountdownText.Visibility = Visibility.Visible;
            // Called once up front so the countdown appears immediately rather than after the
            // first one-second tick.
            Tick();
            _timer.Tick += (_, _) => Tick();
            _timer.Start();
            // Stopping on close keeps the timer from ticking against a closed window.
            Closed += (_, _) => _timer.Stop();
        }

        void Tick()
        {
            var left = end - DateTimeOffset.Now;
            // Minutes are whole total minutes, so 90 seconds left shows 01:30 and 65 minutes left
            // shows 65:00.
            CountdownText.Text = left <= TimeSpan.Zero ? Loc.T("code_expired") : Loc.T("code_left", Loc.Ltr($"{(int)left.TotalMinutes:00}:{left.Seconds:00}"));
            if (left <= TimeSpan.Zero)
                _timer.Stop();
        }
    }

    public static void Show(Window? owner, string title, IEnumerable<(string Label, string Value)> lines, string note, DateTimeOffset? expires = null)
    {
        var dialog = new SecretDialog(title, lines, note, expires);
        if (owner != null)
            dialog.Owner = owner;
        dialog.ShowDialog();
    }
}
