namespace pelriVio.Core.Localization;

/// <summary>
/// Maps abbreviations to and from their actual value.
/// </summary>
public interface IAbbreviationMapper
{
    /// <summary>
    /// Maps a <see cref="Language"/> to its <see cref="LanguageAbbreviation"/>.
    /// </summary>
    /// <param name="language">
    /// The <see cref="Language"/> to get the <see cref="LanguageAbbreviation"/> of.
    /// </param>
    /// <returns>The <see cref="LanguageAbbreviation"/> of the <see cref="Language"/>.</returns>
    LanguageAbbreviation Map(Language language);

    /// <summary>
    /// Maps a <see cref="LanguageAbbreviation"/> to its <see cref="Language"/>.
    /// </summary>
    /// <param name="languageAbbreviation">
    /// The <see cref="LanguageAbbreviation"/> to get the <see cref="Language"/> of.
    /// </param>
    /// <returns>The <see cref="Language"/> for this <see cref="LanguageAbbreviation"/>.</returns>
    Language Map(LanguageAbbreviation languageAbbreviation);

    /// <summary>
    /// Maps a <see cref="Region"/> to its <see cref="RegionAbbreviation"/>.
    /// </summary>
    /// <param name="region">
    /// The <see cref="Region"/> to get the region value of.
    /// </param>
    /// <returns>The <see cref="RegionAbbreviation"/> for this <see cref="Region"/>.</returns>
    RegionAbbreviation Map(Region region);

    /// <summary>
    /// Maps a <see cref="RegionAbbreviation"/> to its <see cref="Region"/> value.
    /// </summary>
    /// <param name="regionAbbreviation">
    /// The <see cref="RegionAbbreviation"/> to get the region value of.
    /// </param>
    /// <returns>The <see cref="Region"/> for this <see cref="RegionAbbreviation"/></returns>
    Region Map(RegionAbbreviation regionAbbreviation);
}
