// Stand-in for the Revit API (Autodesk.Revit.DB): geometry. Vectors, transforms, planes and lines
// are computed; faces are planar polygons and solids are closed polyhedra of such faces (box-shaped
// and other prisms), so areas, normals, projections, intersections, clipping and volumes are real.
using System.Collections;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Models the Revit geometry types with real vector arithmetic: faces are planar polygons,
    /// solids are closed sets of such faces, and area, volume, centroid, projection, line
    /// intersection, transformation, extrusion and half-space cutting are all computed from polygon
    /// vertices. Only lines are intersected here, and clipping follows face planes, which fits
    /// convex solids; Revit handles arbitrary curves and solids.
    /// </summary>
    public class XYZ
    {
        public XYZ() : this(0, 0, 0)
        {
        }

        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static XYZ Zero { get; } = new(0, 0, 0);
        public static XYZ BasisX { get; } = new(1, 0, 0);
        public static XYZ BasisY { get; } = new(0, 1, 0);
        public static XYZ BasisZ { get; } = new(0, 0, 1);

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public XYZ Add(XYZ source) => new(X + source.X, Y + source.Y, Z + source.Z);
        public XYZ Subtract(XYZ source) => new(X - source.X, Y - source.Y, Z - source.Z);
        public XYZ Multiply(double value) => new(X * value, Y * value, Z * value);
        public XYZ Divide(double value) => new(X / value, Y / value, Z / value);
        public XYZ Negate() => new(-X, -Y, -Z);
        public double DotProduct(XYZ source) => X * source.X + Y * source.Y + Z * source.Z;
        public XYZ CrossProduct(XYZ source) => new(Y * source.Z - Z * source.Y, Z * source.X - X * source.Z, X * source.Y - Y * source.X);
        public double GetLength() => Math.Sqrt(DotProduct(this));
        public XYZ Normalize() => GetLength() is var length && length > 0 ? Divide(length) : this;
        public double DistanceTo(XYZ source) => Subtract(source).GetLength();
        public double AngleTo(XYZ source)
        {
            var cos = DotProduct(source) / (GetLength() * source.GetLength());
            return Math.Acos(Math.Clamp(cos, -1, 1));
        }

        public bool IsAlmostEqualTo(XYZ source) => IsAlmostEqualTo(source, 1e-9);
        public bool IsAlmostEqualTo(XYZ source, double tolerance) => DistanceTo(source) <= tolerance;

        public static XYZ operator +(XYZ left, XYZ right) => left.Add(right);
        public static XYZ operator -(XYZ left, XYZ right) => left.Subtract(right);
        public static XYZ operator *(XYZ left, double value) => left.Multiply(value);
        public static XYZ operator -(XYZ source) => source.Negate();

        public override string ToString() => FormattableString.Invariant($"({X}, {Y}, {Z})");
    }

    public class UV
    {
        public UV(double u, double v)
        {
            U = u;
            V = v;
        }

        public double U { get; }
        public double V { get; }
    }

    public class Transform
    {
        public Transform(Transform source)
        {
            Origin = source.Origin;
            BasisX = source.BasisX;
            BasisY = source.BasisY;
            BasisZ = source.BasisZ;
        }

        private Transform()
        {
        }

        public static Transform Identity => new() { Origin = XYZ.Zero, BasisX = XYZ.BasisX, BasisY = XYZ.BasisY, BasisZ = XYZ.BasisZ };
        public static Transform CreateTranslation(XYZ vector) => new() { Origin = vector, BasisX = XYZ.BasisX, BasisY = XYZ.BasisY, BasisZ = XYZ.BasisZ };

        public XYZ Origin { get; set; }
        public XYZ BasisX { get; set; }
        public XYZ BasisY { get; set; }
        public XYZ BasisZ { get; set; }

        public XYZ OfVector(XYZ vector) => BasisX * vector.X + BasisY * vector.Y + BasisZ * vector.Z;
        public XYZ OfPoint(XYZ point) => Origin + OfVector(point);

        /// <summary>
        /// The inverse of the affine map, by the inverse of its 3x3 basis matrix.
        /// </summary>
        public Transform Inverse
        {
            get
            {
                var det = BasisX.DotProduct(BasisY.CrossProduct(BasisZ));
                var rowX = BasisY.CrossProduct(BasisZ).Divide(det);
                var rowY = BasisZ.CrossProduct(BasisX).Divide(det);
                var rowZ = BasisX.CrossProduct(BasisY).Divide(det);
                var inverse = new Transform
                {
                    BasisX = new XYZ(rowX.X, rowY.X, rowZ.X),
                    BasisY = new XYZ(rowX.Y, rowY.Y, rowZ.Y),
                    BasisZ = new XYZ(rowX.Z, rowY.Z, rowZ.Z),
                };
                inverse.Origin = inverse.OfVector(Origin).Negate();
                return inverse;
            }
        }
    }

    public class BoundingBoxXYZ
    {
        public Transform Transform { get; set; } = Transform.Identity;
        public XYZ Min { get; set; }
        public XYZ Max { get; set; }
    }

    public class Plane
    {
        private Plane(XYZ normal, XYZ origin)
        {
            Normal = normal.Normalize();
            Origin = origin;
            XVec = (Math.Abs(Normal.Z) < 0.9 ? XYZ.BasisZ : XYZ.BasisX).CrossProduct(Normal).Normalize();
            YVec = Normal.CrossProduct(XVec);
        }

        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin) => new(normal, origin);

        public XYZ Normal { get; }
        public XYZ Origin { get; }
        public XYZ XVec { get; }
        public XYZ YVec { get; }

        internal double SignedDistance(XYZ point) => Normal.DotProduct(point - Origin);
    }

    public class Options
    {
        public bool ComputeReferences { get; set; }
        public bool IncludeNonVisibleObjects { get; set; }
    }

    public abstract class GeometryObject
    {
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        private readonly List<GeometryObject> objects_;

        /// <summary>stand-in: the geometry of an element.</summary>
        public GeometryElement(IEnumerable<GeometryObject> objects) => objects_ = objects.ToList();

        public IEnumerator<GeometryObject> GetEnumerator() => objects_.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class GeometryInstance : GeometryObject
    {
        private readonly GeometryElement symbolGeometry_;

        /// <summary>stand-in: symbol geometry placed by a transform.</summary>
        public GeometryInstance(GeometryElement symbolGeometry, Transform transform)
        {
            symbolGeometry_ = symbolGeometry;
            Transform = transform;
        }

        public Transform Transform { get; }

        /// <summary>
        /// Only Solid objects are moved by the instance transform, so curves, meshes and other
        /// objects come back in symbol coordinates, whereas Revit's GetInstanceGeometry returns all
        /// of the geometry transformed.
        /// </summary>
        public GeometryElement GetInstanceGeometry()
            => new(symbolGeometry_.Select(o => o is Solid solid ? SolidUtils.CreateTransformed(solid, Transform) : o));
    }

    /// <summary>
    /// Has no vertices or triangles here, unlike Revit's Mesh.
    /// </summary>
    public class Mesh : GeometryObject
    {
    }

    public abstract class Curve : GeometryObject
    {
        public abstract double Length { get; }
        public abstract XYZ GetEndPoint(int index);
        public abstract IntersectionResult Project(XYZ point);
        public abstract Curve CreateTransformed(Transform transform);
    }

    public class Line : Curve
    {
        private Line(XYZ origin, XYZ direction, double length, bool isBound)
        {
            Origin = origin;
            Direction = direction;
            LengthValue = length;
            IsBound = isBound;
        }

        /// <summary>
        /// A bound line: its origin is the start, its parameter the distance from the start.
        /// </summary>
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            var length = endpoint1.DistanceTo(endpoint2);
            // Only nearly coincident points are refused here, whereas Revit refuses any line
            // shorter than the application's short-curve tolerance, so much shorter lines are
            // accepted by this stub.
            if (length < 1e-9)
                throw new ArgumentException("The points are too close to each other.");
            return new Line(endpoint1, (endpoint2 - endpoint1).Normalize(), length, true);
        }

        public static Line CreateUnbound(XYZ origin, XYZ direction) => new(origin, direction.Normalize(), double.PositiveInfinity, false);

        private double LengthValue { get; }
        public XYZ Origin { get; }
        public XYZ Direction { get; }
        public bool IsBound { get; }
        public override double Length => LengthValue;

        public override XYZ GetEndPoint(int index)
        {
            if (!IsBound)
                throw new InvalidOperationException("An unbound line has no end points.");
            return index == 0 ? Origin : Origin + Direction * LengthValue;
        }

        internal XYZ Evaluate(double parameter) => Origin + Direction * parameter;

        public override IntersectionResult Project(XYZ point)
        {
            var parameter = Direction.DotProduct(point - Origin);
            if (IsBound)
                parameter = Math.Clamp(parameter, 0, LengthValue);
            var projected = Evaluate(parameter);
            return new IntersectionResult(projected, null, parameter);
        }

        public override Curve CreateTransformed(Transform transform)
            => new Line(transform.OfPoint(Origin), transform.OfVector(Direction).Normalize(), LengthValue, IsBound);
    }

    public class Arc : Curve
    {
        private Arc(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
        {
            Center = center;
            Radius = radius;
            StartAngle = startAngle;
            EndAngle = endAngle;
            XDirection = xAxis.Normalize();
            YDirection = yAxis.Normalize();
        }

        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis)
            => new(center, radius, startAngle, endAngle, xAxis, yAxis);

        public XYZ Center { get; }
        public double Radius { get; }
        public XYZ XDirection { get; }
        public XYZ YDirection { get; }
        private double StartAngle { get; }
        private double EndAngle { get; }
        public override double Length => Radius * (EndAngle - StartAngle);

        private XYZ At(double angle) => Center + XDirection * (Radius * Math.Cos(angle)) + YDirection * (Radius * Math.Sin(angle));

        public override XYZ GetEndPoint(int index) => At(index == 0 ? StartAngle : EndAngle);

        public override IntersectionResult Project(XYZ point)
        {
            var local = point - Center;
            var angle = Math.Atan2(local.DotProduct(YDirection), local.DotProduct(XDirection));
            if (angle < StartAngle)
                angle += 2 * Math.PI;
            angle = Math.Clamp(angle, StartAngle, EndAngle);
            var projected = At(angle);
            return new IntersectionResult(projected, null, angle);
        }

        public override Curve CreateTransformed(Transform transform)
            => new Arc(transform.OfPoint(Center), Radius, StartAngle, EndAngle, transform.OfVector(XDirection), transform.OfVector(YDirection));
    }

    public class CurveArray : IEnumerable<Curve>
    {
        private readonly List<Curve> curves_ = new();
        public void Append(Curve curve) => curves_.Add(curve);
        public IEnumerator<Curve> GetEnumerator() => curves_.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class CurveArrArray : IEnumerable<CurveArray>
    {
        private readonly List<CurveArray> arrays_ = new();
        public void Append(CurveArray curveArray) => arrays_.Add(curveArray);
        public IEnumerator<CurveArray> GetEnumerator() => arrays_.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> curves_ = new();
        public static CurveLoop Create(IList<Curve> curves)
        {
            var loop = new CurveLoop();
            foreach (var curve in curves)
                loop.Append(curve);
            return loop;
        }

        public void Append(Curve curve) => curves_.Add(curve);
        public IEnumerator<Curve> GetEnumerator() => curves_.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class IntersectionResult
    {
        internal IntersectionResult(XYZ point, UV uvPoint, double parameter)
        {
            XYZPoint = point;
            UVPoint = uvPoint;
            Parameter = parameter;
        }

        public XYZ XYZPoint { get; }
        public UV UVPoint { get; }
        public double Parameter { get; }
    }

    public class IntersectionResultArray : IEnumerable
    {
        private readonly List<IntersectionResult> results_;
        internal IntersectionResultArray(List<IntersectionResult> results) => results_ = results;
        public IntersectionResult this[int index] => results_[index];
        public IEnumerator GetEnumerator() => results_.GetEnumerator();
    }

    /// <summary>
    /// Only two members exist here, whereas Revit's enum also has values such as Subset, Superset
    /// and Equal.
    /// </summary>
    public enum SetComparisonResult
    {
        Disjoint = 8,
        Overlap = 64,
    }

    public class FaceSecondDerivatives
    {
        internal FaceSecondDerivatives(XYZ uu) => UUDerivative = uu;

        public XYZ UUDerivative { get; }
    }

    public abstract class Face : GeometryObject
    {
        public abstract double Area { get; }
        public abstract SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results);
        public abstract IntersectionResult Project(XYZ point);
        public abstract XYZ ComputeNormal(UV point);
        public abstract FaceSecondDerivatives ComputeSecondDerivatives(UV point);
        public abstract IList<CurveLoop> GetEdgesAsCurveLoops();
    }

    /// <summary>
    /// A planar face bounded by one polygon, its vertices counter-clockwise around its normal.
    /// </summary>
    public class PlanarFace : Face
    {
        internal PlanarFace(IReadOnlyList<XYZ> vertices)
        {
            Vertices = vertices;
            var normal = XYZ.Zero;
            for (var i = 0; i < vertices.Count; i++)
                normal += vertices[i].CrossProduct(vertices[(i + 1) % vertices.Count]);
            AreaValue = normal.GetLength() / 2;
            FaceNormal = normal.Normalize();
            Origin = vertices[0];
            XVector = (vertices[1] - vertices[0]).Normalize();
            YVector = FaceNormal.CrossProduct(XVector);
        }

        internal IReadOnlyList<XYZ> Vertices { get; }
        private double AreaValue { get; }
        public XYZ Origin { get; }
        public XYZ FaceNormal { get; }
        private XYZ XVector { get; }
        private XYZ YVector { get; }
        public override double Area => AreaValue;

        private UV ToUV(XYZ point) => new((point - Origin).DotProduct(XVector), (point - Origin).DotProduct(YVector));

        /// <summary>
        /// Whether a point of the face's plane lies inside the polygon (or on its boundary).
        /// </summary>
        internal bool Contains(XYZ point, double tolerance = 1e-9)
        {
            for (var i = 0; i < Vertices.Count; i++)
            {
                var edge = Vertices[(i + 1) % Vertices.Count] - Vertices[i];
                if (edge.CrossProduct(point - Vertices[i]).DotProduct(FaceNormal) < -tolerance * edge.GetLength())
                    return false;
            }

            return true;
        }

        public override IntersectionResult Project(XYZ point)
        {
            var distance = (point - Origin).DotProduct(FaceNormal);
            var projected = point - FaceNormal * distance;
            return Contains(projected) ? new IntersectionResult(projected, ToUV(projected), 0) : null;
        }

        public override SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results)
        {
            var hits = new List<IntersectionResult>();
            // Only lines are tested, so any other curve gives Disjoint and null results here,
            // whereas Revit intersects faces with any curve.
            if (curve is Line line)
            {
                var along = line.Direction.DotProduct(FaceNormal);
                if (Math.Abs(along) > 1e-12)
                {
                    var parameter = (Origin - line.Origin).DotProduct(FaceNormal) / along;
                    var point = line.Evaluate(parameter);
                    var onLine = !line.IsBound || (parameter >= -1e-9 && parameter <= line.Length + 1e-9);
                    if (onLine && Contains(point))
                        hits.Add(new IntersectionResult(point, ToUV(point), parameter));
                }
            }

            results = hits.Count > 0 ? new IntersectionResultArray(hits) : null;
            return hits.Count > 0 ? SetComparisonResult.Overlap : SetComparisonResult.Disjoint;
        }

        public override XYZ ComputeNormal(UV point) => FaceNormal;

        public override FaceSecondDerivatives ComputeSecondDerivatives(UV point) => new(XYZ.Zero);

        public override IList<CurveLoop> GetEdgesAsCurveLoops()
            => new List<CurveLoop> { CurveLoop.Create(Vertices.Select((v, i) => (Curve)Line.CreateBound(v, Vertices[(i + 1) % Vertices.Count])).ToList()) };
    }

    public class FaceArray : IEnumerable
    {
        private readonly List<Face> faces_;
        internal FaceArray(List<Face> faces) => faces_ = faces;
        public IEnumerator GetEnumerator() => faces_.GetEnumerator();
    }

    public class Edge : GeometryObject
    {
        private readonly Curve curve_;
        internal Edge(Curve curve) => curve_ = curve;
        public Curve AsCurve() => curve_;
    }

    public class EdgeArray : IEnumerable
    {
        private readonly List<Edge> edges_;
        internal EdgeArray(List<Edge> edges) => edges_ = edges;
        public IEnumerator GetEnumerator() => edges_.GetEnumerator();
    }

    /// <summary>
    /// A closed polyhedron of planar faces whose normals point outwards.
    /// </summary>
    public class Solid : GeometryObject
    {
        private readonly List<PlanarFace> faces_;

        internal Solid(List<PlanarFace> faces) => faces_ = faces;

        internal IReadOnlyList<PlanarFace> PlanarFaces => faces_;

        public FaceArray Faces => new(faces_.Cast<Face>().ToList());

        public EdgeArray Edges
        {
            get
            {
                var edges = new List<Edge>();
                foreach (var face in faces_)
                {
                    for (var i = 0; i < face.Vertices.Count; i++)
                    {
                        var start = face.Vertices[i];
                        var end = face.Vertices[(i + 1) % face.Vertices.Count];
                        if (!edges.Any(e => e.AsCurve().GetEndPoint(0).IsAlmostEqualTo(end) && e.AsCurve().GetEndPoint(1).IsAlmostEqualTo(start)))
                            edges.Add(new Edge(Line.CreateBound(start, end)));
                    }
                }

                return new EdgeArray(edges);
            }
        }

        /// <summary>
        /// The sum of the signed volumes of the tetrahedra from the origin to each face's fan triangles.
        /// </summary>
        public double Volume => Tetrahedra().Sum(t => t.Volume);

        public XYZ ComputeCentroid()
        {
            var sum = XYZ.Zero;
            var volume = 0.0;
            foreach (var (tetraVolume, centroid) in Tetrahedra())
            {
                sum += centroid * tetraVolume;
                volume += tetraVolume;
            }

            return sum.Divide(volume);
        }

        private IEnumerable<(double Volume, XYZ Centroid)> Tetrahedra()
        {
            foreach (var face in faces_)
            {
                var a = face.Vertices[0];
                for (var i = 1; i + 1 < face.Vertices.Count; i++)
                {
                    var b = face.Vertices[i];
                    var c = face.Vertices[i + 1];
                    yield return (a.DotProduct(b.CrossProduct(c)) / 6, (a + b + c).Divide(4));
                }
            }
        }

        /// <summary>
        /// The part of a line inside the (convex) solid.
        /// </summary>
        public SolidCurveIntersection IntersectWithCurve(Curve curve, SolidCurveIntersectionOptions options)
        {
            // The options are ignored and only lines are clipped, so any other curve gives an
            // empty result; clipping against each face's plane fits only convex solids, whereas
            // Revit intersects any curve with any solid.
            var segments = new List<Curve>();
            if (curve is Line line)
            {
                var from = line.IsBound ? 0 : double.NegativeInfinity;
                var to = line.IsBound ? line.Length : double.PositiveInfinity;
                foreach (var face in faces_)
                {
                    var along = line.Direction.DotProduct(face.FaceNormal);
                    var offset = (face.Origin - line.Origin).DotProduct(face.FaceNormal);
                    if (Math.Abs(along) < 1e-12)
                    {
                        if (offset < 0)
                            to = from - 1;
                        continue;
                    }

                    var parameter = offset / along;
                    if (along > 0)
                        to = Math.Min(to, parameter);
                    else
                        from = Math.Max(from, parameter);
                }

                if (to - from > 1e-9)
                    segments.Add(Line.CreateBound(line.Evaluate(from), line.Evaluate(to)));
            }

            return new SolidCurveIntersection(segments);
        }
    }

    public class SolidCurveIntersectionOptions
    {
    }

    public class SolidCurveIntersection : IEnumerable<Curve>
    {
        private readonly List<Curve> segments_;
        internal SolidCurveIntersection(List<Curve> segments) => segments_ = segments;
        public IEnumerator<Curve> GetEnumerator() => segments_.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class SolidUtils
    {
        public static Solid CreateTransformed(Solid solid, Transform transform)
            => new(solid.PlanarFaces.Select(f => new PlanarFace(f.Vertices.Select(transform.OfPoint).ToList())).ToList());
    }

    public static class GeometryCreationUtilities
    {
        /// <summary>
        /// A prism: the (single, planar, convex or not) profile loop swept along the direction.
        /// </summary>
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist)
        {
            // Only the first loop is used and each curve contributes its start point, so inner
            // loops are dropped and arcs become straight chords, whereas Revit extrudes holes and
            // curved edges.
            var bottom = profileLoops[0].Select(c => c.GetEndPoint(0)).ToList();
            var offset = extrusionDir.Normalize() * extrusionDist;
            var profile = new PlanarFace(bottom);
            if (profile.FaceNormal.DotProduct(offset) > 0)
                bottom.Reverse();
            var top = bottom.Select(p => p + offset).Reverse().ToList();
            var faces = new List<PlanarFace> { new(bottom), new(top) };
            for (var i = 0; i < bottom.Count; i++)
            {
                var a = bottom[(i + 1) % bottom.Count];
                var b = bottom[i];
                faces.Add(new PlanarFace(new List<XYZ> { a, b, b + offset, a + offset }));
            }

            return new Solid(faces);
        }
    }

    public static class BooleanOperationsUtils
    {
        /// <summary>
        /// The part of a convex solid on the side of the plane its normal points to; null when nothing is left.
        /// </summary>
        public static Solid CutWithHalfSpace(Solid solid, Plane plane)
        {
            var faces = new List<PlanarFace>();
            var cutPoints = new List<XYZ>();
            foreach (var face in solid.PlanarFaces)
            {
                var kept = new List<XYZ>();
                for (var i = 0; i < face.Vertices.Count; i++)
                {
                    var current = face.Vertices[i];
                    var next = face.Vertices[(i + 1) % face.Vertices.Count];
                    var dc = plane.SignedDistance(current);
                    var dn = plane.SignedDistance(next);
                    if (dc >= 0)
                        kept.Add(current);
                    if ((dc >= 0) != (dn >= 0))
                    {
                        var crossing = current + (next - current) * (dc / (dc - dn));
                        if (kept.Count == 0 || !kept[^1].IsAlmostEqualTo(crossing))
                            kept.Add(crossing);
                        cutPoints.Add(crossing);
                    }
                }

                if (kept.Count >= 3)
                    faces.Add(new PlanarFace(kept));
            }

            if (faces.Count == 0)
                return null;

            // The cut points are joined into one cap polygon ordered by angle around their mean,
            // which matches the cut only when the solid is convex, whereas Revit cuts any solid.
            var cap = cutPoints.Aggregate(new List<XYZ>(), (list, p) => { if (!list.Any(q => q.IsAlmostEqualTo(p))) list.Add(p); return list; });
            if (cap.Count >= 3)
            {
                var center = cap.Aggregate(XYZ.Zero, (sum, p) => sum + p).Divide(cap.Count);
                var normal = plane.Normal.Negate();
                var x = (cap[0] - center).Normalize();
                var y = normal.CrossProduct(x);
                faces.Add(new PlanarFace(cap.OrderBy(p => Math.Atan2((p - center).DotProduct(y), (p - center).DotProduct(x))).ToList()));
            }

            return new Solid(faces);
        }
    }
}
