using System.Runtime.InteropServices;

using Autodesk.Revit.DB;

using pelriVio.Core.Common.Guards;
using pelriVio.Revit.Common.Guards;

// ReSharper disable once CheckNamespace
namespace pelriVio.Revit.Common.Families;

[ComVisible(true)]
public static class FamilyElementExtensions
{
    /// <summary>
    /// Returns a value indicating whether the given
    /// element is visible in the given detail level.
    /// </summary>
    /// <param name="viewDetailLevel">
    /// View detail level to check. This value will be ignored if the element
    /// does not have the <see cref="BuiltInParameter.ELEMENT_COARSE_SCALE_VISIBILITY"/>
    /// parameter set.
    /// </param>
    public static bool IsVisible(this Element element, ViewDetailLevel viewDetailLevel)
    {
        Guard.Against.NullOrInvalid(element);
        // The coarse-scale visibility parameter is only read in family documents, so other
        // documents are refused up front.
        Guard.Against.Expression(
            element,
            nameof(element),
            x => !x.Document.IsFamilyDocument,
            "element not in a family document"
        );
        // Undefined is rejected because it has no bit in the visibility mask.
        Guard.Against.Expression(
            viewDetailLevel,
            nameof(viewDetailLevel),
            x => x == ViewDetailLevel.Undefined,
            $"view detail level {ViewDetailLevel.Undefined} is not supported"
        );
        // The parameter is a bit mask: the level's integer value plus 12 picks the bit, so a level
        // numbered 1 tests bit 13. An element without the parameter is reported as not visible.
        return element.get_Parameter(BuiltInParameter.ELEMENT_COARSE_SCALE_VISIBILITY)
            ?.AsInteger() is { } coarseScaleVisibility
               && (coarseScaleVisibility & (1 << (int)viewDetailLevel + 12)) != 0;
    }
}
