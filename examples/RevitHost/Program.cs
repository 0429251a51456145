// Plays Revit's part for the add-in, and no more: reads the .addin manifest, creates its
// application class, starts it, opens a small model, raises the events Revit raises, runs the
// queued external events and shuts the add-in down, printing what happens. It also plays the CAD
// program: each line of the file named as argument (else of standard input) is a request, the
// command name and the request node's text, handed to the CAD connector as the CAD program does,
// or the user's next pick: "pick" and the element ids or x,y,z points picked, a bare "pick" cancelling.
using System.Reflection;
using System.Xml.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using pelriVio.Revit.Framework;

var folder = AppContext.BaseDirectory;
var manifest = XDocument.Load(Path.Combine(folder, "pelriVio.addin")).Root.Element("AddIn");
var assemblyPath = Path.Combine(folder, manifest.Element("Assembly").Value);
var className = manifest.Element("FullClassName").Value;
Console.WriteLine($"manifest: {className} in {Path.GetFileName(assemblyPath)}");

var application = (IExternalApplication)Assembly.LoadFrom(assemblyPath).CreateInstance(className);
var uiApplication = new UIApplication();
var controlledApplication = new UIControlledApplication(uiApplication);
FrameworkController.DocumentSwitched += (_, e) => Console.WriteLine($"DocumentSwitched: '{e.PreviousDocument?.Title}' -> '{e.CurrentDocument?.Title}'");
Console.WriteLine($"OnStartup: {application.OnStartup(controlledApplication)}");
Console.WriteLine("modules: " + string.Join(", ", pelriVio.Core.DependencyInjection.Locator.Instance
    .GetExportedValues<IExtensionModuleController>().Select(m => m.GetType().FullName).Order()));

var document = new Document { Title = "Small model", PathName = Path.Combine(folder, "Small model.rvt") };
var level = document.AddElement(new Level { Name = "Level 0" });
var plan = document.AddElement(new View { Name = "Level 0 plan" });
var view3D = document.AddElement(new View3D { Name = "{3D}" });
document.AddElement(new Wall { Name = "Wall", Width = 0.8, Location = new LocationCurve(Line.CreateBound(XYZ.Zero, new XYZ(20, 0, 0))) });
document.ActiveView = plan;
uiApplication.ActiveUIDocument = new UIDocument(document);
Console.WriteLine($"opened: {document.Title} with {new FilteredElementCollector(document).GetElementCount()} elements");

controlledApplication.ControlledApplication.RaiseDocumentOpened(document);
controlledApplication.RaiseViewActivated(null, plan);
document.ActiveView = view3D;
controlledApplication.RaiseViewActivated(plan, view3D);
controlledApplication.RaiseSelectionChanged(document, new List<ElementId> { level.Id });
Console.WriteLine($"external events run: {ExternalEvent.RunPending(uiApplication)}");

var requests = args.Length > 0 ? File.ReadLines(args[0]) : Console.IsInputRedirected ? ReadLines(Console.In) : Enumerable.Empty<string>();
foreach (var line in requests.Where(l => l.Trim().Length > 0))
{
    var split = line.IndexOf(' ');
    var command = split < 0 ? line : line[..split];
    if (command == "pick")
    {
        // The user's next pick: element ids or x,y,z points; a bare pick line cancels it.
        var picked = line[4..].Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Pick).ToList();
        uiApplication.ActiveUIDocument.Selection.Picks.Enqueue(picked.Count > 0 ? picked : null);
        Console.WriteLine($"pick: {(picked.Count > 0 ? line[5..] : "(cancelled)")}");
        continue;
    }

    Console.WriteLine($"request: {line}");
    Console.WriteLine($"answer: {Request(uiApplication, command, split < 0 ? string.Empty : line[(split + 1)..])}");
    Console.WriteLine($"external events run: {ExternalEvent.RunPending(uiApplication)}");
}

controlledApplication.ControlledApplication.RaiseDocumentClosing(document);
Console.WriteLine($"OnShutdown: {application.OnShutdown(controlledApplication)}");

static Reference Pick(string text)
{
    var point = text.Split(',').Select(n => double.Parse(n, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
    return point.Length == 3 ? new Reference(ElementId.InvalidElementId, new XYZ(point[0], point[1], point[2])) : new Reference(new ElementId(long.Parse(text)));
}

static IEnumerable<string> ReadLines(TextReader reader)
{
    for (var line = reader.ReadLine(); line != null; line = reader.ReadLine())
        yield return line;
}

// The CAD program's side of a request buffer: the command as a length-prefixed UTF-16 string,
// then the node text, zero-terminated; the answer is a status and the answer node's text.
static unsafe string Request(UIApplication uiApplication, string command, string nodeText)
{
    const int size = 1 << 16;
    var buffer = (byte*)System.Runtime.InteropServices.NativeMemory.AllocZeroed(size);
    try
    {
        *(short*)buffer = (short)(2 + (command.Length + 1) * 2);
        var text = (char*)(buffer + 2);
        foreach (var c in command + "\0" + nodeText + "\0")
            *text++ = c;

        pelriVio.Revit.CadConnector.CmdHandler.ProcessRequest(uiApplication, buffer, size);
        return *(uint*)buffer == 1 ? new string((char*)(buffer + 4)) : "(none)";
    }
    finally
    {
        System.Runtime.InteropServices.NativeMemory.Free(buffer);
    }
}
