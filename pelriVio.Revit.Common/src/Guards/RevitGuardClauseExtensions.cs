/*
 * Extends the guard clause with checks for Revit objects: after guardClause.Null the input's
 * IsValidObject must hold, and the input is returned so the check can sit inline in an assignment.
 * CallerArgumentExpression fills paramName with the caller's argument text for the exception.
 */
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using pelriVio.Core.Common.Guards;

namespace pelriVio.Revit.Common.Guards;

public static class RevitGuardClauseExtensions
{
    /// <summary>
    /// Throws when the element is null or no longer valid (deleted, or its document closed).
    /// </summary>
    public static T NullOrInvalid<T>(this IGuardClause guardClause, T input, [CallerArgumentExpression(nameof(input))] string? paramName = null)
        where T : Element
    {
        guardClause.Null(input, paramName);
        if (!input.IsValidObject)
            throw new ArgumentException($"Required input {paramName} is no valid Revit object.", paramName);

        return input;
    }

    public static Document NullOrInvalid(this IGuardClause guardClause, Document input, [CallerArgumentExpression(nameof(input))] string? paramName = null)
    {
        guardClause.Null(input, paramName);
        if (!input.IsValidObject)
            throw new ArgumentException($"Required input {paramName} is no valid Revit document.", paramName);

        return input;
    }
}
