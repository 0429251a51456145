/*
 * Checks the family helpers by calling them on small in-memory Revit models: element id creation,
 * detail-level visibility, family symbol lookup, unique family naming, box extrusions and
 * exploding imported geometry. Each test builds its own document, so no state is shared between
 * tests. Most tests also check that family-only operations throw ArgumentException on a project
 * document.
 */
using Autodesk.Revit.DB;
using pelriVio.Revit.Common.Families;
using pelriVio.Revit.Common.Families.Geometry;
using Xunit;

namespace pelriVio.Tests.Revit;

public class FamiliesTests
{
    [Fact]
    public void ElementIdsAreCreatedFromEachSourceType()
    {
        Assert.Equal(-2000011L, ElementIdFactory.Create(BuiltInCategory.OST_Walls).GetLongValue());
        Assert.Equal((long)BuiltInParameter.VIEW_DESIGN_OPTION, ElementIdFactory.Create(BuiltInParameter.VIEW_DESIGN_OPTION).GetLongValue());
        Assert.Equal(42L, ElementIdFactory.Create(42).GetLongValue());
        // The int and long overloads must give equal ids for the same number.
        Assert.Equal(ElementIdFactory.Create(42), ElementIdFactory.Create(42L));
        // Five billion is beyond the int range, so this checks that long values keep all their
        // bits.
        Assert.Equal(5_000_000_000L, ElementIdFactory.Create(5_000_000_000L).GetLongValue());
    }

    [Fact]
    public void VisibilityReadsTheDetailLevelBitsInFamilyDocumentsOnly()
    {
        var family = new Document(isFamilyDocument: true);
        var element = family.AddElement(new Element());
        // Bits 13 and 15 are set and bit 14 is clear; the asserts below expect Coarse and Fine to
        // be visible and Medium not.
        element.Parameters[BuiltInParameter.ELEMENT_COARSE_SCALE_VISIBILITY] = new Parameter((1 << 13) | (1 << 15));

        Assert.True(element.IsVisible(ViewDetailLevel.Coarse));
        Assert.False(element.IsVisible(ViewDetailLevel.Medium));
        Assert.True(element.IsVisible(ViewDetailLevel.Fine));
        // An element without the visibility parameter counts as not visible.
        Assert.False(family.AddElement(new Element()).IsVisible(ViewDetailLevel.Fine));
        Assert.Throws<ArgumentException>(() => element.IsVisible(ViewDetailLevel.Undefined));
        // A Document built without arguments is not a family document, so the check throws.
        Assert.Throws<ArgumentException>(() => new Document().AddElement(new Element()).IsVisible(ViewDetailLevel.Fine));
        family.Delete(element.Id);
        // Once the element is deleted from its document, the visibility check throws.
        Assert.Throws<ArgumentException>(() => element.IsVisible(ViewDetailLevel.Fine));
    }

    [Fact]
    public void FamilySymbolsSkipIdsThatAreNoSymbols()
    {
        var document = new Document();
        var family = document.AddElement(new Family());
        var symbol = document.AddElement(new FamilySymbol());
        family.FamilySymbolIds.Add(symbol.Id);
        // A material id and an id no element has must both be left out of the result.
        family.FamilySymbolIds.Add(document.AddElement(new Material()).Id);
        family.FamilySymbolIds.Add(new ElementId(999999L));

        Assert.Same(symbol, Assert.Single(family.GetFamilySymbols()));
    }

    [Fact]
    public void UniqueFamilyNamesSkipTakenNamesAndFailWhenAllAreTaken()
    {
        var document = new Document();
        Assert.Equal("Box", FamilyNaming.FindUniqueFamilyName(document, "Box", addSuffixOnFirst: false));
        document.AddElement(new Family { Name = "Box" });
        document.AddElement(new Family { Name = "box 2" });
        document.AddElement(new Material { Name = "Box 3" });

        // "box 2" blocks "Box 2", so names are compared without case. The material named "Box 3"
        // does not block it, because only families count.
        Assert.Equal("Box 3", FamilyNaming.FindUniqueFamilyName(document, "Box", addSuffixOnFirst: false));
        // With the suffix on by default, even the first candidate gets a number, and "Box 1" is
        // free.
        Assert.Equal("Box 1", FamilyNaming.FindUniqueFamilyName(document, "Box"));
        // With a fourth argument of 2, no free name is reached, so Find throws while TryFind
        // returns false and gives null.
        Assert.Throws<ArgumentException>(() => FamilyNaming.FindUniqueFamilyName(document, "Box", false, 2));
        Assert.False(FamilyNaming.TryFindUniqueFamilyName(document, "Box", out var none, false, 2));
        Assert.Null(none);
        Assert.Throws<ArgumentException>(() => FamilyNaming.FindUniqueFamilyName(document, ""));
    }

    [Fact]
    public void BoxFormIsAnExtrusionAsDeepAsTheBoxInFamilyDocumentsOnly()
    {
        var family = new Document(isFamilyDocument: true);
        var box = new BoundingBoxXYZ { Min = new XYZ(0, 0, 1), Max = new XYZ(2, 3, 4), Transform = Transform.CreateTranslation(new XYZ(10, 0, 0)) };

        var extrusion = FormCreation.CreateBoxForm(family, box);

        // The depth is Max.Z minus Min.Z, 4 - 1 = 3, and the volume is 2 × 3 × 3 = 18.
        Assert.Equal(3, extrusion.EndOffset, 9);
        Assert.True(extrusion.IsSolid);
        Assert.Equal(18, extrusion.Geometry.OfType<Solid>().Single().Volume, 9);
        // The sketch plane sits at Min.Z; the X translation does not move it in Z.
        Assert.Equal(1, extrusion.SketchPlane.GetPlane().Origin.Z);
        Assert.Throws<ArgumentException>(() => FormCreation.CreateBoxForm(new Document(), box));
        Assert.Throws<ArgumentNullException>(() => FormCreation.CreateBoxForm(family, null));
    }

    [Fact]
    public void ExplodeMakesOneFreeFormElementPerSolidInFamilyDocumentsOnly()
    {
        var document = new Document(isFamilyDocument: true);
        var first = Model.Box(XYZ.Zero, new XYZ(1, 1, 1));
        var second = Model.Box(XYZ.Zero, new XYZ(2, 1, 1));
        var import = document.AddElement(new ImportInstance
        {
            Geometry = Model.Geometry(first, new Mesh(), new GeometryInstance(Model.Geometry(second), Transform.CreateTranslation(new XYZ(5, 0, 0)))),
        });

        var exploded = ImportInstanceHelpers.Explode(import).ToList();

        Assert.Equal(new[] { 1.0, 2.0 }, exploded.Select(e => Math.Round(e.Geometry.OfType<Solid>().Single().Volume, 9)));
        // The second box's centroid is at X = 1 before the move and 6 after, so 6 - 1 = 5 shows
        // the instance transform was applied.
        Assert.Equal(5, exploded[1].Geometry.OfType<Solid>().Single().ComputeCentroid().X - 1, 9);
        Assert.All(exploded, e => Assert.Same(document, e.Document));
        import = new Document().AddElement(new ImportInstance { Geometry = Model.Geometry(first) });
        // ToList enumerates the result, so a check that only runs during enumeration still throws
        // inside Throws.
        Assert.Throws<ArgumentException>(() => ImportInstanceHelpers.Explode(import).ToList());
    }
}
