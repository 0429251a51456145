/*
 * Tests the bridge between the engine's Module1 entry points and the document model: issue
 * reporting and invalidation through IssueReporterImpl, module lookup by discipline key, the
 * dispatcher that defers work to an external event, and selection, pick and element queries
 * answered as element-id strings. It also covers duct lengths in spaces, fitting angles and
 * dimensions, system names, TecInfo keys and the routing of element changes to the updater. Model
 * builds a document, makes it active in a UIApplication and stores that in App.m_uiApp, so tests
 * that query the active document call it first. Handle and Text move strings into and out of a
 * NativeHandleWrapper through Module1.
 */
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using pelriVio.CadWrapper;
using pelriVio.Common.Issues;
using pelriVio.Revit.Framework;
using RevitCadWrapper;
using Xunit;

namespace pelriVio.Tests.Engine;

public unsafe class EngineWrapperTests
{
    /// <summary>
    /// AddIn.Locator is read first, so whatever its getter sets up is in place before the document
    /// and UIApplication are made. Storing the UIApplication in App.m_uiApp is what lets
    /// App.GetDocument return this document, as the selection test checks.
    /// </summary>
    private static (Document Document, UIApplication UIApplication) Model()
    {
        _ = AddIn.Locator;
        var document = new Document { Title = "Engine model" };
        var uiApp = new UIApplication { ActiveUIDocument = new UIDocument(document) };
        App.m_uiApp = uiApp;
        return (document, uiApp);
    }

    /// <summary>
    /// The string is pinned by the fixed statement, so its character pointer is valid only for the
    /// AssignString call that fills the fresh handle.
    /// </summary>
    private static NativeHandleWrapper Handle(string text)
    {
        var handle = new NativeHandleWrapper();
        fixed (char* chars = text)
            Module1.AssignString(&handle, chars);
        return handle;
    }

    /// <summary>
    /// Reads a handle back as text by passing its address as a NativeRecord8B to Module1.GetChars.
    /// </summary>
    private static string Text(NativeHandleWrapper handle) => new(Module1.GetChars((NativeRecord8B*)&handle));

    [Fact]
    public void IssuesAreReportedAfterTheirGroupAndInvalidationCopiesTheFilters()
    {
        // The reporter is cast to IssueReporterImpl to reach its events, and the handlers record
        // every event in the order it fires.
        var reporter = (IssueReporterImpl)AddIn.Locator.GetExportedValue<IIssueReporter>();
        var events = new List<(string Kind, Guid Group, object Detail)>();
        // Group events are recorded as the single discipline, a slash and the display name, which
        // is where the expected H/Analyse Heizung comes from.
        reporter.IssueGroupRegistered += (_, e) => events.Add(("group", e.GroupId, e.Disciplines.Single() + "/" + e.GroupDisplayName));
        reporter.IssuesReported += (_, e) => events.Add(("reported", e.GroupId, e.Issues));
        IssuesInvalidatedEventArgs invalidated = null;
        reporter.IssuesInvalidated += (_, e) => invalidated = e;
        var reports = new List<IssueReport> { new() };
        var heating = new Guid("B16BDC21-4D0E-4D09-B8D7-DD6428FC78B1");

        // Reporting for the heating module must first register its issue group and only then pass
        // on the issues, both under the same group id.
        reporter.ReportIssues(NativeRecord8F.ModuleKind.DT_AnalyseHeating, reports);
        var labels = new[] { "a", "b" };
        var states = new[] { 1, 2 };
        // Invalidation for DT_Analyse_TW must carry that module's group id, a copy of the labels
        // array (equal but not the same instance), the ints cast to IssueState, and the null issue
        // types as passed.
        reporter.InvalidateIssues(NativeRecord8F.ModuleKind.DT_Analyse_TW, labels, states, null);

        Assert.Equal(new[] { ("group", heating, (object)"H/Analyse Heizung"), ("reported", heating, reports) }, events);
        Assert.Equal(new Guid("508F97D0-16B3-461F-A1A1-27C1D4AAF597"), invalidated.GroupId);
        Assert.Equal(labels, invalidated.FilterLabels);
        Assert.NotSame(labels, invalidated.FilterLabels);
        Assert.Equal(new[] { (IssueState)1, (IssueState)2 }, invalidated.FilterIssueStates);
        Assert.Null(invalidated.FilterIssueTypes);
    }

    [Fact]
    public void DisciplineKeysLeadBackToTheirModuleType()
    {
        // Each discipline key maps to a ModuleType whose Key is that same key. An unknown key
        // gives null, and G gives a value equal to ModuleType.AnalyseGas.
        foreach (var key in new[] { "H", "K", "TW", "AW", "L", "G", "B" })
            Assert.Equal(key, ModuleType.TryGetModuleTypeFromDiscipline(key).Key);
        Assert.Null(ModuleType.TryGetModuleTypeFromDiscipline("X"));
        Assert.True(ModuleType.AnalyseGas.Equals(ModuleType.TryGetModuleTypeFromDiscipline("G")));
    }

    [Fact]
    public void DispatcherAndCommandsRunOnRevitsThreadWhenTheExternalEventRuns()
    {
        var (_, uiApp) = Model();
        var dispatcher = AddIn.Locator.GetExportedValue<IRevitDispatcher>();
        var ran = new List<UIApplication>();
        // Before any external event has run, the dispatcher has no application to hand out.
        Assert.False(dispatcher.TryGetApplication(out _));

        // Without an application, BeginInvoke only queues the action and returns false, and
        // InvokeCommand likewise leaves the engine command unsent.
        Assert.False(dispatcher.BeginInvoke(ran.Add));
        Assert.Empty(ran);
        AddIn.Locator.GetExportedValue<IAnalyseService>().InvokeCommand((int)NativeRecord8F.ModuleKind.DT_AnalyseHeating, "Analyse", "all");
        Assert.DoesNotContain("Command DT_AnalyseHeating Analyse all", Module1.Calls);

        // RunPending reports one external event run. That single run carries out both the queued
        // action and the queued command, and it gives the dispatcher its UIApplication.
        Assert.Equal(1, ExternalEvent.RunPending(uiApp));

        Assert.Equal(new[] { uiApp }, ran);
        Assert.Contains("Command DT_AnalyseHeating Analyse all", Module1.Calls);
        Assert.True(dispatcher.TryGetApplication(out var application));
        Assert.Same(uiApp, application);
        // Once the application is known and the caller is on the thread that ran the event,
        // BeginInvoke runs the action at once and returns true, so the list grows to two.
        Assert.True(dispatcher.BeginInvoke(ran.Add));
        Assert.Equal(2, ran.Count);

        var threads = new List<Thread>();
        var answered = true;
        // From another thread, BeginInvoke returns false and only queues. The action later runs on
        // whichever thread calls RunPending, which here is the test thread.
        var worker = new Thread(() => answered = dispatcher.BeginInvoke(_ => threads.Add(Thread.CurrentThread)));
        worker.Start();
        worker.Join();
        Assert.False(answered);
        Assert.Empty(threads);
        Assert.Equal(1, ExternalEvent.RunPending(uiApp));
        Assert.Equal(new[] { Thread.CurrentThread }, threads);
        // The command is also written, prefixed with [NetCalc], to the single log file in the Logs
        // folder under AddIn.AppData.
        Assert.Contains("[NetCalc] Command DT_AnalyseHeating Analyse all",
            File.ReadAllText(Directory.GetFiles(Path.Combine(AddIn.AppData, "pelriVio", "Logs"), "pelriVio_*.log").Single()));

        // Stress check: a sender thread runs the worker 20000 times while the test thread keeps
        // calling Execute. One more Execute after the sender ends drains whatever was queued after
        // the loop's last pass, and the count must then reach exactly 20000, so no queued action
        // may be lost.
        var handler = new TaskExecutionHandler { pendingActions = new() };
        var queued = 0;
        var delayed = new AsyncInvokeWorker(handler, 0, _ => queued++);
        var sender = new Thread(() =>
        {
            for (var i = 0; i < 20000; i++)
                delayed.Run();
        });
        sender.Start();
        while (sender.IsAlive)
            handler.Execute(uiApp);
        handler.Execute(uiApp);
        Assert.Equal(20000, queued);
    }

    [Fact]
    public void SelectionAndPicksAreAnsweredAsElementIds()
    {
        var (document, uiApp) = Model();
        var pipe = document.AddElement(new Pipe());
        var insulation = document.AddElement(new PipeInsulation { HostElementId = pipe.Id });
        document.ActiveView = document.AddElement(new View());
        var target = new NativeHandleWrapper();

        uiApp.ActiveUIDocument.Selection.SetElementIds(new[] { pipe.Id });
        // With exactly one element selected, TrySelectSingleElementToString writes that element's
        // id as text into the target handle. With two elements selected, it returns false.
        Assert.True(Module1.TrySelectSingleElementToString(null, &target));
        Assert.Equal(pipe.Id.ToString(), Text(target));
        uiApp.ActiveUIDocument.Selection.SetElementIds(new[] { pipe.Id, insulation.Id });
        Assert.False(Module1.TrySelectSingleElementToString(null, &target));

        var prompt = Handle("Pick");
        // A pick on the insulation is answered with its host pipe's id, because the insulation's
        // HostElementId points at the pipe. A null pick makes PickElementIntoString return false.
        uiApp.ActiveUIDocument.Selection.Picks.Enqueue(new[] { new Reference(insulation.Id) });
        Assert.True(Module1.PickElementIntoString(null, &prompt, &target));
        Assert.Equal(pipe.Id.ToString(), Text(target));
        uiApp.ActiveUIDocument.Selection.Picks.Enqueue(null);
        Assert.False(Module1.PickElementIntoString(null, &prompt, &target));

        Assert.Same(document, App.GetDocument());
        // With no active UI document, App.GetDocument returns null instead of throwing.
        uiApp.ActiveUIDocument = null;
        Assert.Null(App.GetDocument());
    }

    [Fact]
    public void ElementQueriesAnswerFromTheDocument()
    {
        var (document, _) = Model();
        var placed = document.AddElement(new FamilyInstance { Location = new LocationPoint(new XYZ(1, 2, 3)) });
        var curve = document.AddElement(new Pipe { Location = new LocationCurve(Line.CreateBound(XYZ.Zero, new XYZ(10, 0, 0))) });
        var part = document.AddElement(new FabricationPart { ItemCustomId = 20, IsStraight = true });
        document.AddElement(new Family { Name = "Valve DN50" });
        // Builds three levels at elevations 0, 3 and 6. Only the lowest carries
        // DATUM_CURVE_ELEMENT_IS_SPECIAL_PARAM, and the level at 6 is expected at index 1.
        var levels = new[] { 0.0, 3.0, 6.0 }.Select(z => document.AddElement(new Level { Elevation = z, Category = Category.GetCategory(document, BuiltInCategory.OST_Levels) })).ToList();
        levels[0].Parameters[BuiltInParameter.DATUM_CURVE_ELEMENT_IS_SPECIAL_PARAM] = new Parameter(1);

        var position = new ov();
        var code = Handle(placed.Id.ToString());
        // A family instance located by a point reports that point as its insert position. A pipe
        // located by a curve has no insert position and is not a fabrication part either.
        Assert.True(Module1.TryGetInsertPosition(null, &code, &position));
        Assert.Equal((1.0, 2.0, 3.0), (position.X, position.Y, position.Z));
        code = Handle(curve.Id.ToString());
        Assert.False(Module1.TryGetInsertPosition(null, &code, &position));
        Assert.False(Module1.IsFabricationPartElement(null, &code));
        code = Handle(part.Id.ToString());
        Assert.True(Module1.IsFabricationPartElement(null, &code));
        // A FabricationPart with IsStraight set and ItemCustomId 20 passes both the straight check
        // and the item-code check.
        Assert.True(Module1.IsStraightFabricationPart(part));
        Assert.True(Module1.IsFabricationItemCodeValid(part));
        var family = Handle("Valve DN50");
        // FamilyExists matches the family by its whole name, so Valve DN50 is found and Valve DN65
        // is not.
        Assert.True(Module1.FamilyExists(null, &family));
        family = Handle("Valve DN65");
        Assert.False(Module1.FamilyExists(null, &family));
        // The standards folder must lie under the folder of the assembly that holds App.
        Assert.StartsWith(Path.GetDirectoryName(typeof(App).Assembly.Location), Module1.GetStandardsFolder(false, null));
        var level = Handle(levels[2].Id.ToString());
        Assert.Equal(1, Module1.GetLevelIndex(null, &level));
    }

    [Fact]
    public void DuctLengthInsideASpaceIsThePartOfItsLineInTheSpacesSolid()
    {
        var (document, _) = Model();
        // Worked case: the space is the box from (0,0,0) to (4,5,3), and the duct runs along X
        // from -2 to 10 at y=1, z=1. Only the stretch from x=0 to x=4 lies inside, so the expected
        // length is 4.
        var space = document.AddElement(new Space { Volume = 60, Geometry = new GeometryElement(new[] { Revit.Model.Box(XYZ.Zero, new XYZ(4, 5, 3)) }) });
        var duct = document.AddElement(new Duct { Location = new LocationCurve(Line.CreateBound(new XYZ(-2, 1, 1), new XYZ(10, 1, 1))) });
        var ductId = Handle(duct.Id.ToString());
        var spaceId = Handle(space.Id.ToString());

        Assert.Equal(4, Module1.GetDuctLengthInSpace(null, &ductId, &spaceId), 9);
        // With the space's Volume set to 0 the length comes out 0, although its geometry is
        // unchanged.
        space.Volume = 0;
        Assert.Equal(0, Module1.GetDuctLengthInSpace(null, &ductId, &spaceId));
    }

    /// <summary>
    /// Builds a round connector of the given radius whose coordinate system is a copy of the
    /// identity, with Origin moved and BasisZ set to direction. The var pattern always matches, so
    /// the null branch is never taken.
    /// </summary>
    private static Connector Connector(XYZ direction, XYZ origin = null, double radius = 0.5)
        => new()
        {
            Shape = ConnectorProfileType.Round,
            Radius = radius,
            CoordinateSystem = Transform.Identity is var t ? new Transform(t) { Origin = origin ?? XYZ.Zero, BasisZ = direction } : null,
        };

    /// <summary>
    /// Wraps a MechanicalFitting of the given PartType, holding the given connectors, in a
    /// FamilyInstance added to the document, because the angle and dimension queries take the
    /// instance.
    /// </summary>
    private static FamilyInstance Fitting(Document document, PartType partType, params Connector[] connectors)
    {
        var fitting = new MechanicalFitting { PartType = partType };
        foreach (var connector in connectors)
            fitting.ConnectorManager.Connectors.Insert(connector);
        return document.AddElement(new FamilyInstance { MEPModel = fitting });
    }

    [Fact]
    public void ConnectorAnglesOfElbowsAndTeesAndFittingDimensions()
    {
        var (document, _) = Model();
        var elbow = Fitting(document, PartType.Elbow, Connector(XYZ.BasisX), Connector(XYZ.BasisY));
        var straight = Fitting(document, PartType.Elbow, Connector(XYZ.BasisX), Connector(XYZ.BasisX.Negate()));
        var tee = Fitting(document, PartType.Tee, Connector(XYZ.BasisX), Connector(XYZ.BasisX.Negate()), Connector(new XYZ(1, 1, 0).Normalize()));

        // Elbow connectors facing X and Y meet at 90 degrees, and an elbow whose connectors face
        // straight apart gives -1. The tee gives 45, the angle between its branch (1,1,0) and the
        // X run.
        Assert.Equal(90, Module1.GetElementAngle(elbow, XYZ.Zero, XYZ.Zero), 9);
        Assert.Equal(-1, Module1.GetElementAngle(straight, XYZ.Zero, XYZ.Zero));
        Assert.Equal(45, Module1.GetElementAngle(tee, XYZ.Zero, XYZ.Zero), 9);
        Connector start = Connector(new XYZ(1, 1, 0).Normalize()), end = Connector(new XYZ(1, 1, 0).Normalize()), middle = Connector(XYZ.BasisZ);
        // Start and end facing the same diagonal, with the middle facing Z, count as aligned.
        // Turning end to the opposite diagonal makes them not aligned.
        Assert.True(Module1.AreConnectorsAligned(null, &start, &end, &middle));
        end = Connector(new XYZ(-1, -1, 0).Normalize());
        Assert.False(Module1.AreConnectorsAligned(null, &start, &end, &middle));

        // A reducer going from radius 0.5 at the origin to 0.25 at (2,0,0) yields dimensions,
        // while the straight elbow does not. The values written to the out arguments are not
        // checked.
        var reducer = Fitting(document, PartType.Undefined, Connector(XYZ.BasisX.Negate(), XYZ.Zero, 0.5), Connector(XYZ.BasisX, new XYZ(2, 0, 0), 0.25));
        Connector first = null, second = null;
        double length = 0, offset = 0, angle = 0;
        Assert.True(Module1.TryGetFittingDimensions(reducer, ref first, ref second, ref length, ref offset, ref angle));
        Assert.False(Module1.TryGetFittingDimensions(straight, ref first, ref second, ref length, ref offset, ref angle));
    }

    [Fact]
    public void SystemNameComesFromTheSystemTypeParameterOrTheConnectedSystems()
    {
        var (document, _) = Model();
        var pipeType = document.AddElement(new PipingSystemType { Name = "Heating supply" });
        var pipe = document.AddElement(new Pipe());
        // The pipe's system type is given as an element id through a parameter cast from a raw
        // number, and GetSystemName answers with that type's name.
        pipe.Parameters[(BuiltInParameter)(-1140334)] = new Parameter(pipeType.Id);
        var ductType = document.AddElement(new MechanicalSystemType { Name = "Supply air" });
        var system = document.AddElement(new MEPSystem { TypeId = ductType.Id });
        var fitting = Fitting(document, PartType.Elbow, Connector(XYZ.BasisX), Connector(XYZ.BasisY));
        foreach (Connector connector in fitting.MEPModel.ConnectorManager.Connectors)
            connector.MEPSystem = system;

        Assert.Equal("Heating supply", Module1.GetSystemName(pipe));
        // A fitting without that parameter lists the system type name of each connector's
        // MEPSystem, each followed by a semicolon, so its two connectors give Supply air twice. A
        // wall, which has neither, gives the empty string.
        Assert.Equal("Supply air;Supply air;", Module1.GetSystemName(fitting));
        Assert.Equal("", Module1.GetSystemName(document.AddElement(new Wall())));
    }

    [Fact]
    public void RoundToDecimalsKeepsTheDecimals()
    {
        // 3.456 rounded to 2 decimals gives 3.46. The midpoint 2.5 rounded to 0 decimals gives 3,
        // not the even 2.
        double value = 3.456;
        int decimals = 2;
        Assert.Equal(3.46, Module1.RoundToDecimals(ref value, ref decimals), 12);
        value = 2.5;
        decimals = 0;
        Assert.Equal(3, Module1.RoundToDecimals(ref value, ref decimals));
    }

    [Fact]
    public void TecInfosAreKeyedByFileAndIdAndEqualByRecord()
    {
        // Each record is 176 zeroed bytes read as an array of pointers, and only the first two
        // slots are filled.
        var record = (IntPtr*)NativeMemory.AllocZeroed(176);
        record[0] = Marshal.StringToHGlobalUni("abc");
        record[1] = Marshal.StringToHGlobalUni("H");
        var other = (IntPtr*)NativeMemory.AllocZeroed(176);

        // The key puts the second string before the first, so abc and H give #H:abc. Two TecInfos
        // over the same record are equal, and one over a different zeroed record is not.
        var info = new TecInfo((NativeRecord176B*)record);
        Assert.Equal("#H:abc", info.SerializationKey);
        Assert.True(info == new TecInfo((NativeRecord176B*)record));
        Assert.True(info != new TecInfo((NativeRecord176B*)other));
        Assert.False(info == null);
        Assert.Equal("#:", new TecInfo((NativeRecord176B*)other).SerializationKey);
    }

    [Fact]
    public void NetClassesGivenToTheEngineComeBackForTheirModuleOnly()
    {
        // Classes placed in Module1.NetClasses under the heating module come back for
        // AnalyseHeating as #H: keys, in the order given. None come back for AnalyseGas.
        Module1.NetClasses[NativeRecord8F.ModuleKind.DT_AnalyseHeating] = new() { ("abc", "H"), ("def", "H") };

        Assert.Equal(new[] { "#H:abc", "#H:def" }, new NetClassification(ModuleType.AnalyseHeating).GetTecInfos().Select(t => t.SerializationKey));
        Assert.Empty(new NetClassification(ModuleType.AnalyseGas).GetTecInfos());
    }

    [Fact]
    public void ChangeOfAPipeReachesTheLabelUpdaterAndOfAWallDoesNot()
    {
        var (document, _) = Model();
        var pipe = document.AddElement(new Pipe { Category = Category.GetCategory(document, BuiltInCategory.OST_PipeCurves) });
        var wall = document.AddElement(new Wall { Category = Category.GetCategory(document, BuiltInCategory.OST_Walls) });
        // Module1.Calls is shared, so its count is taken first and only the calls made after that
        // point are compared.
        var before = Module1.Calls.Count;

        // Changing a pipe and a wall together, and then the wall alone, must yield exactly one
        // ElementsModified call, for the pipe.
        UpdaterRegistry.ElementsModified(document, new[] { pipe.Id, wall.Id });
        UpdaterRegistry.ElementsModified(document, new[] { wall.Id });

        Assert.Equal(new[] { $"ElementsModified {pipe.Id}" }, Module1.Calls.Skip(before).Where(c => c.StartsWith("ElementsModified")));
    }
}
