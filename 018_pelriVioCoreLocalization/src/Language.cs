/*
 * Wraps a non-empty language name whose equality and hashing ignore letter case, so instances
 * compare and act as collection keys by their text.
 */
using System;

namespace pelriVio.Core.Localization;

public sealed class Language : IEquatable<Language>
{
    public Language(string value)
    {
        // Null and empty text both throw, but whitespace-only text is accepted.
        if (string.IsNullOrEmpty(value))
            throw new ArgumentException("value must not be null or a empty.", nameof(value));
        Value = value;
    }

    /// <summary>
    /// Gets the value of language.
    /// </summary>
    public string Value
    {
        get;
    }

    /// <summary>
    /// Goes through static object.Equals, so two nulls compare equal and a single null compares
    /// unequal without throwing.
    /// </summary>
    public static bool operator ==(Language left, Language right) => Equals(left, right);
    public static bool operator !=(Language left, Language right) => !Equals(left, right);

    public override string ToString() => Value;

    public bool Equals(Language? other)
    {
        if (other is null) return false;
        if (ReferenceEquals(this, other)) return true;
        // Ordinal ignore-case comparison, so "English" equals "ENGLISH"; GetHashCode uses the
        // matching comparer so equal values hash alike.
        return string.Equals(Value, other.Value, StringComparison.OrdinalIgnoreCase);
    }

    public override bool Equals(object? obj) =>
        ReferenceEquals(this, obj) || (obj is Language language && Equals(language));
    public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(Value);
}
