/*
 * Offers an available release and installs it. CheckAndPromptAsync asks Updater for a release and,
 * if there is one, shows this dialog modally. Update_Click downloads the installer with progress
 * reporting and a cancellation token, then runs it. Later_Click cancels any running download and
 * closes the dialog. For a mandatory release its button reads as closing the app.
 */
using System.Windows;
using System.Windows.Input;
using AttendanceAdmin.Services;

namespace AttendanceAdmin.Views;

public partial class UpdateDialog : Window
{
    private readonly ReleaseInfo _info;
    private readonly string _server;
    /// <summary>
    /// Created for each download; it stays null until Update is clicked, so Later_Click uses a null
    /// check.
    /// </summary>
    private CancellationTokenSource? _cts;

    private UpdateDialog(ReleaseInfo info, string server)
    {
        InitializeComponent();
        ThemeManager.Attach(this);
        _info = info;
        _server = server;
        TitleText.Text = Loc.T(info.Mandatory ? "update_required" : "update_available");
        VersionText.Text = Loc.T("update_versions", Loc.Ltr(Updater.Current.ToString()), Loc.Ltr(info.Version));
        NotesText.Text = string.IsNullOrWhiteSpace(info.NotesText) ? Loc.T("update_default_notes") : info.NotesText;
        LaterButton.Content = Loc.T(info.Mandatory ? "update_close_app" : "update_later");
        // DragMove throws if the button is no longer down, so its error is ignored; this lets the
        // window be dragged from anywhere on it.
        MouseLeftButtonDown += (_, e) => { if (e.ButtonState == MouseButtonState.Pressed) { try { DragMove(); } catch { } } };
    }

    private async void Update_Click(object sender, RoutedEventArgs e)
    {
        UpdateButton.IsEnabled = false;
        ErrorText.Visibility = Visibility.Collapsed;
        ProgressPanel.Visibility = Visibility.Visible;
        StatusText.Text = Loc.T("update_downloading");
        _cts = new CancellationTokenSource();

        // Progress, created on the UI thread, runs this handler there. A report of 42.7 shows 42%
        // and animates the bar to 42.7% of the track's current width over 150 ms.
        var progress = new Progress<double>(p =>
        {
            PercentText.Text = Loc.Ltr($"{Math.Floor(p)}%");
            Fill.BeginAnimation(WidthProperty, new System.Windows.Media.Animation.DoubleAnimation(
                Track.ActualWidth * p / 100.0, TimeSpan.FromMilliseconds(150)));
        });

        try
        {
            var path = await Updater.DownloadAsync(_server, _info, progress, _cts.Token);
            StatusText.Text = Loc.T("update_installing");
            Updater.RunInstaller(path);
        }
        catch (OperationCanceledException)
        {
            ProgressPanel.Visibility = Visibility.Collapsed;
            UpdateButton.IsEnabled = true;
        }
        catch (Exception error)
        {
            ProgressPanel.Visibility = Visibility.Collapsed;
            // An InvalidOperationException's message is shown as it is; any other failure gets the
            // generic localized text.
            ErrorText.Text = error is InvalidOperationException ? error.Message : Loc.T("update_failed");
            ErrorText.Visibility = Visibility.Visible;
            UpdateButton.IsEnabled = true;
        }
    }

    private void Later_Click(object sender, RoutedEventArgs e)
    {
        // Cancel runs before DialogResult closes the window, so a running download stops.
        _cts?.Cancel();
        DialogResult = false;
    }

    /// <summary>
    /// Shows the update dialog when a release is offered. After the dialog
    /// closes on a mandatory update, the app shuts down.
    /// </summary>
    public static async Task CheckAndPromptAsync(Window? owner, string server)
    {
        var info = await Updater.CheckAsync(server);
        if (info == null) return;

        var dialog = new UpdateDialog(info, server);
        // WPF throws when the owner is a window that has not been shown, so an owner that is not
        // loaded is skipped and the dialog is centered on screen instead.
        if (owner != null && owner.IsLoaded) dialog.Owner = owner;
        else dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
        dialog.ShowDialog();
        if (info.Mandatory) Application.Current.Shutdown();
    }
}
