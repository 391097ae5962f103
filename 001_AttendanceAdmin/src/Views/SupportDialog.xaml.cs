/*
 * Support window that opens a session with an 8-digit code and then resets account passwords. It
 * uses its own ApiClient pointed at the given server instead of App.Api. Open_Click posts the
 * code, keeps the returned token and switches from the code step to the account list. Reset_Click
 * then posts the selected user's id and shows the new password, and Copy_Click puts that password
 * on the clipboard.
 */
using System.Windows;
using AttendanceAdmin.Models;
using AttendanceAdmin.Services;

namespace AttendanceAdmin.Views;

public partial class SupportDialog : Window
{
    private readonly ApiClient _api = new();

    public SupportDialog(string serverUrl)
    {
        InitializeComponent();
        ThemeManager.Attach(this);
        Loaded += (_, _) =>
        {
            // If the server address is rejected, the message is shown and the window closes before
            // the code box gets focus.
            try { _api.UseServer(serverUrl); }
            catch (ApiException error) { Ui.Warn(error.Message); Close(); return; }
            CodeBox.Focus();
        };
    }

    private void CodeBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        if (e.Key == System.Windows.Input.Key.Enter) Open_Click(sender, e);
    }

    private async void Open_Click(object sender, RoutedEventArgs e)
    {
        // Spaces are removed first, so a code typed as 1234 5678 still counts as eight digits.
        var code = Ui.Digits(CodeBox.Text).Replace(" ", "");
        if (code.Length != 8 || !code.All(char.IsDigit))
        {
            Ui.Warn(Loc.T("support_code_invalid"));
            return;
        }

        OpenButton.IsEnabled = false;
        SupportSession? session = null;
        var ok = await Ui.Run(async () =>
        {
            session = await _api.PostAsync<SupportSession>("/support/session", new Dictionary<string, object?> { ["code"] = code });
        });
        // The button comes back on whether or not the request succeeded.
        OpenButton.IsEnabled = true;
        if (!ok || session == null) return;

        // Every later call from this dialog, such as the reset, sends the session token from here
        // on.
        _api.UpdateToken(session.Token);
        OrgText.Text = session.Org.Name;
        AccountsList.ItemsSource = session.Accounts;
        // Preselects the first account so Reset works without a click; an empty list leaves
        // nothing selected.
        if (session.Accounts.Count > 0) AccountsList.SelectedIndex = 0;
        CodeStep.Visibility = Visibility.Collapsed;
        AccountsStep.Visibility = Visibility.Visible;
        Ui.FadeIn(AccountsStep, 10, 240);
    }

    private async void Reset_Click(object sender, RoutedEventArgs e)
    {
        if (AccountsList.SelectedItem is not SupportAccount account)
        {
            Ui.Info(Loc.T("select_user"));
            return;
        }
        if (!Ui.Confirm(Loc.T("confirm_reset", account.Username))) return;

        ResetButton.IsEnabled = false;
        NewPasswordResult? result = null;
        var ok = await Ui.Run(async () =>
        {
            // The request sends only the account id; the password shown comes back in the
            // response.
            result = await _api.PostAsync<NewPasswordResult>("/support/reset", new Dictionary<string, object?> { ["user_id"] = account.Id });
        });
        ResetButton.IsEnabled = true;
        if (!ok || result == null) return;

        ResultUser.Text = Loc.T("support_new_pass", result.Username);
        ResultPass.Text = result.Password;
        ResultBox.Visibility = Visibility.Visible;
        Ui.FadeIn(ResultBox, 8, 220);
    }

    private void Copy_Click(object sender, RoutedEventArgs e)
    {
        // Clipboard errors are swallowed, so a clipboard held by another program does not crash
        // the dialog.
        try
        {
            System.Windows.Clipboard.SetText(ResultPass.Text);
        }
        catch
        {
        }
    }
}
