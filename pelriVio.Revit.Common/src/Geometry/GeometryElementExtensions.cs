using Autodesk.Revit.DB;

namespace pelriVio.Revit.Common.Geometry;

public static class GeometryElementExtensions
{
    /// <summary>
    /// The solids of the geometry, those of nested geometry and of placed instances included.
    /// </summary>
    public static IEnumerable<Solid> EnumerateSolids(this GeometryElement geometryElement)
    {
        foreach (var geometryObject in geometryElement)
        {
            var nested = geometryObject switch
            {
                Solid solid => new[] { solid },
                GeometryInstance instance => instance.GetInstanceGeometry().EnumerateSolids(),
                GeometryElement element => element.EnumerateSolids(),
                _ => Enumerable.Empty<Solid>(),
            };
            foreach (var solid in nested)
                yield return solid;
        }
    }
}
