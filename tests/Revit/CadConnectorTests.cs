/*
 * Drives the CAD connector's command handler against Revit documents built in memory. Requests are
 * ProNode trees parsed from bracketed text by Node and handed to CmdHandler.callWrapper through
 * Call. Request instead packs the command and node into a raw byte buffer for
 * CmdHandler.ProcessRequest, which writes the answer back into that buffer. Picks are scripted by
 * queueing reference lists on Selection.Picks: each queued entry answers one pick, and a null
 * entry acts as a cancelled pick. CommandBatchInfo counters and AddIn.AppData are static state
 * shared across tests.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using pelriVio.Core.Common.Serialization;
using pelriVio.Core.Common.Serialization.TreeItems;
using pelriVio.Revit.CadConnector;
using pelriVio.Revit.Common.DataStorage;
using Xunit;

namespace pelriVio.Tests.Revit;

public class CadConnectorTests
{
    /// <summary>
    /// readFromString fills the unnamed node from text. Text before the first node is skipped, and
    /// text with no node throws FormatException.
    /// </summary>
    private static ProNode Node(string text)
    {
        var node = new ProNode("");
        node.readFromString(text);
        return node;
    }

    /// <summary>
    /// Asserts that the command was found, but the answer can still be null, as with a cancelled
    /// pick.
    /// </summary>
    private static ProNode Call(UIApplication uiApp, string command, string request)
    {
        _ = AddIn.Locator;
        Assert.True(CmdHandler.callWrapper(uiApp, command, Node(request), out var answer));
        return answer;
    }

    /// <summary>
    /// Commands read the document through the active UI document set here.
    /// </summary>
    private static UIApplication Application(Document document) => new() { ActiveUIDocument = new UIDocument(document) };

    [Fact]
    public void NodeTextRoundTripsNamesAttributesAndChildren()
    {
        // The quoted name, the comma inside a value, the attribute with no value, the newline and
        // the trailing backslash all test escaping.
        var node = new ProNode("root \"quoted\"");
        node.addAttr(new ProNodeAttr("values", "a,b"));
        // The attribute ends up holding "a,b" and the integer 7. The original prints 7 bare while
        // the parsed copy holds the string "7" and prints it quoted, hence the Replace below.
        node.findAttr("values").setValue(7);
        node.addAttr(new ProNodeAttr("empty"));
        var child = new ProNode("");
        child.addAttr(new ProNodeAttr("line", "one\ntwo\\"));
        node.addChild(child);
        node.addChild(new ProNode("second"));

        // Compact and formatted output must both parse back to the same compact text.
        foreach (var formatted in new[] { false, true })
        {
            var copy = Node("junk before " + node.ToString(formatted, 0));
            Assert.Equal(node.ToString(false, 0).Replace(",7", ",\"7\""), copy.ToString(false, 0));
            Assert.Equal(new object[] { "a,b", "7" }, copy.findAttr("values").m_values);
            Assert.Equal("one\ntwo\\", copy.children[0].findAttr("line").m_values[0]);
            // children and m_children are the same list object, not copies.
            Assert.Same(copy.children, copy.m_children);
        }

        // An unclosed string and text with no bracket both throw.
        Assert.Throws<FormatException>(() => Node("[\"open\""));
        Assert.Throws<FormatException>(() => Node("no node"));
    }

    [Fact]
    public void SimpleCommandsAnswerTheirFixedValues()
    {
        var uiApp = Application(new Document());
        Assert.Equal("eOk", Call(uiApp, "GTechGetEprops", "[\"\"]").findAttr("RetCode").m_values[0]);
        var settings = Call(uiApp, "GetDesktopSettings", "[\"\"]");
        Assert.Equal(("0", "1"), (settings.findAttr("MASSSTAB").m_values[0], settings.findAttr("ZEICHNUNGSEINHEIT").m_values[0]));
        // An unknown command returns false with a null answer. It is called directly because Call
        // would assert true.
        Assert.False(CmdHandler.callWrapper(uiApp, "NoSuchCommand", new ProNode(""), out var none));
        Assert.Null(none);
    }

    [Fact]
    public void ProjectIdIsWrittenAnewEachTime()
    {
        // Each call writes a fresh GUID into LIN_PROJECT_ID on the project information, so two
        // calls give different values.
        var document = new Document();
        var uiApp = Application(document);

        Call(uiApp, "InitPelrivioProjectId", "[\"\"]");
        var first = document.ProjectInformation.LookupParameter("LIN_PROJECT_ID").AsString();
        Call(uiApp, "InitPelrivioProjectId", "[\"\"]");

        Assert.True(Guid.TryParse(first, out _));
        Assert.NotEqual(first, document.ProjectInformation.LookupParameter("LIN_PROJECT_ID").AsString());
    }

    /// <summary>
    /// typeData goes on the family symbol and instanceData on the instance; a null skips that
    /// parameter.
    /// </summary>
    private static FamilyInstance Product(Document document, string instanceData, string typeData = null)
    {
        var symbol = document.AddElement(new FamilySymbol());
        if (typeData != null)
            symbol.NamedParameters["ProductData"] = new Parameter(typeData);
        var instance = document.AddElement(new FamilyInstance { Symbol = symbol });
        if (instanceData != null)
            instance.NamedParameters["ProductData"] = new Parameter(instanceData);
        return instance;
    }

    [Fact]
    public void GatherMaterialListsProductsAndTheirAccessories()
    {
        // Expected results for the five picks. A1 gives 2, and its accessory B1 gives 3. C1 is
        // left out for placementMode separate, and D1 for a zero quantity. E1 is read from the
        // type, and its quantity defaults to 1. The product without Artikelnummer is left out, and
        // so is F1 with quantity 0.0. The wall is not a product.
        var document = new Document();
        var uiApp = Application(document);
        var withAccessories = Product(document, """["" "Artikelnummer"="A1" "Menge"="2" ["Accessories" ["" "Artikelnummer"="B1" "Menge"="3"] ["" "Artikelnummer"="C1" "placementMode"="separate"] ["" "Artikelnummer"="D1" "Menge"="0"]]]""");
        var fromType = Product(document, null, """["" "Artikelnummer"="E1"]""");
        var noArticle = Product(document, """["" "Menge"="1"]""");
        var zero = Product(document, """["" "Artikelnummer"="F1" "Menge"="0.0"]""");
        var wall = document.AddElement(new Wall());
        uiApp.ActiveUIDocument.Selection.Picks.Enqueue(new Element[] { withAccessories, fromType, noArticle, zero, wall }.Select(e => new Reference(e.Id)).ToList());

        var result = Call(uiApp, "GatherMaterial", "[\"\"]");

        Assert.Equal(new[] { ("A1", "2"), ("B1", "3"), ("E1", "1") },
            result.children.Select(p => ((string)p.findAttr("Artikelnummer").m_values[0], (string)p.findAttr("Menge").m_values[0])));
        // The count is an integer, and 4 here matches the four family instances among the five
        // picks.
        Assert.Equal(4, result.findAttr("NbrOfSelectedItems").m_values[0]);

        // A cancelled pick answers a named result node with no children or attributes.
        uiApp.ActiveUIDocument.Selection.Picks.Enqueue(null);
        var cancelled = Call(uiApp, "GatherMaterial", "[\"\"]");
        Assert.Equal(("GatherMaterialResult", 0, 0), (cancelled.m_strName, cancelled.children.Count, cancelled.m_attrs.Count));
    }

    [Fact]
    public void CommandBatchRunsEachRequestAndFailsWhenOneThrows()
    {
        // Every child node under a command is one request with one answer. GTechGetEprops with a
        // and b gives two, the bare GetDesktopSettings gives none, and the last gives one, for
        // three answers.
        var uiApp = Application(new Document());
        var before = CommandBatchInfo.CurrentId;

        var success = Call(uiApp, "ProcessCommandBatch", """["Batch" ["GTechGetEprops" ["a"] ["b"]] ["GetDesktopSettings"] ["GetDesktopSettings" [""]]]""");
        Assert.Equal("Success", success.m_strName);
        Assert.Equal(3, success.children.Count);

        // The handle-map request without a Drawing attribute yields a Failure child, yet the
        // following request still runs and answers, and the whole batch becomes Failure.
        var failure = Call(uiApp, "ProcessCommandBatch", """["Batch" ["UpdateHandleMap" ["DwgHdlMap"]] ["GTechGetEprops" ["a"]]]""");
        Assert.Equal("Failure", failure.m_strName);
        Assert.Equal(new[] { "Failure", "" }, failure.children.Select(c => c.m_strName));
        // Each batch raises CurrentId by one, so two batches add 2, and Processing is cleared once
        // a batch ends.
        Assert.Equal(before + 2, CommandBatchInfo.CurrentId);
        Assert.False(CommandBatchInfo.Processing);
    }

    [Fact]
    public void HandleMapTurnsIdsIntoUniqueIdsForItsOwnProjectOnly()
    {
        // The Drawing attribute's second value must equal the project information UniqueId, or the
        // whole map answers Failure.
        var document = new Document();
        var uiApp = Application(document);
        var wall = document.AddElement(new Wall());
        var material = document.AddElement(new Material());
        var top = document.AddElement(new SpatialElement());
        var bottom = document.AddElement(new SpatialElement());
        var project = document.ProjectInformation.UniqueId;
        // H entries map a wall Id to its UniqueId, while a material Id stays as it is. Composite
        // keys swap every id inside, keep suffixes such as the trailing i, and turn the dashes
        // between rooms into equals signs. H3 with an empty value and H4 with an unknown id are
        // dropped.
        string Map(string projectId) => $$"""
            ["DwgHdlMap" "Drawing"="A-1","{{projectId}}" "H1"="1A","{{wall.Id}}" "H2"="2B","{{material.Id}}" "EH2D"="3C","{{wall.Id}}|x|{{wall.Id}}i"
             "EH3D"="4D","{{material.Id}}#P|{{top.Id}}-{{bottom.Id}}-5" "EH3D"="5E","{{material.Id}}#Q" "H3"="6F","" "H4"="7G","999999"]
            """;

        Assert.Equal("Failure", Call(uiApp, "UpdateHandleMap", Map("another project")).m_strName);
        var answer = Call(uiApp, "UpdateHandleMap", Map(project));

        // The answer appends the integer 1 after the drawing name and project id. Skip(1) below
        // relies on Drawing coming first.
        Assert.Equal(new object[] { "A-1", project, 1 }, answer.findAttr("Drawing").m_values);
        var values = answer.m_attrs.Skip(1).Select(a => $"{a.m_strName}:{a.m_values[0]}:{a.m_values[1]}").ToList();
        Assert.Equal(new[]
        {
            $"H1:1A:{wall.UniqueId}",
            $"H2:2B:{material.Id}",
            $"EH2D:3C:{wall.UniqueId}|x|{wall.UniqueId}i",
            $"EH3D:4D:{material.UniqueId}#P|{top.UniqueId}={bottom.UniqueId}=5",
            $"EH3D:5E:{material.UniqueId}#Q",
        }, values);
    }

    [Fact]
    public void SelectElementAnswersThePickedElementAlsoInsideALink()
    {
        // A plain pick answers the element's UniqueId in RetCode. Picking a link instance takes a
        // second pick inside the link, so two queued picks serve one call, and the answer is the
        // linked wall's UniqueId.
        var document = new Document();
        var linked = new Document();
        var linkedWall = linked.AddElement(new Wall());
        var link = document.AddElement(new RevitLinkInstance { LinkDocument = linked });
        var wall = document.AddElement(new Wall());
        var uiApp = Application(document);
        var picks = uiApp.ActiveUIDocument.Selection.Picks;

        picks.Enqueue(new[] { new Reference(wall.Id) });
        Assert.Equal(wall.UniqueId, Call(uiApp, "GTechSelectElement", "[\"\"]").findAttr("RetCode").m_values[0]);
        picks.Enqueue(new[] { new Reference(link.Id) });
        picks.Enqueue(new[] { new Reference(link.Id, linkedElementId: linkedWall.Id) });
        Assert.Equal(linkedWall.UniqueId, Call(uiApp, "GTechSelectElement", "[\"\"]").findAttr("RetCode").m_values[0]);
        // After a cancelled pick the command is still found, but its answer is null.
        picks.Enqueue(null);
        Assert.Null(Call(uiApp, "GTechSelectElement", "[\"\"]"));
    }

    /// <summary>
    /// A request as the CAD program hands it over: the command and the node in a buffer of the size it
    /// states; the answer's text, or null.
    /// </summary>
    private static unsafe string Request(UIApplication uiApp, string command, string node, int size = 4096)
    {
        // The buffer is always 4096 bytes; size only tells ProcessRequest how much room it may
        // assume.
        _ = AddIn.Locator;
        var buffer = new byte[4096];
        // The leading short is the byte offset of the node text: two bytes for the short plus the
        // UTF-16 command and its terminator. "GTechGetEprops" has 14 characters, so the offset is
        // 2 + 15 * 2 = 32.
        fixed (byte* start = buffer)
        {
            *(short*)start = (short)(2 + (command.Length + 1) * 2);
            var text = (char*)(start + 2);
            foreach (var c in command + "\0" + node + "\0")
                *text++ = c;
            var answered = CmdHandler.ProcessRequest(uiApp, start, size);
            // On return the first four bytes hold 1 when answered and 0 otherwise, and the answer
            // text follows as null-terminated UTF-16 from byte 4.
            Assert.Equal(answered ? 1u : 0u, *(uint*)start);
            return answered ? new string((char*)(start + 4)) : null;
        }
    }

    [Fact]
    public void RequestsThroughTheBufferReachTheirCommand()
    {
        var uiApp = Application(new Document());
        Assert.Equal("[\"\" \"RetCode\"=\"eOk\"]", Request(uiApp, "GTechGetEprops", "[\"\"]"));
        Assert.Null(Request(uiApp, "NoSuchCommand", "[\"\"]"));
        // A stated size of 40 bytes is too small for this exchange and throws ArgumentException.
        Assert.Throws<ArgumentException>(() => Request(uiApp, "GetDesktopSettings", "[\"\"]", 40));
    }

    [Fact]
    public void BatchOfModelChangesLandsEveryChangeAndBindsMissingParameters()
    {
        // WriteMetaDataToElem finds elements by Id or UniqueId and writes Attributes as parameters
        // and EED into EedManager's parameter. The missing Note parameter is bound to the wall
        // category, so even the unwritten wall gets it but the pipe does not. The shared-parameter
        // file the user had set is restored afterwards.
        var document = new Document();
        var walls = Category.GetCategory(document, BuiltInCategory.OST_Walls);
        var wall = document.AddElement(new Wall { Category = walls });
        var otherWall = document.AddElement(new Wall { Category = walls });
        var unwrittenWall = document.AddElement(new Wall { Category = walls });
        var pipe = document.AddElement(new Autodesk.Revit.DB.Plumbing.Pipe { Category = Category.GetCategory(document, BuiltInCategory.OST_PipeCurves) });
        var level = document.AddElement(new Level());
        var userFile = Path.Combine(AddIn.AppData, "user shared parameters.txt");
        document.Application.SharedParametersFilename = userFile;

        var answer = Request(Application(document), "ProcessCommandBatch", $$"""
            ["Batch" ["WriteMetaDataToElem" ["" "elementId"="{{wall.Id}}" ["Attributes" "Note"="first"] ["EED" "Layer"="A"]]
                                            ["" "elementId"="{{otherWall.UniqueId}}" ["Attributes" "Note"="second"]]]
                     ["InitPelrivioProjectId" [""]] ["DeleteInstance" ["" "id"="{{level.UniqueId}}"]]]
            """);

        // One Success answer per written element, and empty-named answers for the project id and
        // the delete, giving four children for three commands.
        Assert.Equal("""["Success" ["Success"] ["Success"] [""] [""]]""", answer);
        Assert.Equal(("first", "second"), (wall.LookupParameter("Note").AsString(), otherWall.LookupParameter("Note").AsString()));
        Assert.Contains("Layer", wall.LookupParameter(EedManager.ParameterName).AsString());
        Assert.True(Guid.TryParse(document.ProjectInformation.LookupParameter("LIN_PROJECT_ID").AsString(), out _));
        Assert.Null(document.GetElement(level.Id));
        Assert.NotNull(unwrittenWall.LookupParameter("Note"));
        Assert.Null(pipe.LookupParameter("Note"));
        Assert.Equal(userFile, document.Application.SharedParametersFilename);
    }

    [Fact]
    public void BatchWithACancelledPickAnswersTheOtherCommands()
    {
        // The cancelled pick adds no answer entry, yet the batch still succeeds with the settings
        // answer alone.
        var answer = Request(Application(new Document()), "ProcessCommandBatch", """["Batch" ["GTechSelectElement" [""]] ["GetDesktopSettings" [""]]]""");
        Assert.Equal("""["Success" ["" "MASSSTAB"="0" "ZEICHNUNGSEINHEIT"="1"]]""", answer);
    }

    [Fact]
    public void LinkedElementsHandleDeletesNothingInTheActiveModel()
    {
        var document = new Document();
        var linked = new Document();
        var level = document.AddElement(new Level());
        var linkedWall = linked.AddElement(new Wall());
        document.AddElement(new RevitLinkInstance { LinkDocument = linked });
        // The linked wall and the host level share an Id, which is the collision this test depends
        // on.
        Assert.Equal(level.Id, linkedWall.Id);

        // Where no WPF is loaded, the failure message throws and the batch answers Failure.
        Request(Application(document), "ProcessCommandBatch", $$"""["Batch" ["DeleteInstance" ["" "id"="{{linkedWall.UniqueId}}"]]]""");

        // The level with the same Id survives, and the linked wall stays in its own document.
        Assert.Same(level, document.GetElement(level.Id));
        Assert.Same(linkedWall, linked.GetElement(linkedWall.Id));
    }
}
