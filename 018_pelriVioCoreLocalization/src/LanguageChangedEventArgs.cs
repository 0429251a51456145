using System;

namespace pelriVio.Core.Localization;

/// <summary>
/// Both abbreviations are stored as given, with no null check. Handlers can compare them to tell
/// whether the value actually changed.
/// </summary>
public sealed class LanguageChangedEventArgs : EventArgs
{
    public LanguageChangedEventArgs(
        LanguageAbbreviation previousLanguage,
        LanguageAbbreviation currentLanguage)
    {
        PreviousLanguage = previousLanguage;
        CurrentLanguage = currentLanguage;
    }
    /// <summary>
    /// Gets the previous language.
    /// </summary>
    public LanguageAbbreviation PreviousLanguage
    {
        get;
    }

    /// <summary>
    /// Gets the current language.
    /// </summary>
    public LanguageAbbreviation CurrentLanguage
    {
        get;
    }
}
