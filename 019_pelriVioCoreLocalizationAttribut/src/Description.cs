/*
 * Nests a Description._TRAttribute whose description text is translated through the given type's
 * assembly when read, via TranslateDescriptionAttribute. One constructor takes the translation
 * service from Locator.Instance and the other from the caller.
 */
using pelriVio.Core.DependencyInjection;

namespace pelriVio.Core.Localization.Attributes
{
    public static class Description
    {
        public class _TRAttribute : TranslateDescriptionAttribute
        {
            /// <summary>
            /// The service is resolved from the locator when the attribute instance is built, not
            /// when Description is read.
            /// </summary>
            public _TRAttribute(string description, System.Type type, string prefix = null, string suffix = null)
                : base(Locator.Instance.GetExportedValue<ITranslationService>(), description, type, prefix, suffix)
            {
            }

            public _TRAttribute(ITranslationService translationService, string description, System.Type type, string prefix = null, string suffix = null)
                : base(translationService, description, type, prefix, suffix)
            {
            }
        }
    }
}
