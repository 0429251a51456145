/*
 * Keeps, per document, one record of the view it changed and of each setting as it was before the
 * first change. AddElementHighlights starts a new record whenever the active view differs from the
 * recorded one, restoring the old view first, and turns on temporary view properties mode only
 * when the view is not already in it and allows it. Each override stores the original setting just
 * once, so repeated calls still restore the pre-highlight state. RemoveElementHighlights puts back
 * element overrides, hidden categories and category overrides, then ends temporary mode only if
 * this manager began it and the caller asks.
 */
using Autodesk.Revit.DB;
using DrawingColor = System.Drawing.Color;

namespace pelriVio.Revit.Common.GUI;

/// <summary>
/// Highlights elements in the active view of a document: shows categories as wireframe, hides
/// categories and colours elements, in the view's temporary view properties mode; removing the
/// highlights restores the view and can end that mode.
/// </summary>
public sealed class AVFManager
{
    private sealed class Highlight
    {
        public View View;
        /// <summary>
        /// True only when this manager turned temporary mode on, so removal never ends a mode that
        /// was already active.
        /// </summary>
        public bool EnabledTemporaryMode;
        public readonly Dictionary<ElementId, bool> HiddenCategories = new();
        public readonly Dictionary<ElementId, OverrideGraphicSettings> CategoryOverrides = new();
        public readonly Dictionary<ElementId, OverrideGraphicSettings> ElementOverrides = new();
    }

    /// <summary>
    /// The top of the 0 to 100 surface transparency range, leaving only edges visible.
    /// </summary>
    private const int WireframeTransparency = 100;

    private readonly Dictionary<Document, Highlight> highlights_ = new();

    private AVFManager()
    {
    }

    public static AVFManager Instance { get; } = new();

    public bool AddElementHighlights(Document document, IEnumerable<(ElementId Id, DrawingColor Color)> elements, IEnumerable<Category> wireframe, IEnumerable<Category> hidden)
    {
        var view = document.ActiveView;
        if (view == null)
            return false;

        // A different active view since the last call means the old highlights belong to another
        // view and must be undone there first.
        if (!highlights_.TryGetValue(document, out var highlight) || highlight.View != view)
        {
            // Passing true ends the temporary mode this manager enabled on the old view.
            RemoveElementHighlights(document, true);
            highlight = highlights_[document] = new Highlight { View = view };
            if (!view.IsInTemporaryViewMode(TemporaryViewMode.TemporaryViewProperties) && view.CanEnableTemporaryViewPropertiesMode())
                highlight.EnabledTemporaryMode = view.EnableTemporaryViewPropertiesMode(view.ViewTemplateId);
        }

        foreach (var category in wireframe.Where(c => c != null))
        {
            // TryAdd keeps the setting captured on the first call, not a highlight applied by an
            // earlier one.
            highlight.CategoryOverrides.TryAdd(category.Id, view.GetCategoryOverrides(category.Id));
            view.SetCategoryOverrides(category.Id, new OverrideGraphicSettings().SetSurfaceTransparency(WireframeTransparency));
        }

        // Categories the view can't hide are skipped without notice.
        foreach (var category in hidden.Where(c => c != null && view.CanCategoryBeHidden(c.Id)))
        {
            highlight.HiddenCategories.TryAdd(category.Id, view.GetCategoryHidden(category.Id));
            view.SetCategoryHidden(category.Id, true);
        }

        // First solid fill pattern in the document; falls back to the invalid id when there is
        // none.
        var solidFill = new FilteredElementCollector(document).OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>()
            .FirstOrDefault(p => p.GetFillPattern()?.IsSolidFill ?? false)?.Id ?? ElementId.InvalidElementId;
        foreach (var (id, color) in elements)
        {
            // Only red, green and blue carry over; the alpha of the drawing colour is dropped.
            var revitColor = new Color(color.R, color.G, color.B);
            highlight.ElementOverrides.TryAdd(id, view.GetElementOverrides(id));
            view.SetElementOverrides(id, new OverrideGraphicSettings()
                .SetSurfaceForegroundPatternId(solidFill)
                .SetSurfaceForegroundPatternColor(revitColor)
                .SetProjectionLineColor(revitColor));
        }

        return true;
    }

    public void RemoveElementHighlights(Document document, bool disableTemporaryView)
    {
        // Without a record there is nothing to restore.
        if (!highlights_.Remove(document, out var highlight))
            return;

        var view = highlight.View;
        foreach (var (id, settings) in highlight.ElementOverrides)
            view.SetElementOverrides(id, settings);
        foreach (var (id, wasHidden) in highlight.HiddenCategories)
            view.SetCategoryHidden(id, wasHidden);
        foreach (var (id, settings) in highlight.CategoryOverrides)
            view.SetCategoryOverrides(id, settings);
        if (disableTemporaryView && highlight.EnabledTemporaryMode)
            view.DisableTemporaryViewMode(TemporaryViewMode.TemporaryViewProperties);
    }
}
