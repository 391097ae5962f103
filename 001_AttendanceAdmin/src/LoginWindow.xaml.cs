using System.Windows;
using System.Windows.Input;
using AttendanceAdmin.Services;
using AttendanceAdmin.Views;

namespace AttendanceAdmin;

public partial class LoginWindow : Window
{
    public LoginWindow()
    {
        InitializeComponent();
        ThemeManager.Attach(this);
        var s = Settings.Load();
        ServerBox.Text = s.ServerUrl;
        UserBox.Text = s.Username;
        StayBox.IsChecked = s.StaySignedIn;
        Loaded += (_, _) => (UserBox.Text.Length > 0 ? (IInputElement)PassBox : UserBox).Focus();
    }

    /// <summary>Ctrl+Shift+S opens password recovery with a support code.</summary>
    private void Window_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key != Key.S || Keyboard.Modifiers != (ModifierKeys.Control | ModifierKeys.Shift)) return;
        e.Handled = true;
        new SupportDialog(ServerBox.Text) { Owner = this }.ShowDialog();
    }

    private async void Login_Click(object sender, RoutedEventArgs e)
    {
        var server = ServerBox.Text.Trim();
        var username = UserBox.Text.Trim();
        if (server.Length == 0 || username.Length == 0 || PassBox.Password.Length == 0)
        {
            Ui.Warn(Loc.T("fill_all"));
            return;
        }

        LoginButton.IsEnabled = false;
        LoginButton.Content = Loc.T("logging_in");
        StatusText.Text = Loc.T("connecting");
        var ok = await Ui.Run(() => App.Api.LoginAsync(server, username, PassBox.Password));
        LoginButton.IsEnabled = true;
        LoginButton.Content = Loc.T("login");
        StatusText.Text = "";
        if (!ok) return;

        // Employees punch from the mobile app; this program is for management only.
        if (App.Api.User?.Role == "employee")
        {
            App.Api.Logout();
            Ui.Warn(Loc.T("admin_only"));
            return;
        }

        var s = Settings.Load();
        s.ServerUrl = server;
        s.Username = username;
        s.StaySignedIn = StayBox.IsChecked == true;
        s.SetToken(s.StaySignedIn ? App.Api.Token : null);
        s.Save();

        var main = new MainWindow();
        Application.Current.MainWindow = main;
        main.Show();
        Close();
    }
}
