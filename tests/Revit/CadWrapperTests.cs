/*
 * Checks the CAD wrapper's Revit helpers against documents built in memory. It covers element
 * lookup from text, insulation hosts and material names, active design option choice and
 * filtering, highlights in the active view and in DirectContext3D drawing, room rectangles,
 * failure resolution choice, and renaming system types after system class records. The highlight
 * and system-class tests touch shared static state: DrawContext.Flushed, the desktop service from
 * AddIn.Locator, and SystemClassManager.Instance. They clear it through RemoveHighlights, by
 * clearing Flushed, or in a finally block.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using pelriVio.Revit.CadWrapper;
using pelriVio.Revit.Common.Interfaces;
using pelriVio.Revit.Common.LayerFramework;
using Xunit;
using CadFramework = pelriVio.Revit.CadWrapper.Framework;

namespace pelriVio.Tests.Revit;

public class CadWrapperTests
{
    [Fact]
    public void ElementIdsAndElementsAreFoundFromText()
    {
        var document = new Document();
        var wall = document.AddElement(new Wall());

        // Non-numeric or empty text gives InvalidElementId instead of throwing.
        Assert.Equal(new ElementId(42), Utilities.ToElementId("42"));
        Assert.Equal(ElementId.InvalidElementId, Utilities.ToElementId("4x2"));
        Assert.Equal(ElementId.InvalidElementId, Utilities.ToElementId(""));
        // Lookup accepts integer id text or a UniqueId. The invalid id -1 and unknown text return
        // false.
        Assert.True(Utilities.TryGetElement(document, wall.Id.ToString(), out var byId));
        Assert.Same(wall, byId);
        Assert.True(Utilities.TryGetElement(document, wall.UniqueId, out var byUniqueId));
        Assert.Same(wall, byUniqueId);
        Assert.False(Utilities.TryGetElement(document, "-1", out _));
        Assert.False(Utilities.TryGetElement(document, "no such id", out _));
    }

    [Fact]
    public void InsulationLeadsToItsHostAndPipesToTheirMaterialNames()
    {
        var document = new Document();
        var view = document.AddElement(new View());
        var material = document.AddElement(new Material { Name = "Copper" });
        var pipe = document.AddElement(new Pipe { PipeSegment = new PipeSegment { MaterialId = material.Id } });
        var bare = document.AddElement(new Pipe { PipeSegment = new PipeSegment { MaterialId = material.Id } });
        var insulation = document.AddElement(new PipeInsulation { Name = "Mineral wool 30", HostElementId = pipe.Id });
        var duct = document.AddElement(new Duct());
        var ductInsulation = document.AddElement(new DuctInsulation { HostElementId = duct.Id });

        // Insulation leads to its host, any other element returns its own id, and an invalid id
        // stays invalid.
        Assert.Equal(pipe.Id, Utilities.GetHostIdFromInsulation(view, insulation.Id));
        Assert.Equal(duct.Id, Utilities.GetHostIdFromInsulation(view, ductInsulation.Id));
        Assert.Equal(duct.Id, Utilities.GetHostIdFromInsulation(view, duct.Id));
        Assert.Equal(ElementId.InvalidElementId, Utilities.GetHostIdFromInsulation(view, ElementId.InvalidElementId));

        // The pipe material name comes from the segment's MaterialId, and the insulation name is
        // the hosted insulation element's Name. A bare pipe gives null for insulation, and a duct
        // gives false.
        Assert.True(Utilities.TryGetMaterialNamesFromElement(document, pipe.Id, out var pipeMaterial, out var insulationMaterial));
        Assert.Equal(("Copper", "Mineral wool 30"), (pipeMaterial, insulationMaterial));
        Assert.True(Utilities.TryGetMaterialNamesFromElement(document, bare.Id, out pipeMaterial, out insulationMaterial));
        Assert.Equal(("Copper", null), (pipeMaterial, insulationMaterial));
        Assert.False(Utilities.TryGetMaterialNamesFromElement(document, duct.Id, out _, out _));
        // An unknown id throws rather than returning false.
        Assert.Throws<ArgumentNullException>(() => Utilities.TryGetMaterialNamesFromElement(document, new ElementId(99999), out _, out _));
    }

    /// <summary>
    /// A design option in the design options category, optionally marked primary.
    /// </summary>
    private static DesignOption Option(Document document, bool primary = false)
        => document.AddElement(new DesignOption { IsPrimary = primary, Category = Category.GetCategory(document, BuiltInCategory.OST_DesignOptions) });

    [Fact]
    public void ActiveDesignOptionComesFromTheViewTheDocumentOrThePrimaryOption()
    {
        // Precedence is the view's VIEW_DESIGN_OPTION parameter, then the document's
        // ActiveDesignOptionId, then the primary option. With no options, or only non-primary
        // ones, the result is invalid.
        var document = new Document();
        var view = document.AddElement(new View());
        Assert.Equal(ElementId.InvalidElementId, view.GetActiveDesignOption());

        var first = Option(document);
        Assert.Equal(ElementId.InvalidElementId, view.GetActiveDesignOption());
        var primary = Option(document, primary: true);
        Assert.Equal(primary.Id, view.GetActiveDesignOption());
        document.ActiveDesignOptionId = first.Id;
        Assert.Equal(first.Id, view.GetActiveDesignOption());
        view.Parameters[BuiltInParameter.VIEW_DESIGN_OPTION] = new Parameter(primary.Id);
        Assert.Equal(primary.Id, view.GetActiveDesignOption());
    }

    [Fact]
    public void ElementsOfOtherDesignOptionsAreLeftOut()
    {
        var document = new Document();
        var view = document.ActiveView = document.AddElement(new View());
        var main = Option(document, primary: true);
        var other = Option(document);
        // Insulation in the pipe insulation category, in the given design option or in the main
        // model when null.
        PipeInsulation Insulation(DesignOption option) => document.AddElement(new PipeInsulation
        {
            DesignOption = option,
            Category = Category.GetCategory(document, BuiltInCategory.OST_PipeInsulations),
        });
        var inMain = Insulation(main);
        var inModel = Insulation(null);
        var hidden = Insulation(null);
        Insulation(other);
        view.HiddenElementIds.Add(hidden.Id);
        var categories = new[] { BuiltInCategory.OST_PipeInsulations };

        // With the main option, elements of the other option are left out, and the hidden element
        // stays unless filterActiveView is set. Results keep insertion order. An invalid option id
        // returns all four.
        Assert.Equal(new[] { inMain, inModel, hidden }, Utilities.GetElementsOfType(document, main.Id, view.Id, categories));
        Assert.Equal(new[] { inMain, inModel }, Utilities.GetElementsOfType(document, main.Id, view.Id, categories, filterActiveView: true));
        Assert.Equal(4, Utilities.GetElementsOfType(document, ElementId.InvalidElementId, view.Id, categories).Count());
    }

    [Fact]
    public void HighlightsChangeTheActiveViewAndRemovingThemRestoresIt()
    {
        var document = new Document();
        var view = document.ActiveView = document.AddElement(new View());
        // Two fill patterns, only one of them solid, so GetSolidFillPatternId has to choose the
        // right one.
        var solid = document.AddElement(new FillPatternElement { FillPattern = new FillPattern(true) });
        document.AddElement(new FillPatternElement { FillPattern = new FillPattern(false) });
        var pipe = document.AddElement(new Pipe());
        var uiDocument = new UIDocument(document);
        var insulations = Category.GetCategory(document, BuiltInCategory.OST_PipeInsulations).Id;
        var pipes = Category.GetCategory(document, BuiltInCategory.OST_PipeCurves).Id;
        Assert.Equal(solid.Id, Utilities.GetSolidFillPatternId(document));

        // Highlighting enters temporary view properties mode, hides pipe insulation, and makes the
        // pipe category fully transparent. It then paints the pipe's surface with the solid
        // pattern in the given color.
        Assert.True(CadFramework.AddElementHighlights(uiDocument, new Dictionary<ElementId, System.Drawing.Color> { [pipe.Id] = System.Drawing.Color.Red }));

        Assert.True(view.IsInTemporaryViewMode(TemporaryViewMode.TemporaryViewProperties));
        Assert.True(view.GetCategoryHidden(insulations));
        Assert.Equal(100, view.GetCategoryOverrides(pipes).Transparency);
        var highlight = view.GetElementOverrides(pipe.Id);
        Assert.Equal(solid.Id, highlight.SurfaceForegroundPatternId);
        Assert.Equal(255, highlight.SurfaceForegroundPatternColor.Red);

        // RemoveHighlights undoes each of those changes on the view.
        CadFramework.RemoveHighlights(uiDocument);

        Assert.False(view.IsInTemporaryViewMode(TemporaryViewMode.TemporaryViewProperties));
        Assert.False(view.GetCategoryHidden(insulations));
        Assert.Equal(0, view.GetCategoryOverrides(pipes).Transparency);
        Assert.Equal(ElementId.InvalidElementId, view.GetElementOverrides(pipe.Id).SurfaceForegroundPatternId);
    }

    private static List<XYZ> DrawnPoints(View view)
    {
        // Flushed is cleared first so only this draw call's buffers are read. Positions are
        // collected in index order from every flushed buffer.
        DrawContext.Flushed.Clear();
        DrawContext.DrawView(view, DisplayStyle.Shading);
        return DrawContext.Flushed.SelectMany(f => f.Indices.Indices.Select(i => f.Vertices.Vertices[i].Position)).ToList();
    }

    [Fact]
    public void LocationHighlightsAreDrawnInTheirDocumentUntilRemovedAndNavigationReachesTheDesktop()
    {
        _ = AddIn.Locator;
        var uiDocument = new UIDocument(new Document());
        var view = uiDocument.Document.AddElement(new View());
        var point = new XYZ(1, 2, 3);

        // The highlight is drawn as a line list and then a triangle list, touching the point and
        // staying within 2 units of it.
        Assert.True(CadFramework.AddLocationHighlight(uiDocument, point, "High"));
        var drawn = DrawnPoints(view);
        Assert.Equal(new[] { PrimitiveType.LineList, PrimitiveType.TriangleList }, DrawContext.Flushed.Select(f => f.PrimitiveType));
        Assert.Contains(drawn, p => p.IsAlmostEqualTo(point));
        Assert.All(drawn, p => Assert.InRange(p.DistanceTo(point), 0, 2));
        // A view of another document draws nothing, so highlights stay in their own document.
        Assert.Empty(DrawnPoints(new Document().AddElement(new View())));

        CadFramework.RemoveHighlights(uiDocument);
        Assert.Empty(DrawnPoints(view));

        // Navigation sets the desktop service's ActiveTab to the fixed tab id asserted below.
        CadFramework.NavigateToReportsTab();
        Assert.Equal(new Guid("AD4A2BEF-1F36-4E2D-AA51-0AE58E69236A"), ((DesktopService)AddIn.Locator.GetExportedValue<IDesktopService>()).ActiveTab);
    }

    private static SpatialElement Room(params (double X, double Y)[] corners)
    {
        var room = new SpatialElement();
        // Each corner joins the next, and the last wraps to the first through the modulo: with
        // four corners, i = 3 joins corner 0.
        room.Boundary.Add(corners.Select((c, i) => new BoundarySegment(Line.CreateBound(
            new XYZ(c.X, c.Y, 0), new XYZ(corners[(i + 1) % corners.Length].X, corners[(i + 1) % corners.Length].Y, 0)))).ToList());
        return room;
    }

    [Fact]
    public void RectangularRoomsGiveTheirSideLengths()
    {
        // Length is the longer side and width the shorter, so 3 by 5 gives (5, 3). An L shape and
        // a slanted four-sided room are not rectangular.
        Assert.True(Room((0, 0), (3, 0), (3, 5), (0, 5)).IsRectangular(out var length, out var width));
        Assert.Equal((5, 3), (length, width));
        Assert.False(Room((0, 0), (4, 0), (4, 2), (2, 2), (2, 4), (0, 4)).IsRectangular(out _, out _));
        Assert.False(Room((0, 0), (4, 0), (5, 3), (0, 3)).IsRectangular(out _, out _));
    }

    [Fact]
    public void FailureResolutionIsTheFirstOfferedKindInOrder()
    {
        // DeleteElements is offered first, yet SetValue is chosen, so the helper's own preference
        // order wins over the offered order. No offers, or only Invalid, return false.
        var failure = new FailureMessageAccessor(new[] { FailureResolutionType.DeleteElements, FailureResolutionType.SetValue });
        Assert.True(failure.TryToFindResolution());
        Assert.Equal(FailureResolutionType.SetValue, failure.CurrentResolutionType);

        Assert.False(new FailureMessageAccessor(Array.Empty<FailureResolutionType>()).TryToFindResolution());
        Assert.False(new FailureMessageAccessor(new[] { FailureResolutionType.Invalid }).TryToFindResolution());
    }

    [Fact]
    public void SystemTypesAreRenamedAfterTheirConfiguredClass()
    {
        var document = new Document();
        var type = document.AddElement(new PipingSystemType { Name = "Hydronic Supply" });
        var record = new SystemClassRecord { Name = "Heizung Vorlauf", MepSystemType = type };
        // The record goes into the shared singleton list, and the finally block takes it out again
        // so other tests do not see it.
        SystemClassManager.Instance.GetTempRecordList().Add(record);
        try
        {
            Assert.Contains(record, SystemClassManager.Instance.GetTempRecordList());
            Assert.True(SystemTypeManager.RenameSystemTypeBySystemClass(document, type, record));
            Assert.Equal("Heizung Vorlauf", type.Name);
            // A second rename returns false once the name already matches. A record that is not in
            // the list returns false as well.
            Assert.False(SystemTypeManager.RenameSystemTypeBySystemClass(document, type, record));
            Assert.False(SystemTypeManager.RenameSystemTypeBySystemClass(new Document(), type, new SystemClassRecord { Name = "Other" }));
        }
        finally
        {
            SystemClassManager.Instance.GetTempRecordList().Remove(record);
        }
    }
}
