/*
 * Nests a Range._TRAttribute over TranslateRangeAttribute with four constructors. Two omit name
 * and type, so error messages keep the caller's parameter name. Two take them, so that name can be
 * translated. Within each pair, the service comes either from Locator.Instance or from the caller.
 */
using pelriVio.Core.DependencyInjection;

namespace pelriVio.Core.Localization.Attributes
{
    public static class Range
    {
        public class _TRAttribute : TranslateRangeAttribute
        {
            public _TRAttribute(double minimum, double maximum)
                : base(Locator.Instance.GetExportedValue<ITranslationService>(), minimum, maximum)
            {
            }

            public _TRAttribute(ITranslationService translationService, double minimum, double maximum)
                : base(translationService, minimum, maximum)
            {
            }

            /// <summary>
            /// A non-empty name with a non-null type is what makes FormatErrorMessage translate the
            /// name.
            /// </summary>
            public _TRAttribute(string name, double minimum, double maximum, System.Type type)
                : base(Locator.Instance.GetExportedValue<ITranslationService>(), name, minimum, maximum, type)
            {
            }

            public _TRAttribute(ITranslationService translationService, string name, double minimum, double maximum, System.Type type)
                : base(translationService, name, minimum, maximum, type)
            {
            }
        }
    }
}
