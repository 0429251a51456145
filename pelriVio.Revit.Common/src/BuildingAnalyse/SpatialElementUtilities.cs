using Autodesk.Revit.DB;

namespace BuildingAnalyse;

public static class SpatialElementUtilities
{
    private const double AngleTolerance = 1e-6;

    /// <summary>
    /// True when the room's boundary is one loop of four straight segments at right angles; length
    /// is then the longer side and width the shorter.
    /// </summary>
    public static bool IsRectangular(SpatialElement spatialElement, out double length, out double width)
    {
        length = 0;
        width = 0;
        var loops = spatialElement.GetBoundarySegments(new SpatialElementBoundaryOptions());
        if (loops.Count != 1 || loops[0].Count != 4)
            return false;

        var lines = loops[0].Select(s => s.GetCurve()).ToList();
        if (lines.Any(c => c is not Line))
            return false;

        for (var i = 0; i < 4; i++)
        {
            var direction = ((Line)lines[i]).Direction;
            if (Math.Abs(direction.DotProduct(((Line)lines[(i + 1) % 4]).Direction)) > AngleTolerance)
                return false;
        }

        length = Math.Max(lines[0].Length, lines[1].Length);
        width = Math.Min(lines[0].Length, lines[1].Length);
        return true;
    }
}
