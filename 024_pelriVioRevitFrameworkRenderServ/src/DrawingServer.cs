/*
 * Draws the meshes supplied by an IMeshProvider into Revit views through DirectContext3D. Revit
 * calls CanExecute, GetBoundingBox, UseInTransparentPass and RenderScene on the server.
 * RenderScene keeps a cached RenderingPassBufferStorage for the pass the provider needs. It
 * rebuilds that storage when the display style, zoom or (if tracked) view direction changes, then
 * flushes the provider's line and triangle streams. Building a storage also sets the provider's
 * View.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExternalService;

using System;

namespace pelriVio.Revit.Framework.RenderService;

internal class DrawingServer : Autodesk.Revit.DB.DirectContext3D.IDirectContext3DServer,
                          IExternalServer
{
    private readonly IMeshProvider meshProvider;
    /// <summary>
    /// Only one of these two is refreshed in each RenderScene call, chosen by the provider's
    /// RequiresTransparentPass; the other keeps what it last held.
    /// </summary>
    private RenderingPassBufferStorage nonTransparentBuffer;
    private RenderingPassBufferStorage transparentBuffer;

    public DrawingServer(Document doc, IMeshProvider meshProvider)
    {
        Document = doc;
        ServerGuid = Guid.NewGuid();
        this.meshProvider = meshProvider;
    }

    Guid IExternalServer.GetServerId() { return ServerGuid; }
    string IExternalServer.GetVendorId() { return "alnoRix"; }
    ExternalServiceId IExternalServer.GetServiceId() { return ExternalServices.BuiltInExternalServices.DirectContext3DService; }
    string IExternalServer.GetName() { return "pelriVio Drawing Server"; }
    string IExternalServer.GetDescription() { return "General purpose drawing server for pelriVio."; }
    string IDirectContext3DServer.GetApplicationId() { return string.Empty; }
    string IDirectContext3DServer.GetSourceId() { return string.Empty; }
    bool IDirectContext3DServer.UsesHandles() { return false; }

    bool IDirectContext3DServer.CanExecute(Autodesk.Revit.DB.View view)
    {
        // A null or no longer valid document or view answers false instead of throwing.
        if (!(Document?.IsValidObject ?? false) || !(view?.IsValidObject ?? false))
            return false;

        // The server draws only in views belonging to the document it was created for.
        return Document.Equals(view.Document);
    }

    Autodesk.Revit.DB.Outline IDirectContext3DServer.GetBoundingBox(Autodesk.Revit.DB.View view)
    {
        return meshProvider.Outline;
    }

    bool IDirectContext3DServer.UseInTransparentPass(Autodesk.Revit.DB.View view)
    {
        return meshProvider.RequiresTransparentPass;
    }

    void IDirectContext3DServer.RenderScene(Autodesk.Revit.DB.View view, Autodesk.Revit.DB.DisplayStyle displayStyle)
    {
        try
        {
            // The comparison with false makes a missing buffer (null) rebuild just like
            // NeedsUpdate returning true.
            if (!meshProvider.RequiresTransparentPass && nonTransparentBuffer?.NeedsUpdate(view, displayStyle) != false)
                nonTransparentBuffer = new RenderingPassBufferStorage(view, displayStyle, meshProvider);
            if (meshProvider.RequiresTransparentPass && transparentBuffer?.NeedsUpdate(view, displayStyle) != false)
                transparentBuffer = new RenderingPassBufferStorage(view, displayStyle, meshProvider);

            // The buffer is picked by the pass Revit is running now, not by the provider flag, so
            // in a pass the provider does not use it can be null and nothing is drawn.
            var buffer = DrawContext.IsTransparentPass() ? transparentBuffer : nonTransparentBuffer;

            buffer?.FlushBuffer();
        }
        catch (Exception ex)
        {
        }
    }

    public Document Document { get; }
    /// <summary>
    /// RenderServiceDirectContext3D.UnregisterProviders matches this value to remove a whole group
    /// of servers at once.
    /// </summary>
    public System.Guid GroupGuid { get; internal set; }
    public Guid ServerGuid { get; init; }

    /// <summary>
    /// Holds the state for one rendering pass: display style, zoom scale and optional view
    /// direction, checked by NeedsUpdate, plus the vertex format used.
    /// </summary>
    class RenderingPassBufferStorage
    {
        /// <summary>
        /// Stays null unless the provider asks for camera change passes, and then direction changes
        /// never cause a rebuild.
        /// </summary>
        private XYZ viewDirection = null;
        private IMeshProvider meshProvider;
        /// <summary>
        /// Model units per screen pixel, used to detect zoom changes.
        /// </summary>
        private double zoomScale = 0.0;

        public RenderingPassBufferStorage(Autodesk.Revit.DB.View view, Autodesk.Revit.DB.DisplayStyle displayStyle, IMeshProvider meshProvider)
        {
            this.DisplayStyle = displayStyle;
            this.View = view;
            this.meshProvider = meshProvider;

            if (meshProvider.RequiresCameraChangePass)
                this.viewDirection = view.ViewDirection;

            // Starts at the current zoom, so the next render at the same zoom needs no rebuild.
            var rect = DrawContext.GetClipRectangle();
            // For example, a camera extent of 100 over a clip rectangle 800 pixels wide gives
            // 0.125.
            this.zoomScale = DrawContext.GetCamera().HorizontalExtent / (rect.Right - rect.Left);

            FormatBits = VertexFormatBits.PositionColored;
            VertexFormat = new VertexFormat(FormatBits);
            EffectInstance = new EffectInstance(FormatBits);

            // Tells the provider which view it is now producing geometry for.
            meshProvider.View = View;
        }

        public Autodesk.Revit.DB.View View { get; }
        public Autodesk.Revit.DB.DisplayStyle DisplayStyle { get; }
        public VertexFormatBits FormatBits { get; }
        public VertexFormat VertexFormat { get; }
        public EffectInstance EffectInstance { get; }

        /// <summary>
        /// Draws lines first, then triangles, reusing the same four locals; the triangle call
        /// receives them by ref and overwrites them.
        /// </summary>
        public void FlushBuffer()
        {
            meshProvider.StreamLines(out var lineVertexBaseIndex, out var lineBuffer, out var lineIndexCount, out var lineIndexBuffer);
            // The buffer length is the primitive count times the short ints per primitive, e.g. 10
            // lines at 2 each give 20.
            if (lineIndexCount > 0)
                DrawContext.FlushBuffer(lineBuffer, lineVertexBaseIndex, lineIndexBuffer,
                    lineIndexCount * IndexLine.GetSizeInShortInts(),
                    new VertexFormat(VertexFormatBits.PositionColored),
                    new EffectInstance(VertexFormatBits.PositionColored),
                    PrimitiveType.LineList,
                    0, lineIndexCount);

            meshProvider.StreamTriangles(ref lineVertexBaseIndex, ref lineBuffer, ref lineIndexCount, ref lineIndexBuffer);
            if (lineIndexCount > 0)
                DrawContext.FlushBuffer(lineBuffer, lineVertexBaseIndex, lineIndexBuffer,
                    lineIndexCount * IndexTriangle.GetSizeInShortInts(),
                    new VertexFormat(VertexFormatBits.PositionColored),
                    new EffectInstance(VertexFormatBits.PositionColored),
                    PrimitiveType.TriangleList,
                    0, lineIndexCount);
        }

        /// <summary>
        /// Besides answering, this stores the new zoom scale and direction when they differ, so the
        /// next call compares against the latest values.
        /// </summary>
        public bool NeedsUpdate(Autodesk.Revit.DB.View view, Autodesk.Revit.DB.DisplayStyle newDisplayStyle)
        {
            if (newDisplayStyle != this.DisplayStyle)
                return true;

            var rect = DrawContext.GetClipRectangle();

            var pixels = rect.Right - rect.Left;

            var camera = DrawContext.GetCamera();
            var unitScale = camera.HorizontalExtent / pixels;

            // Zoom counts as changed beyond 0.001 units per pixel; a null stored direction skips
            // the direction test.
            if (Math.Abs(this.zoomScale - unitScale) > 0.001 || !(this.viewDirection?.IsAlmostEqualTo(view.ViewDirection) ?? true))
            {
                this.zoomScale = unitScale;
                this.viewDirection = view.ViewDirection;
                return true;
            }

            return false;
        }
    }
}
