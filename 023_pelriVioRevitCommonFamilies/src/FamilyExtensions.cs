using System.Runtime.InteropServices;

using Autodesk.Revit.DB;

using pelriVio.Core.Common.Guards;
using pelriVio.Revit.Common.Guards;

// ReSharper disable once CheckNamespace
namespace pelriVio.Revit.Common.Families;

[ComVisible(true)]
public static class FamilyExtensions
{
    /// <summary>
    /// Gets all family symbol instances from the given <see cref="Family"/> instance.
    /// </summary>
    public static IEnumerable<FamilySymbol> GetFamilySymbols(this Family family)
    {
        Guard.Against.NullOrInvalid(family);
        // Ids that do not resolve to a FamilySymbol are dropped by OfType, so the result can be
        // shorter than the id list.
        return family.GetFamilySymbolIds()
            .Select(family.Document.GetElement)
            .OfType<FamilySymbol>();
    }
}
