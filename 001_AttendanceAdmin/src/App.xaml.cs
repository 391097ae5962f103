using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using AttendanceAdmin.Models;
using AttendanceAdmin.Services;
using AttendanceAdmin.Views;

namespace AttendanceAdmin;

public partial class App : Application
{
    public static ApiClient Api { get; } = new();

    /// <summary>Folder for the page snapshots of --snap &lt;dir&gt;; null in a normal run.</summary>
    public static string? SnapDir { get; private set; }

    /// <summary>The owner's own session while a developer works inside a client's account.</summary>
    public static (string Token, UserInfo User)? OwnerSession { get; set; }

    protected override async void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        var snap = Array.IndexOf(e.Args, "--snap");
        if (snap >= 0 && snap + 1 < e.Args.Length) SnapDir = e.Args[snap + 1];

        var settings = Settings.Load();
        Loc.Instance.Set(settings.Language);
        ThemeManager.Apply(settings.Theme == "dark");

        // A stored token resumes the session; a missing, expired or revoked one asks to sign in.
        var token = settings.GetToken();
        Window first = token != null && await Api.ResumeAsync(settings.ServerUrl, token)
            ? new MainWindow() : new LoginWindow();
        MainWindow = first;
        first.Show();
        await UpdateDialog.CheckAndPromptAsync(first, settings.ServerUrl);
    }

    /// <summary>Saves a PNG of the window's content into SnapDir.</summary>
    public static void SnapWindow(Window window, string name)
    {
        if (SnapDir == null || window.Content is not FrameworkElement root) return;
        var dpi = VisualTreeHelper.GetDpi(window);
        var bitmap = new RenderTargetBitmap(
            (int)(root.ActualWidth * dpi.DpiScaleX), (int)(root.ActualHeight * dpi.DpiScaleY),
            dpi.PixelsPerInchX, dpi.PixelsPerInchY, PixelFormats.Pbgra32);
        bitmap.Render(root);
        // A right-to-left layout renders as the mirror of the screen; flip it back.
        BitmapSource image = root.FlowDirection == FlowDirection.RightToLeft
            ? new TransformedBitmap(bitmap, new ScaleTransform(-1, 1)) : bitmap;
        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(image));
        Directory.CreateDirectory(SnapDir);
        using var file = File.Create(Path.Combine(SnapDir, name + ".png"));
        encoder.Save(file);
    }
}
