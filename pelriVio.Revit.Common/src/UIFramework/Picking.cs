using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace pelriVio.Revit.Common.UIFramework;

/// <summary>
/// Lets the user pick the elements the predicate allows.
/// </summary>
public class DelegateSelectionFilter : ISelectionFilter
{
    private readonly Func<Element, bool> allowElement_;

    public DelegateSelectionFilter(Func<Element, bool> allowElement) => allowElement_ = allowElement;

    public bool AllowElement(Element elem) => allowElement_(elem);

    public bool AllowReference(Reference reference, XYZ position) => false;
}

public static class UIDocumentExtensions
{
    /// <summary>
    /// The elements the user picks; null when the pick is cancelled.
    /// </summary>
    public static IList<Element> PickElements(this UIDocument uiDocument, string prompt, ISelectionFilter filter)
    {
        try
        {
            return uiDocument.Selection.PickObjects(ObjectType.Element, filter, prompt).Select(r => uiDocument.Document.GetElement(r.ElementId)).ToList();
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
        {
            return null;
        }
    }
}
