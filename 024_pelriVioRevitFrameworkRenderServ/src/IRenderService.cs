using Autodesk.Revit.DB;
using Autodesk.Revit.DB.DirectContext3D;

namespace pelriVio.Revit.Framework.RenderService;

/// <summary>
/// Draws the meshes of providers into the views of a document.
/// </summary>
public interface IRenderService
{
    bool AddMeshProvider(Document doc, Guid guid, IMeshProvider meshProvider);
    void UnregisterProviders(Document document, Guid guid);
}

/// <summary>
/// Streams the lines and triangles to draw, for the view it is told.
/// </summary>
public interface IMeshProvider
{
    Outline Outline { get; }
    bool RequiresTransparentPass { get; }
    bool RequiresCameraChangePass { get; }
    View View { set; }

    void StreamLines(out int vertexCount, out VertexBuffer vertexBuffer, out int indexCount, out IndexBuffer indexBuffer);
    void StreamTriangles(ref int vertexCount, ref VertexBuffer vertexBuffer, ref int indexCount, ref IndexBuffer indexBuffer);
}
