/*
 * Extends DescriptionAttribute so the stored text is translated on every read of Description. The
 * lookup uses the assembly of the stored type, and the result is wrapped in an optional prefix and
 * suffix.
 */
using pelriVio.Core.DependencyInjection;
using System;
using System.ComponentModel;

namespace pelriVio.Core.Localization.Attributes
{
    public class TranslateDescriptionAttribute : DescriptionAttribute
    {
        private readonly ITranslationService translationService;
        private readonly Type type;
        private readonly string prefix;
        private readonly string suffix;

        protected TranslateDescriptionAttribute(ITranslationService translationService, string description, Type type, string prefix = null, string suffix = null) : base(description)
        {
            this.translationService = translationService;
            this.type = type;
            this.prefix = prefix;
            this.suffix = suffix;
        }

        /// <summary>
        /// A null type returns the raw text with no prefix or suffix; null prefix or suffix
        /// concatenate as empty, so prefix "(" and suffix ")" around a translation "Tempo" give
        /// "(Tempo)".
        /// </summary>
        public override string Description => type == null ? base.Description : prefix + translationService.Translate(base.Description, type.Assembly) + suffix;
    }
}
