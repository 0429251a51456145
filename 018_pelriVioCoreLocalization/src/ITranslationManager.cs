/*
 * Adds per-Module translators to translation: fetch-or-create one, or fetch an existing one,
 * possibly null.
 */
using System.Reflection;

namespace pelriVio.Core.Localization;

public interface ITranslationManager : ITranslationService
{
    ITranslationModule GetOrCreateTranslationModule(Module module, string? modulePath);

    ITranslationModule? GetTranslationModule(Module module);
}
