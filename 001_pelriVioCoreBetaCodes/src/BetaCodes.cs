/*
 * Wraps a string as a code whose equality, operators and hash all compare case-insensitively, so
 * codes behave consistently as set or dictionary keys. Two interfaces consume such codes: a
 * checker with two yes/no tests and a service holding a collection with a change event.
 */
using pelriVio.Core.Common.Guards;

namespace pelriVio.Core.BetaCodes;

public sealed class BetaCode : IEquatable<BetaCode>
{
    public BetaCode(string value)
    {
        Guard.Against.NullOrEmpty(value);

        Value = value;
    }

    public string Value { get; }

    /// <summary>
    /// Static object.Equals makes two nulls equal and one null unequal, else uses the typed Equals.
    /// </summary>
    public static bool operator ==(BetaCode? left, BetaCode? right)
        => Equals(left, right);

    public static bool operator !=(BetaCode? left, BetaCode? right)
        => !Equals(left, right);

    public override string ToString()
        => Value;

    public bool Equals(BetaCode? other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Ordinal ignore-case, so "abc" equals "ABC"; GetHashCode uses the matching comparer.
        return string.Equals(Value, other.Value, StringComparison.OrdinalIgnoreCase);
    }

    public override bool Equals(object? obj)
        => ReferenceEquals(this, obj) || (obj as BetaCode) is { } @object && Equals(@object);

    public override int GetHashCode()
        => StringComparer.OrdinalIgnoreCase.GetHashCode(Value);
}

public interface IBetaCodeChecker
{
    bool Check(BetaCode betaCode);
    bool CheckRft(BetaCode betaCode);
}

public interface IBetaCodeService
{
    event EventHandler<EventArgs> BetaCodesChanged;

    void SetBetaCodes(IReadOnlyCollection<BetaCode> betaCodes);
    IReadOnlyCollection<BetaCode> GetBetaCodes();
}
