/*
 * Exposes the rectangle test from BuildingAnalyse.SpatialElementUtilities as an extension method
 * in this namespace.
 */
using Autodesk.Revit.DB;

namespace pelriVio.Revit.CadWrapper
{
    public static class SpatialElementUtilities
    {
        public static bool IsRectangular(this SpatialElement spatialElement, out double length, out double width) => BuildingAnalyse.SpatialElementUtilities.IsRectangular(spatialElement, out length, out width);
    }
}
