/*
 * Exposes a translated string as a bindable Value that calls Translate with the key and assembly
 * on every read. It raises PropertyChanged for Value whenever the languages manager reports a
 * display language change, so bound targets read the new translation.
 */
using System;
using System.Reflection;
using System.Waf.Foundation;
using System.Windows;

namespace pelriVio.Core.Localization.Windows.Markup;

public class TranslationString : Model
{
    private readonly ITranslationService translationService;
    private readonly string key;
    private readonly Assembly assembly;

    public TranslationString(ILanguagesManager languagesManager, ITranslationService translationService, string key, Assembly assembly)
    {
        this.translationService = translationService;
        this.key = key;
        this.assembly = assembly;
        // The weak subscription does not let the languages manager keep this instance alive.
        WeakEventManager<ILanguagesManager, LanguageChangedEventArgs>.AddHandler(languagesManager, nameof(ILanguagesManager.DisplayLanguageChanged), OnLanguageChanged);
    }

    public string Prefix { get; init; } = string.Empty;

    public string Suffix { get; init; } = string.Empty;

    /// <summary>
    /// Nothing is cached, so each read reflects the current language.
    /// </summary>
    public string Value => Prefix + translationService.Translate(key, assembly) + Suffix;

    private void OnLanguageChanged(object? sender, EventArgs e) => RaisePropertyChanged(nameof(Value));
}
