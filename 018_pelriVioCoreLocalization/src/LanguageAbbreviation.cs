/*
 * Wraps a two-character language code whose equality and hashing ignore letter case, giving it
 * value semantics for comparisons and dictionary keys.
 */
using System;

namespace pelriVio.Core.Localization;

public sealed class LanguageAbbreviation : IEquatable<LanguageAbbreviation>
{
    public LanguageAbbreviation(string value)
    {
        if (string.IsNullOrEmpty(value))
            throw new ArgumentException("value must not be null or empty.", nameof(value));
        // Length is counted in UTF-16 chars, so "en" passes and "eng" throws; this exception
        // carries no parameter name.
        if (value.Length != 2)
            throw new ArgumentException("value must be 2 characters long to be a valid abbreviation");

        Value = value;
    }

    /// <summary>
    /// Gets the abbreviation value.
    /// </summary>
    public string Value
    {
        get;
    }

    /// <summary>
    /// Static object.Equals handles nulls: two nulls are equal, and a single null is not.
    /// </summary>
    public static bool operator ==(LanguageAbbreviation left, LanguageAbbreviation right) => Equals(left, right);
    public static bool operator !=(LanguageAbbreviation left, LanguageAbbreviation right) => !Equals(left, right);

    public override string ToString() => Value;

    public bool Equals(LanguageAbbreviation? other)
    {
        if (other is null) return false;
        if (ReferenceEquals(this, other)) return true;
        // Case-insensitive ordinal comparison, so "EN" equals "en"; GetHashCode uses the same
        // comparer to stay consistent.
        return string.Equals(Value, other.Value, StringComparison.OrdinalIgnoreCase);
    }
    public override bool Equals(object? obj) =>
        ReferenceEquals(this, obj) || (obj is LanguageAbbreviation languageAbbreviation && Equals(languageAbbreviation));
    public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(Value);
}
