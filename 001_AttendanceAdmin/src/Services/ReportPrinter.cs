/*
 * Builds localized reports as FlowDocuments and sends them to a printer picked in the print
 * dialog. Both public print methods follow the same order. NewDoc writes the organization, the
 * title and a generated-at line, Summary adds one row of headline figures, and Grid adds a striped
 * detail table with per-cell colors. Footer closes the document, and Print paginates it to the
 * printer's printable area. Text comes from Loc, and the document's flow direction follows Loc, so
 * Arabic output is laid out right to left.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using AttendanceAdmin.Models;

namespace AttendanceAdmin.Services;

/// Professional print reports (monthly + employee detail), translated through
/// Loc and direction-aware (RTL for ar).
public static class ReportPrinter
{
    static readonly Brush Navy = new SolidColorBrush(Color.FromRgb(7, 22, 51));
    static readonly Brush Muted = new SolidColorBrush(Color.FromRgb(90, 107, 140));
    static readonly Brush HeadBg = new SolidColorBrush(Color.FromRgb(232, 239, 255));
    static readonly Brush StripeBg = new SolidColorBrush(Color.FromRgb(246, 248, 252));
    static readonly Brush Line = new SolidColorBrush(Color.FromRgb(220, 227, 241));
    static readonly Brush Red = new SolidColorBrush(Color.FromRgb(192, 38, 58));
    static readonly Brush Amber = new SolidColorBrush(Color.FromRgb(180, 99, 0));
    static readonly Brush Green = new SolidColorBrush(Color.FromRgb(14, 134, 69));

    /// <summary>
    /// The month must be a four-digit year, a dash and a two-digit month; appending day one lets
    /// ParseExact read it, and any other shape throws FormatException. The month name comes from
    /// the current Loc culture.
    /// </summary>
    public static string MonthTitle(string month)
    {
        var d = DateTime.ParseExact(month + "-01", "yyyy-MM-dd", CultureInfo.InvariantCulture);
        return d.ToString("MMMM yyyy", Loc.Instance.Culture);
    }

    static FlowDocument NewDoc(string org, string title, string? subtitle)
    {
        // An infinite column width keeps the report in a single column across the page instead of
        // the FlowDocument's default multi-column layout.
        var doc = new FlowDocument
        {
            FlowDirection = Loc.Instance.Flow,
            FontFamily = new FontFamily("Segoe UI"),
            FontSize = 11.5,
            PagePadding = new Thickness(36),
            ColumnWidth = double.PositiveInfinity,
            Foreground = Navy,
        };
        doc.Blocks.Add(new Paragraph(new Run(org)) { FontSize = 24, FontWeight = FontWeights.Black, Margin = new Thickness(0) });
        doc.Blocks.Add(new Paragraph(new Run(title)) { FontSize = 15, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 2, 0, 0) });
        // The invariant culture keeps the timestamp's digits and format the same whatever the
        // report language.
        var meta = Loc.T("report_generated", DateTime.Now.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture));
        if (!string.IsNullOrEmpty(subtitle)) meta = subtitle + "   ·   " + meta;
        doc.Blocks.Add(new Paragraph(new Run(meta)) { FontSize = 10.5, Foreground = Muted, Margin = new Thickness(0, 2, 0, 12) });
        return doc;
    }

    static void Footer(FlowDocument doc)
    {
        // The footer forces left-to-right so its fixed Latin text is not mirrored inside a
        // right-to-left document.
        doc.Blocks.Add(new Paragraph(new Run("Developed By: Dortania Software"))
        {
            FontSize = 9.5, Foreground = Muted, TextAlignment = TextAlignment.Center,
            Margin = new Thickness(0, 18, 0, 0), FlowDirection = FlowDirection.LeftToRight,
        });
    }

    /// <summary>
    /// Lays out headline figures as one table row, with one column per item and each cell showing a
    /// small label above a large value. An item with a null color draws its value in Navy.
    /// </summary>
    static Table Summary(params (string Label, string Value, Brush? Color)[] items)
    {
        var table = new Table { CellSpacing = 6, Margin = new Thickness(0, 0, 0, 12) };
        foreach (var _ in items) table.Columns.Add(new TableColumn());
        var row = new TableRow();
        foreach (var (label, value, color) in items)
        {
            var p = new Paragraph { Margin = new Thickness(0), TextAlignment = TextAlignment.Center };
            p.Inlines.Add(new Run(label) { FontSize = 9.5, Foreground = Muted });
            p.Inlines.Add(new LineBreak());
            p.Inlines.Add(new Run(value) { FontSize = 16, FontWeight = FontWeights.Bold, Foreground = color ?? Navy });
            row.Cells.Add(new TableCell(p)
            {
                Background = StripeBg, Padding = new Thickness(6), BorderBrush = Line, BorderThickness = new Thickness(1),
            });
        }
        table.RowGroups.Add(new TableRowGroup());
        table.RowGroups[0].Rows.Add(row);
        return table;
    }

    /// <summary>
    /// Widths are star units, so columns share the page in proportion: a 2.4 column gets three
    /// times the room of a 0.8 column. The callers pass headers, widths and row cells with matching
    /// counts, twelve for the monthly grid and eleven for the employee grid.
    /// </summary>
    static Table Grid(string[] headers, double[] widths, IEnumerable<(string[] Cells, Brush?[]? Colors)> rows)
    {
        var table = new Table { CellSpacing = 0, BorderBrush = Line, BorderThickness = new Thickness(1) };
        foreach (var w in widths) table.Columns.Add(new TableColumn { Width = new GridLength(w, GridUnitType.Star) });

        var group = new TableRowGroup();
        var head = new TableRow { Background = HeadBg };
        foreach (var h in headers)
        {
            head.Cells.Add(new TableCell(new Paragraph(new Run(h)) { FontWeight = FontWeights.Bold, FontSize = 10.5, Margin = new Thickness(0) })
            {
                Padding = new Thickness(6, 7, 6, 7), BorderBrush = Line, BorderThickness = new Thickness(0, 0, 0, 1),
            });
        }
        group.Rows.Add(head);

        int i = 0;
        foreach (var (cells, colors) in rows)
        {
            // Striping starts with white, so the second, fourth and later even-numbered data rows
            // get the stripe.
            var row = new TableRow { Background = i++ % 2 == 1 ? StripeBg : Brushes.White };
            for (int c = 0; c < cells.Length; c++)
            {
                var run = new Run(cells[c]);
                // Colors may be null or shorter than Cells, and a missing or null entry keeps the
                // default look. A colored entry also turns semibold.
                if (colors != null && c < colors.Length && colors[c] != null)
                {
                    run.Foreground = colors[c]!;
                    run.FontWeight = FontWeights.SemiBold;
                }
                row.Cells.Add(new TableCell(new Paragraph(run) { Margin = new Thickness(0) })
                {
                    Padding = new Thickness(6, 5, 6, 5), BorderBrush = Line, BorderThickness = new Thickness(0, 0, 0, 1),
                });
            }
            group.Rows.Add(row);
        }
        table.RowGroups.Add(group);
        return table;
    }

    static void Print(FlowDocument doc, string jobName)
    {
        var dlg = new PrintDialog();
        // Landscape is only a preference: if setting it throws, the exception is ignored and the
        // dialog still opens.
        try { dlg.PrintTicket.PageOrientation = System.Printing.PageOrientation.Landscape; } catch { }
        if (dlg.ShowDialog() != true) return;
        // Sizing pages to the chosen printer's printable area before taking the paginator makes
        // the page breaks fit that printer.
        doc.PageHeight = dlg.PrintableAreaHeight;
        doc.PageWidth = dlg.PrintableAreaWidth;
        dlg.PrintDocument(((IDocumentPaginatorSource)doc).DocumentPaginator, jobName);
    }

    public static void PrintMonthly(string org, string month, List<MonthlyEmployee> rows)
    {
        var doc = NewDoc(org, Loc.T("monthly_title", MonthTitle(month)), null);
        // Minutes are summed across employees before formatting, so the totals add exact values
        // rather than already-formatted text.
        doc.Blocks.Add(Summary(
            (Loc.T("m_employees"), rows.Count.ToString(), null),
            (Loc.T("x_worked_hours"), Ui.Hours(rows.Sum(r => r.Totals.WorkedMinutes)), null),
            (Loc.T("m_present"), rows.Sum(r => r.Present).ToString(), Green),
            (Loc.T("m_absent"), rows.Sum(r => r.Absent).ToString(), Red),
            (Loc.T("m_late_total"), Ui.Hours(rows.Sum(r => r.Totals.LateMinutes)), Amber),
            (Loc.T("col_overtime"), Ui.Hours(rows.Sum(r => r.Totals.OvertimeMinutes)), null)));

        // The translated headers follow the order of the cell array built for each row below.
        var headers = new[] { "col_code", "col_employee", "m_present", "m_absent", "m_leave",
            "m_late_count", "m_late_total", "col_worked", "col_break", "col_overtime", "m_early", "m_no_checkout" }
            .Select(Loc.T).ToArray();
        // Present is always green. Absent turns red, and late count and late total turn amber,
        // only when that employee's count is above zero, so clean rows stay plain.
        var data = rows.Select(r => (new[]
        {
            r.Code, r.FullName, r.Present.ToString(), r.Absent.ToString(), r.Leave.ToString(),
            r.LateDays.ToString(), r.LateText, r.WorkedText, r.BreakText, r.OvertimeText, r.ArrivalLateText, r.MissingOutDays.ToString(),
        }, new Brush?[] { null, null, Green, r.Absent > 0 ? Red : null, null, r.LateDays > 0 ? Amber : null, r.LateDays > 0 ? Amber : null, null, null, null, null, null }));
        doc.Blocks.Add(Grid(headers, new double[] { .7, 2.4, .8, .8, .8, .9, .9, 1, .9, .9, .9, .9 }, data));
        Footer(doc);
        Print(doc, "Attendance " + month);
    }

    public static void PrintEmployee(string org, string month, MonthlyEmployee emp, List<DayRow> days)
    {
        var doc = NewDoc(org, Loc.T("monthly_title", MonthTitle(month)), emp.FullName + " (" + emp.Code + ")");
        doc.Blocks.Add(Summary(
            (Loc.T("m_present"), emp.Present.ToString(), Green),
            (Loc.T("m_absent"), emp.Absent.ToString(), Red),
            (Loc.T("m_leave"), emp.Leave.ToString(), null),
            (Loc.T("m_late_total"), emp.LateSummary, Amber),
            (Loc.T("col_worked"), emp.WorkedText, null),
            (Loc.T("col_overtime"), emp.OvertimeText, null)));

        var headers = new[] { "col_date", "col_day", "col_shift", "col_in", "col_out", "col_worked", "col_break", "col_late", "col_short", "col_overtime", "col_status" }
            .Select(Loc.T).ToArray();
        // Late and short cells are highlighted only for positive minutes. The status cell is red
        // for "absent", green for "present" and plain for any other value.
        var data = days.Select(d => (new[]
        {
            d.Date, d.DayName, d.ShiftText, d.FirstInText, d.LastOutText, d.WorkedText, d.BreakText, d.LateText, d.ShortText, d.OvertimeText, d.StatusText,
        }, new Brush?[] { null, null, null, null, null, null, null, d.LateMinutes > 0 ? Amber : null, d.ShortMinutes > 0 ? Red : null, null,
            d.Status == "absent" ? Red : d.Status == "present" ? Green : null }));
        doc.Blocks.Add(Grid(headers, new double[] { 1.1, 1.1, 1.2, .8, .9, .9, .8, .8, .8, .9, 1.0 }, data));
        Footer(doc);
        Print(doc, "Attendance " + emp.FullName + " " + month);
    }
}
