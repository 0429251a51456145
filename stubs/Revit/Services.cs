// Stand-in for the Revit API (Autodesk.Revit.DB.ExternalService, .DirectContext3D, .Events): the
// external service registry keeps its servers; buffers keep what is written to them; DrawContext
// is the renderer's side: it asks the active servers to render a view as Revit does, and records
// what is flushed to it, drawing nothing.
namespace Autodesk.Revit.DB.ExternalService
{
    public class ExternalServiceId
    {
        internal ExternalServiceId(Guid guid) => Guid = guid;
        public Guid Guid { get; }
    }

    public static class ExternalServices
    {
        public static class BuiltInExternalServices
        {
            public static ExternalServiceId DirectContext3DService { get; } = new(Guid.NewGuid());
        }
    }

    public interface IExternalServer
    {
        Guid GetServerId();
        string GetVendorId();
        ExternalServiceId GetServiceId();
        string GetName();
        string GetDescription();
    }

    public class ExternalService
    {
        private readonly Dictionary<Guid, IExternalServer> servers_ = new();

        public void AddServer(IExternalServer server) => servers_.Add(server.GetServerId(), server);
        public IList<Guid> GetRegisteredServerIds() => servers_.Keys.ToList();
        public IExternalServer GetServer(Guid serverId) => servers_.TryGetValue(serverId, out var server) ? server : null;
        public virtual void RemoveServer(Guid serverId) => servers_.Remove(serverId);
    }

    public class MultiServerService : ExternalService
    {
        private List<Guid> active_ = new();

        public IList<Guid> GetActiveServerIds() => active_.ToList();
        public void SetActiveServers(IList<Guid> serverIds) => active_ = serverIds.Where(id => GetServer(id) != null).ToList();

        public override void RemoveServer(Guid serverId)
        {
            base.RemoveServer(serverId);
            active_.Remove(serverId);
        }
    }

    public static class ExternalServiceRegistry
    {
        private static readonly Dictionary<ExternalServiceId, ExternalService> services_ = new()
        {
            [ExternalServices.BuiltInExternalServices.DirectContext3DService] = new MultiServerService(),
        };

        public static ExternalService GetService(ExternalServiceId serviceId) => services_.TryGetValue(serviceId, out var service) ? service : null;
    }
}

namespace Autodesk.Revit.DB.DirectContext3D
{
    using Autodesk.Revit.DB.ExternalService;

    public interface IDirectContext3DServer : IExternalServer
    {
        string GetApplicationId();
        string GetSourceId();
        bool UsesHandles();
        bool CanExecute(View view);
        Outline GetBoundingBox(View view);
        bool UseInTransparentPass(View view);
        void RenderScene(View view, DisplayStyle displayStyle);
    }

    [Flags]
    public enum VertexFormatBits
    {
        Position = 1,
        PositionNormal = 3,
        PositionColored = 5,
        PositionNormalColored = 7,
    }

    public enum PrimitiveType
    {
        PointList,
        LineList,
        TriangleList,
    }

    public class VertexFormat
    {
        public VertexFormat(VertexFormatBits bits) => Bits = bits;
        public VertexFormatBits Bits { get; }
    }

    public class EffectInstance
    {
        public EffectInstance(VertexFormatBits bits) => Bits = bits;
        public VertexFormatBits Bits { get; }
    }

    /// <summary>
    /// A vertex colour; the stand-in draws nothing, so it keeps none.
    /// </summary>
    public class ColorWithTransparency
    {
        /// <summary>
        /// The colour components are dropped here, whereas Revit's ColorWithTransparency keeps them
        /// and returns them through its getters.
        /// </summary>
        public ColorWithTransparency(uint red, uint green, uint blue, uint transparency)
        {
        }
    }

    public class VertexPositionColored
    {
        public VertexPositionColored(XYZ position, ColorWithTransparency color) => Position = position;

        public XYZ Position { get; set; }

        public static int GetSizeInFloats() => 4;
    }

    public class VertexStreamPositionColored
    {
        private readonly VertexBuffer buffer_;
        internal VertexStreamPositionColored(VertexBuffer buffer) => buffer_ = buffer;
        public void AddVertex(VertexPositionColored vertex) => buffer_.Write(vertex);
    }

    /// <summary>
    /// Vertices are written while the buffer is mapped.
    /// </summary>
    public class VertexBuffer
    {
        private bool mapped_;

        public VertexBuffer(int sizeInFloats) => SizeInFloats = sizeInFloats;
        public int SizeInFloats { get; }
        /// <summary>stand-in: the vertices written to the buffer.</summary>
        public List<VertexPositionColored> Vertices { get; } = new();

        public void Map(int sizeInFloats) => mapped_ = true;
        public void Unmap() => mapped_ = false;
        public VertexStreamPositionColored GetVertexStreamPositionColored() => mapped_ ? new(this) : throw new InvalidOperationException("The buffer is not mapped.");

        internal void Write(VertexPositionColored vertex) => Vertices.Add(vertex);
    }

    public class IndexStreamLine
    {
        private readonly IndexBuffer buffer_;
        internal IndexStreamLine(IndexBuffer buffer) => buffer_ = buffer;
        public void AddLine(IndexLine line) => buffer_.Write(line.Index0, line.Index1);
    }

    public class IndexStreamTriangle
    {
        private readonly IndexBuffer buffer_;
        internal IndexStreamTriangle(IndexBuffer buffer) => buffer_ = buffer;
        public void AddTriangle(IndexTriangle triangle) => buffer_.Write(triangle.Index0, triangle.Index1, triangle.Index2);
    }

    /// <summary>
    /// Indices are written while the buffer is mapped.
    /// </summary>
    public class IndexBuffer
    {
        private bool mapped_;

        public IndexBuffer(int sizeInShortInts) => SizeInShortInts = sizeInShortInts;
        public int SizeInShortInts { get; }
        /// <summary>stand-in: the vertex indices written to the buffer.</summary>
        public List<int> Indices { get; } = new();

        public void Map(int sizeInShortInts) => mapped_ = true;
        public void Unmap() => mapped_ = false;
        public IndexStreamLine GetIndexStreamLine() => mapped_ ? new(this) : throw new InvalidOperationException("The buffer is not mapped.");
        public IndexStreamTriangle GetIndexStreamTriangle() => mapped_ ? new(this) : throw new InvalidOperationException("The buffer is not mapped.");

        internal void Write(params int[] indices) => Indices.AddRange(indices);
    }

    public class IndexLine
    {
        public IndexLine(int index0, int index1)
        {
            Index0 = index0;
            Index1 = index1;
        }

        internal int Index0 { get; }
        internal int Index1 { get; }

        public static int GetSizeInShortInts() => 2;
    }

    public class IndexTriangle
    {
        public IndexTriangle(int index0, int index1, int index2)
        {
            Index0 = index0;
            Index1 = index1;
            Index2 = index2;
        }

        internal int Index0 { get; }
        internal int Index1 { get; }
        internal int Index2 { get; }

        public static int GetSizeInShortInts() => 3;
    }

    public class Camera
    {
        public double HorizontalExtent { get; set; } = 100;
    }

    /// <summary>
    /// One FlushBuffer call as the renderer received it.
    /// </summary>
    public record FlushedBuffer(VertexBuffer Vertices, int VertexCount, IndexBuffer Indices, int IndexCount, PrimitiveType PrimitiveType, int PrimitiveCount);

    public static class DrawContext
    {
        /// <summary>stand-in: the renderer's state during a pass and what was flushed in it.</summary>
        public static bool TransparentPass { get; set; }
        /// <summary>
        /// The clip rectangle stays a fixed 1000 by 800 unless a host sets it, whereas Revit
        /// reports the area of the view being drawn.
        /// </summary>
        public static Rectangle ClipRectangle { get; set; } = new(0, 0, 1000, 800);
        public static Camera Camera { get; set; } = new();
        public static List<FlushedBuffer> Flushed { get; } = new();

        public static bool IsTransparentPass() => TransparentPass;
        public static Rectangle GetClipRectangle() => ClipRectangle;
        public static Camera GetCamera() => Camera;

        /// <summary>
        /// stand-in: Revit's draw of the view: each active server that can draw in it renders its
        /// opaque pass, and its transparent pass when it uses one.
        /// </summary>
        public static void DrawView(View view, DisplayStyle displayStyle)
        {
            var service = (MultiServerService)ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.DirectContext3DService);
            foreach (var server in service.GetActiveServerIds().Select(service.GetServer).OfType<IDirectContext3DServer>().Where(s => s.CanExecute(view)).ToList())
            {
                TransparentPass = false;
                server.RenderScene(view, displayStyle);
                TransparentPass = server.UseInTransparentPass(view);
                if (TransparentPass)
                    server.RenderScene(view, displayStyle);
            }

            TransparentPass = false;
        }

        /// <summary>
        /// The vertex format, effect instance and start offset are ignored, and nothing is drawn;
        /// Revit renders the flushed primitives with that format and effect.
        /// </summary>
        public static void FlushBuffer(VertexBuffer vertexBuffer, int vertexCount, IndexBuffer indexBuffer, int indexCount,
            VertexFormat vertexFormat, EffectInstance effectInstance, PrimitiveType primitiveType, int start, int primitiveCount)
            => Flushed.Add(new FlushedBuffer(vertexBuffer, vertexCount, indexBuffer, indexCount, primitiveType, primitiveCount));
    }
}

namespace Autodesk.Revit.DB.Events
{
    public class DocumentOpenedEventArgs : EventArgs
    {
        public DocumentOpenedEventArgs(Document document) => Document = document;
        public Document Document { get; }
    }

    public class DocumentClosingEventArgs : EventArgs
    {
        public DocumentClosingEventArgs(Document document) => Document = document;
        public Document Document { get; }
    }

    public class FailuresProcessingEventArgs : EventArgs
    {
    }
}
