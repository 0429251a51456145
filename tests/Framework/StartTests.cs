/*
 * Tests the add-in's start and shutdown cycle and its document-switch event. The locator must hold
 * each module controller once, selection changes raised by the application must reach
 * ISelectionService subscribers only while the controller is started, and DocumentSwitched must
 * fire only when a view of another document becomes active.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using pelriVio.Revit.Common.Interfaces;
using pelriVio.Revit.Framework;
using Xunit;

namespace pelriVio.Tests.Framework;

public class StartTests
{
    [Fact]
    public void StartComposesTheModulesAndShutdownStopsThem()
    {
        var locator = AddIn.Locator;
        var modules = locator.GetExportedValues<IExtensionModuleController>().Select(m => m.GetType().FullName).ToList();
        Assert.Contains("pelriVio.Revit.VoidPlanning.Shared.ModuleController", modules);
        Assert.Contains(typeof(SelectionService).FullName, modules);
        // No controller type may appear twice among the exports.
        Assert.Equal(modules.Count, modules.Distinct().Count());

        var document = new Document();
        var relayed = new List<ChangedSelectionEventArgs>();
        locator.GetExportedValue<ISelectionService>().SelectionChanged += (_, e) => relayed.Add(e);
        AddIn.Application.RaiseSelectionChanged(document, new[] { new ElementId(7L) });
        Assert.Equal(new ElementId(7L), Assert.Single(relayed).SelectedElementIds.Single());

        // After OnShutdown the raised selection is not relayed. OnStartup brings relaying back
        // without adding any module exports.
        Assert.Equal(Result.Succeeded, AddIn.Controller.OnShutdown(AddIn.Application));
        AddIn.Application.RaiseSelectionChanged(document, new[] { new ElementId(8L) });
        Assert.Single(relayed);

        Assert.Equal(Result.Succeeded, AddIn.Controller.OnStartup(AddIn.Application));
        Assert.Equal(modules.Count, locator.GetExportedValues<IExtensionModuleController>().Count());
        AddIn.Application.RaiseSelectionChanged(document, new[] { new ElementId(9L) });
        Assert.Equal(2, relayed.Count);
    }

    [Fact]
    public void DocumentSwitchedIsRaisedOnlyWhenAnotherDocumentBecomesActive()
    {
        _ = AddIn.Locator;
        var first = new Document { Title = "first" };
        var second = new Document { Title = "second" };
        View View(Document document) => document.AddElement(new View());
        var switches = new List<string>();
        EventHandler<DocumentSwitchedEventArgs> handler = (_, e) => switches.Add($"{e.PreviousDocument?.Title}>{e.CurrentDocument.Title}");
        // DocumentSwitched is static, so the handler is removed in finally and cannot outlive this
        // test.
        FrameworkController.DocumentSwitched += handler;
        try
        {
            var plan = View(first);
            AddIn.Application.RaiseViewActivated(null, plan);
            AddIn.Application.RaiseViewActivated(plan, View(first));
            AddIn.Application.RaiseViewActivated(plan, View(second));
        }
        finally
        {
            FrameworkController.DocumentSwitched -= handler;
        }

        // Only the ending of the first event is checked. Activating another view of the first
        // document raises nothing, and moving to the second document raises first>second.
        Assert.EndsWith("first", switches[0]);
        Assert.Equal(new[] { "first>second" }, switches.Skip(1));
    }
}
