/*
 * Shows the employee list from the API, optionally filtered by the search text, and opens dialogs
 * to add, edit or import employees. On the first Loaded it fetches the shift list once and then
 * loads the table. Any dialog that reports a change causes a reload that uses the current search
 * text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AttendanceAdmin.Models;
using AttendanceAdmin.Services;

namespace AttendanceAdmin.Views;

public partial class EmployeesView : UserControl
{
    /// <summary>
    /// Filled once on first load and handed to every EmployeeDialog; it stays the empty list until
    /// that fetch assigns it.
    /// </summary>
    private List<Shift> _shifts = new();
    /// <summary>
    /// Loaded can fire again when the control is re-added to the visual tree, so this flag keeps
    /// the shift fetch and the first load to a single run.
    /// </summary>
    private bool _ready;

    public EmployeesView()
    {
        InitializeComponent();
        // Only admins can import, so the button is collapsed for anyone else.
        if (!App.Api.IsAdmin)
        {
            ImportButton.Visibility = Visibility.Collapsed;
        }
        Loaded += async (_, _) =>
        {
            if (_ready) return;
            _ready = true;
            await Ui.Run(async () => _shifts = await App.Api.GetAsync<List<Shift>>("/shifts"));
            await LoadAsync();
        };
    }

    private async Task LoadAsync()
    {
        await Ui.Run(async () =>
        {
            var q = SearchBox.Text.Trim();
            // Example: a search box holding " Ali " requests "/employees?q=Ali", while an empty or
            // blank box requests "/employees" with no query string.
            var path = "/employees" + (q.Length > 0 ? "?q=" + Uri.EscapeDataString(q) : "");
            Table.ItemsSource = await App.Api.GetAsync<List<Employee>>(path);
        });
    }

    private async void Search_Click(object sender, RoutedEventArgs e) => await LoadAsync();

    private async void SearchBox_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter) await LoadAsync();
    }

    private async void Import_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new ImportDialog { Owner = Window.GetWindow(this) };
        dialog.ShowDialog();
        if (dialog.Changed) await LoadAsync();
    }

    private async void Add_Click(object sender, RoutedEventArgs e) => await OpenDialog(null);

    private async void Edit_Click(object sender, RoutedEventArgs e)
    {
        // With no selection, Edit shows a hint, while a double-click on the grid does nothing.
        if (Table.SelectedItem is Employee employee)
        {
            await OpenDialog(employee);
        }
        else
        {
            Ui.Info(Loc.T("select_employee"));
        }
    }

    private async void Grid_DoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (Table.SelectedItem is Employee employee) await OpenDialog(employee);
    }

    private async Task OpenDialog(Employee? employee)
    {
        var dialog = new EmployeeDialog(employee, _shifts)
        {
            Owner = Window.GetWindow(this),
        };
        dialog.ShowDialog();
        if (dialog.Changed) await LoadAsync();
    }
}
