// Stand-in for the Revit API (Autodesk.Revit.DB.ExternalService, .DirectContext3D, .Events): the
// external service registry keeps its servers; DrawContext is the renderer's side and records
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

    public class VertexBuffer
    {
        public VertexBuffer(int sizeInFloats) => SizeInFloats = sizeInFloats;
        public int SizeInFloats { get; }
    }

    public class IndexBuffer
    {
        public IndexBuffer(int sizeInShortInts) => SizeInShortInts = sizeInShortInts;
        public int SizeInShortInts { get; }
    }

    public static class IndexLine
    {
        public static int GetSizeInShortInts() => 2;
    }

    public static class IndexTriangle
    {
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
        public static Rectangle ClipRectangle { get; set; } = new(0, 0, 1000, 800);
        public static Camera Camera { get; set; } = new();
        public static List<FlushedBuffer> Flushed { get; } = new();

        public static bool IsTransparentPass() => TransparentPass;
        public static Rectangle GetClipRectangle() => ClipRectangle;
        public static Camera GetCamera() => Camera;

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
