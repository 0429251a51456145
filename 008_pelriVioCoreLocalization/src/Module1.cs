// The native half of the mixed-mode localization assembly, written in C#: Module1's functions and
// the state they keep. Native pointers are GCHandles of the objects behind them.
using System.Runtime.InteropServices;
using System.Text;
using pelriVio.Core.Localization;

/// <summary>
/// The localizer that Module1.h() hands out: the current region and languages, their preferences
/// file, and the translation module of each loaded assembly.
/// </summary>
internal struct NativeLocalizer
{
    private long storage;
}

internal static unsafe class Module1
{
    private static readonly Localizer localizer = new();
    private static readonly NativeLocalizer* localizerHandle = (NativeLocalizer*)Handle(localizer);

    internal static IntPtr Handle(object target) => GCHandle.ToIntPtr(GCHandle.Alloc(target));

    internal static T Target<T>(void* handle) => (T)GCHandle.FromIntPtr((IntPtr)handle).Target;

    internal static NativeLocalizer* h() => localizerHandle;

    /// <summary>
    /// Resets the display language to the default of the current region.
    /// </summary>
    internal static void a(NativeLocalizer* handle)
    {
        var state = Target<Localizer>(handle);
        state.DisplayLanguage = Localizer.DefaultLanguageForRegion(state.Region);
    }

    /// <summary>
    /// The translation module of the module instance, or null when none was created.
    /// </summary>
    internal static NativeLayout168* a(NativeLocalizer* handle, NativeLayout4* instance)
    {
        lock (localizer)
            return Target<Localizer>(handle).Modules.TryGetValue((IntPtr)instance, out var module) ? (NativeLayout168*)module : null;
    }

    /// <summary>
    /// Creates the translation module of the module instance.
    /// </summary>
    internal static NativeLayout168* a(NativeLocalizer* handle, NativeLayout4* instance, string modulePath)
    {
        lock (localizer)
        {
            var module = Handle(new WordbookModule(Target<Localizer>(handle), modulePath));
            Target<Localizer>(handle).Modules[(IntPtr)instance] = module;
            return (NativeLayout168*)module;
        }
    }

    internal static void a(ModuleHandle* handle) => GCHandle.FromIntPtr((IntPtr)handle).Free();
}

namespace pelriVio.Core.Localization
{
    internal sealed class Localizer
    {
        private const string RegionKey = "Region";
        private const string DisplayLanguageKey = "DisplayLanguage";
        private const string PrintLanguageKey = "PrintLanguage";

        public readonly Dictionary<IntPtr, IntPtr> Modules = new();

        public Localizer()
        {
            var preferences = ReadPreferences();
            Region = preferences.TryGetValue(RegionKey, out var region) ? new RegionAbbreviation(region) : RegionAbbreviations.DEU;
            DisplayLanguage = preferences.TryGetValue(DisplayLanguageKey, out var display) ? new LanguageAbbreviation(display) : DefaultLanguageForRegion(Region);
            PrintLanguage = preferences.TryGetValue(PrintLanguageKey, out var print) ? new LanguageAbbreviation(print) : DefaultLanguageForRegion(Region);
        }

        public RegionAbbreviation Region { get; set; }
        public LanguageAbbreviation DisplayLanguage { get; set; }
        public LanguageAbbreviation PrintLanguage { get; set; }

        public static IReadOnlyList<RegionAbbreviation> Regions { get; } = new[]
        {
            RegionAbbreviations.INT, RegionAbbreviations.DEU, RegionAbbreviations.XXX, RegionAbbreviations.RUS,
            RegionAbbreviations.UKR, RegionAbbreviations.KAZ, RegionAbbreviations.OES,
        };

        public static IReadOnlyList<LanguageAbbreviation> Languages { get; } = new[]
        {
            LanguageAbbreviations.DE, LanguageAbbreviations.EN, LanguageAbbreviations.RU, LanguageAbbreviations.TR,
        };

        /// <summary>
        /// German for the German-speaking regions, Russian for the CIS regions, else English.
        /// </summary>
        public static LanguageAbbreviation DefaultLanguageForRegion(RegionAbbreviation region)
        {
            if (region == RegionAbbreviations.DEU || region == RegionAbbreviations.OES)
                return LanguageAbbreviations.DE;
            if (region == RegionAbbreviations.RUS || region == RegionAbbreviations.UKR || region == RegionAbbreviations.KAZ)
                return LanguageAbbreviations.RU;
            return LanguageAbbreviations.EN;
        }

        /// <summary>
        /// The preferences file: one "name=value" line per preference, in the user's application data folder.
        /// </summary>
        private static string PreferencesPath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "pelriVio", "Localization.txt");

        private static Dictionary<string, string> ReadPreferences()
        {
            var preferences = new Dictionary<string, string>();
            if (File.Exists(PreferencesPath))
            {
                foreach (var line in File.ReadAllLines(PreferencesPath))
                {
                    var separator = line.IndexOf('=');
                    if (separator > 0)
                        preferences[line.Substring(0, separator)] = line.Substring(separator + 1);
                }
            }

            return preferences;
        }

        public void SaveRegion() => SavePreference(RegionKey, Region.Value);
        public void SaveDisplayLanguage() => SavePreference(DisplayLanguageKey, DisplayLanguage.Value);
        public void SavePrintLanguage() => SavePreference(PrintLanguageKey, PrintLanguage.Value);

        private static void SavePreference(string name, string value)
        {
            var preferences = ReadPreferences();
            preferences[name] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(PreferencesPath));
            File.WriteAllLines(PreferencesPath, preferences.Select(x => x.Key + "=" + x.Value));
        }
    }

    /// <summary>
    /// The wordbooks of one module. A wordbook is a text file whose first line names the language
    /// of each tab-separated column (the first is the German source) and whose other lines hold one
    /// source text with its translations; \t, \n and \\ stand for tab, line break and backslash.
    /// </summary>
    internal sealed class WordbookModule
    {
        public const string DefaultFileMask = "*.wordbook";

        private readonly Localizer localizer_;
        private readonly Dictionary<string, Dictionary<LanguageAbbreviation, string>> entries_ = new();

        public WordbookModule(Localizer localizer, string modulePath)
        {
            localizer_ = localizer;
            var directory = string.IsNullOrEmpty(modulePath) ? null : Path.GetDirectoryName(modulePath);
            if (!string.IsNullOrEmpty(directory))
                ScanDirectory(directory, DefaultFileMask);
        }

        public int ScanDirectory(string directoryPath, string fileMask)
        {
            if (!Directory.Exists(directoryPath))
                return 0;

            return Directory.GetFiles(directoryPath, string.IsNullOrEmpty(fileMask) ? DefaultFileMask : fileMask)
                .OrderBy(x => x, StringComparer.Ordinal)
                .Sum(ScanWordbookFile);
        }

        public int ScanWordbookFile(string filePath)
        {
            var lines = File.ReadAllLines(filePath, Encoding.UTF8);
            if (lines.Length == 0)
                return 0;

            var languages = lines[0].Split('\t').Select(x => new LanguageAbbreviation(x.Trim())).ToArray();
            var count = 0;
            lock (entries_)
            {
                foreach (var line in lines.Skip(1).Where(x => x.Length > 0))
                {
                    var cells = line.Split('\t').Select(Unescape).ToArray();
                    if (!entries_.TryGetValue(cells[0], out var translations))
                        entries_[cells[0]] = translations = new Dictionary<LanguageAbbreviation, string>();
                    for (var i = 1; i < cells.Length && i < languages.Length; i++)
                    {
                        if (cells[i].Length > 0)
                            translations[languages[i]] = cells[i];
                    }

                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// The text in the current display language; untranslated text comes back as given, less a
        /// leading "@note@".
        /// </summary>
        public string Translate(string text)
        {
            if (text == null)
                return null;

            lock (entries_)
            {
                if (entries_.TryGetValue(text, out var translations) && translations.TryGetValue(localizer_.DisplayLanguage, out var translation))
                    return translation;
            }

            if (text.StartsWith("@"))
            {
                var end = text.IndexOf('@', 1);
                if (end > 0)
                    return text.Substring(end + 1);
            }

            return text;
        }

        private static string Unescape(string text)
        {
            var result = new StringBuilder(text.Length);
            for (var i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    var next = text[++i];
                    result.Append(next == 't' ? '\t' : next == 'n' ? '\n' : next);
                }
                else
                {
                    result.Append(text[i]);
                }
            }

            return result.ToString();
        }
    }
}
