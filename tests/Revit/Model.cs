/*
 * Builds test geometry: axis-aligned box solids and geometry elements that wrap loose objects for
 * imports.
 */
using Autodesk.Revit.DB;

namespace pelriVio.Tests.Revit;

/// <summary>
/// Small models on the Revit stand-in.
/// </summary>
internal static class Model
{
    public static Solid Box(XYZ min, XYZ max)
    {
        // The rectangle lies at min.Z, traced counter-clockwise when seen from +Z.
        var loop = CurveLoop.Create(new List<Curve>
        {
            Line.CreateBound(new XYZ(min.X, min.Y, min.Z), new XYZ(max.X, min.Y, min.Z)),
            Line.CreateBound(new XYZ(max.X, min.Y, min.Z), new XYZ(max.X, max.Y, min.Z)),
            Line.CreateBound(new XYZ(max.X, max.Y, min.Z), new XYZ(min.X, max.Y, min.Z)),
            Line.CreateBound(new XYZ(min.X, max.Y, min.Z), new XYZ(min.X, min.Y, min.Z)),
        });
        // The box is extruded upward by its height, so its volume is dx × dy × dz.
        return GeometryCreationUtilities.CreateExtrusionGeometry(new[] { loop }, XYZ.BasisZ, max.Z - min.Z);
    }

    public static GeometryElement Geometry(params GeometryObject[] objects) => new(objects);
}
