using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using pelriVio.Revit.Common.UIFramework;

namespace pelriVio.Revit.Common.GUI;

public static class InteractionService
{
    /// <summary>
    /// The element the user picks among the given categories (any element when none is given);
    /// null when the pick is cancelled.
    /// </summary>
    public static Element PickElement(UIDocument uiDocument, string prompt, BuiltInCategory[] categories)
    {
        var filter = new DelegateSelectionFilter(e => categories.Length == 0 || e.Category != null && categories.Contains(e.Category.BuiltInCategory));
        try
        {
            return uiDocument.Document.GetElement(uiDocument.Selection.PickObject(ObjectType.Element, filter, prompt).ElementId);
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
        {
            return null;
        }
    }
}
