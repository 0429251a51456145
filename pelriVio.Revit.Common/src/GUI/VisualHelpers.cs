using Autodesk.Revit.DB;

namespace pelriVio.Revit.Common.GUI;

/// <summary>
/// Helper geometry the product places in a model: direct shapes carrying its application id.
/// </summary>
public static class VisualHelpers
{
    public const string ApplicationId = "pelriVio.VisualHelpers";

    /// <summary>
    /// Removes every helper the product placed in the document.
    /// </summary>
    public static void deleteAll(Document document)
    {
        var helpers = new FilteredElementCollector(document).OfClass(typeof(DirectShape)).Cast<DirectShape>()
            .Where(s => s.ApplicationId == ApplicationId).Select(s => s.Id).ToList();
        foreach (var id in helpers)
            document.Delete(id);
    }
}
