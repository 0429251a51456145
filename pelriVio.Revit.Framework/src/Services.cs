using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using pelriVio.Revit.Framework;

namespace pelriVio.Revit.Common.Interfaces
{
    /// <summary>
    /// The add-in's desktop: shows the tab it is asked to navigate to.
    /// </summary>
    [Export(typeof(IDesktopService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class DesktopService : IDesktopService
    {
        public Guid ActiveTab { get; private set; }

        public void NavigateTo(Guid tabId) => ActiveTab = tabId;
    }

    /// <summary>
    /// Keeps the location markers shown in each document.
    /// </summary>
    [Export(typeof(ILocationMarkerService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class LocationMarkerService : ILocationMarkerService
    {
        private readonly Dictionary<Document, List<ILocationMarker>> markers_ = new();

        public bool AddLocationMarkers(UIDocument uiDocument, ILocationMarker[] markers)
        {
            if (!markers_.TryGetValue(uiDocument.Document, out var shown))
                markers_[uiDocument.Document] = shown = new List<ILocationMarker>();
            shown.AddRange(markers);
            return true;
        }

        public void RemoveLocationMarkers(UIDocument uiDocument) => markers_.Remove(uiDocument.Document);

        public IReadOnlyList<ILocationMarker> GetLocationMarkers(Document document)
            => markers_.TryGetValue(document, out var shown) ? shown : Array.Empty<ILocationMarker>();
    }

    /// <summary>
    /// Raises SelectionChanged when Revit's selection changes.
    /// </summary>
    [Export(typeof(ISelectionService))]
    [Export(typeof(IExtensionModuleController))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class SelectionService : ISelectionService, IExtensionModuleController
    {
        public event EventHandler<ChangedSelectionEventArgs> SelectionChanged;

        public Result OnStartup(UIControlledApplication application)
        {
            application.SelectionChanged += OnRevitSelectionChanged;
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            application.SelectionChanged -= OnRevitSelectionChanged;
            return Result.Succeeded;
        }

        private void OnRevitSelectionChanged(object sender, SelectionChangedEventArgs e)
            => SelectionChanged?.Invoke(this, new ChangedSelectionEventArgs(e.GetDocument(), e.GetSelectedElements()));
    }

    [Export(typeof(IRedimensionService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class RedimensionService : IRedimensionService
    {
    }
}
