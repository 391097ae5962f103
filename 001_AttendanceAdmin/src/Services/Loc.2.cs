using System.ComponentModel;
using System.Globalization;

namespace AttendanceAdmin.Services;

/// Dynamic language layer (ar/en/hi/es/pt/tr). Use [key] indexer or {loc:T key}.
public class Loc : INotifyPropertyChanged
{
    public static Loc Instance { get; } = new();

    public CultureInfo Culture { get; private set; } = CultureInfo.InvariantCulture;
    public System.Windows.FlowDirection Flow { get; private set; } = System.Windows.FlowDirection.LeftToRight;
    public string Lang { get; private set; } = "en";

    public event PropertyChangedEventHandler? PropertyChanged;

    public void Set(string lang)
    {
        // Any unlisted code, including empty, falls back to Arabic, not English.
        lang = lang switch { "tr" or "en" or "hi" or "es" or "pt" => lang, _ => "ar" };
        Lang = lang;
        Culture = CultureInfo.GetCultureInfo(lang switch
        {
            "hi" => "hi-IN",
            _ => lang,
        });
        Flow = lang == "ar" ? System.Windows.FlowDirection.RightToLeft
                            : System.Windows.FlowDirection.LeftToRight;
        // "Item[]" is the name WPF uses to refresh every indexer binding, so all {loc:T} texts
        // reread at once. Culture, Flow and Lang raise no change events of their own.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
    }

    public string this[string key]
    {
        get
        {
            // A missing language falls back to the English table, then a missing key shows the key
            // itself.
            var d = Strings.Dict.TryGetValue(Lang, out var m) ? m : Strings.Dict["en"];
            return d.TryGetValue(key, out var v) ? v : key;
        }
    }

    /// 9:00 style hours with the locale's decimal separator (avoids .00).
    public string Hours(double h)
    {
        // Values within 0.0001 of a whole number print as an integer, so 9.00001 gives "9" and 7.5
        // gives "7.5".
        return Math.Abs(h - Math.Round(h)) < 0.0001 ? ((int)Math.Round(h)).ToString()
            : h.ToString("0.##", Culture);
    }

    public static string T(string key) => Instance[key];

    public static string T(string key, params object[] args)
    {
        var s = Instance[key];
        // Arguments are formatted with the thread culture, not Culture.
        return args.Length == 0 ? s : string.Format(CultureInfo.CurrentCulture, s, args);
    }
}

/// XAML markup: {loc:T key} — refreshes on language change.
[System.Windows.Markup.MarkupExtensionReturnType(typeof(object))]
public class TExtension : System.Windows.Markup.MarkupExtension
{
    [System.Windows.Markup.ConstructorArgument("key")]
    public string Key { get; set; } = "";

    public TExtension() { }
    public TExtension(string key) => Key = key;

    public override object ProvideValue(System.IServiceProvider serviceProvider)
    {
        // Path "[key]" targets the indexer, so the "Item[]" notification refreshes this binding.
        var b = new System.Windows.Data.Binding("[" + Key + "]")
        {
            Source = Loc.Instance, Mode = System.Windows.Data.BindingMode.OneWay,
        };
        return b.ProvideValue(serviceProvider);
    }
}
