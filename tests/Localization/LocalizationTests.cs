/*
 * Tests the localization services taken from the locator: _TR lookups in the current display
 * language, language and region changes with their events and saved settings, the abbreviation
 * mapper, localized file lookup, TimeAgo wording and the validation attributes. The display
 * language starts as DE. Tests that change a language, a region or a handler restore it in
 * finally, because the managers are shared between tests.
 */
using pelriVio.Core.Localization;
using pelriVio.Core.Localization.Attributes;
using Xunit;
using Range = pelriVio.Core.Localization.Attributes.Range;

namespace pelriVio.Tests.Localization;

public class LocalizationTests
{
    private static ILanguagesManager Languages => AddIn.Locator.GetExportedValue<ILanguagesManager>();

    /// <summary>
    /// Runs the action in the given display language and goes back to the region default after it.
    /// </summary>
    private static void InLanguage(LanguageAbbreviation language, Action action)
    {
        Languages.ChangeDisplayLanguage(language);
        try
        {
            action();
        }
        finally
        {
            Languages.ResetDisplayLanguage();
        }
    }

    [Fact]
    public void TranslateFollowsTheDisplayLanguage()
    {
        Assert.Equal(LanguageAbbreviations.DE, Languages.GetDisplayLanguage());
        // In DE the key comes back exactly as written.
        Assert.Equal("Rohr", i18n._TR("Rohr"));

        InLanguage(LanguageAbbreviations.EN, () =>
        {
            Assert.Equal("Pipe", i18n._TR("Rohr"));
            // A leading @...@ part is never shown. When an English text exists it is used and
            // filled with the arguments, and otherwise the German text remains.
            Assert.Equal("3 pipes", i18n._TR("@pipe count@{0} Rohre", 3));
            Assert.Equal("Line\ntwo", i18n._TR("Zeile\nzwei"));
            Assert.Equal("nicht übersetzt", i18n._TR("@a note@nicht übersetzt"));
            // Passing an assembly leaves the placeholder unfilled, while an int argument fills it
            // even though no English text exists.
            Assert.Equal("Kein {0}", i18n._TR("Kein {0}", typeof(LocalizationTests).Assembly));
            Assert.Equal("Kein 7", i18n._TR("Kein {0}", 7));
        });
        // In RU a key without a Russian text falls back to the German key.
        InLanguage(LanguageAbbreviations.RU, () => Assert.Equal("Durchmesser", i18n._TR("Durchmesser")));

        // After the reset the @...@ part is still dropped and the German text is filled.
        Assert.Equal("3 Rohre", i18n._TR("@pipe count@{0} Rohre", 3));
    }

    [Fact]
    public void TranslationModulesAreCreatedOncePerModule()
    {
        var manager = AddIn.Locator.GetExportedValue<ITranslationManager>();
        // After GetOrCreateTranslationModule, GetTranslationModule finds the module. Scanning a
        // missing folder counts 0, and scanning the output folder for *.wordbook counts 6.
        var module = typeof(LocalizationTests).Assembly.GetModules()[0];
        var translationModule = manager.GetOrCreateTranslationModule(module, typeof(LocalizationTests).Assembly.Location);

        Assert.NotNull(manager.GetTranslationModule(module));
        Assert.Equal(0, translationModule.ScanDirectory(Path.Combine(AddIn.AppData, "missing")));
        Assert.Equal(6, translationModule.ScanDirectory(AppContext.BaseDirectory, "*.wordbook"));
    }

    [Fact]
    public void LanguageChangesRaiseEventsAndResetGoesToTheRegionDefault()
    {
        var events = new List<LanguageChangedEventArgs>();
        EventHandler<LanguageChangedEventArgs> handler = (_, e) => events.Add(e);
        Languages.DisplayLanguageChanged += handler;
        try
        {
            Languages.ChangeDisplayLanguage(LanguageAbbreviations.TR);
            Languages.ResetDisplayLanguage();
        }
        finally
        {
            Languages.DisplayLanguageChanged -= handler;
        }

        // Changing to TR and then resetting raises two events, with the reset returning to DE, the
        // region default. FR is not available and throws ArgumentException.
        Assert.Equal(new[] { "DE>TR", "TR>DE" }, events.Select(x => $"{x.PreviousLanguage}>{x.CurrentLanguage}"));
        Assert.Throws<ArgumentException>(() => Languages.ChangeDisplayLanguage(new LanguageAbbreviation("FR")));
        Assert.Equal(LanguageAbbreviations.RU, Languages.GetDefaultDisplayLanguageForRegion(RegionAbbreviations.KAZ));
        Assert.Equal(LanguageAbbreviations.EN, Languages.GetDefaultPrintLanguageForRegion(RegionAbbreviations.INT));
        Assert.Equal(4, Languages.GetAvailablePrintLanguages().Count);
    }

    [Fact]
    public void PrintLanguageScopeSwitchesAndRestores()
    {
        var printEvents = 0;
        EventHandler<LanguageChangedEventArgs> handler = (_, _) => printEvents++;
        Languages.PrintLanguageChanged += handler;
        // The handler is removed before the scope, so the count holds only the one
        // ChangePrintLanguage call.
        Languages.ChangePrintLanguage(LanguageAbbreviations.EN);
        Languages.PrintLanguageChanged -= handler;
        try
        {
            // Inside a PrintLanguageScope the display language is the print language EN, so
            // lookups answer in English. Disposing the scope brings back DE.
            using (new PrintLanguageScope(Languages))
            {
                Assert.Equal(LanguageAbbreviations.EN, Languages.GetDisplayLanguage());
                Assert.Equal("Pipe", i18n._TR("Rohr"));
            }

            Assert.Equal(LanguageAbbreviations.DE, Languages.GetDisplayLanguage());
            Assert.Equal(1, printEvents);
        }
        finally
        {
            // The print language is set back to DE even if an assertion fails.
            Languages.ChangePrintLanguage(LanguageAbbreviations.DE);
        }
    }

    [Fact]
    public void RegionChangeRaisesItsEventAndIsSaved()
    {
        var regions = AddIn.Locator.GetExportedValue<IRegionManager>();
        RegionChangedEventArgs raised = null;
        regions.RegionChanged += (_, e) => raised = e;
        try
        {
            // ChangeRegion passes the previous region in its event and writes Region=OES into
            // Localization.txt under AddIn.AppData. An unknown code throws, and the region is set
            // back to DEU in finally.
            regions.ChangeRegion(RegionAbbreviations.OES);
            Assert.Equal(RegionAbbreviations.DEU, raised.PreviousRegion);
            Assert.Equal(RegionAbbreviations.OES, regions.GetRegion());
            Assert.Contains("Region=OES", File.ReadAllText(Path.Combine(AddIn.AppData, "pelriVio", "Localization.txt")));
            Assert.Throws<ArgumentException>(() => regions.ChangeRegion(new RegionAbbreviation("ABC")));
        }
        finally
        {
            regions.ChangeRegion(RegionAbbreviations.DEU);
        }
    }

    [Fact]
    public void MapperMapsBothWaysAndRejectsUnknownValues()
    {
        var mapper = AddIn.Locator.GetExportedValue<IAbbreviationMapper>();

        // The mapper works in both directions, and a lower-case russian still maps to RU. Unknown
        // names and codes throw ArgumentException.
        Assert.Equal(LanguageAbbreviations.RU, mapper.Map(new Language("russian")));
        Assert.Equal(new Language("German"), mapper.Map(LanguageAbbreviations.DE));
        Assert.Equal(RegionAbbreviations.OES, mapper.Map(new Region("Austria")));
        Assert.Equal(new Region("Global"), mapper.Map(RegionAbbreviations.INT));
        Assert.Throws<ArgumentException>(() => mapper.Map(new Language("Klingon")));
        Assert.Throws<ArgumentException>(() => mapper.Map(new RegionAbbreviation("ABC")));
    }

    [Fact]
    public void LocalizedFileIsTheVariantThatExistsElseThePath()
    {
        var files = AddIn.Locator.GetExportedValue<ILocalizedFileService>();
        var folder = Directory.CreateDirectory(Path.Combine(AddIn.AppData, "files")).FullName;
        var path = Path.Combine(folder, "help.pdf");
        File.WriteAllText(Path.Combine(folder, "help.DE.pdf"), "");

        // With no options, or with only the region, the plain path is returned even though
        // help.DE.pdf exists. Adding the display language finds help.DE.pdf.
        Assert.Equal(path, files.GetLocalizedFilePath(path, FileSearchOptions.Empty));
        Assert.Equal(path, files.GetLocalizedFilePath(path, new FileSearchOptions { UseActiveRegion = true }));
        Assert.Equal(Path.Combine(folder, "help.DE.pdf"),
            files.GetLocalizedFilePath(path, new FileSearchOptions { UseActiveRegion = true, UseActiveDisplayLanguage = true }));

        File.WriteAllText(Path.Combine(folder, "help.Pro.pdf"), "");
        // A version name on its own is not used. With ForceVersionName, help.Pro.pdf is chosen
        // over help.DE.pdf.
        Assert.Equal(path, files.GetLocalizedFilePath(path, new FileSearchOptions { VersionName = "Pro" }));
        Assert.Equal(Path.Combine(folder, "help.Pro.pdf"), files.GetLocalizedFilePath(path,
            new FileSearchOptions { ForceVersionName = true, VersionName = "Pro", UseActiveDisplayLanguage = true }));
    }

    /// <summary>
    /// Each case subtracts its seconds from now: 90 reads as one minute, 3 h 5 s as 3 hours, 1 day
    /// 1 hour as gestern, 31 days 1 hour already as 1 month, 95 days as 3 months and 800 days as 2
    /// years.
    /// </summary>
    [Theory]
    [InlineData(1, "jetzt")]
    [InlineData(30, "vor 30 Sekunden")]
    [InlineData(90, "vor einer Minute")]
    [InlineData(600, "vor 10 Minuten")]
    [InlineData(3 * 3600 + 5, "vor 3 Stunden")]
    [InlineData(86400 + 3600, "gestern")]
    [InlineData(5 * 86400, "vor 5 Tagen")]
    [InlineData(31 * 86400 + 3600, "vor 1 Monaten")]
    [InlineData(95 * 86400, "vor 3 Monaten")]
    [InlineData(800 * 86400, "vor 2 Jahren")]
    public void TimeAgoDescribesEachSpan(int secondsAgo, string expected)
    {
        _ = AddIn.Locator;
        var text = DateTime.Now.AddSeconds(-secondsAgo).TimeAgo();
        Assert.Equal(expected, text);
    }

    private sealed class Pipe
    {
        /// <summary>
        /// The first Range._TR carries a German name, bounds and a unit. The second has neither
        /// name nor unit, and its NullPasses makes a null Slope valid.
        /// </summary>
        [Range._TR("Durchmesser", 10, 100, typeof(Pipe), Unit = "mm")]
        public double Diameter { get; set; }

        [Range._TR(0, 5, NullPasses = true)]
        public double? Slope { get; set; }

        [Description._TR("Volumenstrom", typeof(Pipe), "[", "]")]
        public double Flow { get; set; }
    }

    [Fact]
    public void AttributesTranslateNameUnitAndDescription()
    {
        _ = AddIn.Locator;
        Range._TRAttribute Range(string property) => (Range._TRAttribute)typeof(Pipe).GetProperty(property).GetCustomAttributes(typeof(Range._TRAttribute), false)[0];
        var description = (Description._TRAttribute)typeof(Pipe).GetProperty(nameof(Pipe.Flow)).GetCustomAttributes(typeof(Description._TRAttribute), false)[0];

        // The message uses the name given in the attribute rather than the one passed in, and it
        // shows the unit with each bound. Without a name, the passed name is used and no unit
        // appears.
        Assert.Equal("Der Parameter \"Durchmesser\" befindet sich außerhalb des zulässigen Bereichs (10 mm - 100 mm)", Range("Diameter").FormatErrorMessage("Diameter"));
        Assert.True(Range("Slope").IsValid(null));
        // Without NullPasses a null value fails, and 5 fails because it lies below the lower bound
        // of 10.
        Assert.False(Range("Diameter").IsValid(null));
        Assert.False(Range("Diameter").IsValid(5.0));
        InLanguage(LanguageAbbreviations.EN, () =>
        {
            Assert.Equal("Parameter \"Diameter\" is out of range (10 mm - 100 mm)", Range("Diameter").FormatErrorMessage("D"));
            Assert.Equal("Parameter \"Slope\" is out of range (0 - 5)", Range("Slope").FormatErrorMessage("Slope"));
            // The description is the translated text wrapped in the given brackets.
            Assert.Equal("[Flow rate]", description.Description);
        });
    }
}
