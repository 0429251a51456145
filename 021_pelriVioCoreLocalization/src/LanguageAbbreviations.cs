/*
 * Holds one shared LanguageAbbreviation instance per language code, created once during type
 * initialization and then reused.
 */
namespace pelriVio.Core.Localization;

public static class LanguageAbbreviations
{
    public static LanguageAbbreviation DE { get; } = new LanguageAbbreviation("DE");
    public static LanguageAbbreviation EN { get; } = new LanguageAbbreviation("EN");
    public static LanguageAbbreviation RU { get; } = new LanguageAbbreviation("RU");
    public static LanguageAbbreviation TR { get; } = new LanguageAbbreviation("TR");
}
