using Autodesk.Revit.DB;

namespace pelriVio.Revit.Common;

public static class ElementExtensions
{
    public static bool IsValid(this ElementId id) => id != ElementId.InvalidElementId;

    public static bool IsInvalid(this ElementId id) => id == ElementId.InvalidElementId;

    public static bool IsNullOrInvalid(this ElementId id) => id is null || id.IsInvalid();

    /// <summary>
    /// Whether the element shows in the active view of its document: neither it nor its category is hidden there.
    /// </summary>
    public static bool IsVisible(this Element element)
    {
        var view = element.Document.ActiveView;
        return view == null || !(element.IsHidden(view) || element.Category != null && view.GetCategoryHidden(element.Category.Id));
    }

    public static Category GetCategory(this Document document, BuiltInCategory category) => Category.GetCategory(document, category);
}
