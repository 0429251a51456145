using Autodesk.Revit.DB;

namespace pelriVio.Revit.Common;

public static class SimplePelrivioAlgebra
{
    /// <summary>
    /// Where the line through the point along the direction meets the plane; null when it runs parallel to it.
    /// </summary>
    public static XYZ? GetIntersectionLineWithPlane(XYZ point, XYZ direction, XYZ planeOrigin, XYZ planeNormal)
    {
        var along = direction.DotProduct(planeNormal);
        if (Math.Abs(along) < 1e-12)
            return null;
        return point + direction * ((planeOrigin - point).DotProduct(planeNormal) / along);
    }
}
