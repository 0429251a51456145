/*
 * Finds a name that none of the given elements bears by trying the desired name with increasing
 * numeric suffixes against a case-insensitive set of the existing names. The Try method does the
 * search; the other wraps it and throws instead of returning false.
 */
using Autodesk.Revit.DB;

namespace pelriVio.Revit.Common;

public static class ElementNaming
{
    /// <summary>
    /// The first of "name", "name 2", "name 3"... (with addSuffixOnFirst "name 1", "name 2"...) that
    /// no element bears (ignoring case); throws when all maxTrials candidates are taken.
    /// </summary>
    public static string FindUniqueElementName(IEnumerable<Element> elements, string desiredName, bool addSuffixOnFirst = true, int maxTrials = 100)
    {
        if (TryFindUniqueElementName(elements, desiredName, out var uniqueName, addSuffixOnFirst, maxTrials))
            return uniqueName;

        throw new ArgumentException($"No unique name for '{desiredName}' within {maxTrials} trials.", nameof(desiredName));
    }

    public static bool TryFindUniqueElementName(IEnumerable<Element> elements, string desiredName, out string uniqueName, bool addSuffixOnFirst = true, int maxTrials = 100)
    {
        var taken = new HashSet<string>(elements.Select(e => e.Name), StringComparer.OrdinalIgnoreCase);
        for (var trial = 1; trial <= maxTrials; trial++)
        {
            // Example: "Level" with addSuffixOnFirst false and taken names "level" and "Level 2"
            // tries "Level" (taken, case ignored), then "Level 2", and returns "Level 3"; with
            // maxTrials below 1 nothing is tried and false is returned.
            var candidate = trial == 1 && !addSuffixOnFirst ? desiredName : $"{desiredName} {trial}";
            if (!taken.Contains(candidate))
            {
                uniqueName = candidate;
                return true;
            }
        }

        uniqueName = null;
        return false;
    }
}
