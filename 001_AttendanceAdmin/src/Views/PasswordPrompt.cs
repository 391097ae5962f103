using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using AttendanceAdmin.Services;

namespace AttendanceAdmin.Views;

/// <summary>
/// Asks for a password before a sensitive step. Returns the typed password on Confirm, which may
/// be empty, and null on Cancel, Esc or closing the window.
/// </summary>
public static class PasswordPrompt
{
    public static string? Ask(Window? owner, string message)
    {
        var box = new PasswordBox { Margin = new Thickness(0, 10, 0, 14) };
        var ok = new Button { Content = Loc.T("confirm"), Style = (Style)Application.Current.FindResource("PrimaryButton"), IsDefault = true };
        var cancel = new Button
        {
            Content = Loc.T("cancel"), Style = (Style)Application.Current.FindResource("SecondaryButton"),
            IsCancel = true, Margin = new Thickness(8, 0, 8, 0)
        };
        var panel = new StackPanel();
        panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap });
        panel.Children.Add(box);
        panel.Children.Add(new StackPanel { Orientation = Orientation.Horizontal, Children = { ok, cancel } });
        var win = new Window
        {
            Title = Loc.T("password"), Width = 420, SizeToContent = SizeToContent.Height,
            ResizeMode = ResizeMode.NoResize, Owner = owner,
            WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
            FlowDirection = Loc.Instance.Flow, Background = (Brush)Application.Current.FindResource("PageBrush"),
            Content = new Border
            {
                Style = (Style)Application.Current.FindResource("Card"), Margin = new Thickness(16), Padding = new Thickness(18),
                Child = panel
            }
        };
        ThemeManager.Attach(win);
        ok.Click += (_, _) => win.DialogResult = true;
        box.Loaded += (_, _) => box.Focus();
        return win.ShowDialog() == true ? box.Password : null;
    }
}
