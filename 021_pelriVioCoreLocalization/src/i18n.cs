/*
 * Exposes _TR helpers that pass text to a lazily resolved ITranslationService along with an
 * assembly, by default the one calling _TR.
 */
using System;
using System.Reflection;
using pelriVio.Core.DependencyInjection;

namespace pelriVio.Core.Localization;

public static class i18n
{
    public static string _TR(string text) => TranslationService.Translate(text, Assembly.GetCallingAssembly());

    public static string _TR(string formatText, params object[] args)
    {
        // Workaround-Hack für Extensionfähigkeit.

        if (args?.Length == 1 && args[0] is Assembly argAssembly)
        {
            // A lone Assembly argument picks the assembly to translate against and is not passed
            // on as a format argument.
            return TranslationService.Translate(formatText, argAssembly);
        }

        return TranslationService.Translate(formatText, Assembly.GetCallingAssembly(), args);
    }

    private static ITranslationService TranslationService => LazyTranslationService.Value;
    private static readonly Lazy<ITranslationService> LazyTranslationService = Locator.Instance.GetExport<ITranslationService>();
}
