using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace pelriVio.Revit.Framework
{
    /// <summary>
    /// A module of the add-in, started and shut down with it.
    /// </summary>
    public interface IExtensionModuleController
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public class DocumentSwitchedEventArgs : EventArgs
    {
        public DocumentSwitchedEventArgs(Document previousDocument, Document currentDocument)
        {
            PreviousDocument = previousDocument;
            CurrentDocument = currentDocument;
        }

        public Document PreviousDocument { get; }
        public Document CurrentDocument { get; }
    }

    /// <summary>
    /// Runs tasks on Revit's API thread.
    /// </summary>
    public interface IRevitDispatcher
    {
        bool Invoke(Action<UIApplication> task);
        bool BeginInvoke(Action<UIApplication> task);
        void AsyncInvoke(Action<UIApplication> task);
        void AsyncInvoke(Action<UIApplication> task, int waitMS);
        bool TryGetApplication(out UIApplication application);
    }

    /// <summary>
    /// Starts analyses of the calculation engine and removes their highlights.
    /// </summary>
    public interface IAnalyseService
    {
        void InvokeCommand(int moduleType, string command, string option);
        void RemoveHighlights(UIDocument uidoc);
    }

    /// <summary>
    /// The engine's help, news, tutorials, idea channel, updater and dialogs.
    /// </summary>
    public interface IBasicUIService
    {
        void StartHelp();
        void ShowNewFeatures();
        void ShowTutorials();
        void ShowIdeaChannel();
        void StartOnlineUpdater();
        void ShowSystemClasses(UIApplication uiapp);
        void ShowWohnungsstation(UIApplication uiapp);
    }

    /// <summary>
    /// A marker shown at a point of the model.
    /// </summary>
    public interface ILocationMarker
    {
        XYZ LocationPoint { get; }
        string ImagePath { get; }
    }
}

namespace pelriVio.Revit.Common.Interfaces
{
    using pelriVio.Revit.Framework;

    public interface IDesktopService
    {
        void NavigateTo(Guid tabId);
    }

    public interface ILocationMarkerService
    {
        bool AddLocationMarkers(UIDocument uiDocument, ILocationMarker[] markers);
        void RemoveLocationMarkers(UIDocument uiDocument);
    }

    public class ChangedSelectionEventArgs : EventArgs
    {
        public ChangedSelectionEventArgs(Document document, ICollection<ElementId> selectedElementIds)
        {
            Document = document;
            SelectedElementIds = selectedElementIds;
        }

        public Document Document { get; }
        public ICollection<ElementId> SelectedElementIds { get; }
    }

    public interface ISelectionService
    {
        event EventHandler<ChangedSelectionEventArgs> SelectionChanged;
    }

    public interface IRedimensionService
    {
    }
}
