/*
 * Nests a DisplayName._TRAttribute whose display name is translated through the given type's
 * assembly. Its two constructors differ only in whether the translation service comes from
 * Locator.Instance or from the caller.
 */
using pelriVio.Core.DependencyInjection;

namespace pelriVio.Core.Localization.Attributes
{
    public static class DisplayName
    {
        public class _TRAttribute : TranslateDisplayNameAttribute
        {
            public _TRAttribute(string displayName, System.Type type)
                : base(Locator.Instance.GetExportedValue<ITranslationService>(), displayName, type)
            {
            }

            public _TRAttribute(ITranslationService translationService, string displayName, System.Type type)
                : base(translationService, displayName, type)
            {
            }
        }
    }
}
