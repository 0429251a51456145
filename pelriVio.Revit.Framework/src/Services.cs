/*
 * Provides four shared MEF parts for the add-in's service interfaces: a desktop that records the
 * tab it is sent to, a location-marker service that draws markers through the render service, a
 * selection service that relays Revit's selection event, and a redimension service with no
 * members. LocationMarkerService keeps one MarkerMeshProvider per document. It registers that
 * provider with the render service the first time markers are added and later only appends points
 * to it. SelectionService is also exported as an extension module, so FrameworkController's
 * startup subscribes it to Revit and its shutdown unsubscribes it.
 */
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using pelriVio.Revit.Framework;
using pelriVio.Revit.Framework.RenderService;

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
    /// Draws the location markers of each document through the render service, with one mesh
    /// provider per document.
    /// </summary>
    [Export(typeof(ILocationMarkerService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class LocationMarkerService : ILocationMarkerService
    {
        /// <summary>
        /// This fixed group id is used both to register each document's marker provider and to
        /// unregister it.
        /// </summary>
        private static readonly Guid MarkersGroup = new("5E0A3C71-2B4D-4F8A-9C61-7D2E8B14A0F3");
        private readonly IRenderService renderService_;
        /// <summary>
        /// A document has an entry here only when its provider was accepted by the render service.
        /// </summary>
        private readonly Dictionary<Document, MarkerMeshProvider> providers_ = new();

        [ImportingConstructor]
        public LocationMarkerService(IRenderService renderService) => renderService_ = renderService;

        public bool AddLocationMarkers(UIDocument uiDocument, ILocationMarker[] markers)
        {
            // The first call for a document creates and registers a provider, and later calls
            // reuse it. Points therefore accumulate across calls until RemoveLocationMarkers.
            if (!providers_.TryGetValue(uiDocument.Document, out var provider))
            {
                provider = new MarkerMeshProvider();
                // When the render service refuses the provider, nothing is stored and false is
                // returned, so the next call tries again with a fresh provider.
                if (!renderService_.AddMeshProvider(uiDocument.Document, MarkersGroup, provider))
                    return false;
                providers_[uiDocument.Document] = provider;
            }

            provider.Points.AddRange(markers.Select(marker => marker.LocationPoint));
            return true;
        }

        public void RemoveLocationMarkers(UIDocument uiDocument)
        {
            // The render service is told to unregister only when this service had a provider for
            // the document, so a second call does nothing.
            if (providers_.Remove(uiDocument.Document))
                renderService_.UnregisterProviders(uiDocument.Document, MarkersGroup);
        }

        /// <summary>
        /// A small red pyramid standing on its tip at each point: five vertices, the tip first and
        /// then the corners of the square above it, joined by lines and triangles.
        /// </summary>
        private sealed class MarkerMeshProvider : IMeshProvider
        {
            /// <summary>
            /// These sizes are in Revit's internal units (feet). The tip sits at the point, and the
            /// top square of side 1.0 lies 1.5 above it.
            /// </summary>
            private const double HalfWidth = 0.5;
            private const double Height = 1.5;
            private static readonly ColorWithTransparency Red = new(255, 0, 0, 0);
            /// <summary>
            /// Local vertex indices: 0 is the tip and 1 to 4 are the top corners in streaming
            /// order. The first four pairs are the edges from the tip and the last four are the
            /// square's rim.
            /// </summary>
            private static readonly (int, int)[] Lines = { (0, 1), (0, 2), (0, 3), (0, 4), (1, 2), (2, 3), (3, 4), (4, 1) };
            /// <summary>
            /// Four side faces meet at the tip, and two triangles split the top square along its 1
            /// to 3 diagonal.
            /// </summary>
            private static readonly (int, int, int)[] Triangles = { (0, 1, 2), (0, 2, 3), (0, 3, 4), (0, 4, 1), (1, 2, 3), (1, 3, 4) };

            public List<XYZ> Points { get; } = new();

            /// <summary>
            /// Gives the box around all pyramids. With points (0,0,0) and (2,1,0), it runs from
            /// (-0.5,-0.5,0) to (2.5,1.5,1.5). With no points, Min throws
            /// InvalidOperationException.
            /// </summary>
            public Outline Outline => new(
                new XYZ(Points.Min(p => p.X) - HalfWidth, Points.Min(p => p.Y) - HalfWidth, Points.Min(p => p.Z)),
                new XYZ(Points.Max(p => p.X) + HalfWidth, Points.Max(p => p.Y) + HalfWidth, Points.Max(p => p.Z) + Height));

            public bool RequiresTransparentPass => false;
            public bool RequiresCameraChangePass => false;
            /// <summary>
            /// The view is ignored because the geometry does not depend on it.
            /// </summary>
            public View View { set { } }

            public void StreamLines(out int vertexCount, out VertexBuffer vertexBuffer, out int indexCount, out IndexBuffer indexBuffer)
            {
                // Each point gets five vertices. With 3 points that makes 15 vertices, in blocks
                // starting at 0, 5 and 10.
                vertexCount = 5 * Points.Count;
                // Buffer sizes are counted in floats, so the size is the vertex count times the
                // floats per colored vertex. The buffer is mapped before the stream is written and
                // unmapped after.
                vertexBuffer = new VertexBuffer(vertexCount * VertexPositionColored.GetSizeInFloats());
                vertexBuffer.Map(vertexCount * VertexPositionColored.GetSizeInFloats());
                var vertices = vertexBuffer.GetVertexStreamPositionColored();
                foreach (var point in Points)
                {
                    vertices.AddVertex(new VertexPositionColored(point, Red));
                    // The corners go around the square, so neighbouring indices 1 to 4 are
                    // adjacent corners, as Lines and Triangles expect.
                    foreach (var (x, y) in new[] { (-1, -1), (1, -1), (1, 1), (-1, 1) })
                        vertices.AddVertex(new VertexPositionColored(point + new XYZ(x * HalfWidth, y * HalfWidth, Height), Red));
                }

                vertexBuffer.Unmap();

                // indexCount counts lines, 8 per point, and the buffer size multiplies that count
                // by the shorts per line.
                indexCount = Lines.Length * Points.Count;
                indexBuffer = new IndexBuffer(indexCount * IndexLine.GetSizeInShortInts());
                indexBuffer.Map(indexCount * IndexLine.GetSizeInShortInts());
                var lines = indexBuffer.GetIndexStreamLine();
                // For each block, Lines is offset by the block's first index. For example, the
                // second point's edges run from tip 5 to corners 6 to 9.
                for (var first = 0; first < vertexCount; first += 5)
                {
                    foreach (var (a, b) in Lines)
                        lines.AddLine(new IndexLine(first + a, first + b));
                }

                indexBuffer.Unmap();
            }

            /// <summary>
            /// The triangles join the vertices streamed with the lines.
            /// </summary>
            public void StreamTriangles(ref int vertexCount, ref VertexBuffer vertexBuffer, ref int indexCount, ref IndexBuffer indexBuffer)
            {
                // vertexCount and vertexBuffer are left as passed in. The loop uses vertexCount to
                // find the blocks, so it must come from StreamLines for the same Points. There are
                // 6 triangles per point.
                indexCount = Triangles.Length * Points.Count;
                indexBuffer = new IndexBuffer(indexCount * IndexTriangle.GetSizeInShortInts());
                indexBuffer.Map(indexCount * IndexTriangle.GetSizeInShortInts());
                var triangles = indexBuffer.GetIndexStreamTriangle();
                for (var first = 0; first < vertexCount; first += 5)
                {
                    foreach (var (a, b, c) in Triangles)
                        triangles.AddTriangle(new IndexTriangle(first + a, first + b, first + c));
                }

                indexBuffer.Unmap();
            }
        }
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
            // Forwarding happens only between the framework controller's OnStartup and OnShutdown
            // calls.
            application.SelectionChanged += OnRevitSelectionChanged;
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            application.SelectionChanged -= OnRevitSelectionChanged;
            return Result.Succeeded;
        }

        /// <summary>
        /// The forwarded event carries the document and the selected ids taken from Revit's event
        /// arguments.
        /// </summary>
        private void OnRevitSelectionChanged(object sender, SelectionChangedEventArgs e)
            => SelectionChanged?.Invoke(this, new ChangedSelectionEventArgs(e.GetDocument(), e.GetSelectedElements()));
    }

    /// <summary>
    /// This type has no members, and every import of IRedimensionService gets the same shared
    /// instance.
    /// </summary>
    [Export(typeof(IRedimensionService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public sealed class RedimensionService : IRedimensionService
    {
    }
}
