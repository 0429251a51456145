/*
 * Wraps a non-empty string as a feature key whose equality, operators and hash code all compare
 * with ordinal case-insensitive rules, so it works as a dictionary or set key.
 */
using System;

namespace pelriVio.Core.Licenses
{
    public sealed class Feature : IEquatable<Feature>
    {
        public Feature(string value)
        {
            // Rejecting null and empty here lets Equals and GetHashCode use Value without null
            // checks.
            if (string.IsNullOrEmpty(value))
                throw new ArgumentException("value must not be null or empty.", nameof(value));
            Value = value;
        }

        public string Value { get; }

        public static bool operator ==(Feature left, Feature right)
            => System.Object.Equals(left, right);

        public static bool operator !=(Feature left, Feature right)
            => !System.Object.Equals(left, right);

        public override string ToString() => Value;

        public bool Equals(Feature other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            return string.Equals(Value, other.Value, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
            => ReferenceEquals(this, obj) || obj is Feature other && Equals(other);

        /// <summary>
        /// Must use the same comparer as Equals so that "Export" and "EXPORT", being equal, also
        /// hash alike.
        /// </summary>
        public override int GetHashCode()
            => StringComparer.OrdinalIgnoreCase.GetHashCode(Value);
    }
}
