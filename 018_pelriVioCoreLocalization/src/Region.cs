/*
 * Wraps a non-empty region name that is compared and hashed without regard to letter case, so
 * instances behave as values.
 */
using System;

namespace pelriVio.Core.Localization;

public sealed class Region : IEquatable<Region>
{
    /// <summary>
    /// Creates a new <see cref="Region"/> instance.
    /// </summary>
    /// <param name="value"></param>
    public Region(string value)
    {
        // Unlike the abbreviation types, no length limit applies here; only null or empty text
        // throws.
        if (string.IsNullOrEmpty(value))
            throw new ArgumentException("value must not be null or a empty.", nameof(value));
        Value = value;
    }

    /// <summary>
    /// Gets the value of region.
    /// </summary>
    public string Value
    {
        get;
    }

    /// <summary>
    /// Static object.Equals handles nulls, so two null regions are equal and one null is unequal.
    /// </summary>
    public static bool operator ==(Region left, Region right) => Equals(left, right);
    public static bool operator !=(Region left, Region right) => !Equals(left, right);

    public override string ToString() => Value;
    public bool Equals(Region? other)
    {
        if (other is null) return false;
        if (ReferenceEquals(this, other)) return true;
        // Ordinal ignore-case: "North" equals "NORTH"; the hash uses the same comparer so equal
        // regions share a bucket.
        return string.Equals(Value, other.Value, StringComparison.OrdinalIgnoreCase);
    }
    public override bool Equals(object? obj) =>
        ReferenceEquals(this, obj) || (obj is Region region && Equals(region));
    public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(Value);
}
