using Autodesk.Revit.DB;

namespace pelriVio.Revit.Common;

/// <summary>
/// A document of a model: the model's own, or one linked into it through an instance.
/// </summary>
public record ModelDocument(Document Document, RevitLinkInstance LinkInstance);

public static class DocumentExtensions
{
    /// <summary>
    /// The document itself, then the documents linked into it.
    /// </summary>
    public static IEnumerable<ModelDocument> EnumerateAllDocuments(this Document document)
    {
        yield return new ModelDocument(document, null);
        foreach (var link in new FilteredElementCollector(document).OfClass(typeof(RevitLinkInstance)).Cast<RevitLinkInstance>())
        {
            if (link.GetLinkDocument() is { } linked)
                yield return new ModelDocument(linked, link);
        }
    }

    /// <summary>
    /// The element whose numeric id or unique id the text holds.
    /// </summary>
    public static Element GetElementWithAnyIdOrHandle(this Document document, string idOrHandle)
    {
        if (string.IsNullOrEmpty(idOrHandle))
            return null;
        return long.TryParse(idOrHandle, out var id) ? document.GetElement(new ElementId(id)) : document.GetElement(idOrHandle);
    }

    public static Element GetElementWithAnyIdOrHandleAlsoFromLinkedDocs(this Document document, string idOrHandle)
        => document.EnumerateAllDocuments().Select(d => d.Document.GetElementWithAnyIdOrHandle(idOrHandle)).FirstOrDefault(e => e != null);
}
