/*
 * Checks that octree resolution follows its depth and that an empty RTree reports no hits, whether
 * queried with a box or with a point.
 */
using pelriVio.Core.Common.Geometry;
using Xunit;

namespace pelriVio.Tests.Native;

public class GeometryTests
{
    private static BoundingBox3D Box() => new(new Point3D(0, 0, 0), new Point3D(10, 10, 10));

    [Fact]
    public void OctreeResolutionFollowsItsDepth()
    {
        // Depth 3 gives 8 and depth 0 gives 1, i.e. two to the power of the depth. Dispose also
        // runs twice here.
        using var octree = new Octree(3, Box());
        Assert.Equal(8, octree.Resolution);
        octree.Dispose();
        using var flat = new Octree(0, Box());
        Assert.Equal(1, flat.Resolution);
    }

    [Fact]
    public void EmptyRTreeMeetsNothing()
    {
        using var tree = new RTree();
        Assert.Empty(tree.Intersect(Box()));
        Assert.Empty(tree.Intersect(new Point3D(1, 2, 3)));
    }
}
