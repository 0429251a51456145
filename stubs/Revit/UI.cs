// Stand-in for the Revit API (Autodesk.Revit.UI, .UI.Events, .UI.Selection, .ApplicationServices)
// and the updater and failure types of Autodesk.Revit.DB. The host raises the application's
// events and runs the queued external events, as Revit does when idle; picks are answered from
// a queue the host fills, an empty entry being a cancelled pick.
namespace Autodesk.Revit.DB
{
    public class AddInId
    {
        public AddInId(Guid value) => Value = value;
        public Guid Value { get; }
    }

    public class UpdaterId
    {
        public UpdaterId(AddInId addInId, Guid updaterGuid)
        {
            AddInId = addInId;
            UpdaterGuid = updaterGuid;
        }

        public AddInId AddInId { get; }
        public Guid UpdaterGuid { get; }
    }

    public enum ChangePriority
    {
        Annotations = 13,
    }

    public class UpdaterData
    {
        /// <summary>stand-in: the document and the elements an updater is told about.</summary>
        public UpdaterData(Document document, ICollection<ElementId> modifiedElementIds)
        {
            Document = document;
            ModifiedElementIds = modifiedElementIds;
        }

        private Document Document { get; }
        private ICollection<ElementId> ModifiedElementIds { get; }
        public Document GetDocument() => Document;
        public ICollection<ElementId> GetModifiedElementIds() => ModifiedElementIds;
    }

    public interface IUpdater
    {
        void Execute(UpdaterData data);
        string GetAdditionalInformation();
        ChangePriority GetChangePriority();
        UpdaterId GetUpdaterId();
        string GetUpdaterName();
    }

    /// <summary>
    /// A kind of change that triggers an updater; the stand-in's changes are of any kind.
    /// </summary>
    public class ChangeType
    {
    }

    /// <summary>
    /// The registered updaters and their triggers; an updater runs only for the changed elements its
    /// triggers match, as Revit runs it.
    /// </summary>
    public static class UpdaterRegistry
    {
        private static readonly Dictionary<Guid, IUpdater> updaters_ = new();
        private static readonly Dictionary<Guid, List<ElementFilter>> triggers_ = new();

        public static void RegisterUpdater(IUpdater updater)
        {
            if (!updaters_.TryAdd(updater.GetUpdaterId().UpdaterGuid, updater))
                throw new ArgumentException("The updater is already registered.", nameof(updater));
            triggers_[updater.GetUpdaterId().UpdaterGuid] = new();
        }

        public static bool IsUpdaterRegistered(UpdaterId id) => updaters_.ContainsKey(id.UpdaterGuid);

        public static void AddTrigger(UpdaterId id, ElementFilter filter, ChangeType change)
        {
            if (!triggers_.TryGetValue(id.UpdaterGuid, out var triggers))
                throw new ArgumentException("The updater is not registered.", nameof(id));
            triggers.Add(filter);
        }

        /// <summary>stand-in: Revit runs the registered updaters after elements of the document changed.</summary>
        public static void ElementsModified(Document document, ICollection<ElementId> modifiedElementIds)
        {
            foreach (var (guid, updater) in updaters_.ToList())
            {
                var triggered = modifiedElementIds
                    .Where(id => document.GetElement(id) is { } element && triggers_[guid].Any(filter => filter.PassesFilter(element))).ToList();
                if (triggered.Count > 0)
                    updater.Execute(new UpdaterData(document, triggered));
            }
        }
    }

    public enum FailureResolutionType
    {
        Invalid = 0,
        MoveElements,
        SetValue,
        FixElements,
        UnlockConstraints,
        ShowElements,
        CreateElements,
        DeleteElements,
        DetachElements,
    }

    public class FailureMessageAccessor
    {
        private readonly List<FailureResolutionType> resolutions_;

        /// <summary>stand-in: a failure message offering the given resolutions.</summary>
        public FailureMessageAccessor(IEnumerable<FailureResolutionType> resolutions) => resolutions_ = resolutions.ToList();

        public FailureResolutionType CurrentResolutionType { get; private set; } = FailureResolutionType.Invalid;
        public bool HasResolutions() => resolutions_.Count > 0;
        public bool HasResolutionOfType(FailureResolutionType type) => resolutions_.Contains(type);
        public void SetCurrentResolutionType(FailureResolutionType resolutionType)
        {
            if (!HasResolutionOfType(resolutionType))
                throw new ArgumentException("The failure has no resolution of that type.", nameof(resolutionType));
            CurrentResolutionType = resolutionType;
        }
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Events;

    public class Application
    {
        public string SharedParametersFilename { get; set; } = string.Empty;

        /// <summary>
        /// The shared parameter file the setting names; null when it does not exist.
        /// </summary>
        public DefinitionFile OpenSharedParameterFile() => File.Exists(SharedParametersFilename) ? new DefinitionFile(SharedParametersFilename) : null;
    }

    public class ControlledApplication
    {
        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;
        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;

        /// <summary>stand-in: raised by the host as Revit raises them.</summary>
        public void RaiseDocumentOpened(Document document) => DocumentOpened?.Invoke(this, new DocumentOpenedEventArgs(document));
        public void RaiseDocumentClosing(Document document) => DocumentClosing?.Invoke(this, new DocumentClosingEventArgs(document));
    }
}

namespace Autodesk.Revit.UI
{
    using Autodesk.Revit.ApplicationServices;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI.Events;

    public enum Result
    {
        Failed = -1,
        Succeeded = 0,
        Cancelled = 1,
    }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class UIControlledApplication
    {
        private readonly Dictionary<string, AddInCommandBinding> bindings_ = new();

        /// <summary>stand-in: the UI application Revit passes as the sender of its UI events.</summary>
        public UIControlledApplication(UIApplication uiApplication = null) => UIApplication = uiApplication;

        public UIApplication UIApplication { get; }
        public ControlledApplication ControlledApplication { get; } = new();
        public AddInId ActiveAddInId { get; set; } = new(Guid.NewGuid());

        public event EventHandler<ViewActivatedEventArgs> ViewActivated;
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        /// <summary>stand-in: raised by the host when a view becomes active.</summary>
        public void RaiseViewActivated(View previousView, View currentView)
            => ViewActivated?.Invoke(UIApplication, new ViewActivatedEventArgs(currentView.Document, previousView, currentView));

        /// <summary>stand-in: raised by the host when the user selects other elements.</summary>
        public void RaiseSelectionChanged(Document document, ICollection<ElementId> selectedElementIds)
            => SelectionChanged?.Invoke(UIApplication, new SelectionChangedEventArgs(document, selectedElementIds));

        public AddInCommandBinding CreateAddInCommandBinding(RevitCommandId revitCommandId)
        {
            if (!bindings_.TryGetValue(revitCommandId.Name, out var binding))
                bindings_[revitCommandId.Name] = binding = new AddInCommandBinding();
            return binding;
        }
    }

    public class UIApplication
    {
        public UIDocument ActiveUIDocument { get; set; }

        public IntPtr MainWindowHandle { get; set; }
    }

    public class UIDocument
    {
        public UIDocument(Document document)
        {
            Document = document;
            Selection = new Autodesk.Revit.UI.Selection.Selection(document);
        }

        public Document Document { get; }
        public Autodesk.Revit.UI.Selection.Selection Selection { get; }
        public View ActiveView
        {
            get => Document.ActiveView;
            // Setting the view here switches it at once and raises no ViewActivated; Revit raises
            // that event when it activates a view, so here the host calls RaiseViewActivated
            // itself.
            set => Document.ActiveView = value;
        }

        /// <summary>
        /// This returns the active view even when it is not graphical, whereas Revit gives the last
        /// active graphical view in that case.
        /// </summary>
        public View ActiveGraphicalView => Document.ActiveView;
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    public enum ExternalEventRequest
    {
        Accepted,
        Pending,
        Denied,
        TimedOut,
    }

    public class ExternalEvent
    {
        private static readonly Queue<ExternalEvent> raised_ = new();
        private readonly IExternalEventHandler handler_;

        private ExternalEvent(IExternalEventHandler handler) => handler_ = handler;

        public static ExternalEvent Create(IExternalEventHandler handler) => new(handler);

        /// <summary>
        /// Queues the handler; it runs when the host runs the pending events.
        /// </summary>
        public ExternalEventRequest Raise()
        {
            lock (raised_)
            {
                if (raised_.Contains(this))
                    return ExternalEventRequest.Pending;
                raised_.Enqueue(this);
                return ExternalEventRequest.Accepted;
            }
        }

        /// <summary>stand-in: runs the raised events, as Revit does when it is idle; the count run.</summary>
        public static int RunPending(UIApplication application)
        {
            var count = 0;
            while (true)
            {
                ExternalEvent next;
                lock (raised_)
                {
                    if (!raised_.TryDequeue(out next))
                        return count;
                }

                next.handler_.Execute(application);
                count++;
            }
        }
    }

    public enum PostableCommand
    {
        ImportCAD,
    }

    public class RevitCommandId
    {
        private RevitCommandId(string name) => Name = name;

        public string Name { get; }

        public static RevitCommandId LookupPostableCommandId(PostableCommand postableCommand) => new("ID_" + postableCommand.ToString().ToUpperInvariant());
    }

    public enum TaskDialogResult
    {
        None = 0,
        Close = 8,
    }

    public static class TaskDialog
    {
        /// <summary>stand-in: the dialogs shown, as title and text; no window opens.</summary>
        public static List<(string Title, string Text)> Shown { get; } = new();

        /// <summary>
        /// Always returns Close, whereas Revit waits for the user and returns the button they
        /// chose.
        /// </summary>
        public static TaskDialogResult Show(string title, string mainInstruction)
        {
            Shown.Add((title, mainInstruction));
            return TaskDialogResult.Close;
        }
    }

    public class AddInCommandBinding
    {
        public event EventHandler<BeforeExecutedEventArgs> BeforeExecuted;

        /// <summary>stand-in: raised by the host before the bound command runs.</summary>
        public void RaiseBeforeExecuted(Document document) => BeforeExecuted?.Invoke(this, new BeforeExecutedEventArgs(document));
    }
}

namespace Autodesk.Revit.UI.Events
{
    using Autodesk.Revit.DB;

    public class ViewActivatedEventArgs : EventArgs
    {
        public ViewActivatedEventArgs(Document document, View previousActiveView, View currentActiveView)
        {
            Document = document;
            PreviousActiveView = previousActiveView;
            CurrentActiveView = currentActiveView;
        }

        public Document Document { get; }
        public View PreviousActiveView { get; }
        public View CurrentActiveView { get; }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
        private readonly Document document_;
        private readonly ICollection<ElementId> selected_;

        public SelectionChangedEventArgs(Document document, ICollection<ElementId> selectedElementIds)
        {
            document_ = document;
            selected_ = selectedElementIds;
        }

        public Document GetDocument() => document_;
        public ISet<ElementId> GetSelectedElements() => new HashSet<ElementId>(selected_);
    }

    public class BeforeExecutedEventArgs : EventArgs
    {
        public BeforeExecutedEventArgs(Document document) => ActiveDocument = document;
        public Document ActiveDocument { get; }
        public bool Cancel { get; set; }
    }

    public class ComboBoxCurrentChangedEventArgs : EventArgs
    {
    }

    public class ComboBoxDropDownOpenedEventArgs : EventArgs
    {
    }

    public class ComboBoxDropDownClosedEventArgs : EventArgs
    {
    }
}

namespace Autodesk.Revit.UI.Selection
{
    using Autodesk.Revit.DB;

    public enum ObjectType
    {
        Nothing = 0,
        Element = 1,
        PointOnElement = 2,
        Edge = 3,
        Face = 4,
        LinkedElement = 5,
    }

    public interface ISelectionFilter
    {
        bool AllowElement(Element elem);
        bool AllowReference(Reference reference, XYZ position);
    }

    public class Selection
    {
        private readonly Document document_;
        private ICollection<ElementId> selected_ = new List<ElementId>();

        internal Selection(Document document) => document_ = document;

        /// <summary>stand-in: what the user picks next; a null entry cancels that pick.</summary>
        public Queue<IList<Reference>> Picks { get; } = new();

        public ICollection<ElementId> GetElementIds() => selected_.ToList();
        public void SetElementIds(ICollection<ElementId> elementIds) => selected_ = elementIds.ToList();

        private IList<Reference> NextPick()
        {
            if (!Picks.TryDequeue(out var pick) || pick == null)
                throw new Autodesk.Revit.Exceptions.OperationCanceledException("The pick was cancelled.");
            return pick;
        }

        /// <summary>
        /// The object type and prompt are ignored and the first queued reference is returned; a
        /// queued empty list throws ArgumentOutOfRangeException here, whereas Revit waits for the
        /// user to pick.
        /// </summary>
        public Reference PickObject(ObjectType objectType) => NextPick()[0];
        public Reference PickObject(ObjectType objectType, string statusPrompt) => NextPick()[0];

        /// <summary>
        /// When no queued reference passes the filter this throws as a cancelled pick, whereas
        /// Revit keeps waiting until the user picks an allowed element or cancels.
        /// </summary>
        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
            => PickObjects(objectType, selectionFilter, statusPrompt).FirstOrDefault()
                ?? throw new Autodesk.Revit.Exceptions.OperationCanceledException("Nothing allowed was picked.");

        /// <summary>
        /// Queued references are filtered after the pick only by AllowElement, and those whose
        /// element is not in the document are dropped; AllowReference is never called, whereas
        /// Revit consults the filter while the user picks.
        /// </summary>
        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt)
            => NextPick().Where(r => document_.GetElement(r.ElementId) is { } element && selectionFilter.AllowElement(element)).ToList();
    }
}
