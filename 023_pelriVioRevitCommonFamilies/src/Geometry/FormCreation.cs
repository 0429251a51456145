/*
 * Builds a solid box in a family document from a bounding box. The box's Min and Max corners are
 * first mapped through its Transform into document coordinates. A rectangle is then sketched on a
 * horizontal plane at the lower corner's height. That rectangle is extruded upward by the height
 * difference between the two corners.
 */
using System.Runtime.InteropServices;

using Autodesk.Revit.DB;

using pelriVio.Core.Common.Guards;
using pelriVio.Revit.Common.Guards;

namespace pelriVio.Revit.Common.Families.Geometry;

[ComVisible(true)]
public static class FormCreation
{
    /// <summary>
    /// Creates a solid as extrusion of a square with bounding box <paramref name="bb"/>.
    /// </summary>
    public static Extrusion CreateBoxForm(Document document, BoundingBoxXYZ bb)
    {
        Guard.Against.NullOrInvalid(document);
        // NewExtrusion at the end goes through FamilyCreate, which belongs to family documents, so
        // any other document is rejected before anything is created.
        Guard.Against.Expression(document, nameof(document), x => !x.IsFamilyDocument, "document is no family document");
        Guard.Against.Null(bb);
        // Only these two corners are transformed, and the rectangle is spanned axis-aligned
        // between them; e.g. Min (0,0,0), Max (2,1,3) shifted by (10,0,0) gives corners (10,0,0)
        // and (12,1,3).
        var bbMinTransformed = bb.Transform.OfPoint(bb.Min);
        var bbMaxTransformed = bb.Transform.OfPoint(bb.Max);
        // The plane's normal is Z and its origin is the lower corner, so the profile lies at the
        // bottom face of the box.
        var plane = Autodesk.Revit.DB.Plane.CreateByNormalAndOrigin(XYZ.BasisZ, bbMinTransformed);
        var sketchPlane = SketchPlane.Create(document, plane);
        var curveArray = new CurveArray();
        // The four lines run min corner → (minX,maxY) → (maxX,maxY) → (maxX,minY) → back to min,
        // all at min Z, so each end meets the next start and the loop closes.
        curveArray.Append(Line.CreateBound(
            new XYZ(bbMinTransformed.X,
                    bbMinTransformed.Y,
                    bbMinTransformed.Z),
            new XYZ(bbMinTransformed.X,
                    bbMaxTransformed.Y,
                    bbMinTransformed.Z)));
        curveArray.Append(Line.CreateBound(
            new XYZ(bbMinTransformed.X,
                    bbMaxTransformed.Y,
                    bbMinTransformed.Z),
            new XYZ(bbMaxTransformed.X,
                    bbMaxTransformed.Y,
                    bbMinTransformed.Z)));
        curveArray.Append(Line.CreateBound(
            new XYZ(bbMaxTransformed.X,
                    bbMaxTransformed.Y,
                    bbMinTransformed.Z),
            new XYZ(bbMaxTransformed.X,
                    bbMinTransformed.Y,
                    bbMinTransformed.Z)));
        curveArray.Append(Line.CreateBound(
            new XYZ(bbMaxTransformed.X,
                    bbMinTransformed.Y,
                    bbMinTransformed.Z),
            new XYZ(bbMinTransformed.X,
                    bbMinTransformed.Y,
                    bbMinTransformed.Z)));
        var curveArrArray = new CurveArrArray();
        curveArrArray.Append(curveArray);
        // The true argument makes a solid rather than a void; the depth is the Z span, 3 in the
        // example above.
        return document.FamilyCreate.NewExtrusion(true, curveArrArray, sketchPlane, bbMaxTransformed.Z - bbMinTransformed.Z);
    }
}
