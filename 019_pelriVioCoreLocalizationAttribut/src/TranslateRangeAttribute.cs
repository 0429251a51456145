/*
 * Extends RangeAttribute with a null rule and a translated error message. IsValid rejects null
 * unless NullPasses is set, then defers to the base range check. FormatErrorMessage builds the
 * out-of-range text from an optionally translated parameter name, the bounds and an optional unit.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace pelriVio.Core.Localization.Attributes
{
    public class TranslateRangeAttribute : RangeAttribute
    {
        private readonly ITranslationService translationService_;
        private readonly Type type_;

        public TranslateRangeAttribute(ITranslationService translationService, string name, double minimum, double maximum, Type type) : base(minimum, maximum)
        {
            this.translationService_ = translationService;
            this.type_ = type;
            Name = name;
        }

        /// <summary>
        /// Leaves the type null, so FormatErrorMessage always shows the name passed to it.
        /// </summary>
        public TranslateRangeAttribute(ITranslationService translationService, double minimum, double maximum) : base(minimum, maximum)
        {
            this.translationService_ = translationService;
        }

        public string Name { get; set; }

        public string Unit { get; set; }

        /// <summary>
        /// Determines whether a null value is considered valid. Defaults to <c>false</c>.
        /// </summary>
        public bool NullPasses { get; set; }

        public override bool IsValid(object value)
        {
            if (!NullPasses && value == null)
                return false;

            return base.IsValid(value);
        }

        public override string FormatErrorMessage(string name)
        {
            var name2 = name;
            // Translation needs both a non-empty Name and a type; otherwise the caller's name is
            // used.
            if (!string.IsNullOrEmpty(Name) && type_ != default)
                name2 = translationService_.Translate(Name, type_.Assembly);

            // The {3} slot gets the unit with a leading space, or empty when Unit is blank, so
            // bounds 0 and 10 with Unit "mm" read "(0 mm - 10 mm)".
            return i18n._TR("Der Parameter \"{0}\" befindet sich außerhalb des zulässigen Bereichs ({1}{3} - {2}{3})",
                name2,
                Minimum,
                Maximum,
                string.IsNullOrWhiteSpace(Unit) ?  string.Empty : $" {Unit}");
        }
    }
}
