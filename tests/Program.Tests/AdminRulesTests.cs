/*
 * Checks the display rules behind the admin pages: Ui's number, date and digit formatting, Loc's
 * language switching and text lookup, and the status words and colour tones the model rows work
 * out from their fields. It also checks how ApiClient's JSON options read a flexible boolean and
 * how the monthly report is written as CSV. Tones are compared as plain colour names. Loc.Instance
 * is a single process-wide language, so the constructor and Dispose both set English, and a test
 * that switches language can't leak that choice into the next test.
 */
using System.Text.Json;
using AttendanceAdmin.Models;
using AttendanceAdmin.Services;

// Loc.Instance is one shared language for the whole process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests;

/// <summary>The formats and rules the pages show, in English unless a test says otherwise.</summary>
public sealed class AdminRulesTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this constructor resets the language before
    /// each test and Dispose resets it after.
    /// </summary>
    public AdminRulesTests() => Loc.Instance.Set("en");
    public void Dispose() => Loc.Instance.Set("en");

    [Fact]
    public void UiFormatsDurationsAndDates()
    {
        // 90 minutes gives 1.5 hours, while 480 minutes gives "8" with no trailing ".0".
        Assert.Equal("1.5", Ui.Hours(90));
        Assert.Equal("8", Ui.Hours(480));
        Assert.Equal("5 min", Ui.Minutes(5));
        // The time of day is dropped, so even 23:59 stays on the same date.
        Assert.Equal("2026-05-01", Ui.Date(new DateTime(2026, 5, 1, 23, 59, 0)));
        Assert.Equal("2026-05", Ui.Month(new DateTime(2026, 5, 31)));

        // Hours follow the language's decimal separator.
        Loc.Instance.Set("fr");
        // French uses a comma as its decimal separator, so the same 90 minutes reads "1,5".
        Assert.Equal("1,5", Ui.Hours(90));
    }

    [Fact]
    public void UiDigitsTurnArabicAndPersianDigitsToAscii()
    {
        // Each of the ten Arabic-Indic digits maps to the ASCII digit in the same position.
        Assert.Equal("0123456789", Ui.Digits("٠١٢٣٤٥٦٧٨٩"));
        // Persian digits are converted too, the surrounding spaces are trimmed, and the colon is
        // kept.
        Assert.Equal("09:30", Ui.Digits(" ۰۹:۳۰ "));
    }

    [Fact]
    public void UiParseDateTakesOnlyRealIsoDates()
    {
        Assert.Equal(new DateTime(2026, 2, 28), Ui.ParseDate("2026-02-28"));
        // February 30 doesn't exist, so this gives null rather than rolling over, and the
        // day-first form and null input also give null instead of throwing.
        Assert.Null(Ui.ParseDate("2026-02-30"));
        Assert.Null(Ui.ParseDate("28/02/2026"));
        Assert.Null(Ui.ParseDate(null));
    }

    [Fact]
    public void LocSetFallsBackToArabicAndRaisesOnlyOnChange()
    {
        // The handler counts LanguageChanged raises, and it is removed in finally because
        // Loc.Instance outlives this test.
        var changes = 0;
        Action count = () => changes++;
        Loc.Instance.LanguageChanged += count;
        try
        {
            Loc.Instance.Set("tr");
            Assert.Equal("tr", Loc.Instance.Lang);
            // Setting the same language a second time doesn't raise the event, so the count stays
            // at 1.
            Loc.Instance.Set("tr");
            Assert.Equal(1, changes);

            // An unsupported code falls back to Arabic, which is right-to-left, and counts as a
            // change, bringing the count to 2.
            Loc.Instance.Set("de");
            Assert.Equal("ar", Loc.Instance.Code);
            Assert.True(Loc.Instance.IsRtl);
            // An out-of-range index comes back as 0 and raises nothing, because the count is still
            // 2 afterwards.
            Loc.Instance.Index = 9;
            Assert.Equal(0, Loc.Instance.Index);
            Assert.Equal(2, changes);
        }
        finally { Loc.Instance.LanguageChanged -= count; }
    }

    [Fact]
    public void LocTextsFormatArgumentsAndFallBackToTheKey()
    {
        // The argument is formatted into the text, and an unknown key is returned as it stands.
        Assert.Equal("Server error (500)", Loc.T("err_generic", 500));
        Assert.Equal("no_such_key", Loc.T("no_such_key"));
        Assert.Equal("in 3 days", Loc.DaysLeft(3));

        Loc.Instance.Set("ar");
        // The Arabic wording differs for 0, 5 and 11 days, so the text follows the count's
        // grammatical form and doesn't just swap in the number.
        Assert.Equal("اليوم", Loc.DaysLeft(0));
        Assert.Equal("بعد 5 أيام", Loc.DaysLeft(5));
        Assert.Equal("بعد 11 يومًا", Loc.DaysLeft(11));
    }

    [Fact]
    public void LocLtrWrapsOnlyLatinText()
    {
        // Latin text is wrapped in U+202A and U+202C so it keeps left-to-right order inside
        // right-to-left layout, Arabic text comes back unchanged, and null gives an empty string.
        Assert.Equal("\u202AR-102\u202C", Loc.Ltr("R-102"));
        Assert.Equal("مطعم", Loc.Ltr("مطعم"));
        Assert.Equal("", Loc.Ltr(null));
    }

    [Fact]
    public void DayRowToneAndTexts()
    {
        // A present day with short minutes turns amber, and only a present day with no short
        // minutes is green.
        Assert.Equal("amber", new DayRow { Status = "present", ShortMinutes = 6 }.Tone);
        Assert.Equal("green", new DayRow { Status = "present" }.Tone);
        Assert.Equal("red", new DayRow { Status = "absent" }.Tone);
        Assert.Equal("amber", new DayRow { Status = "not_arrived" }.Tone);
        Assert.Equal("blue", new DayRow { Status = "leave" }.Tone);
        Assert.Equal("gray", new DayRow { Status = "off" }.Tone);

        // A missing check-out wins over a stored time; an unknown status shows raw.
        Assert.Equal("No check-out", new DayRow { LastOut = "17:05", MissingOut = true }.LastOutText);
        Assert.Equal("Not arrived yet", new DayRow { Status = "not_arrived" }.StatusText);
        // A status with no known word is shown as its raw value.
        Assert.Equal("holiday", new DayRow { Status = "holiday" }.StatusText);
        // A swapped shift adds the swap label after a middle dot.
        Assert.Equal("Morning · Shift swap", new DayRow { ShiftName = "Morning", Swapped = true }.ShiftText);
    }

    [Fact]
    public void LeaveRequestWordsKnownValuesAndShowsOthersRaw()
    {
        var pending = new LeaveRequest { Status = "pending", LeaveType = "annual" };
        // Known values get words and a tone, while unknown ones are shown raw with a gray tone.
        Assert.Equal(("Pending", "amber", "Annual"), (pending.StatusText, pending.Tone, pending.TypeText));
        var odd = new LeaveRequest { Status = "cancelled", LeaveType = "study" };
        Assert.Equal(("cancelled", "gray", "study"), (odd.StatusText, odd.Tone, odd.TypeText));
    }

    [Fact]
    public void OrgRowStatusFollowsSuspensionThenActivityThenDaysLeft()
    {
        // Dates are built from today, so the days-left thresholds hold on any run date.
        string In(int days) => Ui.Date(DateTime.Today.AddDays(days));
        // A suspended status wins over an active flag and 60 days left.
        var suspended = new OrgRow { Status = "suspended", IsActiveNow = true, SubscriptionEnds = In(60) };
        Assert.Equal(("Suspended", "red"), (suspended.StatusText, suspended.StatusTone));
        Assert.Equal("green", new OrgRow { IsActiveNow = true, SubscriptionEnds = In(30) }.StatusTone);
        // 5 days left turns amber while 30 stays green, and with no end date at all the tone stays
        // green.
        Assert.Equal("amber", new OrgRow { IsActiveNow = true, SubscriptionEnds = In(5) }.StatusTone);
        Assert.Equal("green", new OrgRow { IsActiveNow = true }.StatusTone);
        // An inactive org whose end date has passed reads Expired in both texts and shows red.
        var lapsed = new OrgRow { IsActiveNow = false, SubscriptionEnds = In(-2) };
        Assert.Equal(("Expired", "red", "Expired"), (lapsed.StatusText, lapsed.StatusTone, lapsed.LeftText));
        Assert.Equal("12 / 20", new OrgRow { Employees = 12, MaxEmployees = 20 }.LimitText);
    }

    [Fact]
    public void DocumentTonesFollowDaysLeft()
    {
        string In(int days) => Ui.Date(DateTime.Today.AddDays(days));
        // With no expiry date the tone is gray, and 7 days is still amber while 8 is already blue.
        Assert.Equal("gray", new EmployeeDocument().Tone);
        Assert.Equal("red", new EmployeeDocument { ExpiryDate = In(-1) }.Tone);
        Assert.Equal("amber", new EmployeeDocument { ExpiryDate = In(7) }.Tone);
        Assert.Equal("blue", new EmployeeDocument { ExpiryDate = In(8) }.Tone);
        Assert.Equal("green", new EmployeeDocument { ExpiryDate = In(31) }.Tone);
        Assert.Equal("in 30 days", new EmployeeDocument { ExpiryDate = In(30) }.StateText);

        // ExpiringDoc uses its DaysLeft number directly, so -1 is red and 0 is still amber.
        Assert.Equal("red", new ExpiringDoc { DaysLeft = -1 }.Tone);
        Assert.Equal("amber", new ExpiringDoc { DaysLeft = 0 }.Tone);
        // A blank title falls back to the document type.
        Assert.Equal("Passport", new ExpiringDoc { DocType = "Passport", Title = " " }.DocText);
    }

    [Fact]
    public void PunchEventWordsUnknownTypesAsOut()
    {
        // An unknown event type is shown as a clock-out, the time is cut to minutes and wrapped
        // left-to-right, 0.873 shows as 87%, and no device shows "-".
        var odd = new PunchEvent { EventType = "door", LocalTime = "2026-05-11 08:30:12", MatchScore = 0.873 };
        Assert.Equal(("Clock-out", "blue"), (odd.TypeText, odd.TypeTone));
        Assert.Equal("\u202A2026-05-11 08:30\u202C", odd.TimeText);
        Assert.Equal("\u202A87%\u202C", odd.MatchText);
        Assert.Equal("-", odd.DeviceText);
    }

    [Fact]
    public void FlexibleBoolReadsBooleansNumbersAndStrings()
    {
        // Reads a one-field object with ApiClient's own options, so this tests the same reading
        // the client uses.
        bool Read(string value) => JsonSerializer.Deserialize<UserAccount>($"{{\"is_active\":{value}}}", ApiClient.Json)!.IsActive;
        Assert.True(Read("true"));
        Assert.False(Read("false"));
        Assert.True(Read("1"));
        Assert.False(Read("0"));
        Assert.True(Read("\"true\""));
        Assert.True(Read("\"1\""));
        Assert.False(Read("\"0\""));
        // A JSON null is refused with an exception rather than read as false.
        Assert.Throws<JsonException>(() => Read("null"));
    }

    [Fact]
    public void MonthlyCsvHasOneRowPerEmployeeInMinutesWithQuotedFields()
    {
        var report = new MonthlyReport
        {
            Month = "2026-05",
            Employees =
            [
                new MonthlyEmployee { Code = "E1", FullName = "Lopez, \"Ana\"", Days = [],
                    Totals = new Totals { Present = 20, Absent = 1, LateDays = 2, LateMinutes = 35, WorkedMinutes = 9600, OvertimeMinutes = 45 } },
            ],
        };
        // TrimEnd drops the trailing newline, so the split gives exactly the header and one row.
        var lines = report.ToCsv().TrimEnd().Split(Environment.NewLine);
        Assert.Equal("Code,Employee,Days present,Days absent,Leave days,Short days,Short minutes,Worked minutes,Overtime minutes,Missing check-outs", lines[0]);
        // The name is quoted because it holds a comma, and its inner quotes are doubled. LateDays
        // and LateMinutes fill the short columns, and the fields that weren't set give 0.
        Assert.Equal("E1,\"Lopez, \"\"Ana\"\"\",20,1,0,2,35,9600,45,0", lines[1]);
        Assert.Equal(2, lines.Length);
    }
}
