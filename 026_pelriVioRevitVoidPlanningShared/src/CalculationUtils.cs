/*
 * Measures the thickness of a host element and finds its faces relative to a point or a crossing
 * location, using Revit geometry. CollectFacesSortedByArea gathers faces from solids and nested
 * instances. If a location curve crosses them, it returns only the first and last faces hit along
 * that curve. Otherwise it returns every face sorted largest first. The depth, nearest-face and
 * upper-face searches all start from that list. A last group clips solids between planes taken
 * from two host faces and returns the edges of what remains as curves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using pelriVio.Core.Common;

namespace pelriVio.Revit.VoidPlanning.Shared
{
    /// <summary>
    /// Passed to FindNearestFaceToPoint to choose which faces are skipped by the direction of their
    /// normal.
    /// </summary>
    public enum VoidHostType
    {
        /// <summary>
        /// Neither filter branch in FindNearestFaceToPoint matches this value, so every face there
        /// is a candidate.
        /// </summary>
        Unknown = -1,
        Wall = 0,
        Floor
    }

    public static class CalculationUtils
    {
        #region Depth measures

        /// <summary>
        /// Element types are tested in order and the first match decides the method. Walls, roofs,
        /// floors and landings read a width or thickness value directly. Ceilings use their type's
        /// compound structure. Family instances and direct shapes measure the distance between
        /// faces. Depth is in internal units. When the method returns false, depth is zero or
        /// almost zero.
        /// </summary>
        public static bool GetDepthOfHostObject(Element host, Location elementLocation, RevitLinkInstance archLink, out double depth)
        {
            depth = 0;

            if (host is Wall)
            {
                var wall = host as Wall;
                depth = wall.Width;
                // The null-conditional gives a null curve when the location isn't a LocationCurve,
                // so only arc-based walls get the extra width.
                var curve = (host.Location as LocationCurve)?.Curve;
                if (curve is Arc) // hack for walls connected to non-calculatable free-form walls
                    depth += UnitUtils.ConvertToInternalUnits(30, UnitTypeId.Millimeters);
                return true;
            }
            else if (host is RoofBase)
            {
                depth = host.get_Parameter(BuiltInParameter.ROOF_ATTR_THICKNESS_PARAM).AsDouble();
                return true;
            }
            else if (host is Floor)
            {
                depth = host.get_Parameter(BuiltInParameter.FLOOR_ATTRIBUTE_THICKNESS_PARAM).AsDouble();
                return true;
            }
            else if (host is Ceiling ceiling)
            {
                // The type is looked up in the host's own document. If it is not a CeilingType, or
                // it has no compound structure, control falls through to return false with depth
                // 0.
                if (host.Document.GetElement(ceiling.GetTypeId()) is CeilingType ceilingType)
                {
                    var cStruct = ceilingType.GetCompoundStructure();
                    if (cStruct != null)
                    {
                        depth = cStruct.GetWidth();
                        return true;
                    }
                }
            }
            else if (host is StairsLanding)
            {
                depth = host.get_Parameter(BuiltInParameter.STAIRS_LANDING_THICKNESS).AsDouble();
                return true;
            }
            else if (host is FamilyInstance)    // дверь или окно
            {
                // With a crossing location curve the list is the entry and exit faces; otherwise
                // it is the largest faces first. Either way, only the first two are compared.
                var faces = CollectFacesSortedByArea(host, elementLocation, archLink);
                if (faces == null || faces.Count < 2)
                    return false;

                // Shoots an unbound line along face i's normal through its origin at the other
                // face. With i=0 it tests faces[1], and with i=1, (i+1)%2 tests faces[0]. A
                // non-planar face stops the attempts.
                for (int i = 0; i < 2; i++)
                {
                    if (!(faces[i] is PlanarFace p0))
                        break;

                    var line = Line.CreateUnbound(p0.Origin, p0.FaceNormal);
                    var res = faces[(i + 1) % 2].Intersect(line, out IntersectionResultArray ira);
                    if (res == SetComparisonResult.Overlap)
                    {
                        depth = p0.Origin.DistanceTo(ira[0].XYZPoint);
                        return true;
                    }
                }
                
                //Не получилось определить через пересечение грани и направленную линию
                //Пробуем спроектировать точки на грани по очереди

                var pf0 = faces[0] as PlanarFace;
                // Fallback: projecting the second face's origin onto the first face's normal line
                // gives the separation measured along that normal.
                var pf1 = faces[1] as PlanarFace;
                if (pf0 != null && pf1 != null)
                {
                    var line = Line.CreateUnbound(pf0.Origin, pf0.FaceNormal);
                    var ir = line.Project(pf1.Origin);
                    if (ir != null)
                    {
                        depth = pf0.Origin.DistanceTo(ir.XYZPoint);
                        return true;
                    }
                }
            }
            else if (host is DirectShape)
            {
                // The out depth is nonzero only when a location curve crossed at least two faces.
                // In that case it is the parameter span between the first and last hit, and the
                // pairwise search below is skipped.
                var faces = CollectFacesSortedByArea(host, elementLocation, archLink, out depth);
                if (faces != null && MathUtils.IsAlmostZero(depth))
                {
                    XYZ normal = null;
                    // Compares each planar face i with every later face j. All faces must stay
                    // parallel, with either sign, to the first face's normal, and the largest
                    // projected distance is kept. Example with areas 10, 9 and 0.5: for i=0 the
                    // pair with j=1 is measured (ratio 0.9), and j=2 stops the inner loop (ratio
                    // 0.05).
                    for (int i = 0; i < faces.Count - 1; i++)
                    {
                        // пока что для плоских граней
                        if (!(faces[i] is PlanarFace p0))
                            break;

                        if (i == 0)
                            normal = p0.FaceNormal;
                        else if (!ParallelVectors(p0.FaceNormal, normal))
                            break;

                        var line = Line.CreateUnbound(p0.Origin, p0.FaceNormal);
                        for (int j = i + 1; j < faces.Count; j++)
                        {
                            // пока что для плоских граней
                            if (!(faces[j] is PlanarFace p1))
                                break;

                            if (!ParallelVectors(p1.FaceNormal, normal))
                                break;

                            // т.к. площади отсортированны по убыванию - если площадь одной из следующих граней получилась существенно меньше 
                            // исходной (<10%) - нет смысла их сравнивать
                            if (faces[j].Area / faces[i].Area < 0.1)
                                break;

                            var ir = line.Project(p1.Origin);
                            if (ir != null)
                            {
                                var d = p0.Origin.DistanceTo(ir.XYZPoint);
                                if (d > depth)
                                    depth = d;
                            }
                        }
                    }
                }
                // True for a depth from either the curve span or the face pairs.
                if (!MathUtils.IsAlmostZero(depth))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Tries each element's location in turn and returns the first list of exactly two faces.
        /// Otherwise it returns the last non-empty list. With no elements, or no faces, the result
        /// is null.
        /// </summary>
        public static List<Face> FindMainFaces(Element host, List<Element> mepElements, RevitLinkInstance archLink)
        {
            List<Face> faces = null;
            foreach (var el in mepElements)
            {
                var elFaces = CollectFacesSortedByArea(host, el.Location, archLink, out _);
                if (elFaces != null && elFaces.Count() == 2)
                    return elFaces;
                if (elFaces != null && elFaces.Count() > 0)
                    faces = elFaces;
            }
            return faces;
        }

        /// <summary>
        /// Overload for callers that don't need the curve-derived depth.
        /// </summary>
        public static List<Face> CollectFacesSortedByArea(Element host, Location elementLocation = null, RevitLinkInstance archLink = null)
        {
            return CollectFacesSortedByArea(host, elementLocation, archLink, out _);
        }

        internal static List<Face> CollectFacesSortedByArea(Element host, Location elementLocation, RevitLinkInstance archLink, out double depth)
        {
            depth = 0;
            if (host == null)
                return null;

            var options = new Options()
            {
                ComputeReferences = true,
            };

            // References are computed, so the collected faces carry references.
            var geometryElement = host.get_Geometry(options);
            var faces = new List<Face>();
            foreach (GeometryObject geomObj in geometryElement)
            {
                // A mesh at the top level of the geometry makes the whole call return null, even
                // if solids were already collected.
                if (geomObj is Mesh)
                    return null;

                CollectFacesInGeometryObject(geomObj, ref faces);
            }

            if (faces.Count == 0)
                return null;

            if (elementLocation is LocationCurve locCurve)
            {
                // With a link, the inverse of the link transform moves the location curve into the
                // host's coordinate space so both can be intersected. Without a link, the identity
                // transform leaves the curve as it is.
                var transform = archLink != null ? archLink.GetTransform().Inverse : Transform.Identity;
                var curve = locCurve.Curve.CreateTransformed(transform);

                // Each hit keeps its parameter on the curve, together with the face that was hit,
                // so the hits can be ordered along the curve.
                var intersections = new List<Tuple<double, Face>>();
                foreach (var face in faces)
                    if (face.Intersect(curve, out IntersectionResultArray res) == SetComparisonResult.Overlap)
                        intersections.AddRange(res.OfType<IntersectionResult>()
                            .Select(ir => new Tuple<double, Face>(ir.Parameter, face)));

                // When there are more than two hits and the count is odd (for example 3), a
                // straight curve is replaced by an unbound line with the same origin and
                // direction, and all hits are recomputed. This includes hits beyond the curve's
                // end points.
                if (intersections.Count() > 2 && intersections.Count() % 2 == 1 && curve is Line)
                {
                    var line = Line.CreateUnbound((curve as Line).Origin, (curve as Line).Direction);
                    intersections.Clear();
                    foreach (var face in faces)
                        if (face.Intersect(line, out IntersectionResultArray res) == SetComparisonResult.Overlap)
                            intersections.AddRange(res.OfType<IntersectionResult>()
                                .Select(ir => new Tuple<double, Face>(ir.Parameter, face)));
                }

                // After sorting, the first and last hits are the outermost faces along the curve.
                // Depth is the difference between their parameters, and those two faces are
                // returned in order of travel.
                var orderedIntersections = intersections.OrderBy(t => t.Item1).ToList();
                if (orderedIntersections.Count() >= 2)
                {
                    var par0 = orderedIntersections.First();
                    var par1 = orderedIntersections.Last();

                    depth = par1.Item1 - par0.Item1;
                    faces = new List<Face> { par0.Item2, par1.Item2 };
                    return faces;
                }
            }

            // Reached when there is no location curve or fewer than two hits; then the full face
            // list is returned, largest first.
            faces.Sort(CompareFacesByArea);
            return faces.Count > 0 ? faces : null;
        }

        /// <summary>
        /// Projects the point onto every face and keeps the closest face whose normal at the
        /// projection passes the filter for the host type. The search stops early at an almost-zero
        /// distance. Returns null, with null outputs, when there are fewer than two faces or none
        /// qualify.
        /// </summary>
        public static Face FindNearestFaceToPoint(Element host, XYZ point, out XYZ pointOnFace, out XYZ normal, VoidHostType voidHostType)
        {
            pointOnFace = null;
            normal = null;

            var faces = CollectFacesSortedByArea(host);
            if (faces == null || faces.Count < 2)
                return null;

            Face resultFace = null;
            var minDist = double.MaxValue;
            foreach (var face in faces)
            {
                var ir = face.Project(point);
                if (ir == null)
                    continue;

                var dist = point.DistanceTo(ir.XYZPoint);
                // Only farther faces are skipped, so a face at an equal distance that passes the
                // filter replaces the current one.
                if (dist > minDist)
                {
                    // хотя бы не равны
                    continue;
                }
                var currTestNormal = face.ComputeNormal(ir.UVPoint);
                // Example: a normal tilted 20° from +Z is skipped as a top face. A horizontal
                // normal (90°) is kept. A -Z normal is skipped because ParallelVectors accepts
                // either sign.
                if (voidHostType == VoidHostType.Wall)
                {
                    // если поверхность точки перпендикулярна оси Z или нормаль находится выше 30 градусов, считаем эту грань верхней для стены и пропускаем ее
                    if (ParallelVectors(currTestNormal, XYZ.BasisZ) || currTestNormal.AngleTo(XYZ.BasisZ) < Math.PI / 6)
                        continue;
                }
                else if (voidHostType == VoidHostType.Floor)
                {
                    // если нормаль лежит ниже, чем 30 градусов от вертикали и грань не лежит на оси Z - пропускаем 
                    if (currTestNormal.AngleTo(XYZ.BasisZ) > Math.PI / 6 && !ParallelVectors(currTestNormal, XYZ.BasisZ))
                        continue;
                }

                // The best distance updates only after the face passes the filter, so rejected
                // faces never tighten minDist.
                minDist = dist;
                resultFace = face;
                pointOnFace = ir.XYZPoint;
                normal = currTestNormal;
                if (MathUtils.IsAlmostZero(minDist))
                    break;
            }
            return resultFace;
        }

        /// <summary>
        /// Among faces whose normal lies within 30° of +Z or along -Z, keeps the one where the
        /// point's projection is highest. Example: projections at Z=3.0 on the top face and Z=2.7
        /// on the bottom face give the top face.
        /// </summary>
        public static Face FindUpperFloorFaceToPoint(Element host, XYZ point, out XYZ pointOnFace, out XYZ normal)
        {
            pointOnFace = null;
            normal = null;

            var faces = CollectFacesSortedByArea(host);
            if (faces == null || faces.Count < 2)
                return null;

            Face resultFace = null;
            var maxZ = double.MinValue;
            foreach (var face in faces)
            {
                var ir = face.Project(point);
                if (ir == null)
                    continue;
                
                var currTestNormal = face.ComputeNormal(ir.UVPoint);
                // если нормаль лежит ниже, чем 30 градусов от вертикали и грань не лежит на оси Z - пропускаем 
                if (currTestNormal.AngleTo(XYZ.BasisZ) > Math.PI / 6 && !ParallelVectors(currTestNormal, XYZ.BasisZ))
                    continue;

                // берем максимальную Z-координату
                if (ir.XYZPoint.Z < maxZ)
                    continue;

                // An equal Z does not trigger the skip, so the later face in area order wins ties.
                maxZ = ir.XYZPoint.Z;
                resultFace = face;
                pointOnFace = ir.XYZPoint;
                normal = currTestNormal;
            }
            return resultFace;
        }

        /// <summary>
        /// Compares the vectors component by component within the tolerance, against the second
        /// vector and its negation. Magnitudes must match as well, so it suits unit normals.
        /// </summary>
        internal static bool ParallelVectors(XYZ vec1, XYZ vec2, double tolerance = 0.0001)
        {
            return vec1.IsAlmostEqualTo(vec2, tolerance) || vec1.IsAlmostEqualTo(vec2.Negate(), tolerance);
        }

        /// <summary>
        /// Solid faces are appended. Instances are expanded through GetInstanceGeometry and
        /// searched recursively. Other geometry such as curves or meshes adds nothing.
        /// </summary>
        internal static void CollectFacesInGeometryObject(GeometryObject geomObj, ref List<Face> faces)
        {
            if (geomObj is Solid)
            {
                var geomSolid = geomObj as Solid;
                foreach (var f in geomSolid.Faces)
                {
                    faces.Add(f as Face);
                }
            }
            else if (geomObj is GeometryInstance)
            {
                var geomInstance = geomObj as GeometryInstance;
                var instGeomElems = geomInstance.GetInstanceGeometry();
                foreach (var instGeomObj in instGeomElems)
                {
                    CollectFacesInGeometryObject(instGeomObj, ref faces);
                }
            }
        }

        /// <summary>
        /// Negating the comparison sorts faces by descending area.
        /// </summary>
        private static int CompareFacesByArea(Face face0, Face face1)
        {
            return -face0.Area.CompareTo(face1.Area);
        }
        #endregion

        public static XYZ CalcMidPoint(XYZ pnt1, XYZ pnt2)
        {
            return new XYZ((pnt1.X + pnt2.X) / 2,
                           (pnt1.Y + pnt2.Y) / 2,
                           (pnt1.Z + pnt2.Z) / 2);
        }

        /// <summary>
        /// On equal distances, the second end point is returned.
        /// </summary>
        internal static XYZ GetClosestEdgePoint(Line line, XYZ pt)
        {
            if (line.GetEndPoint(0).DistanceTo(pt) < line.GetEndPoint(1).DistanceTo(pt))
                return line.GetEndPoint(0);
            return line.GetEndPoint(1);
        }

        /// <summary>
        /// Walks the geometry recursively and cuts each solid with positive volume between planes
        /// from two host faces. The edges of each result are appended to curves. With
        /// considerFaces, each face's loop curves are appended as well, so edges are added again.
        /// The returned count includes any curves already in the list.
        /// </summary>
        internal static int GetIntersectionCurvesOfGeometryElement(GeometryElement geomElem, List<Curve> curves, List<Face> hostFaces,
            bool considerFaces = true)
        {
            foreach (var obj in geomElem)
            {
                if (obj is Solid)
                {
                    var solid = obj as Solid;

                    if (solid.Volume <= 0)
                        continue;

                    var centerPoint = solid.ComputeCentroid();

                    var interSolid = GetIntersectionSolid(solid, hostFaces, centerPoint);
                    if (interSolid == null)
                        continue;

                    foreach (var edge in interSolid.Edges)
                    {
                        var curve = (edge as Edge).AsCurve();
                        curves.Add(curve);
                    }

                    // для отладки
                    if (considerFaces)
                        foreach (var face in interSolid.Faces)
                        {
                            var faceCurves = (face as Face).GetEdgesAsCurveLoops().SelectMany(c => c);
                            foreach (var curve in faceCurves)
                            {
                                curves.Add(curve);
                            }
                        }
                }
                else if (obj is GeometryInstance)
                {
                    var gi = obj as GeometryInstance;
                    GetIntersectionCurvesOfGeometryElement(gi.GetInstanceGeometry(), curves, hostFaces, considerFaces);
                }
                else if (obj is GeometryElement)
                {
                    GetIntersectionCurvesOfGeometryElement(obj as GeometryElement, curves, hostFaces, considerFaces);
                }
            }
            var result = curves.Count;
            return result;
        }

        /// <summary>
        /// Planes come from the host faces, measured at the solid's centroid, and only the first
        /// two are used. Fewer than two planes, or an empty first cut, gives null. CutWithHalfSpace
        /// keeps the part on the positive side of each plane. GetPlane flips the face normal, so
        /// each cut keeps the side facing into the host.
        /// </summary>
        private static Solid GetIntersectionSolid(Solid solid, List<Face> hostFaces, XYZ centerPoint)
        {
            var hs = hostFaces.Select(face => GetPlane(face, centerPoint)).Where(e => e != null).ToArray();
            if (hs.Count() < 2)
                return null;

            var i = 0;
            var res = BooleanOperationsUtils.CutWithHalfSpace(solid, hs[i]);
            if (res == null)
                return null;

            return BooleanOperationsUtils.CutWithHalfSpace(res, hs[i + 1]);
        }

        /// <summary>
        /// The plane passes through the centroid's projection onto the face, with the face normal
        /// reversed there. A failed projection gives null, and GetIntersectionSolid drops that
        /// plane.
        /// </summary>
        internal static Plane GetPlane(Face face, XYZ centerPoint)
        {
            var ir = face.Project(centerPoint);
            if (ir == null)
                return null;

            var normal = face.ComputeNormal(ir.UVPoint).Negate();
            return Plane.CreateByNormalAndOrigin(normal, ir.XYZPoint);
        }

        /// <summary>
        /// Planar faces, and points that don't project onto the face, count as convex. Otherwise
        /// the sign of the normal dotted with the second derivative along u decides, using only the
        /// u direction. A value below -0.001 counts as convex.
        /// </summary>
        internal static bool IsFaceConvexAtPoint(Face face, XYZ point)
        {
            if (face is PlanarFace)
                return true;

            var result = face.Project(point);
            if (result == null)
                return true;

            var faceNormal = face.ComputeNormal(result.UVPoint);
            var secondDerivatives = face.ComputeSecondDerivatives(result.UVPoint);
            var correctionFactor = faceNormal.DotProduct(secondDerivatives.UUDerivative);
            return correctionFactor < -0.001;
        }
    }
}
