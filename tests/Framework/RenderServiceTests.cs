/*
 * Tests how the render service turns mesh providers into DirectContext3D servers registered with
 * the external service. It covers the argument checks when a provider is added, which servers stay
 * active as providers are removed by group, by document or all at once, and in which draw pass a
 * provider's buffers are flushed. Provider is a fixed mesh whose line and triangle counts reappear
 * in the flushed draw calls. Tests that register providers first unregister everything, because
 * the servers live in one shared service.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;
using Autodesk.Revit.DB.ExternalService;
using pelriVio.Revit.Framework.RenderService;
using Xunit;

namespace pelriVio.Tests.Framework;

public class RenderServiceTests
{
    private sealed class Provider : IMeshProvider
    {
        public Outline Outline { get; } = new(XYZ.Zero, new XYZ(1, 1, 1));
        public bool RequiresTransparentPass { get; init; }
        public bool RequiresCameraChangePass => false;
        public View View { set { } }

        public void StreamLines(out int vertexCount, out VertexBuffer vertexBuffer, out int indexCount, out IndexBuffer indexBuffer)
        {
            vertexCount = 2;
            vertexBuffer = new VertexBuffer(2);
            indexCount = 1;
            indexBuffer = new IndexBuffer(2);
        }

        /// <summary>
        /// Only the counts are set here, and the buffers passed in by ref are left as they are.
        /// </summary>
        public void StreamTriangles(ref int vertexCount, ref VertexBuffer vertexBuffer, ref int indexCount, ref IndexBuffer indexBuffer)
        {
            vertexCount = 3;
            indexCount = 4;
        }
    }

    private static MultiServerService Service => (MultiServerService)ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.DirectContext3DService);
    private static IRenderService RenderService => AddIn.Locator.GetExportedValue<IRenderService>();

    [Fact]
    public void AddingAProviderRejectsNullAndInvalidArguments()
    {
        var closed = new Document();
        closed.Close();
        Assert.Throws<ArgumentNullException>(() => RenderService.AddMeshProvider(null, Guid.NewGuid(), new Provider()));
        Assert.Throws<ArgumentException>(() => RenderService.AddMeshProvider(closed, Guid.NewGuid(), new Provider()));
        Assert.Throws<ArgumentNullException>(() => RenderService.AddMeshProvider(new Document(), Guid.NewGuid(), null));
    }

    [Fact]
    public void ProvidersAreActiveUntilUnregisteredByGroupDocumentOrAll()
    {
        // A null document with an empty group clears every provider, so the counts below start
        // from zero.
        RenderService.UnregisterProviders(null, Guid.Empty);
        var first = new Document();
        var second = new Document();
        var group = Guid.NewGuid();
        Assert.True(RenderService.AddMeshProvider(first, group, new Provider()));
        RenderService.AddMeshProvider(first, Guid.NewGuid(), new Provider());
        RenderService.AddMeshProvider(second, group, new Provider());
        RenderService.AddMeshProvider(second, Guid.NewGuid(), new Provider());
        Assert.Equal(4, Service.GetActiveServerIds().Count);

        var server = (IDirectContext3DServer)Service.GetServer(Service.GetActiveServerIds()[0]);
        // The first active server can execute for a view of the first document, but not for a view
        // of the second.
        Assert.True(server.CanExecute(first.AddElement(new View())));
        Assert.False(server.CanExecute(second.AddElement(new View())));

        // The four servers are first/group, first/other, second/group and second/other. Removing
        // by first and group drops one, leaving 3. Removing by second with an empty group drops
        // both of second's, leaving 1. Null with an empty group removes the rest.
        RenderService.UnregisterProviders(first, group);
        Assert.Equal(3, Service.GetRegisteredServerIds().Count);
        RenderService.UnregisterProviders(second, Guid.Empty);
        Assert.Single(Service.GetActiveServerIds());
        RenderService.UnregisterProviders(null, Guid.Empty);
        Assert.Empty(Service.GetRegisteredServerIds());
    }

    [Fact]
    public void RenderSceneFlushesOnlyInThePassTheProviderNeeds()
    {
        RenderService.UnregisterProviders(null, Guid.Empty);
        var document = new Document();
        var view = document.AddElement(new View());
        RenderService.AddMeshProvider(document, Guid.NewGuid(), new Provider { RequiresTransparentPass = true });
        var server = (IDirectContext3DServer)Service.GetServer(Service.GetActiveServerIds().Single());
        DrawContext.Flushed.Clear();

        // The provider needs the transparent pass, so nothing is flushed in the opaque pass. In
        // the transparent pass, each provider count becomes the primitive count, with two indices
        // per line and three per triangle: 1 line gives index count 2, and 4 triangles give 12.
        DrawContext.TransparentPass = false;
        server.RenderScene(view, DisplayStyle.Shading);
        Assert.Empty(DrawContext.Flushed);

        DrawContext.TransparentPass = true;
        server.RenderScene(view, DisplayStyle.Shading);
        // DrawContext.TransparentPass is static, so it is set back to false straight after the
        // call.
        DrawContext.TransparentPass = false;
        Assert.Equal(new[] { (PrimitiveType.LineList, 2, 1), (PrimitiveType.TriangleList, 12, 4) },
            DrawContext.Flushed.Select(f => (f.PrimitiveType, f.IndexCount, f.PrimitiveCount)));
        RenderService.UnregisterProviders(null, Guid.Empty);
    }
}
