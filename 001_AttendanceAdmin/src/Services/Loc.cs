/*
 * Translates the admin program's interface into four languages and keeps the chosen language in
 * one shared instance that bindings and code read from. The language is an index that selects a
 * column in each row of a string table, and the same index selects the code, display name and
 * culture tag from parallel arrays. Setting the index first raises change notifications for the
 * indexer, flow direction and XML language, so bound text and layout refresh, and then fires a
 * plain event for listeners that are not bound. A missing key is returned as its own text, and
 * formatted lookups fill placeholders with invariant formatting. Two static helpers build text the
 * table cannot express directly: DaysLeft produces full Arabic phrases for a day count instead of
 * the generic template, and Ltr wraps text that has no Arabic letters in left-to-right embedding
 * marks so it shows in the right order inside right-to-left text.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Markup;

namespace AttendanceAdmin.Services;

/// <summary>
/// ترجمة واجهة البرنامج الإدارية. أربع لغات: العربية والإنجليزية والفرنسية والتركية.
/// </summary>
public sealed partial class Loc : INotifyPropertyChanged
{
    /// <summary>
    /// The single shared instance that all static helpers read through, so one language choice
    /// holds for the whole program. It is set by a static initializer that comes before Table's in
    /// this source, so Table is not yet assigned while the instance is being built. Construction
    /// must therefore never read Table, and nothing here does, because the class has no constructor
    /// of its own. A binding that uses this instance as its source sees every language change
    /// through PropertyChanged.
    /// </summary>
    public static Loc Instance { get; } = new Loc();

    /// <summary>
    /// Language codes in column order. The order is the contract for the whole class: position i
    /// here matches Names[i], Cultures[i] and cell i of every Table row, and IsRtl and DaysLeft
    /// treat position 0 as Arabic. Reordering or inserting an entry shifts every translation to the
    /// wrong column unless all Table rows change to match. Index accepts only values below this
    /// array's length, so its length also sets how many languages can be selected. Readonly fixes
    /// only the array reference; its elements can still be overwritten.
    /// </summary>
    public static readonly string[] Codes = { "ar", "en", "fr", "tr" };
    /// <summary>
    /// Display names for a language picker, one per entry of Codes and in the same order. Each name
    /// is written in its own language, so the picker reads the same whatever language is active,
    /// and these strings are not looked up through Table. A picker whose selected position is bound
    /// to Index gets the matching language because the two arrays share their order. Adding a
    /// language means adding its name at the same position as its code here.
    /// </summary>
    public static readonly string[] Names = { "العربية", "English", "Français", "Türkçe" };
    /// <summary>
    /// Culture tags parallel to Codes, used only by XmlLang and Culture. Arabic is paired with a
    /// region here, so number, date and calendar rules come from that regional culture rather than
    /// from the neutral language. Each tag must be one the platform recognises:
    /// CultureInfo.GetCultureInfo throws CultureNotFoundException for an unknown name, and that
    /// would surface the first time Culture is read after switching to that language. This array is
    /// private, so only the members of this class use these tags.
    /// </summary>
    private static readonly string[] Cultures = { "ar-AE", "en-GB", "fr-FR", "tr-TR" };

    /// <summary>
    /// Position of the current language in Codes, Names, Cultures and the Table rows. It starts at
    /// the default value 0, so until something sets Index or Code the interface is Arabic and
    /// right-to-left. Only the Index setter writes it, and that setter keeps it in the range 0 to
    /// Codes.Length - 1, which is why every array access elsewhere can index with it directly
    /// without a range check.
    /// </summary>
    private int _index;
    /// <summary>
    /// Raised only by the Index setter, and only when the language actually changes. It announces
    /// three names: the indexer, Flow and XmlLang. No notification is raised under Index, Code,
    /// IsRtl or Culture, so a binding to one of those members is not refreshed through this event.
    /// Handlers run synchronously in the caller of the setter, in the order they were attached,
    /// before LanguageChanged fires.
    /// </summary>
    public event PropertyChangedEventHandler? PropertyChanged;
    /// <summary>
    /// Fired after all three PropertyChanged notifications, with _index already holding the new
    /// value. It suits listeners that are not data bindings, such as code that builds text with T,
    /// DaysLeft or Culture and must rebuild it. It is not fired when the requested value, once
    /// corrected into range, equals the current one. A handler that throws stops the setter there,
    /// so any later handlers do not run.
    /// </summary>
    public event System.Action? LanguageChanged;

    /// <summary>
    /// Selected language as a position in Codes. Any int can be assigned: out-of-range values
    /// become 0, so the result is always a valid column. Assigning the current value does nothing.
    /// Every language-dependent member reads the backing field directly, so after a change they all
    /// report the new language at once.
    /// </summary>
    public int Index
    {
        // Returns the stored position, always between 0 and Codes.Length - 1 because the setter
        // corrects every value before storing it.
        get => _index;
        // Correct the value into range, skip unchanged values, store the new value, then notify.
        // This order means listeners always observe the new language, and repeated assignments of
        // the same value cause no redundant refreshes of bound text or layout.
        set
        {
            // An out-of-range request falls back to Arabic rather than throwing or keeping the
            // current language. For example, with English active, Index = 9 becomes 0 and switches
            // to Arabic. The Code setter depends on this: an unknown or null code gives
            // Array.IndexOf a result of -1, and -1 lands here and becomes 0.
            if (value < 0 || value >= Codes.Length) value = 0;
            // The comparison runs after correction, so an invalid value can still count as no
            // change. For example, with Arabic active, Index = -1 becomes 0, matches _index and
            // returns without raising any event. Leaving this check out would fire a full refresh,
            // including LanguageChanged, on every assignment of the same language.
            if (value == _index) return;
            // The field is written before any notification so that handlers reading the indexer,
            // Flow, XmlLang, Culture or T already get values for the new language. If the events
            // were raised first, bindings would re-read the old column and the screen would show
            // the previous language until the next change.
            _index = value;
            // "Item[]" is the property name WPF bindings watch for indexer changes. One
            // notification makes every binding of the form [key] on this instance re-read its
            // text, so all visible translations switch at once without a separate name for each
            // key. Bindings that were given a string once, for example through the static T
            // helpers, are not covered by it.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
            // Lets elements whose FlowDirection is bound to Flow mirror their layout. Because Flow
            // depends only on _index, it changes only when the language moves to or from position
            // 0. The notification is still raised for every language change, for example English
            // to French, and the binding then simply reads the same LeftToRight value again.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Flow"));
            // Lets elements whose Language property is bound to XmlLang pick up the new culture,
            // which WPF uses for culture-aware formatting of bound values such as dates and
            // numbers. Without this notification such text would keep the previous language's
            // formatting even after the translated labels had changed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("XmlLang"));
            // Raised last, after bound text, layout direction and formatting culture have all been
            // told about the change, so listeners that rebuild their own content work from a
            // consistent state. It is raised only when the language actually changed; the early
            // return above suppresses it for unchanged values.
            LanguageChanged?.Invoke();
        }
    }

    /// <summary>
    /// Reads or sets the language by its code instead of its position. Reading returns
    /// Codes[_index], such as "fr" when Index is 2. Setting looks the code up with Array.IndexOf,
    /// which compares exactly, so "FR" or "fr-FR" are not found, return -1 and, through the Index
    /// setter, select Arabic. Setting a stored code therefore needs no separate validation, because
    /// an unknown value lands on position 0.
    /// </summary>
    public string Code { get => Codes[_index]; set => Index = System.Array.IndexOf(Codes, value); }

    /// <summary>لغة العربية فقط هي التي تعكس العرض.</summary>
    public bool IsRtl => _index == 0;

    /// <summary>
    /// Maps IsRtl to the WPF layout direction: RightToLeft only for Arabic at position 0,
    /// LeftToRight for English, French and Turkish. Its change notification comes from the Index
    /// setter, so bindings to this property follow language switches.
    /// </summary>
    public FlowDirection Flow => IsRtl ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
    /// <summary>
    /// Builds the WPF language object from the current culture tag, for example "fr-FR" when Index
    /// is 2. It is computed on every read from Cultures[_index] and nothing is cached in this
    /// class. Its change notification comes from the Index setter, so bindings to it follow
    /// language switches.
    /// </summary>
    public XmlLanguage XmlLang => XmlLanguage.GetLanguage(Cultures[_index]);
    /// <summary>
    /// Culture for code that formats text itself, such as dates and numbers shown in the interface,
    /// following the selected language. GetCultureInfo returns a cached, read-only instance, so
    /// reading this often does not build new cultures, and callers cannot change its settings. This
    /// is the only place here that exposes the selected culture to code. T with arguments does not
    /// use it and formats with the invariant culture instead.
    /// </summary>
    public CultureInfo Culture => CultureInfo.GetCultureInfo(Cultures[_index]);

    /// <summary>
    /// Looks up the key and returns the cell for the current language, for example this["save"]
    /// gives "Enregistrer" when Index is 2. A key that is not in the table comes back unchanged, so
    /// the raw key shows on screen instead of an exception. Lookup is exact and case-sensitive
    /// because Table uses the default string comparer. A null key makes Dictionary.TryGetValue
    /// throw ArgumentNullException. A row with fewer than four cells throws
    /// IndexOutOfRangeException only when a missing column is selected.
    /// </summary>
    public string this[string key] => Table.TryGetValue(key, out var cells) ? cells[_index] : key;

    /// <summary>
    /// Static shortcut to the shared instance's indexer for code that has no Loc reference, with
    /// the same fallback of returning the key when no row exists. A call with only a key binds to
    /// this overload rather than the params one, so T("punch_count") returns the template with its
    /// placeholder left in and does not format it. The result is a fixed string, so text obtained
    /// this way does not update when the language changes later.
    /// </summary>
    public static string T(string key) => Instance[key];
    /// <summary>
    /// Reports whether a row exists, whatever the selected language. It is needed because the
    /// indexer cannot signal a missing key: it returns the key itself, which cannot be told apart
    /// from a real translation whose text equals its key. Like the indexer, it is case-sensitive,
    /// and a null key throws ArgumentNullException.
    /// </summary>
    public static bool Has(string key) => Table.ContainsKey(key);

    /// <summary>«بعد N يوم» جملة عربية ناقصة دائمًا؛ لكل لغة جملتها الكاملة.</summary>
    public static string DaysLeft(int n) => Instance.Index switch
    {
        0 => n switch { 0 => "اليوم", 1 => "غدًا", 2 => "بعد يومين", >= 3 and <= 10 => $"بعد {n} أيام", _ => $"بعد {n} يومًا" },
        _ => T("days_left", n),
    };

    /// <summary>نص لاتيني داخل سياق عربي؛ يوضع بين علامتي اتجاه يسار-يمين إذا خلا من الحروف العربية.</summary>
    public static string Ltr(string? text) =>
        !string.IsNullOrEmpty(text) && !text.Any(c => c >= '\u0600' && c <= '\u06FF') ? "\u202A" + text + "\u202C" : text ?? "";

    /// <summary>
    /// Looks up the template for the current language and fills its numbered placeholders.
    /// Formatting uses the invariant culture, so numbers and dates in arguments look the same in
    /// every language. For example, T("days_left", 5) with French selected gives "dans 5 jours".
    /// String.Format throws FormatException if a template refers to a placeholder beyond the
    /// supplied arguments or contains stray braces. For a missing key, the key itself becomes the
    /// format string; extra arguments are then ignored unless the key contains braces.
    /// </summary>
    public static string T(string key, params object[] args) =>
        string.Format(CultureInfo.InvariantCulture, Instance[key], args);

    /// <summary>
    /// Every row holds exactly four cells, in the order Arabic, English, French, Turkish, matching
    /// Codes. The indexer reads cells[_index] without checking the length. The brace-index
    /// initializer assigns through the dictionary's indexer, so a repeated key silently keeps the
    /// later row instead of throwing as Add would. Placeholders such as {0} and {1} must appear in
    /// every column of a row that T formats, though they may sit in a different order. The Arabic
    /// days_left cell is reached only by direct lookups, because DaysLeft builds its own Arabic
    /// phrases.
    /// </summary>
    private static readonly Dictionary<string, string[]> Table = new()
    {
        ["app_title"] = new[] { "نظام حضور الموظفين", "Employee Attendance", "Gestion des présences", "Personel Devam Sistemi" },
        ["app_short"] = new[] { "حضور الموظفين", "Attendance", "Présences", "Devam Takip" },
        ["admin_panel"] = new[] { "لوحة الإدارة", "Admin Panel", "Panneau d'administration", "Yönetim Paneli" },
        ["language"] = new[] { "اللغة", "Language", "Langue", "Dil" },
        ["notice"] = new[] { "تنبيه", "Notice", "Attention", "Uyarı" },
        ["error"] = new[] { "خطأ", "Error", "Erreur", "Hata" },
        ["unexpected_error"] = new[] { "خطأ غير متوقع", "Unexpected error", "Erreur inattendue", "Beklenmeyen hata" },
        ["confirm"] = new[] { "تأكيد", "Confirm", "Confirmation", "Onay" },
        ["save"] = new[] { "حفظ", "Save", "Enregistrer", "Kaydet" },
        ["cancel"] = new[] { "إلغاء", "Cancel", "Annuler", "İptal" },
        ["refresh"] = new[] { "تحديث", "Refresh", "Actualiser", "Yenile" },
        ["search"] = new[] { "بحث", "Search", "Rechercher", "Ara" },
        ["edit"] = new[] { "تعديل", "Edit", "Modifier", "Düzenle" },
        ["add"] = new[] { "إضافة", "Add", "Ajouter", "Ekle" },
        ["clear"] = new[] { "مسح", "Clear", "Effacer", "Temizle" },
        ["theme_dark"] = new[] { "الوضع الداكن", "Dark mode", "Mode sombre", "Koyu mod" },
        ["theme_light"] = new[] { "الوضع الفاتح", "Light mode", "Mode clair", "Açık mod" },
        ["tagline"] = new[] { "إدارة الحضور والانصراف بالتعرّف على الوجه", "Attendance management with face recognition", "Gestion des présences par reconnaissance faciale", "Yüz tanıma ile devam yönetimi" },
        ["welcome"] = new[] { "مرحبًا بك", "Welcome back", "Bon retour", "Tekrar hoş geldiniz" },
        ["welcome_sub"] = new[] { "سجّل الدخول للمتابعة", "Sign in to continue", "Connectez-vous pour continuer", "Devam etmek için giriş yapın" },
        ["stay_signed"] = new[] { "تذكّر تسجيل الدخول", "Keep me signed in", "Rester connecté", "Oturumu açık tut" },
        ["connecting"] = new[] { "جارٍ الاتصال...", "Connecting...", "Connexion...", "Bağlanıyor..." },
        ["min_unit"] = new[] { "دقيقة", "min", "min", "dk" },
        ["login_title"] = new[] { "تسجيل الدخول", "Sign in", "Connexion", "Giriş" },
        ["server_url"] = new[] { "عنوان الخادم", "Server address", "Adresse du serveur", "Sunucu adresi" },
        ["username"] = new[] { "اسم المستخدم", "Username", "Nom d'utilisateur", "Kullanıcı adı" },
        ["password"] = new[] { "كلمة المرور", "Password", "Mot de passe", "Şifre" },
        ["login"] = new[] { "تسجيل الدخول", "Sign in", "Se connecter", "Giriş yap" },
        ["logging_in"] = new[] { "جارٍ تسجيل الدخول...", "Signing in...", "Connexion en cours...", "Giriş yapılıyor..." },
        ["fill_all"] = new[] { "يرجى تعبئة جميع الحقول.", "Please fill in all fields.", "Veuillez remplir tous les champs.", "Lütfen tüm alanları doldurun." },
        ["admin_only"] = new[] { "هذا البرنامج مخصّص للإدارة فقط، ويسجّل الموظفون الدخول من تطبيق الهاتف.", "This program is for management only. Employee accounts sign in from the mobile app.", "Ce programme est réservé à l'administration. Les comptes employés se connectent depuis l'application mobile.", "Bu program yalnızca yönetim içindir. Personel hesapları mobil uygulamadan giriş yapar." },
        ["logout"] = new[] { "تسجيل الخروج", "Sign out", "Déconnexion", "Çıkış yap" },
        ["role_admin"] = new[] { "مدير النظام", "Administrator", "Administrateur", "Yönetici" },
        ["role_manager"] = new[] { "مشرف", "Supervisor", "Superviseur", "Amir" },
        ["nav_dashboard"] = new[] { "لوحة اليوم", "Today", "Aujourd'hui", "Bugün" },
        ["nav_employees"] = new[] { "الموظفون", "Employees", "Employés", "Personel" },
        ["nav_shifts"] = new[] { "الورديات", "Shifts", "Horaires", "Vardiyalar" },
        ["nav_leaves"] = new[] { "الإجازات", "Leave", "Congés", "İzinler" },
        ["nav_monthly"] = new[] { "التقرير الشهري", "Monthly report", "Rapport mensuel", "Aylık rapor" },
        ["st_present"] = new[] { "حاضر", "Present", "Présent", "Geldi" },
        ["st_absent"] = new[] { "غائب", "Absent", "Absent", "Gelmedi" },
        ["st_late"] = new[] { "متأخر", "Late", "En retard", "Geç kaldı" },
        ["st_leave"] = new[] { "إجازة", "On leave", "En congé", "İzinli" },
        ["st_off"] = new[] { "يوم راحة", "Day off", "Repos", "Tatil" },
        ["col_code"] = new[] { "الرمز", "Code", "Code", "Kod" },
        ["col_employee"] = new[] { "الموظف", "Employee", "Employé", "Personel" },
        ["col_shift"] = new[] { "الوردية", "Shift", "Horaire", "Vardiya" },
        ["col_status"] = new[] { "الحالة", "Status", "Statut", "Durum" },
        ["col_in"] = new[] { "الحضور", "In", "Entrée", "Giriş" },
        ["col_out"] = new[] { "الانصراف", "Out", "Sortie", "Çıkış" },
        ["col_worked"] = new[] { "ساعات العمل", "Hours worked", "Heures travaillées", "Çalışma süresi" },
        ["col_late"] = new[] { "التأخر بالوصول", "Late arrival", "Arrivée tardive", "Geç geliş" },
        ["swapped"] = new[] { "تبديل وردية", "Shift swap", "Échange de poste", "Vardiya değişimi" },
        ["f_kiosk_only"] = new[] { "البصمة من التابلت فقط", "Tablet punch only", "Pointage sur tablette uniquement", "Yalnızca tablet ile giriş" },
        ["f_kiosk_only_hint"] = new[] { "لا يُسمح لهذا الموظف بالبصمة من هاتفه، فقط من جهاز البصمة في الفرع.", "This employee cannot punch from their phone, only from the branch tablet.", "Cet employé ne peut pas pointer depuis son téléphone, uniquement depuis la tablette.", "Bu çalışan telefondan değil, yalnızca şube tabletinden giriş yapabilir." },
        ["col_device"] = new[] { "الجهاز والشبكة", "Device & network", "Appareil et réseau", "Cihaz ve ağ" },
        ["col_short"] = new[] { "النقص", "Short", "Manque", "Eksik" },
        ["col_overtime"] = new[] { "العمل الإضافي", "Overtime", "Heures sup.", "Fazla mesai" },
        ["no_checkout"] = new[] { "لم يسجّل الانصراف", "No check-out", "Sortie non pointée", "Çıkış yok" },
        ["col_name"] = new[] { "الاسم", "Name", "Nom", "Ad" },
        ["col_job"] = new[] { "الوظيفة", "Job title", "Poste", "Görev" },
        ["col_phone"] = new[] { "الهاتف", "Phone", "Téléphone", "Telefon" },
        ["col_face"] = new[] { "بصمة الوجه", "Face ID", "Empreinte faciale", "Yüz kaydı" },
        ["col_type"] = new[] { "النوع", "Type", "Type", "Tür" },
        ["col_reason"] = new[] { "السبب", "Reason", "Motif", "Neden" },
        ["face_yes"] = new[] { "مسجّل", "Enrolled", "Enregistrée", "Kayıtlı" },
        ["face_no"] = new[] { "غير مسجّل", "Not enrolled", "Non enregistrée", "Kayıtlı değil" },
        ["active"] = new[] { "نشِط", "Active", "Actif", "Aktif" },
        ["inactive"] = new[] { "موقوف", "Inactive", "Inactif", "Pasif" },
        ["new_employee"] = new[] { "موظف جديد", "New employee", "Nouvel employé", "Yeni personel" },
        ["search_tip"] = new[] { "ابحث بالاسم أو الرمز", "Search by name or code", "Rechercher par nom ou code", "Ad veya koda göre ara" },
        ["select_employee"] = new[] { "يرجى اختيار موظف من الجدول أولًا.", "Select an employee from the table first.", "Sélectionnez d'abord un employé dans le tableau.", "Önce tablodan bir personel seçin." },
        ["dlg_employee"] = new[] { "ملف الموظف", "Employee file", "Dossier de l'employé", "Personel dosyası" },
        ["dlg_new"] = new[] { "موظف جديد", "New employee", "Nouvel employé", "Yeni personel" },
        ["dlg_edit"] = new[] { "تعديل ملف الموظف", "Edit employee file", "Modifier le dossier", "Personel dosyasını düzenle" },
        ["f_code"] = new[] { "الرمز *", "Code *", "Code *", "Kod *" },
        ["f_fullname"] = new[] { "الاسم الكامل *", "Full name *", "Nom complet *", "Ad Soyad *" },
        ["f_default_shift"] = new[] { "الوردية الافتراضية", "Default shift", "Horaire par défaut", "Varsayılan vardiya" },
        ["f_hire_date"] = new[] { "تاريخ التعيين", "Hire date", "Date d'embauche", "İşe giriş tarihi" },
        ["f_salary"] = new[] { "الراتب الأساسي", "Base salary", "Salaire de base", "Temel maaş" },
        ["f_weekly_off"] = new[] { "أيام الراحة الأسبوعية", "Weekly days off", "Jours de repos hebdomadaires", "Haftalık tatil günleri" },
        ["f_notes"] = new[] { "ملاحظات", "Notes", "Remarques", "Notlar" },
        ["no_shift"] = new[] { "بدون وردية", "No shift", "Aucun horaire", "Vardiya yok" },
        ["code_name_required"] = new[] { "الرمز والاسم حقلان مطلوبان.", "Code and name are required.", "Le code et le nom sont obligatoires.", "Kod ve ad zorunludur." },
        ["salary_invalid"] = new[] { "يجب أن يكون الراتب رقمًا.", "Salary must be a number.", "Le salaire doit être un nombre.", "Maaş bir sayı olmalıdır." },
        ["day_0"] = new[] { "الأحد", "Sunday", "Dimanche", "Pazar" },
        ["day_1"] = new[] { "الاثنين", "Monday", "Lundi", "Pazartesi" },
        ["day_2"] = new[] { "الثلاثاء", "Tuesday", "Mardi", "Salı" },
        ["day_3"] = new[] { "الأربعاء", "Wednesday", "Mercredi", "Çarşamba" },
        ["day_4"] = new[] { "الخميس", "Thursday", "Jeudi", "Perşembe" },
        ["day_5"] = new[] { "الجمعة", "Friday", "Vendredi", "Cuma" },
        ["day_6"] = new[] { "السبت", "Saturday", "Samedi", "Cumartesi" },
        ["new_shift"] = new[] { "وردية جديدة", "New shift", "Nouvel horaire", "Yeni vardiya" },
        ["f_from"] = new[] { "من", "From", "De", "Başlangıç" },
        ["f_to"] = new[] { "إلى", "To", "À", "Bitiş" },
        ["f_grace"] = new[] { "مهلة التأخير (دقيقة)", "Late allowance (min)", "Tolérance de retard (min)", "Gecikme toleransı (dk)" },
        ["f_break"] = new[] { "الاستراحة (دقيقة)", "Break (min)", "Pause (min)", "Mola (dk)" },
        ["night_hint"] = new[] { "إذا كان وقت النهاية قبل وقت البداية (مثلًا من 18:00 إلى 02:00) تُحتسب الوردية ليلية.", "If the end time is before the start time (e.g. 18:00 to 02:00), it counts as a night shift.", "Si l'heure de fin précède l'heure de début (ex. 18:00 à 02:00), l'horaire est considéré comme de nuit.", "Bitiş saati başlangıçtan önceyse (örn. 18:00 - 02:00) gece vardiyası sayılır." },
        ["shift_invalid"] = new[] { "يرجى إدخال اسم الوردية والوقت بصيغة HH:MM (مثل 09:00).", "Enter the shift name and the times as HH:MM (e.g. 09:00).", "Saisissez le nom et les heures au format HH:MM (ex. 09:00).", "Vardiya adını ve saatleri SS:DD biçiminde girin (örn. 09:00)." },
        ["numbers_invalid"] = new[] { "يجب أن تكون مهلة التأخير والاستراحة أرقامًا.", "Allowance and break must be numbers.", "La tolérance et la pause doivent être des nombres.", "Tolerans ve mola sayı olmalıdır." },
        ["filter_all"] = new[] { "الكل", "All", "Tous", "Tümü" },
        ["approve"] = new[] { "قبول", "Approve", "Approuver", "Onayla" },
        ["reject"] = new[] { "رفض", "Reject", "Refuser", "Reddet" },
        ["lv_pending"] = new[] { "قيد الانتظار", "Pending", "En attente", "Bekliyor" },
        ["lv_approved"] = new[] { "مقبولة", "Approved", "Approuvé", "Onaylandı" },
        ["lv_rejected"] = new[] { "مرفوضة", "Rejected", "Refusé", "Reddedildi" },
        ["lt_annual"] = new[] { "سنوية", "Annual", "Annuel", "Yıllık" },
        ["lt_sick"] = new[] { "مرضية", "Sick", "Maladie", "Hastalık" },
        ["lt_other"] = new[] { "أخرى", "Other", "Autre", "Diğer" },
        ["err_file_too_large"] = new[] { "الملف أكبر من 10 ميغابايت", "The file is larger than 10 MB", "Le fichier dépasse 10 Mo", "Dosya 10 MB'tan büyük" },
        ["err_bad_file_type"] = new[] { "نوع الملف غير مدعوم. المسموح: PDF أو صورة (JPG / PNG / WEBP)", "Unsupported file. Allowed: PDF or image (JPG / PNG / WEBP)", "Fichier non pris en charge (PDF, JPG, PNG, WEBP)", "Desteklenmeyen dosya (PDF, JPG, PNG, WEBP)" },
        ["err_confirm_mismatch"] = new[] { "اسم المطعم غير مطابق", "Client name does not match", "Nom du client incorrect", "Müşteri adı eşleşmiyor" },
        ["err_backup_failed"] = new[] { "فشلت النسخة الاحتياطية، لم يُحذف شيء", "Backup failed — nothing was deleted", "La sauvegarde a échoué — rien supprimé", "Yedek başarısız — hiçbir şey silinmedi" },
        ["doc_upload"] = new[] { "رفع ملف", "Upload file", "Téléverser", "Dosya yükle" },
        ["doc_open"] = new[] { "فتح", "Open", "Ouvrir", "Aç" },
        ["doc_uploaded"] = new[] { "تم رفع الملف (محفوظ مشفّرًا)", "File uploaded (stored encrypted)", "Fichier téléversé (chiffré)", "Dosya yüklendi (şifreli)" },
        ["col_file"] = new[] { "الملف", "File", "Fichier", "Dosya" },
        ["door_device"] = new[] { "جهاز الباب", "Door device", "Borne d'entrée", "Kapı cihazı" },
        ["device_key"] = new[] { "مفتاح الجهاز", "Device key", "Clé de l'appareil", "Cihaz anahtarı" },
        ["device_key_use"] = new[] { "في تطبيق الجهاز اللوحي: تشغيل كجهاز بصمة ثابت ← الصق هذا المفتاح. (نُسخ تلقائيًا)", "On the tablet app: Use as a fixed punch device → paste this key. (Copied automatically)", "Sur la tablette : Utiliser comme borne → collez cette clé. (Copiée)", "Tablette: Sabit cihaz olarak kullan → bu anahtarı yapıştırın. (Kopyalandı)" },
        ["punch_count"] = new[] { "{0} بصمة", "{0} punches", "{0} pointages", "{0} kayıt" },
        ["add_leave"] = new[] { "إضافة إجازة", "Add leave", "Ajouter un congé", "İzin ekle" },
        ["lt_unpaid"] = new[] { "بدون أجر", "Unpaid", "Sans solde", "Ücretsiz" },
        ["select_leave"] = new[] { "يرجى اختيار طلب من الجدول أولًا.", "Select a request from the table first.", "Sélectionnez d'abord une demande dans le tableau.", "Önce tablodan bir talep seçin." },
        ["already_decided"] = new[] { "تم البتّ في هذا الطلب مسبقًا.", "This request has already been decided.", "Cette demande a déjà été traitée.", "Bu talep zaten sonuçlandırılmış." },
        ["confirm_approve"] = new[] { "هل تريد قبول إجازة {0} من {1} إلى {2}؟", "Approve leave for {0} from {1} to {2}?", "Approuver le congé de {0} du {1} au {2} ?", "{0} için {1} - {2} iznini onaylıyor musunuz?" },
        ["confirm_reject"] = new[] { "هل تريد رفض إجازة {0} من {1} إلى {2}؟", "Reject leave for {0} from {1} to {2}?", "Refuser le congé de {0} du {1} au {2} ?", "{0} için {1} - {2} iznini reddediyor musunuz?" },
        ["export_csv"] = new[] { "تصدير إلى Excel", "Export to Excel", "Exporter vers Excel", "Excel'e aktar" },
        ["m_present"] = new[] { "أيام الحضور", "Days present", "Jours présents", "Geldiği gün" },
        ["m_absent"] = new[] { "أيام الغياب", "Days absent", "Jours absents", "Gelmediği gün" },
        ["m_leave"] = new[] { "أيام الإجازة", "Leave days", "Jours de congé", "İzin günü" },
        ["m_late_count"] = new[] { "أيام النقص", "Short days", "Jours incomplets", "Eksik günler" },
        ["m_late_total"] = new[] { "إجمالي النقص", "Total short", "Manque total", "Toplam eksik" },
        ["m_no_checkout"] = new[] { "أيام بلا تسجيل انصراف", "Missing check-outs", "Sorties non pointées", "Çıkışsız gün" },
        ["no_data"] = new[] { "لا توجد بيانات للتصدير.", "No data to export.", "Aucune donnée à exporter.", "Aktarılacak veri yok." },
        ["file_saved"] = new[] { "تم حفظ الملف بنجاح.", "File saved.", "Fichier enregistré.", "Dosya kaydedildi." },
        ["save_failed"] = new[] { "تعذّر حفظ الملف: {0}", "Could not save the file: {0}", "Impossible d'enregistrer le fichier : {0}", "Dosya kaydedilemedi: {0}" },
        ["csv_late_min"] = new[] { "دقائق النقص", "Short minutes", "Minutes manquantes", "Eksik (dk)" },
        ["csv_worked_min"] = new[] { "دقائق العمل", "Worked minutes", "Minutes travaillées", "Çalışma (dk)" },
        ["csv_ot_min"] = new[] { "دقائق العمل الإضافي", "Overtime minutes", "Minutes sup.", "Fazla mesai (dk)" },
        ["err_timeout"] = new[] { "لم يستجب الخادم. يرجى التحقق من الاتصال.", "The server did not respond. Check your connection.", "Le serveur ne répond pas. Vérifiez votre connexion.", "Sunucu yanıt vermedi. Bağlantınızı kontrol edin." },
        ["err_network"] = new[] { "تعذّر الاتصال بالخادم. يرجى التحقق من العنوان والاتصال بالإنترنت.", "Could not reach the server. Check the address and your internet.", "Impossible de joindre le serveur. Vérifiez l'adresse et votre connexion.", "Sunucuya ulaşılamadı. Adresi ve internetinizi kontrol edin." },
        ["err_login"] = new[] { "اسم المستخدم أو كلمة المرور غير صحيحة.", "Wrong username or password.", "Nom d'utilisateur ou mot de passe incorrect.", "Kullanıcı adı veya şifre hatalı." },
        ["err_session"] = new[] { "انتهت الجلسة. يرجى تسجيل الدخول من جديد.", "Your session has expired. Please sign in again.", "Votre session a expiré. Veuillez vous reconnecter.", "Oturumunuz sona erdi. Lütfen tekrar giriş yapın." },
        ["err_forbidden"] = new[] { "لا تملك صلاحية تنفيذ هذه العملية.", "You do not have permission for this action.", "Vous n'avez pas l'autorisation pour cette action.", "Bu işlem için yetkiniz yok." },
        ["err_conflict"] = new[] { "هذا السجل موجود مسبقًا (الرمز أو الاسم مكرر).", "This record already exists (duplicate code or name).", "Cet enregistrement existe déjà (code ou nom en double).", "Bu kayıt zaten var (kod veya ad tekrarlanıyor)." },
        ["err_not_found"] = new[] { "السجل غير موجود.", "Record not found.", "Enregistrement introuvable.", "Kayıt bulunamadı." },
        ["err_server"] = new[] { "حدث خطأ في الخادم.", "A server error occurred.", "Une erreur est survenue sur le serveur.", "Sunucuda bir hata oluştu." },
        ["err_invalid"] = new[] { "البيانات المدخلة غير صحيحة.", "The entered data is not valid.", "Les données saisies ne sont pas valides.", "Girilen veriler geçerli değil." },
        ["err_bad_response"] = new[] { "استجابة غير متوقعة من الخادم.", "Unexpected response from the server.", "Réponse inattendue du serveur.", "Sunucudan beklenmeyen yanıt." },
        ["greet_morning"] = new[] { "صباح الخير", "Good morning", "Bonjour", "Günaydın" },
        ["greet_evening"] = new[] { "مساء الخير", "Good evening", "Bonsoir", "İyi akşamlar" },
        ["dash_sub"] = new[] { "ملخص الحضور ليوم {0}", "Attendance summary for {0}", "Résumé des présences du {0}", "{0} devam özeti" },
        ["rate"] = new[] { "نسبة الحضور", "Attendance rate", "Taux de présence", "Devam oranı" },
        ["sub_employees"] = new[] { "ملفات الموظفين وبياناتهم", "Employee files and details", "Dossiers et informations des employés", "Personel dosyaları ve bilgileri" },
        ["sub_shifts"] = new[] { "أوقات العمل ومهلة التأخير", "Working hours and late allowance", "Horaires de travail et tolérance de retard", "Çalışma saatleri ve gecikme toleransı" },
        ["sub_leaves"] = new[] { "طلبات الإجازة والموافقة عليها", "Leave requests and approvals", "Demandes de congé et validations", "İzin talepleri ve onaylar" },
        ["sub_monthly"] = new[] { "ملخص حضور كل موظف خلال الشهر", "Each employee's attendance for the month", "Présences de chaque employé sur le mois", "Her personelin aylık devam durumu" },
        ["last7"] = new[] { "الحضور خلال آخر 7 أيام", "Attendance, last 7 days", "Présences des 7 derniers jours", "Son 7 günde devam" },
        ["alerts"] = new[] { "تنبيهات الوثائق", "Document alerts", "Alertes documents", "Belge uyarıları" },
        ["no_alerts"] = new[] { "لا توجد وثائق قريبة من انتهاء الصلاحية", "No documents expiring soon", "Aucun document n'expire bientôt", "Yakında süresi dolacak belge yok" },
        ["days_left"] = new[] { "بعد {0} يوم", "in {0} days", "dans {0} jours", "{0} gün içinde" },
        ["expired"] = new[] { "منتهية", "Expired", "Expiré", "Süresi doldu" },
        ["now"] = new[] { "الوقت الآن", "Right now", "En ce moment", "Şu an" },
        ["x_worked_hours"] = new[] { "ساعات العمل", "Hours worked", "Heures travaillées", "Çalışma saati" },
        ["empty"] = new[] { "لا توجد بيانات لعرضها", "Nothing to show yet", "Aucune donnée à afficher", "Gösterilecek veri yok" },
        ["err_too_many"] = new[] { "محاولات خاطئة كثيرة. يرجى المحاولة بعد 15 دقيقة.", "Too many failed attempts. Try again in 15 minutes.", "Trop de tentatives échouées. Réessayez dans 15 minutes.", "Çok fazla hatalı deneme. 15 dakika sonra tekrar deneyin." },
        ["err_url"] = new[] { "عنوان الخادم غير صحيح.", "The server address is not valid.", "L'adresse du serveur n'est pas valide.", "Sunucu adresi geçerli değil." },
        ["err_insecure"] = new[] { "لأسباب أمنية، يجب أن يبدأ عنوان الخادم بـ https (باستثناء localhost).", "For your security, the server address must start with https (except localhost).", "Pour votre sécurité, l'adresse du serveur doit commencer par https (sauf localhost).", "Güvenliğiniz için sunucu adresi https ile başlamalıdır (localhost hariç)." },
        ["tab_info"] = new[] { "البيانات الأساسية", "Basic details", "Informations générales", "Temel bilgiler" },
        ["tab_docs"] = new[] { "الوثائق", "Documents", "Documents", "Belgeler" },
        ["tab_attendance"] = new[] { "سجل الحضور", "Attendance record", "Historique de présence", "Devam kaydı" },
        ["sec_personal"] = new[] { "البيانات الشخصية", "Personal details", "Informations personnelles", "Kişisel bilgiler" },
        ["sec_work"] = new[] { "بيانات العمل", "Employment details", "Informations professionnelles", "İş bilgileri" },
        ["f_email"] = new[] { "البريد الإلكتروني", "Email", "E-mail", "E-posta" },
        ["f_department"] = new[] { "القسم", "Department", "Service", "Departman" },
        ["f_branch"] = new[] { "الفرع", "Branch", "Agence", "Şube" },
        ["no_branch"] = new[] { "بلا فرع", "No branch", "Aucune agence", "Şube yok" },
        ["no_department"] = new[] { "بلا قسم", "No department", "Aucun service", "Departman yok" },
        ["new_department"] = new[] { "قسم جديد…", "New department…", "Nouveau service…", "Yeni departman…" },
        ["dept_name_required"] = new[] { "يرجى كتابة اسم القسم الجديد.", "Please enter the new department's name.", "Veuillez saisir le nom du nouveau service.", "Lütfen yeni departmanın adını girin." },
        ["doc_type"] = new[] { "نوع الوثيقة", "Document type", "Type de document", "Belge türü" },
        ["doc_title"] = new[] { "الرقم أو الوصف", "Number or description", "Numéro ou description", "Numara veya açıklama" },
        ["doc_expiry"] = new[] { "تاريخ الانتهاء", "Expiry date", "Date d'expiration", "Bitiş tarihi" },
        ["add_doc"] = new[] { "إضافة وثيقة", "Add document", "Ajouter un document", "Belge ekle" },
        ["doc_no_expiry"] = new[] { "بلا تاريخ انتهاء", "No expiry", "Sans expiration", "Süresiz" },
        ["doc_valid"] = new[] { "سارية", "Valid", "Valide", "Geçerli" },
        ["doc_delete_confirm"] = new[] { "هل تريد حذف هذه الوثيقة؟", "Delete this document?", "Supprimer ce document ?", "Bu belge silinsin mi?" },
        ["doc_type_required"] = new[] { "يرجى تحديد نوع الوثيقة.", "Please choose the document type.", "Veuillez choisir le type de document.", "Lütfen belge türünü seçin." },
        ["doc_id"] = new[] { "الهوية الشخصية", "ID card", "Carte d'identité", "Kimlik kartı" },
        ["doc_passport"] = new[] { "جواز السفر", "Passport", "Passeport", "Pasaport" },
        ["doc_residence"] = new[] { "الإقامة", "Residence permit", "Titre de séjour", "Oturma izni" },
        ["doc_contract"] = new[] { "عقد العمل", "Employment contract", "Contrat de travail", "İş sözleşmesi" },
        ["doc_health"] = new[] { "الشهادة الصحية", "Health certificate", "Certificat médical", "Sağlık sertifikası" },
        ["doc_license"] = new[] { "رخصة القيادة", "Driving licence", "Permis de conduire", "Ehliyet" },
        ["doc_other"] = new[] { "نوع آخر…", "Other…", "Autre…", "Diğer…" },
        ["no_docs"] = new[] { "لا توجد وثائق مضافة لهذا الموظف", "No documents added for this employee", "Aucun document pour cet employé", "Bu personel için belge eklenmemiş" },
        ["docs_count"] = new[] { "الوثائق: {0}", "Documents: {0}", "Documents : {0}", "Belgeler: {0}" },
        ["save_first"] = new[] { "احفظ ملف الموظف أولًا، ثم يمكنك إضافة الوثائق ومتابعة سجل الحضور.", "Save the employee file first, then you can add documents and view the attendance record.", "Enregistrez d'abord le dossier de l'employé, puis vous pourrez ajouter des documents et consulter les présences.", "Önce personel dosyasını kaydedin; ardından belge ekleyebilir ve devam kaydını görebilirsiniz." },
        ["created_banner"] = new[] { "تم إنشاء ملف الموظف. يمكنك الآن إضافة الوثائق.", "Employee file created. You can now add documents.", "Dossier créé. Vous pouvez maintenant ajouter des documents.", "Personel dosyası oluşturuldu. Artık belge ekleyebilirsiniz." },
        ["dlg_new_hint"] = new[] { "أدخل بيانات الموظف ثم اضغط حفظ", "Fill in the details, then press Save", "Saisissez les informations puis cliquez sur Enregistrer", "Bilgileri girin ve Kaydet'e basın" },
        ["trusted_button"] = new[] { "الدخول بالبصمة", "Biometric sign-in", "Connexion biométrique", "Biyometrik giriş" },
        ["trusted_title"] = new[] { "الأجهزة الموثوقة للحساب {0}", "Trusted devices of {0}", "Appareils de confiance de {0}", "{0} güvenilir cihazları" },
        ["trusted_hint"] = new[] { "تستطيع هذه الهواتف تسجيل الدخول بالبصمة دون كلمة المرور. إذا فُقد هاتف فألغِ ثقته فورًا. وتغيير كلمة المرور يلغي جميع الأجهزة.", "These phones can sign in with biometrics. Revoke a lost phone right away. Changing the password revokes all of them.", "Ces téléphones se connectent par biométrie. Révoquez un téléphone perdu. Changer le mot de passe les révoque tous.", "Bu telefonlar biyometrik giriş yapabilir. Kaybolanı hemen iptal edin. Şifre değişikliği hepsini iptal eder." },
        ["trusted_device"] = new[] { "الجهاز", "Device", "Appareil", "Cihaz" },
        ["trusted_added"] = new[] { "تاريخ التفعيل", "Enabled on", "Activé le", "Etkinleştirme" },
        ["trusted_last"] = new[] { "آخر دخول", "Last sign-in", "Dernière connexion", "Son giriş" },
        ["trusted_none"] = new[] { "لا توجد أجهزة موثوقة لهذا الحساب", "No trusted devices for this account", "Aucun appareil de confiance", "Güvenilir cihaz yok" },
        ["trusted_revoke"] = new[] { "إلغاء الثقة", "Revoke", "Révoquer", "İptal et" },
        ["trusted_select"] = new[] { "اختر جهازًا من الجدول أولًا.", "Select a device first.", "Sélectionnez un appareil.", "Önce bir cihaz seçin." },
        ["trusted_revoke_q"] = new[] { "هل تريد إلغاء ثقة الجهاز {0} للحساب {1}؟ سيُطلب منه تسجيل الدخول بكلمة المرور فورًا.", "Revoke {0} for {1}? It will need the password right away.", "Révoquer {0} pour {1} ?", "{1} için {0} iptal edilsin mi?" },
        ["update_available"] = new[] { "تحديث جديد متوفر", "A new update is available", "Une mise à jour est disponible", "Yeni bir güncelleme var" },
        ["update_required"] = new[] { "تحديث مطلوب", "Update required", "Mise à jour requise", "Güncelleme gerekli" },
        ["update_versions"] = new[] { "النسخة الحالية {0} ← الجديدة {1}", "Current {0} → new {1}", "Actuelle {0} → nouvelle {1}", "Mevcut {0} → yeni {1}" },
        ["update_default_notes"] = new[] { "تحسينات وإصلاحات جديدة. يستغرق التحديث دقيقة تقريبًا، ثم يُفتح البرنامج من جديد.", "Improvements and fixes. The update takes about a minute, then the app reopens.", "Améliorations et corrections. La mise à jour prend environ une minute.", "İyileştirmeler ve düzeltmeler. Güncelleme yaklaşık bir dakika sürer." },
        ["update_now"] = new[] { "تحديث الآن", "Update now", "Mettre à jour", "Şimdi güncelle" },
        ["update_later"] = new[] { "لاحقًا", "Later", "Plus tard", "Sonra" },
        ["update_close_app"] = new[] { "إغلاق البرنامج", "Close app", "Fermer", "Kapat" },
        ["update_downloading"] = new[] { "جارٍ تنزيل التحديث…", "Downloading the update…", "Téléchargement…", "İndiriliyor…" },
        ["update_installing"] = new[] { "جارٍ بدء التثبيت…", "Starting the installer…", "Lancement de l'installation…", "Kurulum başlatılıyor…" },
        ["update_failed"] = new[] { "تعذّر تنزيل التحديث. تحقّق من الإنترنت ثم حاول مرة أخرى.", "Could not download the update. Check the internet and try again.", "Téléchargement impossible. Vérifiez Internet.", "Güncelleme indirilemedi. İnterneti kontrol edin." },
        ["update_bad_file"] = new[] { "ملف التحديث غير سليم، فلم يُثبَّت. حاول مرة أخرى.", "The update file is damaged and was not installed. Try again.", "Fichier de mise à jour endommagé.", "Güncelleme dosyası bozuk." },
        ["update_check"] = new[] { "التحقق من التحديثات", "Check for updates", "Rechercher des mises à jour", "Güncellemeleri denetle" },
        ["update_checking"] = new[] { "جارٍ التحقق…", "Checking…", "Vérification…", "Denetleniyor…" },
        ["update_latest"] = new[] { "لديك أحدث إصدار.", "You have the latest version.", "Vous avez la dernière version.", "En son sürüme sahipsiniz." },
        ["app_version"] = new[] { "الإصدار {0}", "Version {0}", "Version {0}", "Sürüm {0}" },
        ["st_upcoming"] = new[] { "لم يبدأ دوامه", "Not started", "Pas commencé", "Başlamadı" },
        ["st_not_arrived"] = new[] { "لم يحضر بعد", "Not arrived yet", "Pas encore arrivé", "Henüz gelmedi" },
        ["close"] = new[] { "إغلاق", "Close", "Fermer", "Kapat" },
        ["delete"] = new[] { "حذف", "Delete", "Supprimer", "Sil" },
        ["col_date"] = new[] { "التاريخ", "Date", "Date", "Tarih" },
        ["col_day"] = new[] { "اليوم", "Day", "Jour", "Gün" },
        ["month_summary"] = new[] { "ملخص الشهر", "Month summary", "Résumé du mois", "Ay özeti" },
        ["email_invalid"] = new[] { "البريد الإلكتروني غير صحيح.", "The email address is not valid.", "L'adresse e-mail n'est pas valide.", "E-posta adresi geçerli değil." },
        ["nav_punches"] = new[] { "سجل البصمات", "Punch log", "Pointages", "Giriş-çıkış kayıtları" },
        ["sub_punches"] = new[] { "كل عمليات الحضور والانصراف، مع التسجيل اليدوي", "All clock-ins and clock-outs, with manual entries", "Toutes les entrées et sorties, avec saisie manuelle", "Tüm giriş ve çıkışlar, elle kayıt dahil" },
        ["manual_punch"] = new[] { "تسجيل يدوي", "Manual entry", "Saisie manuelle", "Elle kayıt" },
        ["manual_punch_hint"] = new[] { "يُستخدم عند نسيان الموظف للبصمة أو تعطل الجهاز، ويُحفظ اسم من سجّله.", "Use it when an employee forgot to clock in or a device failed. Your name is saved with it.", "À utiliser en cas d'oubli ou de panne. Votre nom est enregistré avec la saisie.", "Personel kaydı unuttuğunda veya cihaz arızalandığında kullanın. Adınız kayda eklenir." },
        ["delete_punch"] = new[] { "حذف العملية", "Delete entry", "Supprimer", "Kaydı sil" },
        ["show"] = new[] { "عرض", "Show", "Afficher", "Göster" },
        ["col_time"] = new[] { "الوقت", "Time", "Heure", "Saat" },
        ["col_time_hm"] = new[] { "الوقت (ساعة:دقيقة)", "Time (HH:MM)", "Heure (HH:MM)", "Saat (SS:DD)" },
        ["col_source"] = new[] { "المصدر", "Source", "Source", "Kaynak" },
        ["col_match"] = new[] { "نسبة التطابق", "Match", "Correspondance", "Eşleşme" },
        ["ev_in"] = new[] { "حضور", "Clock-in", "Entrée", "Giriş" },
        ["ev_out"] = new[] { "انصراف", "Clock-out", "Sortie", "Çıkış" },
        ["col_break"] = new[] { "الاستراحة", "Break", "Pause", "Mola" },
        ["m_early"] = new[] { "التأخر بالوصول", "Late arrival", "Arrivée tardive", "Geç geliş" },
        ["m_employees"] = new[] { "الموظفون", "Employees", "Employés", "Çalışanlar" },
        ["print_pdf"] = new[] { "طباعة / PDF", "Print / PDF", "Imprimer / PDF", "Yazdır / PDF" },
        ["monthly_title"] = new[] { "تقرير الحضور الشهري — {0}", "Monthly attendance report — {0}", "Rapport mensuel de présence — {0}", "Aylık devam raporu — {0}" },
        ["report_generated"] = new[] { "أُنشئ في {0}", "Generated {0}", "Généré le {0}", "Oluşturuldu {0}" },
        ["sub_monthly_v2"] = new[] { "ملخص الشهر لكل موظف: الحضور والغياب والتأخير والساعات", "Month summary per employee: attendance, absence, lateness and hours", "Résumé du mois par employé", "Çalışan başına aylık özet" },
        ["monthly_tip"] = new[] { "انقر مرتين على أي موظف لعرض دوامه يومًا بيوم وطباعته.", "Double-click an employee to see and print their day-by-day attendance.", "Double-cliquez sur un employé pour voir et imprimer le détail jour par jour.", "Günlük ayrıntı için çalışana çift tıklayın." },
        ["employee_month"] = new[] { "دوام {0} — {1}", "{0} — {1}", "{0} — {1}", "{0} — {1}" },
        ["tab_dev"] = new[] { "أدوات المطوّر", "Developer tools", "Outils développeur", "Geliştirici araçları" },
        ["dev_tools_hint"] = new[] { "تظهر لـ Dortania Software فقط. كل عملية مسح تحتاج كلمة مرورك وكتابة اسم المطعم، وتُؤخذ نسخة احتياطية تلقائيًا قبلها.", "Visible to Dortania Software only. Each wipe needs your password and the client name, and a backup is taken first.", "Visible uniquement par Dortania Software. Chaque effacement demande votre mot de passe et le nom du client ; une sauvegarde est faite avant.", "Yalnızca Dortania Software görür. Her silme şifrenizi ve müşteri adını ister; önce yedek alınır." },
        ["dev_summary"] = new[] { "{0}: {1} موظف · {2} صورة وجه · {3} بصمة · {4} جهاز · {5} وردية", "{0}: {1} employees · {2} face photos · {3} punches · {4} devices · {5} shifts", "{0} : {1} employés · {2} visages · {3} pointages · {4} appareils · {5} postes", "{0}: {1} çalışan · {2} yüz · {3} kayıt · {4} cihaz · {5} vardiya" },
        ["wipe_records"] = new[] { "مسح سجلات البصمة", "Wipe punch records", "Effacer les pointages", "Kayıtları sil" },
        ["wipe_faces"] = new[] { "مسح صور الوجوه", "Wipe face photos", "Effacer les visages", "Yüzleri sil" },
        ["wipe_employees"] = new[] { "مسح الموظفين", "Wipe employees", "Effacer les employés", "Çalışanları sil" },
        ["wipe_all"] = new[] { "مسح كامل للبيانات", "Full data wipe", "Effacement complet", "Tüm verileri sil" },
        ["wipe_warn_records"] = new[] { "سيتم حذف كل سجلات البصمة والإجازات لدى «{0}». متابعة؟", "All punch and leave records of “{0}” will be deleted. Continue?", "Tous les pointages et congés de « {0} » seront supprimés. Continuer ?", "“{0}” tüm kayıtları silinecek. Devam?" },
        ["wipe_warn_faces"] = new[] { "سيتم حذف كل صور الوجوه لدى «{0}» ويجب تسجيلها من جديد. متابعة؟", "All face photos of “{0}” will be deleted and must be re-enrolled. Continue?", "Tous les visages de « {0} » seront supprimés. Continuer ?", "“{0}” tüm yüzleri silinecek. Devam?" },
        ["wipe_warn_employees"] = new[] { "سيتم حذف كل الموظفين لدى «{0}» مع بصماتهم ووجوههم وحساباتهم. متابعة؟", "All employees of “{0}” will be deleted with their punches, faces and accounts. Continue?", "Tous les employés de « {0} » seront supprimés avec leurs données. Continuer ?", "“{0}” tüm çalışanları verileriyle silinecek. Devam?" },
        ["wipe_warn_devices"] = new[] { "سيتم حذف كل أجهزة البصمة لدى «{0}» ويجب ربطها من جديد. متابعة؟", "All kiosk devices of “{0}” will be deleted and must be paired again. Continue?", "Tous les appareils de pointage de « {0} » seront supprimés. Continuer ?", "“{0}” tüm cihazları silinecek. Devam?" },
        ["wipe_warn_all"] = new[] { "مسح كامل: كل بيانات «{0}» (الموظفون، البصمات، الورديات، الفروع، الأجهزة، الحسابات)، ويبقى حساب المدير فقط. متابعة؟", "Full wipe: all data of “{0}” (employees, punches, shifts, branches, devices, accounts); only the admin account stays. Continue?", "Effacement complet de « {0} » ; seul le compte administrateur reste. Continuer ?", "“{0}” tüm verileri silinecek; yalnızca yönetici hesabı kalır. Devam?" },
        ["wipe_type_name"] = new[] { "للتأكيد اكتب اسم المطعم حرفيًا: {0}", "To confirm, type the client name exactly: {0}", "Pour confirmer, saisissez exactement : {0}", "Onay için adı aynen yazın: {0}" },
        ["wipe_done"] = new[] { "تم المسح، وحُفظت نسخة احتياطية على الخادم قبل ذلك.", "Done. A backup was taken on the server first.", "Terminé. Une sauvegarde a été faite avant.", "Tamamlandı. Önce yedek alındı." },
        ["delete_device"] = new[] { "حذف الجهاز", "Delete device", "Supprimer l'appareil", "Cihazı sil" },
        ["delete_device_q"] = new[] { "هل تريد حذف الجهاز «{0}»؟ سيخرج من وضع البصمة فورًا.", "Delete device “{0}”? It will stop working immediately.", "Supprimer « {0} » ? Il cessera de fonctionner.", "“{0}” silinsin mi? Hemen çalışmayı bırakır." },
        ["dev_inside"] = new[] { "فريق Dortania Software داخل حسابك الآن للدعم الفني.", "Dortania Software support is working in your account now.", "Le support Dortania Software travaille dans votre compte.", "Dortania Software desteği şu an hesabınızda çalışıyor." },
        ["dev_enter"] = new[] { "دخول كمطوّر", "Enter as developer", "Entrer en développeur", "Geliştirici olarak gir" },
        ["dev_leave"] = new[] { "رجوع إلى حسابي", "Back to my account", "Retour à mon compte", "Hesabıma dön" },
        ["dev_banner"] = new[] { "وضع المطوّر: أنت داخل حساب {0}. كل تعديل يُسجَّل باسمك.", "Developer mode: you are inside {0}. Every change is logged under your name.", "Mode développeur : vous êtes dans {0}. Chaque modification est enregistrée à votre nom.", "Geliştirici modu: {0} hesabındasınız. Her değişiklik adınıza kaydedilir." },
        ["ev_break_start"] = new[] { "بداية استراحة", "Break start", "Début de pause", "Mola başı" },
        ["ev_break_end"] = new[] { "نهاية استراحة", "Break end", "Fin de pause", "Mola sonu" },
        ["src_kiosk"] = new[] { "جهاز البصمة", "Kiosk", "Borne", "Kiosk" },
        ["src_mobile"] = new[] { "الهاتف", "Mobile", "Mobile", "Mobil" },
        ["src_manual"] = new[] { "يدوي", "Manual", "Manuel", "Elle" },
        ["punch_reason"] = new[] { "سبب التسجيل اليدوي *", "Reason for manual entry *", "Motif de la saisie *", "Elle kayıt nedeni *" },
        ["reason_required"] = new[] { "يرجى كتابة سبب التسجيل اليدوي.", "Please enter a reason.", "Veuillez indiquer un motif.", "Lütfen bir neden girin." },
        ["time_invalid"] = new[] { "يرجى كتابة الوقت بصيغة ساعة:دقيقة، مثل 08:30.", "Enter the time as HH:MM, e.g. 08:30.", "Saisissez l'heure au format HH:MM, par ex. 08:30.", "Saati SS:DD biçiminde girin, ör. 08:30." },
        ["date_required"] = new[] { "يرجى تحديد التاريخ.", "Please choose a date.", "Veuillez choisir une date.", "Lütfen bir tarih seçin." },
        ["punch_future"] = new[] { "لا يمكن تسجيل عملية في وقت لاحق.", "You can't record an entry in the future.", "Impossible d'enregistrer une saisie dans le futur.", "Gelecek bir zamana kayıt yapılamaz." },
        ["range_invalid"] = new[] { "تاريخ النهاية يجب أن يكون بعد تاريخ البداية.", "The end date must be after the start date.", "La date de fin doit suivre la date de début.", "Bitiş tarihi başlangıçtan sonra olmalıdır." },
        ["select_punch"] = new[] { "يرجى اختيار عملية من الجدول أولًا.", "Please select an entry first.", "Veuillez d'abord sélectionner une ligne.", "Lütfen önce bir kayıt seçin." },
        ["confirm_delete_punch"] = new[] { "هل تريد حذف عملية {0} للموظف {1} بتاريخ {2}؟", "Delete the {0} of {1} at {2}?", "Supprimer ce pointage ({0}) de {1} du {2} ?", "{1} için {2} tarihli {0} kaydı silinsin mi?" },
        ["yes"] = new[] { "نعم", "Yes", "Oui", "Evet" },
        ["no"] = new[] { "لا", "No", "Non", "Hayır" },
        ["ok"] = new[] { "حسنًا", "OK", "OK", "Tamam" },
        ["nav_settings"] = new[] { "الإعدادات", "Settings", "Paramètres", "Ayarlar" },
        ["sub_settings"] = new[] { "الحساب والمستخدمون والفروع وأجهزة البصمة", "Account, users, branches and kiosk devices", "Compte, utilisateurs, agences et bornes", "Hesap, kullanıcılar, şubeler ve kiosk cihazları" },
        ["tab_account"] = new[] { "حسابي", "My account", "Mon compte", "Hesabım" },
        ["tab_users"] = new[] { "المستخدمون", "Users", "Utilisateurs", "Kullanıcılar" },
        ["tab_branches"] = new[] { "الفروع", "Branches", "Agences", "Şubeler" },
        ["tab_devices"] = new[] { "أجهزة البصمة", "Kiosk devices", "Bornes", "Kiosk cihazları" },
        ["change_password"] = new[] { "تغيير كلمة المرور", "Change password", "Changer le mot de passe", "Şifreyi değiştir" },
        ["old_password"] = new[] { "كلمة المرور الحالية", "Current password", "Mot de passe actuel", "Mevcut şifre" },
        ["new_password"] = new[] { "كلمة المرور الجديدة", "New password", "Nouveau mot de passe", "Yeni şifre" },
        ["confirm_password"] = new[] { "تأكيد كلمة المرور الجديدة", "Confirm new password", "Confirmer le nouveau mot de passe", "Yeni şifreyi doğrulayın" },
        ["password_rule"] = new[] { "يجب ألا تقل كلمة المرور عن 8 أحرف.", "The password must be at least 8 characters.", "Le mot de passe doit contenir au moins 8 caractères.", "Şifre en az 8 karakter olmalıdır." },
        ["password_mismatch"] = new[] { "كلمتا المرور غير متطابقتين.", "The passwords do not match.", "Les mots de passe ne correspondent pas.", "Şifreler eşleşmiyor." },
        ["password_changed"] = new[] { "تم تغيير كلمة المرور بنجاح، وأُغلقت جلسات الدخول الأخرى.", "Your password has been changed and other sessions were signed out.", "Votre mot de passe a été modifié.", "Şifreniz değiştirildi." },
        ["err_wrong_password"] = new[] { "كلمة المرور الحالية غير صحيحة.", "The current password is incorrect.", "Le mot de passe actuel est incorrect.", "Mevcut şifre yanlış." },
        ["err_change_self"] = new[] { "لا يمكنك إيقاف حسابك أو تخفيض صلاحياته بنفسك.", "You can't disable or downgrade your own account.", "Vous ne pouvez pas désactiver ou rétrograder votre propre compte.", "Kendi hesabınızı devre dışı bırakamaz veya yetkisini düşüremezsiniz." },
        ["col_role"] = new[] { "الصلاحية", "Role", "Rôle", "Rol" },
        ["role_employee"] = new[] { "موظف", "Employee", "Employé", "Personel" },
        ["add_user"] = new[] { "إضافة مستخدم", "Add user", "Ajouter un utilisateur", "Kullanıcı ekle" },
        ["reset_password"] = new[] { "إعادة تعيين كلمة المرور", "Reset password", "Réinitialiser le mot de passe", "Şifreyi sıfırla" },
        ["toggle_active"] = new[] { "تفعيل / إيقاف", "Enable / disable", "Activer / désactiver", "Etkinleştir / devre dışı bırak" },
        ["linked_employee"] = new[] { "الموظف المرتبط", "Linked employee", "Employé lié", "Bağlı personel" },
        ["username_rule"] = new[] { "يجب ألا يقل اسم المستخدم عن 3 أحرف.", "The username must be at least 3 characters.", "Le nom d'utilisateur doit contenir au moins 3 caractères.", "Kullanıcı adı en az 3 karakter olmalıdır." },
        ["user_created"] = new[] { "تم إنشاء الحساب {0}.", "Account {0} created.", "Compte {0} créé.", "{0} hesabı oluşturuldu." },
        ["select_user"] = new[] { "يرجى اختيار مستخدم من الجدول أولًا.", "Please select a user first.", "Veuillez d'abord sélectionner un utilisateur.", "Lütfen önce bir kullanıcı seçin." },
        ["confirm_reset"] = new[] { "هل تريد إنشاء كلمة مرور جديدة للحساب {0}؟", "Create a new password for {0}?", "Créer un nouveau mot de passe pour {0} ?", "{0} için yeni şifre oluşturulsun mu?" },
        ["password_reset_done"] = new[] { "كلمة المرور الجديدة للحساب {0} هي:\n\n{1}\n\nتم نسخها إلى الحافظة. أرسلها إلى صاحب الحساب.", "The new password for {0} is:\n\n{1}\n\nIt has been copied to the clipboard.", "Le nouveau mot de passe de {0} est :\n\n{1}\n\nIl a été copié dans le presse-papiers.", "{0} için yeni şifre:\n\n{1}\n\nPanoya kopyalandı." },
        ["confirm_disable_user"] = new[] { "هل تريد إيقاف الحساب {0}؟ لن يتمكن من الدخول حتى تعيد تفعيله.", "Disable {0}? They won't be able to sign in until re-enabled.", "Désactiver {0} ? Il ne pourra plus se connecter.", "{0} devre dışı bırakılsın mı? Tekrar etkinleştirilene kadar giriş yapamaz." },
        ["confirm_enable_user"] = new[] { "هل تريد تفعيل الحساب {0}؟", "Enable {0}?", "Activer {0} ?", "{0} etkinleştirilsin mi?" },
        ["branch_name"] = new[] { "اسم الفرع", "Branch name", "Nom de l'agence", "Şube adı" },
        ["latitude"] = new[] { "خط العرض", "Latitude", "Latitude", "Enlem" },
        ["longitude"] = new[] { "خط الطول", "Longitude", "Longitude", "Boylam" },
        ["radius_m"] = new[] { "نطاق البصمة (متر)", "Allowed radius (m)", "Rayon autorisé (m)", "İzin verilen yarıçap (m)" },
        ["add_branch"] = new[] { "إضافة فرع", "Add branch", "Ajouter une agence", "Şube ekle" },
        ["location"] = new[] { "الموقع", "Location", "Emplacement", "Konum" },
        ["no_location"] = new[] { "غير محدد", "Not set", "Non défini", "Belirtilmemiş" },
        ["no_branches"] = new[] { "لا توجد فروع بعد", "No branches yet", "Aucune agence pour le moment", "Henüz şube yok" },
        ["branch_name_required"] = new[] { "يرجى كتابة اسم الفرع.", "Please enter the branch name.", "Veuillez saisir le nom de l'agence.", "Lütfen şube adını girin." },
        ["location_invalid"] = new[] { "يرجى التحقق من الموقع: أدخل خط العرض وخط الطول معًا، وأن يكون النطاق بين 20 و5000 متر.", "Check the location: enter both latitude and longitude, and a radius between 20 and 5000 m.", "Vérifiez l'emplacement : latitude et longitude ensemble, rayon entre 20 et 5000 m.", "Konumu kontrol edin: enlem ve boylamı birlikte girin, yarıçap 20-5000 m olmalı." },
        ["device_name"] = new[] { "اسم الجهاز", "Device name", "Nom de la borne", "Cihaz adı" },
        ["add_device"] = new[] { "إضافة جهاز", "Add device", "Ajouter une borne", "Cihaz ekle" },
        ["device_hint"] = new[] { "عند إضافة جهاز يظهر مفتاحه مرة واحدة فقط؛ أدخله في تطبيق جهاز البصمة لربطه بالنظام.", "A device key is shown only once when you add a device. Enter it in the kiosk app to connect it.", "La clé de la borne n'est affichée qu'une fois. Saisissez-la dans l'application de la borne.", "Cihaz anahtarı yalnızca bir kez gösterilir. Bağlamak için kiosk uygulamasına girin." },
        ["last_seen"] = new[] { "آخر اتصال", "Last seen", "Dernière connexion", "Son bağlantı" },
        ["never"] = new[] { "لم يتصل بعد", "Never", "Jamais", "Hiç" },
        ["no_devices"] = new[] { "لا توجد أجهزة بصمة مضافة", "No kiosk devices yet", "Aucune borne", "Henüz kiosk cihazı yok" },
        ["device_name_required"] = new[] { "يرجى كتابة اسم الجهاز.", "Please enter the device name.", "Veuillez saisir le nom de la borne.", "Lütfen cihaz adını girin." },
        ["device_key_shown"] = new[] { "تمت إضافة الجهاز. مفتاح الربط (يظهر مرة واحدة فقط):\n\n{0}\n\nتم نسخه إلى الحافظة.", "Device added. Its connection key (shown only once):\n\n{0}\n\nIt has been copied to the clipboard.", "Borne ajoutée. Sa clé (affichée une seule fois) :\n\n{0}\n\nCopiée dans le presse-papiers.", "Cihaz eklendi. Bağlantı anahtarı (yalnızca bir kez gösterilir):\n\n{0}\n\nPanoya kopyalandı." },
        ["select_device"] = new[] { "يرجى اختيار جهاز من الجدول أولًا.", "Please select a device first.", "Veuillez d'abord sélectionner une borne.", "Lütfen önce bir cihaz seçin." },
        ["branch_edit_tip"] = new[] { "انقر مرتين على الفرع لتعديله", "Double-click a branch to edit it", "Double-cliquez sur une agence pour la modifier", "Düzenlemek için şubeye çift tıklayın" },
        ["import_btn"] = new[] { "استيراد من المطعم", "Import from restaurant", "Importer du restaurant", "Restorandan aktar" },
        ["import_title"] = new[] { "استيراد الموظفين من برنامج المطعم", "Import employees from the restaurant app", "Importer les employés depuis l'application restaurant", "Restoran uygulamasından personel aktar" },
        ["import_sub"] = new[] { "يجلب الموظفين وبياناتهم من لوحة الموارد البشرية في Dortania، دون أي تعديل على برنامج المطعم.", "Brings employees and their details from the Dortania HR dashboard, without changing anything in the restaurant app.", "Récupère les employés et leurs informations depuis le tableau RH de Dortania, sans rien modifier dans l'application restaurant.", "Dortania İK panelinden personeli ve bilgilerini getirir; restoran uygulamasında hiçbir şeyi değiştirmez." },
        ["import_restaurant"] = new[] { "المطعم", "Restaurant", "Restaurant", "Restoran" },
        ["import_count"] = new[] { "الموظفون: {0}", "{0} employees", "{0} employés", "{0} personel" },
        ["import_none"] = new[] { "لا يوجد موظفون في لوحة الموارد البشرية لهذا المطعم بعد.", "There are no employees in this restaurant's HR dashboard yet.", "Aucun employé dans le tableau RH de ce restaurant pour le moment.", "Bu restoranın İK panelinde henüz personel yok." },
        ["import_no_restaurants"] = new[] { "لا توجد مطاعم في برنامج Dortania.", "No restaurants were found in the Dortania app.", "Aucun restaurant trouvé dans l'application Dortania.", "Dortania uygulamasında restoran bulunamadı." },
        ["import_summary"] = new[] { "عدد الموظفين: {0} (جدد: {1}، موجودون مسبقًا وستُحدَّث بياناتهم: {2}).", "{0} employees: {1} new, {2} already here and will be updated.", "{0} employés : {1} nouveaux, {2} déjà présents qui seront mis à jour.", "{0} personel: {1} yeni, {2} mevcut ve güncellenecek." },
        ["import_new"] = new[] { "جديد", "New", "Nouveau", "Yeni" },
        ["import_update"] = new[] { "سيتم تحديثه", "Will be updated", "Sera mis à jour", "Güncellenecek" },
        ["import_go"] = new[] { "استيراد الآن", "Import now", "Importer", "Şimdi aktar" },
        ["import_confirm"] = new[] { "هل تريد استيراد موظفي «{0}» إلى نظام الحضور؟", "Import the employees of “{0}” into the attendance system?", "Importer les employés de « {0} » dans le système de présence ?", "“{0}” personeli devam sistemine aktarılsın mı?" },
        ["import_done"] = new[] { "تم الاستيراد بنجاح. عدد الموظفين المضافين: {0}، وعدد من حُدِّثت بياناتهم: {1}.", "Import complete: {0} added, {1} updated.", "Import terminé : {0} ajoutés, {1} mis à jour.", "Aktarım tamamlandı: {0} eklendi, {1} güncellendi." },
        ["err_dortania"] = new[] { "تعذّر الاتصال بقاعدة بيانات برنامج المطعم على الخادم.", "Couldn't reach the restaurant app's database on the server.", "Impossible d'accéder à la base de données de l'application restaurant.", "Restoran uygulamasının veritabanına ulaşılamadı." },
        ["err_subscription"] = new[] { "انتهى اشتراك هذا الحساب أو تم إيقافه. يرجى التواصل مع Dortania Software لتجديده.", "This account's subscription has ended or is suspended. Please contact Dortania Software to renew it.", "L'abonnement de ce compte a expiré ou est suspendu. Veuillez contacter Dortania Software pour le renouveler.", "Bu hesabın aboneliği sona erdi veya askıya alındı. Yenilemek için Dortania Software ile iletişime geçin." },
        ["err_support_code"] = new[] { "كود الدعم غير صحيح، أو استُخدم من قبل، أو انتهت صلاحيته.", "The support code is wrong, already used or expired.", "Le code d'assistance est erroné, déjà utilisé ou expiré.", "Destek kodu yanlış, kullanılmış veya süresi dolmuş." },
        ["err_not_linked"] = new[] { "هذا الحساب غير مرتبط بأي مطعم في برنامج Dortania. يرجى التواصل مع Dortania Software.", "This account isn't linked to a restaurant in the Dortania app. Please contact Dortania Software.", "Ce compte n'est lié à aucun restaurant dans l'application Dortania. Contactez Dortania Software.", "Bu hesap Dortania uygulamasındaki bir restorana bağlı değil. Dortania Software ile iletişime geçin." },
        ["err_employee_limit"] = new[] { "وصلت إلى الحد الأقصى لعدد الموظفين في اشتراكك.", "You've reached the employee limit of your subscription.", "Vous avez atteint la limite d'employés de votre abonnement.", "Aboneliğinizin personel sınırına ulaştınız." },
        ["sub_ends_in"] = new[] { "ينتهي الاشتراك {0}", "Subscription ends {0}", "L'abonnement se termine {0}", "Abonelik {0} sona eriyor" },
        ["sub_ends_today"] = new[] { "ينتهي الاشتراك اليوم", "Subscription ends today", "L'abonnement se termine aujourd'hui", "Abonelik bugün sona eriyor" },
        ["support_sub"] = new[] { "استعادة كلمة المرور بكود دعم صادر من لوحة Dortania.", "Recover a password with a support code from the Dortania panel.", "Récupérer un mot de passe avec un code d'assistance du panneau Dortania.", "Dortania panelinden alınan destek koduyla şifre kurtarma." },
        ["support_code"] = new[] { "كود الدعم (8 أرقام)", "Support code (8 digits)", "Code d'assistance (8 chiffres)", "Destek kodu (8 hane)" },
        ["support_code_hint"] = new[] { "الكود صالح لمدة 15 دقيقة ويُستخدم مرة واحدة فقط.", "The code is valid for 15 minutes and works only once.", "Le code est valable 15 minutes et n'est utilisable qu'une fois.", "Kod 15 dakika geçerlidir ve yalnızca bir kez kullanılabilir." },
        ["support_code_invalid"] = new[] { "يرجى كتابة كود الدعم المكوّن من 8 أرقام.", "Please enter the 8-digit support code.", "Veuillez saisir le code à 8 chiffres.", "Lütfen 8 haneli destek kodunu girin." },
        ["support_open"] = new[] { "متابعة", "Continue", "Continuer", "Devam" },
        ["support_pick"] = new[] { "اختر الحساب المطلوب ثم أعد تعيين كلمة مروره:", "Choose the account, then reset its password:", "Choisissez le compte puis réinitialisez son mot de passe :", "Hesabı seçin, ardından şifresini sıfırlayın:" },
        ["support_new_pass"] = new[] { "كلمة المرور الجديدة للحساب {0}:", "New password for {0}:", "Nouveau mot de passe de {0} :", "{0} için yeni şifre:" },
        ["support_give"] = new[] { "سلّمها لصاحب الحساب، ويمكنه تغييرها من الإعدادات بعد الدخول.", "Give it to the account owner; they can change it in Settings after signing in.", "Remettez-le au titulaire ; il pourra le changer dans Paramètres.", "Hesap sahibine verin; girişten sonra Ayarlar'dan değiştirebilir." },
        ["copy"] = new[] { "نسخ", "Copy", "Copier", "Kopyala" },
        ["nav_clients"] = new[] { "العملاء", "Clients", "Clients", "Müşteriler" },
        ["sub_clients"] = new[] { "المطاعم المشتركة في نظام الحضور واشتراكاتها", "Restaurants using the attendance system and their subscriptions", "Restaurants abonnés et leurs abonnements", "Devam sistemini kullanan restoranlar ve abonelikleri" },
        ["new_client"] = new[] { "عميل جديد", "New client", "Nouveau client", "Yeni müşteri" },
        ["edit_client"] = new[] { "تعديل بيانات العميل", "Edit client", "Modifier le client", "Müşteriyi düzenle" },
        ["client_name"] = new[] { "اسم العميل (المطعم)", "Client (restaurant) name", "Nom du client (restaurant)", "Müşteri (restoran) adı" },
        ["admin_username"] = new[] { "اسم مستخدم مدير العميل", "Client admin username", "Nom d'utilisateur de l'administrateur", "Müşteri yönetici kullanıcı adı" },
        ["admin_username_hint"] = new[] { "من 3 إلى 64 حرفًا إنجليزيًا أو أرقامًا أو . _ - @", "3 to 64 English letters, digits or . _ - @", "3 à 64 lettres latines, chiffres ou . _ - @", "3-64 İngilizce harf, rakam veya . _ - @" },
        ["sub_end"] = new[] { "انتهاء الاشتراك", "Subscription ends", "Fin d'abonnement", "Abonelik bitişi" },
        ["max_employees"] = new[] { "حد الموظفين", "Employee limit", "Limite d'employés", "Personel sınırı" },
        ["link_restaurant"] = new[] { "ربط بمطعم في برنامج Dortania", "Link to a restaurant in the Dortania app", "Lier à un restaurant de Dortania", "Dortania'daki bir restorana bağla" },
        ["no_link"] = new[] { "بدون ربط", "Not linked", "Non lié", "Bağlı değil" },
        ["no_end"] = new[] { "بلا انتهاء", "No end date", "Sans fin", "Süresiz" },
        ["org_suspended"] = new[] { "موقوف", "Suspended", "Suspendu", "Askıda" },
        ["client_name_required"] = new[] { "يرجى كتابة اسم العميل.", "Please enter the client name.", "Veuillez saisir le nom du client.", "Lütfen müşteri adını girin." },
        ["max_invalid"] = new[] { "حد الموظفين يجب أن يكون رقمًا أكبر من صفر.", "The employee limit must be a number above zero.", "La limite doit être un nombre supérieur à zéro.", "Sınır sıfırdan büyük bir sayı olmalı." },
        ["client_created"] = new[] { "تم إنشاء العميل «{0}»", "Client “{0}” created", "Client « {0} » créé", "“{0}” müşterisi oluşturuldu" },
        ["shown_once"] = new[] { "احفظها الآن وسلّمها للعميل؛ لن تظهر مرة أخرى.", "Save it now and give it to the client; it won't be shown again.", "Notez-le maintenant ; il ne sera plus affiché.", "Şimdi kaydedin; tekrar gösterilmeyecek." },
        ["select_client"] = new[] { "يرجى اختيار عميل من الجدول أولًا.", "Please select a client first.", "Veuillez d'abord sélectionner un client.", "Lütfen önce bir müşteri seçin." },
        ["renew_1m"] = new[] { "تجديد شهر", "Renew 1 month", "Renouveler 1 mois", "1 ay yenile" },
        ["renew_3m"] = new[] { "3 أشهر", "3 months", "3 mois", "3 ay" },
        ["renew_1y"] = new[] { "سنة", "1 year", "1 an", "1 yıl" },
        ["confirm_renew"] = new[] { "هل تريد تجديد اشتراك «{0}» حتى {1}؟", "Renew “{0}” until {1}?", "Renouveler « {0} » jusqu'au {1} ?", "“{0}” {1} tarihine kadar yenilensin mi?" },
        ["confirm_suspend"] = new[] { "هل تريد إيقاف «{0}»؟ لن يتمكن موظفوه ومدراؤه من استخدام النظام.", "Suspend “{0}”? Its users won't be able to use the system.", "Suspendre « {0} » ? Ses utilisateurs ne pourront plus se connecter.", "“{0}” askıya alınsın mı? Kullanıcıları sistemi kullanamaz." },
        ["confirm_activate"] = new[] { "هل تريد إعادة تفعيل «{0}»؟", "Reactivate “{0}”?", "Réactiver « {0} » ?", "“{0}” yeniden etkinleştirilsin mi?" },
        ["owner_no_sub"] = new[] { "حساب Dortania Software لا يخضع لاشتراك ولا يمكن إيقافه.", "The Dortania Software account has no subscription and can't be suspended.", "Le compte Dortania Software n'a pas d'abonnement.", "Dortania Software hesabının aboneliği yoktur." },
        ["owner_confirm"] = new[] { "للأمان، اكتب كلمة مرور حسابك:", "For security, enter your account password:", "Par sécurité, saisissez votre mot de passe :", "Güvenlik için hesap şifrenizi girin:" },
        ["support_code_btn"] = new[] { "كود دعم", "Support code", "Code d'assistance", "Destek kodu" },
        ["support_code_for"] = new[] { "كود الدعم لـ «{0}»", "Support code for “{0}”", "Code d'assistance pour « {0} »", "“{0}” için destek kodu" },
        ["support_code_use"] = new[] { "على جهاز العميل، في شاشة الدخول، اضغط Ctrl+Shift+S واكتب هذا الكود. يُستخدم مرة واحدة فقط.", "On the client's computer, at the login screen, press Ctrl+Shift+S and enter this code. It works only once.", "Sur l'ordinateur du client, à l'écran de connexion, appuyez sur Ctrl+Shift+S et saisissez ce code.", "Müşteri bilgisayarında giriş ekranında Ctrl+Shift+S'ye basıp bu kodu girin." },
        ["code_left"] = new[] { "ينتهي خلال {0}", "Expires in {0}", "Expire dans {0}", "{0} içinde sona erer" },
        ["code_expired"] = new[] { "انتهت صلاحية الكود", "The code has expired", "Le code a expiré", "Kodun süresi doldu" },
        ["activity"] = new[] { "سجل النشاط", "Activity", "Activité", "Etkinlik" },
        ["act_developer_enter"] = new[] { "دخول المطوّر (Dortania)", "Developer access (Dortania)", "Accès développeur (Dortania)", "Geliştirici erişimi (Dortania)" },
        ["act_login"] = new[] { "تسجيل دخول", "Sign-in", "Connexion", "Giriş" },
        ["act_login_failed"] = new[] { "محاولة دخول فاشلة", "Failed sign-in", "Échec de connexion", "Başarısız giriş" },
        ["act_org_create"] = new[] { "إنشاء العميل", "Client created", "Client créé", "Müşteri oluşturuldu" },
        ["act_org_update"] = new[] { "تعديل العميل", "Client updated", "Client modifié", "Müşteri güncellendi" },
        ["act_password_reset"] = new[] { "إعادة تعيين كلمة مرور", "Password reset", "Réinitialisation du mot de passe", "Şifre sıfırlama" },
        ["act_support_code"] = new[] { "إصدار كود دعم", "Support code issued", "Code d'assistance émis", "Destek kodu verildi" },
        ["act_support_session"] = new[] { "استخدام كود الدعم", "Support code used", "Code d'assistance utilisé", "Destek kodu kullanıldı" },
        ["act_support_reset"] = new[] { "استعادة كلمة مرور بالدعم", "Support password reset", "Réinitialisation par l'assistance", "Destek ile şifre sıfırlama" },
        ["act_change_password"] = new[] { "تغيير كلمة المرور", "Password changed", "Mot de passe modifié", "Şifre değiştirildi" },
        ["act_import"] = new[] { "استيراد موظفين", "Employees imported", "Import d'employés", "Personel aktarımı" },
        ["act_create"] = new[] { "إضافة", "Created", "Création", "Oluşturma" },
        ["act_update"] = new[] { "تعديل", "Updated", "Modification", "Güncelleme" },
        ["act_manual_punch"] = new[] { "تسجيل يدوي", "Manual entry", "Saisie manuelle", "Elle kayıt" },
        ["act_delete_punch"] = new[] { "حذف تسجيل", "Entry deleted", "Saisie supprimée", "Kayıt silindi" },
        ["last_login"] = new[] { "آخر دخول", "Last sign-in", "Dernière connexion", "Son giriş" },
        ["err_generic"] = new[] { "خطأ من الخادم ({0})", "Server error ({0})", "Erreur du serveur ({0})", "Sunucu hatası ({0})" },
    };
}
