/*
 * Nests a Unit._TRAttribute, a TranslateDescriptionAttribute without prefix or suffix, so unit
 * text read through Description is translated via the type's assembly. The service comes from
 * Locator.Instance or from the caller.
 */
using pelriVio.Core.DependencyInjection;

namespace pelriVio.Core.Localization.Attributes
{
    public static class Unit
    {
        public class _TRAttribute : TranslateDescriptionAttribute
        {
            public _TRAttribute(string description, System.Type type)
                : base(Locator.Instance.GetExportedValue<ITranslationService>(), description, type)
            {
            }

            public _TRAttribute(ITranslationService translationService, string description, System.Type type)
                : base(translationService, description, type)
            {
            }
        }
    }
}
