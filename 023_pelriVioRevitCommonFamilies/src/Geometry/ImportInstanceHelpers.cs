/*
 * Turns each solid in an import instance's geometry into a free-form element in that instance's
 * own document, yielding one element per solid.
 */
using System.Runtime.InteropServices;

using Autodesk.Revit.DB;

using pelriVio.Core.Common.Guards;
using pelriVio.Revit.Common.Geometry;

// ReSharper disable once CheckNamespace
namespace pelriVio.Revit.Common.Families.Geometry;

[ComVisible(true)]
public static class ImportInstanceHelpers
{
    public static IEnumerable<FreeFormElement> Explode(ImportInstance importInstance)
    {
        Guard.Against.Null(importInstance);
        var options = new Options {
            IncludeNonVisibleObjects = false,
            ComputeReferences        = false
        };
        var geometryElement = importInstance.get_Geometry(options);
        // The Select is deferred, so elements are created only as the result is iterated, which
        // must happen inside an open transaction.
        return geometryElement
            .EnumerateSolids()
            .Select(s => FreeFormElement.Create(importInstance.Document, s));
    }
}
