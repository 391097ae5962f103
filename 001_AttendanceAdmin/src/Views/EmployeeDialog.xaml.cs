/*
 * Edits one employee record against the API in App.Api, with Information, Documents and Attendance
 * pages switched by tab toggles. The constructor fills the fixed controls (shift list, seven
 * weekday chips, document type presets) and, for an existing employee, copies its fields into the
 * form. Once the window has loaded, it fetches the department and branch lookups, then the full
 * detail with documents. Saving posts a new employee or puts an existing one. A new one stays
 * open, keeps its returned id and reloads, so the other tabs become usable. _id marks whether the
 * record is saved, and _employee holds the last fetched detail that the document actions need.
 */
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using AttendanceAdmin.Models;
using AttendanceAdmin.Services;

namespace AttendanceAdmin.Views;

/// <summary>
/// Employee editor with tabs: Information / Documents / Attendance.
///
/// - New (or not yet saved) employee: info form and Save; the other tabs ask to save first.
/// - Existing employee: documents come with the employee's details; attendance loads on demand.
/// </summary>
public partial class EmployeeDialog : Window
{
    /// <summary>
    /// Set to true after any successful save, document add, delete or upload, so the opener can
    /// tell something was written even when the dialog closes without a DialogResult.
    /// </summary>
    public bool Changed { get; private set; }

    EmployeeDetail? _employee; // null until a saved employee is loaded
    readonly List<Shift> _shifts;
    /// <summary>
    /// Seven chips whose Tag is the day index 0 to 6; the checked tags are sent as weekly_off and
    /// matched against WeeklyOff when filling.
    /// </summary>
    readonly List<ToggleButton> _dayChips = [];
    /// <summary>
    /// First a null "no department" entry, then the loaded departments, then for admins a -1 entry
    /// that means "create a new one"; departments created during a save are appended too.
    /// </summary>
    List<Option> _deptOptions = [];
    List<Option> _branchOptions = [];
    /// <summary>
    /// The month list is built only once, on the first visit to the attendance page.
    /// </summary>
    bool _monthsReady;

    /// <summary>
    /// Pairs a nullable id with its display label; ToString returns the label so combo boxes show
    /// it directly.
    /// </summary>
    public sealed record Option(long? Id, string Label)
    {
        public override string ToString() => Label;
    }

    public EmployeeDialog(Employee? employee, List<Shift> shifts)
    {
        InitializeComponent();
        ThemeManager.Attach(this);
        _shifts = shifts;
        // Fit the panel to the screen's working area (matters at 1024x768).
        var work = SystemParameters.WorkArea;
        // For example, a 768-high work area gives a height of 738 and a 1024-wide one gives a
        // width of 964; larger screens are capped at 820 by 1040.
        Height = Math.Min(820, work.Height - 30);
        Width = Math.Min(1040, work.Width - 60);

        // Index 0 carries a null id for "no shift", which is also the fallback when Fill finds no
        // match.
        var shiftOpts = new List<Option> { new(null, Loc.T("no_shift")) };
        shiftOpts.AddRange(shifts.Select(s => new Option(s.Id, s.Label)));
        ShiftBox.ItemsSource = shiftOpts;
        ShiftBox.SelectedIndex = 0;
        StatusBox.SelectedIndex = 0;

        for (var i = 0; i < 7; i++)
        {
            var chip = new ToggleButton
            {
                Content = Loc.T("day_" + i), Tag = i, Style = (Style)FindResource("DayChip")
            };
            _dayChips.Add(chip);
            DaysPanel.Children.Add(chip);
        }
        // The presets are localized keys; the last one is the "other" type that reveals a
        // free-text box.
        DocTypeBox.ItemsSource = DocPresets.Select(Loc.T).ToList();
        DocTypeBox.SelectedIndex = 0;

        // Only the admin sets or sees salaries — the field is hidden otherwise.
        if (!App.Api.IsAdmin) SalaryPanel.Visibility = Visibility.Collapsed;

        if (employee is null)
        {
            // A new hire's hire date defaults to today.
            HireBox.SelectedDate = DateTime.Today;
        }
        else
        {
            // _id is set before Fill and UpdateHeader so the header already treats the record as
            // saved.
            _id = employee.Id;
            Fill(employee);
        }
        UpdateHeader();

        // The network loads wait until the window is shown; detail is fetched only for an existing
        // employee, after the lookups are in place.
        Loaded += async (_, _) =>
        {
            Ui.FadeIn(Header, 10, 280);
            await LoadLookupsAsync(employee);
            if (employee is not null) await ReloadDetailAsync();
        };
    }

    /// <summary>
    /// The server id of the record; null until the first successful create.
    /// </summary>
    long? _id;

    void Fill(Employee e)
    {
        CodeBox.Text = e.Code;
        NameBox.Text = e.FullName;
        PhoneBox.Text = e.Phone ?? "";
        EmailBox.Text = e.Email ?? "";
        JobBox.Text = e.JobTitle ?? "";
        NotesBox.Text = e.Notes ?? "";
        KioskOnlyBox.IsChecked = e.KioskOnly;
        // Invariant culture formats the salary with a '.' decimal separator whatever the user's
        // locale.
        SalaryBox.Text = e.BaseSalary?.ToString(System.Globalization.CultureInfo.InvariantCulture) ?? "";
        // Only "inactive" selects index 1; any other status shows as active.
        StatusBox.SelectedIndex = e.Status == "inactive" ? 1 : 0;
        var opts = (List<Option>)ShiftBox.ItemsSource;
        // FindIndex returns -1 when the shift id is missing from the list, and Math.Max turns that
        // into 0, the "no shift" entry.
        ShiftBox.SelectedIndex = Math.Max(0, opts.FindIndex(o => o.Id == e.DefaultShiftId));
        HireBox.SelectedDate = Ui.ParseDate(e.HireDate);
        // A chip is checked only if WeeklyOff contains its tag; a null WeeklyOff leaves every chip
        // unchecked.
        foreach (var c in _dayChips) c.IsChecked = e.WeeklyOff?.Contains((int)c.Tag) == true;
    }

    async Task LoadLookupsAsync(Employee? employee)
    {
        var depts = new List<Department>();
        var branches = new List<Branch>();
        // Departments and branches are requested one after the other inside a single Ui.Run.
        await Ui.Run(async () =>
        {
            depts = await App.Api.GetAsync<List<Department>>("/departments");
            branches = await App.Api.GetAsync<List<Branch>>("/branches");
        });
        _deptOptions = [new Option(null, Loc.T("no_department"))];
        _deptOptions.AddRange(depts.Select(d => new Option(d.Id, d.Name)));
        if (App.Api.IsAdmin)
            _deptOptions.Add(new Option(-1, Loc.T("new_department")));
        DeptBox.ItemsSource = _deptOptions;
        // The HasValue guard keeps a null DepartmentId from matching the null placeholder; no
        // match gives -1, clamped to index 0.
        DeptBox.SelectedIndex = Math.Max(0, _deptOptions.FindIndex(o => o.Id.HasValue && o.Id == employee?.DepartmentId));

        _branchOptions = [new Option(null, Loc.T("no_branch"))];
        _branchOptions.AddRange(branches.Select(b => new Option(b.Id, b.Name)));
        BranchBox.ItemsSource = _branchOptions;
        BranchBox.SelectedIndex = Math.Max(0, _branchOptions.FindIndex(o => o.Id.HasValue && o.Id == employee?.BranchId));
    }

    async Task ReloadDetailAsync()
    {
        // Nothing can be fetched until the record has an id.
        if (_id is not { } id) return;
        await Ui.Run(async () => _employee = await App.Api.GetAsync<EmployeeDetail>($"/employees/{id}"));
        // When no detail arrives, the previous detail and document table are left as they are.
        if (_employee is null) return;
        DocsTable.ItemsSource = _employee.Documents;
        UpdateHeader();
    }

    void Header_TextChanged(object sender, TextChangedEventArgs e) => UpdateHeader();
    void Status_Changed(object sender, SelectionChangedEventArgs e) => UpdateHeader();

    void UpdateHeader()
    {
        // Text and selection handlers can fire during InitializeComponent, before every named
        // element exists.
        if (HeaderName is null) return;
        var name = NameBox.Text.Trim();
        HeaderName.Text = name.Length > 0 ? name : Loc.T("dlg_new");
        AvatarText.Text = name.Length > 0 ? NameInitials.Of(name) : "";
        AvatarIcon.Visibility = name.Length > 0 ? Visibility.Collapsed : Visibility.Visible;

        var sub = new List<string>();
        if (CodeBox.Text.Trim().Length > 0) sub.Add(CodeBox.Text.Trim());
        if (JobBox.Text.Trim().Length > 0) sub.Add(JobBox.Text.Trim());
        HeaderSub.Text = sub.Count > 0 ? string.Join("  ·  ", sub) : Loc.T("dlg_new_hint");

        // Status is read from the selected ComboBoxItem's Tag; anything other than "inactive"
        // counts as active.
        var inactive = (StatusBox.SelectedItem as ComboBoxItem)?.Tag as string == "inactive";
        StatusPill.Text = Loc.T(inactive ? "inactive" : "active");

        // The face and document pills are hidden until the record has been saved.
        var newHire = !_id.HasValue;
        FacePill.Text = Loc.T((_employee?.FaceCount ?? 0) > 0 ? "face_yes" : "face_no");
        FacePill.Parent.SetValue(VisibilityProperty, newHire ? Visibility.Collapsed : Visibility.Visible);
        DocsPillBorder.Visibility = newHire ? Visibility.Collapsed : Visibility.Visible;
        DocsPill.Text = Loc.T("docs_count", _employee?.Documents.Count ?? 0);
    }

    bool IsSaved => _id.HasValue;

    void Tab_Checked(object sender, RoutedEventArgs e)
    {
        // Checked events can fire while the XAML is still loading, before the pages exist.
        if (InfoPage is null) return;
        InfoPage.Visibility = DocsPage.Visibility = AttendancePage.Visibility = SaveFirstPage.Visibility = Visibility.Collapsed;
        // Info always shows its page; any other tab shows the save-first page until _id is set,
        // then documents or attendance.
        FrameworkElement shown = TabInfo.IsChecked == true ? InfoPage
            : !IsSaved ? SaveFirstPage
            : TabDocs.IsChecked == true ? DocsPage
            : AttendancePage;
        shown.Visibility = Visibility.Visible;
        Ui.FadeIn(shown, 8, 200);
        SaveButton.Visibility = TabInfo.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;

        if (shown == AttendancePage && !_monthsReady)
        {
            _monthsReady = true;
            // The current month plus the eleven before it, newest first, formatted by Ui.Month.
            var months = Enumerable.Range(0, 12).Select(i => Ui.Month(DateTime.Today.AddMonths(-i))).ToList();
            MonthBox.ItemsSource = months;
            MonthBox.SelectedIndex = 0;
        }
    }

    void ClearHire_Click(object sender, RoutedEventArgs e) => HireBox.SelectedDate = null;

    void DeptBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The -1 sentinel option reveals the box for typing a new department name.
        var isNew = DeptBox.SelectedItem is Option o && o.Id == -1;
        NewDeptBox.Visibility = isNew ? Visibility.Visible : Visibility.Collapsed;
        if (isNew) NewDeptBox.Focus();
    }

    // ---- Info ------------------------------------------------------------

    async void Save_Click(object sender, RoutedEventArgs e)
    {
        var code = CodeBox.Text.Trim();
        var name = NameBox.Text.Trim();
        if (code.Length == 0 || name.Length == 0)
        {
            Ui.Warn(Loc.T("code_name_required"));
            return;
        }

        var email = EmailBox.Text.Trim();
        if (email.Length > 0 && !Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
        {
            Ui.Warn(Loc.T("email_invalid"));
            return;
        }

        decimal? salary = null;
        // Only admins get the salary parsed; for anyone else the text is ignored and base_salary
        // is left out of the body.
        var rawSalary = Ui.Digits(SalaryBox.Text);
        if (App.Api.IsAdmin && rawSalary.Length > 0)
        {
            // Parsed with invariant culture, so '.' is the decimal separator; a negative amount is
            // rejected.
            if (!decimal.TryParse(rawSalary, System.Globalization.NumberStyles.Number,
                    System.Globalization.CultureInfo.InvariantCulture, out var s) || s < 0)
            {
                Ui.Warn(Loc.T("salary_invalid"));
                return;
            }
            salary = s;
        }

        var deptOption = DeptBox.SelectedItem as Option;
        var newDeptName = NewDeptBox.Text.Trim();
        if (deptOption?.Id == -1 && newDeptName.Length == 0)
        {
            Ui.Warn(Loc.T("dept_name_required"));
            return;
        }

        // The button stays disabled while the request runs and is enabled again whatever the
        // outcome.
        SaveButton.IsEnabled = false;
        // Captured before the request, because the create assigns _id inside it.
        var wasNew = _id is null;
        var ok = await Ui.Run(async () =>
        {
            // Resolve the department: picking "+ New department…" reuses a same-named one or creates it first.
            long? deptId = deptOption?.Id;
            if (deptId == -1)
            {
                // Compared case-insensitively against the department list loaded with the dialog,
                // plus any created here by an earlier, failed save.
                // Id > 0 skips the null and -1 entries. A name that only differs in case reuses
                // the existing department.
                var match = _deptOptions.FirstOrDefault(o => o.Id > 0
                    && string.Equals(o.Label, newDeptName, StringComparison.CurrentCultureIgnoreCase));
                if (match?.Id is { } existing)
                {
                    deptId = existing;
                }
                else
                {
                    // The department is created before the employee request, so it stays created
                    // even if that request then fails, and a retry reuses it.
                    var dept = await App.Api.PostAsync<Department>("/departments", new { name = newDeptName });
                    deptId = dept.Id;
                    // Appending lets a retry after a failed employee request find this department
                    // by name instead of creating it again.
                    _deptOptions = [.. _deptOptions, new Option(dept.Id, dept.Name)];
                }
            }

            // The phone is reduced to digits, an empty email becomes null, and the status falls
            // back to "active" if no tagged item is selected.
            var body = new Dictionary<string, object?>
            {
                ["code"] = code,
                ["full_name"] = name,
                ["phone"] = Ui.Digits(PhoneBox.Text),
                ["email"] = email.Length > 0 ? email : null,
                ["job_title"] = JobBox.Text.Trim(),
                ["notes"] = NotesBox.Text.Trim(),
                ["kiosk_only"] = KioskOnlyBox.IsChecked == true,
                ["status"] = (StatusBox.SelectedItem as ComboBoxItem)?.Tag as string ?? "active",
                ["department_id"] = deptId,
                ["branch_id"] = (BranchBox.SelectedItem as Option)?.Id,
                ["default_shift_id"] = (ShiftBox.SelectedItem as Option)?.Id,
                ["hire_date"] = HireBox.SelectedDate is { } d ? Ui.Date(d) : null,
                ["weekly_off"] = _dayChips.Where(c => c.IsChecked == true).Select(c => (int)c.Tag!).ToArray(),
            };
            // For admins the key is always sent and holds null when the salary field is empty.
            if (App.Api.IsAdmin) body["base_salary"] = salary;

            if (wasNew)
            {
                var created = await App.Api.PostAsync<Employee>("/employees", body);
                _id = created.Id; // stay open so documents can be added
            }
            else
            {
                await App.Api.PutAsync<Employee>($"/employees/{_id}", body);
            }
        });
        SaveButton.IsEnabled = true;
        if (!ok) return;

        Changed = true;
        if (wasNew)
        {
            // Passing null rebuilds the lists with the placeholders selected, including a
            // department created during this save. The saved values are then reselected from the
            // fetched detail.
            await LoadLookupsAsync(null);
            await ReloadDetailAsync();
            // Preselect the saved values, then switch to editing mode.
            if (_employee is not null)
            {
                DeptBox.SelectedIndex = Math.Max(0, _deptOptions.FindIndex(o => o.Id.HasValue && o.Id == _employee.DepartmentId));
                BranchBox.SelectedIndex = Math.Max(0, _branchOptions.FindIndex(o => o.Id.HasValue && o.Id == _employee.BranchId));
            }
            NewDeptBox.Text = "";
            Title = Loc.T("dlg_edit");
            ShowBanner(Loc.T("created_banner"));
        }
        else
        {
            // Setting DialogResult on an edit closes the window and reports success to the opener.
            DialogResult = true;
        }
    }

    void Close_Click(object sender, RoutedEventArgs e) => Close();

    void ShowBanner(string text)
    {
        BannerText.Text = text;
        Banner.Visibility = Visibility.Visible;
        // Opacity rises to 1 by 250 ms, holds until 5 s, then fades to 0 by 5.6 s; the banner
        // itself stays Visible.
        var fade = new System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames();
        fade.KeyFrames.Add(new System.Windows.Media.Animation.EasingDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(250))));
        fade.KeyFrames.Add(new System.Windows.Media.Animation.EasingDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(5))));
        fade.KeyFrames.Add(new System.Windows.Media.Animation.EasingDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(5.6))));
        Banner.BeginAnimation(OpacityProperty, fade);
    }

    // ---- Documents -------------------------------------------------------

    static readonly string[] DocPresets =
        ["doc_id", "doc_passport", "doc_residence", "doc_contract", "doc_health", "doc_license", "doc_other"];

    void DocType_Changed(object sender, SelectionChangedEventArgs e)
    {
        // Only the last preset ("other") shows the free-text type box.
        DocTypeOther.Visibility = DocTypeBox.SelectedIndex == DocPresets.Length - 1
            ? Visibility.Visible : Visibility.Collapsed;
    }

    async void AddDoc_Click(object sender, RoutedEventArgs e)
    {
        if (_employee is null) return;
        // The type sent is either the localized preset label or the trimmed free text for "other";
        // an empty result is refused.
        var type = DocTypeBox.SelectedIndex == DocPresets.Length - 1
            ? DocTypeOther.Text.Trim() : DocTypeBox.SelectedItem as string ?? "";
        if (type.Length == 0) { Ui.Warn(Loc.T("doc_type_required")); return; }

        AddDocButton.IsEnabled = false;
        // A blank title is sent as null, and the expiry date is optional.
        var ok = await Ui.Run(async () => await App.Api.PostAsync<EmployeeDocument>(
            $"/employees/{_employee.Id}/documents", new Dictionary<string, object?>
            {
                ["doc_type"] = type,
                ["title"] = DocTitleBox.Text.Trim().Length > 0 ? DocTitleBox.Text.Trim() : null,
                ["expiry_date"] = DocExpiryBox.SelectedDate is { } d ? Ui.Date(d) : null,
            }));
        AddDocButton.IsEnabled = true;
        if (!ok) return;

        Changed = true;
        DocTitleBox.Text = "";
        DocTypeOther.Text = "";
        DocExpiryBox.SelectedDate = null;
        // Reloading the detail refreshes the document table and the count pill in the header.
        await ReloadDetailAsync();
    }

    async void DeleteDoc_Click(object sender, RoutedEventArgs e)
    {
        // The document comes from the clicked element's Tag; without one, or before the detail has
        // loaded, the click does nothing.
        if (_employee is null || (sender as FrameworkElement)?.Tag is not EmployeeDocument doc) return;
        if (!Ui.Confirm(Loc.T("doc_delete_confirm"))) return;
        var ok = await Ui.Run(async () =>
            await App.Api.DeleteAsync<OkResult>($"/employees/{_employee.Id}/documents/{doc.Id}"));
        if (ok) { Changed = true; await ReloadDetailAsync(); }
    }

    async void UploadDoc_Click(object sender, RoutedEventArgs e)
    {
        if (_employee is null || (sender as FrameworkElement)?.Tag is not EmployeeDocument doc) return;
        var dlg = new Microsoft.Win32.OpenFileDialog
        {
            Filter = "PDF / Images|*.pdf;*.jpg;*.jpeg;*.png;*.webp",
        };
        if (dlg.ShowDialog() != true) return;

        var info = new FileInfo(dlg.FileName);
        // The limit is 10 × 1024 × 1024 = 10,485,760 bytes.
        if (info.Length > 10 * 1024 * 1024) { Ui.Warn(Loc.T("err_file_too_large")); return; }
        // The MIME type follows the extension; ".jpg", ".jpeg" and any other extension map to
        // image/jpeg.
        var mime = info.Extension.ToLowerInvariant() switch
        {
            ".pdf" => "application/pdf",
            ".png" => "image/png",
            ".webp" => "image/webp",
            _ => "image/jpeg",
        };
        // The whole file is read into memory and sent as one byte array.
        var bytes = await File.ReadAllBytesAsync(dlg.FileName);

        var ok = await Ui.Run(async () => await App.Api.PostBytesAsync<OkResult>(
            $"/employees/{_employee.Id}/documents/{doc.Id}/file", bytes, info.Name, mime));
        if (ok)
        {
            Changed = true;
            ShowBanner(Loc.T("doc_uploaded"));
            await ReloadDetailAsync();
        }
    }

    async void OpenDoc_Click(object sender, RoutedEventArgs e)
    {
        if (_employee is null || (sender as FrameworkElement)?.Tag is not EmployeeDocument doc) return;
        (byte[] Data, string FileName) file = default;
        // doc.FileName, or "document" when it is null, is passed along with the request.
        var ok = await Ui.Run(async () => file = await App.Api.GetBytesAsync(
            $"/employees/{_employee.Id}/documents/{doc.Id}/file",
            doc.FileName ?? "document"));
        if (!ok || file.Data is null) return;

        // Opened files go into one subfolder of the user's temp directory, created if needed.
        var tempDir = Path.Combine(Path.GetTempPath(), "DortaniaAttendance");
        Directory.CreateDirectory(tempDir);
        // Splitting on invalid characters and joining the pieces drops them, so "a:b?.pdf" becomes
        // "ab.pdf". The document id prefix keeps documents with the same name apart.
        var safe = string.Concat(file.FileName.Split(Path.GetInvalidFileNameChars()));
        var path = Path.Combine(tempDir, $"{doc.Id}-{(safe.Length > 0 ? safe : "document")}");
        await File.WriteAllBytesAsync(path, file.Data);
        try
        {
            // Shell execute opens the file with its associated program; any failure is shown as a
            // warning.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true });
        }
        catch (Exception ex)
        {
            Ui.Warn(ex.Message);
        }
    }

    // ---- Attendance ------------------------------------------------------

    async void Month_Changed(object sender, SelectionChangedEventArgs e)
    {
        // Needs a saved id and a selected month string.
        if (_id is not { } id || MonthBox.SelectedItem is not string month) return;
        MonthlyReport? report = null;
        await Ui.Run(async () => report = await App.Api.GetAsync<MonthlyReport>(
            $"/attendance/reports/monthly?month={month}&employee_id={id}"));
        // The report is requested for one employee, so only its first entry is read; a missing
        // report or entry yields no rows.
        var days = report?.Employees.FirstOrDefault()?.Days ?? [];
        var rows = new List<DayRow>(days);
        // The rows are shown in the reverse of the report's order.
        rows.Reverse();
        DaysTable.ItemsSource = rows;

        // Missing totals show as zeros, with worked minutes formatted by Ui.Hours.
        var totals = report?.Employees.FirstOrDefault()?.Totals ?? new Totals();
        Ui.CountUp(SumPresent, totals.Present);
        Ui.CountUp(SumAbsent, totals.Absent);
        Ui.CountUp(SumLate, totals.LateDays);
        SumHours.Text = Ui.Hours(totals.WorkedMinutes);
    }
}
