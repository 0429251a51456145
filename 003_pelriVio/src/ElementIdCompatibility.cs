/*
 * Adds an extension that returns an ElementId's Value as a long.
 */
using Autodesk.Revit.DB;

namespace pelriVio;

public static class ElementIdCompatibility
{
    public static long GetLongValue(this ElementId id)
    {
        return id.Value;
    }
}
