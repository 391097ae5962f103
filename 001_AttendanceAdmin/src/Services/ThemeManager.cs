/*
 * Switches the application between light and dark theme dictionaries at runtime and keeps window
 * chrome in step. Apply records the choice in IsDark, replaces the first merged resource
 * dictionary, updates every open window's title bar through DWM and then raises Changed. Toggle
 * snapshots each window for a cross-fade, applies the opposite theme and saves the choice to
 * Settings. Attach sets a window's title bar once its handle exists and binds the window's
 * direction and language to Loc.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace AttendanceAdmin.Services;

/// Light/dark runtime theme switch. Both theme
/// dictionaries define the same keys, so DynamicResource bindings refresh
/// live when the dictionary is swapped.
public static class ThemeManager
{
    public static bool IsDark { get; private set; }

    [DllImport("dwmapi.dll", PreserveSig = true)]
    static extern int DwmSetWindowAttribute(IntPtr hwnd, int attribute, ref int value, int size);

    public static event Action? Changed;

    public static void Apply(bool dark)
    {
        IsDark = dark;
        var uri = new Uri($"/AttendanceAdmin;component/Themes/{(dark ? "Dark" : "Light")}.xaml", UriKind.Relative);
        var dict = new ResourceDictionary { Source = uri };
        var merged = Application.Current.Resources.MergedDictionaries;
        // Slot 0 is treated as the theme dictionary. It is replaced in place, which leaves any
        // other merged dictionaries untouched, and is added only when the list is empty.
        if (merged.Count > 0) merged[0] = dict;
        else merged.Add(dict);
        foreach (Window w in Application.Current.Windows) ApplyTitleBar(w);
        Changed?.Invoke();
    }

    public static void Toggle()
    {
        // The snapshots must be taken before Apply swaps the dictionary, so each overlay shows the
        // old theme fading away over the new one.
        foreach (Window w in Application.Current.Windows) CrossFade(w);
        Apply(!IsDark);
        // Loading from disk before saving keeps the other stored values as they are in the file.
        var s = Settings.Load();
        s.Theme = IsDark ? "dark" : "light";
        s.Save();
    }

    /// Smooth switch: snapshot the current root, swap the dictionary
    /// underneath, fade the snapshot out on top (per-window).
    static void CrossFade(Window window)
    {
        var root = window.Content as Panel ?? (window.Content as Decorator)?.Child as Panel;
        // Only windows whose content is a Panel, directly or inside a Decorator, and that already
        // have a laid-out size get the fade; the rest switch instantly.
        if (root == null || root.ActualWidth < 1 || root.ActualHeight < 1) return;
        try
        {
            var dpi = VisualTreeHelper.GetDpi(root);
            // The bitmap is sized in device pixels: an 800 by 600 root at a 1.5 scale gives a 1200
            // by 900 image.
            var bmp = new RenderTargetBitmap((int)Math.Ceiling(root.ActualWidth * dpi.DpiScaleX),
                (int)Math.Ceiling(root.ActualHeight * dpi.DpiScaleY),
                dpi.PixelsPerInchX, dpi.PixelsPerInchY, System.Windows.Media.PixelFormats.Pbgra32);
            bmp.Render(root);
            var shot = new Image { Source = bmp, Stretch = Stretch.Fill, IsHitTestVisible = false, FlowDirection = FlowDirection.LeftToRight };
            // Spanning every row and column makes the snapshot cover the whole Grid rather than
            // only its first cell.
            if (root is Grid g) { Grid.SetRowSpan(shot, Math.Max(1, g.RowDefinitions.Count)); Grid.SetColumnSpan(shot, Math.Max(1, g.ColumnDefinitions.Count)); }
            if (root.FlowDirection == FlowDirection.RightToLeft)
            {
                shot.RenderTransformOrigin = new Point(0.5, 0.5);
                shot.RenderTransform = new ScaleTransform(-1, 1); // reproduce RTL layout
            }
            Panel.SetZIndex(shot, int.MaxValue);
            root.Children.Add(shot);
            var fade = new DoubleAnimation(1, 0, TimeSpan.FromMilliseconds(380))
            {
                EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseIn },
            };
            // Removing the overlay once it is transparent restores the panel's own children.
            fade.Completed += (_, _) => root.Children.Remove(shot);
            shot.BeginAnimation(UIElement.OpacityProperty, fade);
        }
        catch (System.Exception ex) { System.Diagnostics.Debug.WriteLine(ex); }
    }

    public static void Attach(Window window)
    {
        // The window handle exists only after SourceInitialized, and ApplyTitleBar returns early
        // while the handle is zero.
        window.SourceInitialized += (_, _) => ApplyTitleBar(window);
        // Every window passes through here, so each follows the language's direction (Arabic
        // mirrors the layout) and its culture for bound dates and numbers.
        window.SetBinding(FrameworkElement.FlowDirectionProperty, new System.Windows.Data.Binding(nameof(Loc.Flow)) { Source = Loc.Instance });
        window.SetBinding(FrameworkElement.LanguageProperty, new System.Windows.Data.Binding(nameof(Loc.XmlLang)) { Source = Loc.Instance });
    }

    static void ApplyTitleBar(Window window)
    {
        var hwnd = new WindowInteropHelper(window).Handle;
        if (hwnd == IntPtr.Zero) return;
        int dark = IsDark ? 1 : 0;
        try
        {
            DwmSetWindowAttribute(hwnd, 20, ref dark, 4); // DWMWA_USE_IMMERSIVE_DARK_MODE
        }
        catch (Exception ex) { System.Diagnostics.Debug.WriteLine(ex); }
    }
}
