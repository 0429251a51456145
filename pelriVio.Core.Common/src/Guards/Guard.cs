/*
 * Supplies argument checks as extension methods on a single shared IGuardClause instance. Each
 * check throws when it fails and otherwise returns the input unchanged, so it can sit inline in an
 * assignment.
 */
using System.Runtime.CompilerServices;

namespace pelriVio.Core.Common.Guards;

/// <summary>
/// Marker the guard extension methods hang on: <c>Guard.Against.Null(value)</c>.
/// </summary>
public interface IGuardClause
{
}

public sealed class Guard : IGuardClause
{
    private Guard()
    {
    }

    public static IGuardClause Against { get; } = new Guard();
}

public static class GuardClauseExtensions
{
    /// <summary>
    /// The compiler fills paramName with the argument's source text, so Guard.Against.Null(options)
    /// reports "options".
    /// </summary>
    public static T Null<T>(this IGuardClause guardClause, T input, [CallerArgumentExpression(nameof(input))] string? paramName = null)
    {
        if (input is null)
            throw new ArgumentNullException(paramName);

        return input;
    }

    public static string NullOrEmpty(this IGuardClause guardClause, string input, [CallerArgumentExpression(nameof(input))] string? paramName = null)
    {
        // Null input fails here with ArgumentNullException. Whitespace such as " " passes, because
        // only a length of 0 is rejected.
        Null(guardClause, input, paramName);
        if (input.Length == 0)
            throw new ArgumentException($"Required input {paramName} was empty.", paramName);

        return input;
    }

    /// <summary>
    /// Throws when <paramref name="failWhen"/> holds for the input.
    /// </summary>
    public static T Expression<T>(this IGuardClause guardClause, T input, string paramName, Func<T, bool> failWhen, string message)
    {
        if (failWhen(input))
            throw new ArgumentException(message, paramName);

        return input;
    }
}
