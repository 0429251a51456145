/*
 * Holds one shared RegionAbbreviation instance per region code, created once during type
 * initialization, so each read of a property returns the same object. It mirrors
 * LanguageAbbreviations with region codes in place of language codes.
 */
namespace pelriVio.Core.Localization;

public static class RegionAbbreviations
{
    public static RegionAbbreviation INT { get; } = new RegionAbbreviation("INT"); // Global
    public static RegionAbbreviation DEU { get; } = new RegionAbbreviation("DEU"); // Deutschland
    public static RegionAbbreviation XXX { get; } = new RegionAbbreviation("XXX"); // User Defined
    public static RegionAbbreviation RUS { get; } = new RegionAbbreviation("RUS");
    public static RegionAbbreviation UKR { get; } = new RegionAbbreviation("UKR");
    public static RegionAbbreviation KAZ { get; } = new RegionAbbreviation("KAZ");
    public static RegionAbbreviation OES { get; } = new RegionAbbreviation("OES");
}
