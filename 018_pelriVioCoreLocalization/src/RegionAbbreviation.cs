using System;
using System.Diagnostics.CodeAnalysis;

namespace pelriVio.Core.Localization;

/// <summary>
/// Represents an abbreviation for a <see cref="Region"/>.
/// </summary>
public sealed class RegionAbbreviation : IEquatable<RegionAbbreviation>
{
    /// <summary>
    /// Initializes a new instance of <see cref="RegionAbbreviation"/>.
    /// </summary>
    /// <param name="value"></param>
    /// <exception cref="ArgumentException">
    /// If value is null or empty.
    /// If value is not 3 characters long.
    /// </exception>
    public RegionAbbreviation([NotNull] string value)
    {
        // Null or empty is rejected first. Otherwise a three-character rule applies: for example,
        // "USA" is accepted and "US" throws. Language abbreviations need two characters instead.
        if (string.IsNullOrEmpty(value))
            throw new ArgumentException("value must not be null or empty.", nameof(value));
        // Only the length is checked, so any three characters, digits or spaces included, pass.
        if (value.Length != 3)
            throw new ArgumentException("value must be 3 characters long to be a valid abbreviation.");

        Value = value;
    }

    /// <summary>
    /// Gets the abbreviation value.
    /// </summary>
    public string Value
    {
        get;
    }

    public static bool operator ==(RegionAbbreviation left, RegionAbbreviation right) => Equals(left, right);
    public static bool operator !=(RegionAbbreviation left, RegionAbbreviation right) => !Equals(left, right);

    public override string ToString() => Value;

    public bool Equals(RegionAbbreviation? other)
    {
        if (other is null) return false;
        if (ReferenceEquals(this, other)) return true;
        // The comparison ignores case, so "usa" equals "USA". Value and ToString keep the original
        // casing.
        return string.Equals(Value, other.Value, StringComparison.OrdinalIgnoreCase);
    }
    public override bool Equals(object? obj) =>
        ReferenceEquals(this, obj) || (obj is RegionAbbreviation regionAbbreviation && Equals(regionAbbreviation));
    /// <summary>
    /// Uses the same case-insensitive comparer as Equals, so equal abbreviations hash alike.
    /// </summary>
    public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(Value);
}
