using System.Runtime.InteropServices;

using Autodesk.Revit.DB;

using pelriVio.Core.Common.Guards;
using pelriVio.Revit.Common.Guards;

namespace pelriVio.Revit.Common.Families;

[ComVisible(true)]
public static class FamilyNaming
{
    /// <summary>
    /// Finds a unique name for a family
    /// </summary>
    /// <param name="document">Revit document context</param>
    /// <param name="desiredName">Desired name</param>
    /// <param name="addSuffixOnFirst">True if the numbered suffix should be added for the first trial (name + suffix).</param>
    /// <param name="maxTrials">Maximum number of trials to find a unique name.</param>
    /// <returns>Unique element name or throws <see cref="ArgumentException"/> if no name could be found within <paramref name="maxTrials"/> trials.</returns>
    public static string FindUniqueFamilyName(
        Document document,
        string desiredName,
        bool   addSuffixOnFirst = true,
        int    maxTrials        = 100
    )
    {
        Guard.Against.NullOrInvalid(document);
        Guard.Against.NullOrEmpty(desiredName);
        // Only Family elements are compared, so the chosen name can still match a type or other
        // element name.
        var existingFamilies = new FilteredElementCollector(document)
            .WhereElementIsNotElementType()
            .OfClass(typeof(Family));
        // Throws when all maxTrials candidates are taken; use TryFindUniqueFamilyName to get false
        // instead.
        return ElementNaming.FindUniqueElementName(
            existingFamilies,
            desiredName,
            addSuffixOnFirst,
            maxTrials
        );
    }

    /// <summary>
    /// Finds a unique name for a family
    /// </summary>
    /// <param name="document">Revit document context</param>
    /// <param name="desiredName">Desired name</param>
    /// <param name="uniqueName">Found uniqueName</param>
    /// <param name="addSuffixOnFirst">True if the numbered suffix should be added for the first trial (name + suffix).</param>
    /// <param name="maxTrials">Maximum number of trials to find a unique name.</param>
    /// <returns><c>true</c> if a unique name could be found within <paramref name="maxTrials"/> trials.</returns>
    public static bool TryFindUniqueFamilyName(
        Document  document,
        string    desiredName,
        out string uniqueName,
        bool      addSuffixOnFirst = true,
        int       maxTrials        = 100
    )
    {
        Guard.Against.NullOrInvalid(document);
        Guard.Against.NullOrEmpty(desiredName);
        // Uses the same family collector as FindUniqueFamilyName so both methods agree on what
        // counts as taken.
        var existingFamilies = new FilteredElementCollector(document)
            .WhereElementIsNotElementType()
            .OfClass(typeof(Family));
        return ElementNaming.TryFindUniqueElementName(
            existingFamilies,
            desiredName,
            out uniqueName,
            addSuffixOnFirst,
            maxTrials
        );
    }
}
