/*
 * Tests how CalculationUtils measures host elements for voids. It covers the depth of walls,
 * floors, roofs, landings and ceilings and of box-shaped family instances and direct shapes, faces
 * sorted by area or pierced by a curve, and the nearest or upper face to a point. Hosts are added
 * to one static Document, and Host builds the 10 by 1 by 3 box whose face areas the assertions
 * use.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using pelriVio.Revit.VoidPlanning.Shared;
using pelriVio.Tests.Revit;
using Xunit;

namespace pelriVio.Tests.Framework;

public class VoidPlanningTests
{
    private static readonly Document Document = new();

    /// <summary>
    /// A box 10 long (X), 1 deep (Y) and 3 high (Z): its faces have the areas 30, 30, 10, 10, 3, 3.
    /// </summary>
    private static T Host<T>() where T : Element, new()
        => Document.AddElement(new T { Geometry = Model.Geometry(Model.Box(XYZ.Zero, new XYZ(10, 1, 3))) });

    /// <summary>
    /// Asserts that a depth was found before returning it, so a test fails at once if
    /// GetDepthOfHostObject answers false.
    /// </summary>
    private static double Depth(Element host, Location location = null)
    {
        Assert.True(CalculationUtils.GetDepthOfHostObject(host, location, null, out var depth));
        return depth;
    }

    [Fact]
    public void DepthOfWallsFloorsRoofsCeilingsAndLandings()
    {
        var straight = new Wall { Width = 0.5, Location = new LocationCurve(Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0))) };
        var arc = new Wall { Width = 0.5, Location = new LocationCurve(Arc.Create(XYZ.Zero, 5, 0, Math.PI, XYZ.BasisX, XYZ.BasisY)) };
        var floor = new Floor();
        floor.Parameters[BuiltInParameter.FLOOR_ATTRIBUTE_THICKNESS_PARAM] = new Parameter(0.75);
        var roof = new RoofBase();
        roof.Parameters[BuiltInParameter.ROOF_ATTR_THICKNESS_PARAM] = new Parameter(1.25);
        var landing = new StairsLanding();
        landing.Parameters[BuiltInParameter.STAIRS_LANDING_THICKNESS] = new Parameter(0.5);
        var ceilingType = Document.AddElement(new CeilingType { CompoundStructure = new CompoundStructure(new[] { 0.1, 0.15 }) });
        var ceiling = Document.AddElement(new Ceiling { TypeId = ceilingType.Id });
        var bareCeiling = Document.AddElement(new Ceiling { TypeId = Document.AddElement(new CeilingType()).Id });

        Assert.Equal(0.5, Depth(straight));
        // The arc wall's depth is expected to be its width plus 30/304.8, that is 30 mm in feet,
        // while the straight wall's depth is just its width.
        Assert.Equal(0.5 + 30 / 304.8, Depth(arc), 9);
        Assert.Equal(0.75, Depth(floor));
        Assert.Equal(1.25, Depth(roof));
        Assert.Equal(0.5, Depth(landing));
        // A ceiling's depth is the sum of its type's compound layers, 0.1 plus 0.15. A type
        // without a structure, or a Material, which is no host, gives false.
        Assert.Equal(0.25, Depth(ceiling), 9);
        Assert.False(CalculationUtils.GetDepthOfHostObject(bareCeiling, null, null, out _));
        Assert.False(CalculationUtils.GetDepthOfHostObject(Document.AddElement(new Material()), null, null, out _));
    }

    [Fact]
    public void DepthOfFamilyInstancesAndDirectShapesGoesBetweenTheirLargestFaces()
    {
        // Without a location the depth is the distance between the two largest faces, which is 1
        // for this box. A curve crossing along Y at x=5 meets the two faces of area 30 and also
        // gives 1.
        Assert.Equal(1, Depth(Host<FamilyInstance>()), 9);
        Assert.Equal(1, Depth(Host<DirectShape>()), 9);
        var crossing = new LocationCurve(Line.CreateBound(new XYZ(5, -2, 1.5), new XYZ(5, 3, 1.5)));
        Assert.Equal(1, Depth(Host<DirectShape>(), crossing), 9);
    }

    [Fact]
    public void FacesAreSortedByAreaOrAreTheTwoACurvePierces()
    {
        var host = Host<FamilyInstance>();
        // The box faces are 10×3 twice, 10×1 twice and 1×3 twice, returned largest first.
        Assert.Equal(new[] { 30.0, 30, 10, 10, 3, 3 }, CalculationUtils.CollectFacesSortedByArea(host).Select(f => Math.Round(f.Area, 9)));

        var pipe = new LocationCurve(Line.CreateBound(new XYZ(5, -2, 1.5), new XYZ(5, 3, 1.5)));
        var pierced = CalculationUtils.CollectFacesSortedByArea(host, pipe);
        // For a curve along Y, only the two faces it pierces are returned: the one with normal -Y
        // first, then +Y, the order in which the curve from y=-2 meets them.
        Assert.Equal(new[] { -1.0, 1.0 }, pierced.Cast<PlanarFace>().Select(f => f.FaceNormal.Y));

        var link = Document.AddElement(new RevitLinkInstance { Transform = Transform.CreateTranslation(new XYZ(100, 0, 0)) });
        var linkedPipe = new LocationCurve(Line.CreateBound(new XYZ(105, -2, 1.5), new XYZ(105, 3, 1.5)));
        // A curve at x=105 still pierces two faces when the link, translated by 100 along X, is
        // passed.
        Assert.Equal(2, CalculationUtils.CollectFacesSortedByArea(host, linkedPipe, link).Count);

        var meshed = Document.AddElement(new FamilyInstance { Geometry = Model.Geometry(new Mesh(), Model.Box(XYZ.Zero, new XYZ(1, 1, 1))) });
        // Geometry that holds a mesh beside the solid gives null, and so does a null element.
        Assert.Null(CalculationUtils.CollectFacesSortedByArea(meshed));
        Assert.Null(CalculationUtils.CollectFacesSortedByArea(null));
    }

    [Fact]
    public void NearestFaceSkipsTopsForWallsAndSidesForFloors()
    {
        var host = Host<Wall>();
        var point = new XYZ(5, 0.5, 2.9);

        // Worked case for the point (5, 0.5, 2.9): the top face is 0.1 away and the Y-facing sides
        // 0.5. As a wall, a side at 0.5 is returned, so tops are skipped. As a floor, the top at
        // z=3 is returned.
        var wallFace = (PlanarFace)CalculationUtils.FindNearestFaceToPoint(host, point, out var onWall, out var wallNormal, VoidHostType.Wall);
        Assert.Equal(1, Math.Abs(wallNormal.Y));
        Assert.Equal(0.5, point.DistanceTo(onWall), 9);
        // The normal handed out is the face's own FaceNormal object.
        Assert.Same(wallFace.FaceNormal, wallNormal);

        CalculationUtils.FindNearestFaceToPoint(host, point, out var onFloor, out var floorNormal, VoidHostType.Floor);
        Assert.True(floorNormal.IsAlmostEqualTo(XYZ.BasisZ));
        Assert.True(onFloor.IsAlmostEqualTo(new XYZ(5, 0.5, 3)));
    }

    [Fact]
    public void UpperFloorFaceIsTheHighestHorizontalOne()
    {
        // From z=1 inside the box, the upper floor face is the top at z=3, with area 10×1.
        var face = CalculationUtils.FindUpperFloorFaceToPoint(Host<Floor>(), new XYZ(5, 0.5, 1), out var point, out var normal);
        Assert.True(point.IsAlmostEqualTo(new XYZ(5, 0.5, 3)));
        Assert.True(normal.IsAlmostEqualTo(XYZ.BasisZ));
        Assert.Equal(10, face.Area, 9);
    }
}
