using System;
using System.Collections.Generic;

namespace pelriVio.Core.Localization;

/// <summary>
/// The main component for managing language settings. This is used to
/// change, get, and save the current language.
/// </summary>
public interface ILanguagesManager
{
    /// <summary>
    /// Raised when the display language changes.
    /// </summary>
    event EventHandler<LanguageChangedEventArgs>? DisplayLanguageChanged;

    /// <summary>
    /// Raised when the print language changes.
    /// </summary>
    event EventHandler<LanguageChangedEventArgs>? PrintLanguageChanged;

    /// <summary>
    /// Gets a read only list of available display language abbreviations.
    /// </summary>
    /// <returns></returns>
    IReadOnlyList<LanguageAbbreviation> GetAvailableDisplayLanguages();

    /// <summary>
    /// Gets a read only of available print language abbreviations.
    /// </summary>
    /// <returns></returns>
    IReadOnlyList<LanguageAbbreviation> GetAvailablePrintLanguages();

    /// <summary>
    /// Gets the default display language for the specified region.
    /// </summary>
    /// <param name="regionAbbreviation">
    /// The specified region to find the default language for.
    /// </param>
    /// <returns>The <see cref="LanguageAbbreviation"/> of the default language.</returns>
    LanguageAbbreviation GetDefaultDisplayLanguageForRegion(RegionAbbreviation regionAbbreviation);

    /// <summary>
    /// Gets the default print language for the specified region.
    /// </summary>
    /// <param name="regionAbbreviation">
    /// The specified region to find the default language for.
    /// </param>
    /// <returns>The <see cref="LanguageAbbreviation"/> of the default language.</returns>
    LanguageAbbreviation GetDefaultPrintLanguageForRegion(RegionAbbreviation regionAbbreviation);

    /// <summary>
    /// Gets the currently set display language.
    /// </summary>
    /// <returns>The <see cref="LanguageAbbreviation"/> of the current display language.</returns>
    LanguageAbbreviation GetDisplayLanguage();

    /// <summary>
    /// Gets the currently set print language.
    /// </summary>
    /// <returns>The <see cref="LanguageAbbreviation"/> of the current print language.</returns>
    LanguageAbbreviation GetPrintLanguage();

    /// <summary>
    /// Changes the display language to the specified language.
    /// </summary>
    /// <param name="languageAbbreviation">The language to change too.</param>
    /// <exception cref="ArgumentException"></exception>
    void ChangeDisplayLanguage(LanguageAbbreviation languageAbbreviation);

    /// <summary>
    /// Changes the print language to the specified language.
    /// </summary>
    /// <param name="languageAbbreviation">The language to change too.</param>
    /// <exception cref="ArgumentException"></exception>
    void ChangePrintLanguage(LanguageAbbreviation languageAbbreviation);

    /// <summary>
    /// Saves the display language to the preferences file.
    /// </summary>
    void SaveDisplayLanguage();

    /// <summary>
    /// Save the print language to the preferences file.
    /// </summary>
    void SavePrintLanguage();

    /// <summary>
    /// Resets the current display language back the current region default.
    /// </summary>
    void ResetDisplayLanguage();
}
