// The other halves of the partial classes in AbbreviationMapper.cs.g.cs, over the localizer that
// Module1.h() hands out.
using System.Reflection;

namespace pelriVio.Core.Localization
{
    public sealed partial class AbbreviationMapper
    {
        /// <summary>
        /// The Map methods search these pairs in order. A miss yields the default tuple, whose
        /// fields are null, so the "??" in Map throws.
        /// </summary>
        private static readonly (LanguageAbbreviation Abbreviation, Language Language)[] Languages =
        {
            (LanguageAbbreviations.DE, new Language("German")),
            (LanguageAbbreviations.EN, new Language("English")),
            (LanguageAbbreviations.RU, new Language("Russian")),
            (LanguageAbbreviations.TR, new Language("Turkish")),
        };

        private static readonly (RegionAbbreviation Abbreviation, Region Region)[] Regions =
        {
            (RegionAbbreviations.INT, new Region("Global")),
            (RegionAbbreviations.DEU, new Region("Germany")),
            (RegionAbbreviations.XXX, new Region("User Defined")),
            (RegionAbbreviations.RUS, new Region("Russia")),
            (RegionAbbreviations.UKR, new Region("Ukraine")),
            (RegionAbbreviations.KAZ, new Region("Kazakhstan")),
            (RegionAbbreviations.OES, new Region("Austria")),
        };

        public LanguageAbbreviation Map(Language language)
            => Languages.FirstOrDefault(x => x.Language == language).Abbreviation ?? throw Unknown(language);

        public Language Map(LanguageAbbreviation languageAbbreviation)
            => Languages.FirstOrDefault(x => x.Abbreviation == languageAbbreviation).Language ?? throw Unknown(languageAbbreviation);

        public RegionAbbreviation Map(Region region)
            => Regions.FirstOrDefault(x => x.Region == region).Abbreviation ?? throw Unknown(region);

        public Region Map(RegionAbbreviation regionAbbreviation)
            => Regions.FirstOrDefault(x => x.Abbreviation == regionAbbreviation).Region ?? throw Unknown(regionAbbreviation);

        /// <summary>
        /// The reported parameter name is always "value", whichever Map overload failed.
        /// </summary>
        private static ArgumentException Unknown(object value) => new($"'{value}' has no mapping.", nameof(value));
    }

    public sealed partial class LocalizedFileService
    {
        /// <summary>
        /// The first existing variant "name.VERSION.ext" (the forced version name), "name.REGION.ext",
        /// "name.LANGUAGE.ext" (display, then print language) that the options ask for, else the path itself.
        /// </summary>
        public unsafe string GetLocalizedFilePath(string path, FileSearchOptions options)
        {
            // The shared localizer is fetched on every call, so the candidate names follow the
            // current region and languages.
            var localizer = global::Module1.Target<Localizer>(global::Module1.h());
            var suffixes = new List<string>();
            // The order in which suffixes are added sets their priority: version, then region,
            // display language and print language. With the suffix s, "docs/help.pdf" is tried as
            // "docs/help.s.pdf".
            if (options.ForceVersionName && options.VersionName != null)
                suffixes.Add(options.VersionName);
            if (options.UseActiveRegion)
                suffixes.Add(localizer.Region.Value);
            if (options.UseActiveDisplayLanguage)
                suffixes.Add(localizer.DisplayLanguage.Value);
            if (options.UseActivePrintLanguage)
                suffixes.Add(localizer.PrintLanguage.Value);

            foreach (var suffix in suffixes)
            {
                // GetDirectoryName returns null for a root path, which falls back to an empty
                // directory so that only the new file name is used.
                var variant = Path.Combine(Path.GetDirectoryName(path) ?? string.Empty,
                    Path.GetFileNameWithoutExtension(path) + "." + suffix + Path.GetExtension(path));
                if (File.Exists(variant))
                    return variant;
            }

            // When no variant exists, the path comes back unchanged, whether or not that file
            // exists.
            return path;
        }
    }

    public sealed partial class RegionManager
    {
        /// <summary>
        /// Each access resolves the localizer's GCHandle again.
        /// </summary>
        private static unsafe Localizer Localizer => global::Module1.Target<Localizer>(global::Module1.h());

        public IReadOnlyList<RegionAbbreviation> GetAvailableRegions() => Localizer.Regions;

        public RegionAbbreviation GetRegion() => Localizer.Region;

        /// <summary>
        /// Changes and saves the region.
        /// </summary>
        public void ChangeRegion(RegionAbbreviation regionAbbreviation)
        {
            // The region is checked against the localizer's list before anything is changed, so an
            // unknown region leaves state and file untouched.
            if (!Localizer.Regions.Contains(regionAbbreviation))
                throw new ArgumentException($"'{regionAbbreviation}' is no available region.", nameof(regionAbbreviation));

            var previousRegion = Localizer.Region;
            Localizer.Region = regionAbbreviation;
            // The event is raised only after the preference file is written; an exception from
            // SaveRegion skips it.
            Localizer.SaveRegion();
            // Raised even when the new region equals the previous one.
            this.raise_RegionChanged(this, new RegionChangedEventArgs(previousRegion, regionAbbreviation));
        }
    }

    public sealed partial class LanguagesManager
    {
        private static unsafe Localizer Localizer => global::Module1.Target<Localizer>(global::Module1.h());

        /// <summary>
        /// Kind 0 lists the display languages, kind 1 the print languages.
        /// </summary>
        private IReadOnlyList<LanguageAbbreviation> a(int kind) => Localizer.Languages;

        /// <summary>
        /// Display and print defaults come from the same region rule: DEU and OES give DE, RUS, UKR
        /// and KAZ give RU, and all others give EN.
        /// </summary>
        public LanguageAbbreviation GetDefaultDisplayLanguageForRegion(RegionAbbreviation regionAbbreviation)
            => Localizer.DefaultLanguageForRegion(regionAbbreviation);

        public LanguageAbbreviation GetDefaultPrintLanguageForRegion(RegionAbbreviation regionAbbreviation)
            => Localizer.DefaultLanguageForRegion(regionAbbreviation);

        public LanguageAbbreviation GetDisplayLanguage() => Localizer.DisplayLanguage;

        public LanguageAbbreviation GetPrintLanguage() => Localizer.PrintLanguage;

        public void ChangeDisplayLanguage(LanguageAbbreviation languageAbbreviation)
        {
            // The previous value is read before validation, and Available throws before any
            // assignment, so an unlisted language changes nothing and raises no event.
            var previousLanguage = GetDisplayLanguage();
            Localizer.DisplayLanguage = Available(languageAbbreviation, 0);
            // The change is held in memory only; SaveDisplayLanguage must be called to write it to
            // the preferences file.
            this.raise_DisplayLanguageChanged(this, new LanguageChangedEventArgs(previousLanguage, languageAbbreviation));
        }

        public void ChangePrintLanguage(LanguageAbbreviation languageAbbreviation)
        {
            var previousLanguage = GetPrintLanguage();
            Localizer.PrintLanguage = Available(languageAbbreviation, 1);
            this.raise_PrintLanguageChanged(this, new LanguageChangedEventArgs(previousLanguage, languageAbbreviation));
        }

        /// <summary>
        /// Writes the localizer's current value, which may have been set by another manager.
        /// </summary>
        public void SaveDisplayLanguage() => Localizer.SaveDisplayLanguage();

        public void SavePrintLanguage() => Localizer.SavePrintLanguage();

        private LanguageAbbreviation Available(LanguageAbbreviation languageAbbreviation, int kind)
            => a(kind).Contains(languageAbbreviation)
                ? languageAbbreviation
                : throw new ArgumentException($"'{languageAbbreviation}' is no available language.", nameof(languageAbbreviation));
    }

    public sealed partial class TranslationManager
    {
        /// <summary>
        /// Gets or creates the translation module of the module instance; a new one loads the
        /// wordbooks beside the module's file.
        /// </summary>
        private unsafe ITranslationModule a(IntPtr instance, string modulePath)
        {
            // The lookup is repeated inside lock(this), and only a null result there falls through
            // to Module1.a with the path. That call builds a WordbookModule, scans the module's
            // directory for "*.wordbook" files and records the module's handle under the instance
            // pointer.
            var module = this.CreateTranslationModule(instance);
            if (module != null)
                return module;

            lock (this)
            {
                return this.CreateTranslationModule(instance)
                    ?? new global::TranslationModule(global::Module1.a(global::Module1.h(), (global::NativeLayout4*)instance.ToPointer(), modulePath));
            }
        }
    }
}

internal sealed partial class TranslationModule
{
    /// <summary>
    /// Resolves the nativeModule handle to its WordbookModule on each access.
    /// </summary>
    private unsafe pelriVio.Core.Localization.WordbookModule Module => global::Module1.Target<pelriVio.Core.Localization.WordbookModule>(this.nativeModule);

    public int ScanWordbookFiles(string filePath) => Module.ScanWordbookFile(filePath);

    /// <summary>
    /// A null mask makes ScanDirectory use "*.wordbook". The result is the number of non-empty
    /// entry lines read from all matching files.
    /// </summary>
    public int ScanDirectory(string directoryPath) => Module.ScanDirectory(directoryPath, null);

    public int ScanDirectory(string directoryPath, string? fileMask) => Module.ScanDirectory(directoryPath, fileMask);

    /// <summary>
    /// Uses the display language current at the time of the call; null text returns null.
    /// </summary>
    public string Translate(string text) => Module.Translate(text);
}
