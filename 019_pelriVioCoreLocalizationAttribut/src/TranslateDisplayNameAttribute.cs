/*
 * Extends DisplayNameAttribute so the stored name is translated on each read of DisplayName,
 * looked up in the assembly of the constructor's type.
 */
using pelriVio.Core.DependencyInjection;
using System;
using System.ComponentModel;

namespace pelriVio.Core.Localization.Attributes
{
    public class TranslateDisplayNameAttribute : DisplayNameAttribute
    {
        private readonly ITranslationService translationService_;
        private readonly Type type_;

        public TranslateDisplayNameAttribute(ITranslationService translationService, string displayName, Type type)
            : base(displayName)
        {
            this.translationService_ = translationService;
            type_ = type;
        }

        /// <summary>
        /// A null type skips translation and returns the name unchanged.
        /// </summary>
        public override string DisplayName => type_ == null ? base.DisplayName : translationService_.Translate(base.DisplayName, type_.Assembly);
    }
}
