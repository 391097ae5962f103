namespace AttendanceAdmin.Services;

/// Dynamic language layer (ar/en/fr/tr). Use [key] indexer or {loc:T key}.
public sealed partial class Loc
{
    public string Lang => Code;

    /// <summary>
    /// Any unlisted code, including empty, falls back to Arabic, not English.
    /// </summary>
    public void Set(string lang) => Code = lang;

    /// 9:00 style hours with the locale's decimal separator (avoids .00).
    public string Hours(double h)
    {
        // Values within 0.0001 of a whole number print as an integer, so 9.00001 gives "9" and 7.5
        // gives "7.5".
        return Math.Abs(h - Math.Round(h)) < 0.0001 ? ((int)Math.Round(h)).ToString()
            : h.ToString("0.##", Culture);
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
