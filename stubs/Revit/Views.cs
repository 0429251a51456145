// Stand-in for the Revit API (Autodesk.Revit.DB): views and view-related elements. A view holds
// its hidden elements and categories, its element overrides and its temporary view mode.
namespace Autodesk.Revit.DB
{
    public enum ViewType
    {
        Undefined,
        FloorPlan,
        CeilingPlan,
        Elevation,
        ThreeD,
        Section,
    }

    public enum TemporaryViewMode
    {
        RevealHiddenElements,
        TemporaryHideIsolate,
        WorksharingDisplay,
        TemporaryViewProperties,
    }

    public enum ViewDetailLevel
    {
        Undefined = 0,
        Coarse = 1,
        Medium = 2,
        Fine = 3,
    }

    public enum DisplayStyle
    {
        Undefined,
        Wireframe,
        HLR,
        Shading,
        ShadingWithEdges,
        Rendering,
        Realistic,
    }

    public class View : Element
    {
        private readonly HashSet<ElementId> hiddenCategories_ = new();
        private readonly Dictionary<ElementId, OverrideGraphicSettings> overrides_ = new();
        private readonly Dictionary<ElementId, OverrideGraphicSettings> categoryOverrides_ = new();
        private ElementId temporaryTemplateId_;

        /// <summary>stand-in: the elements hidden in this view.</summary>
        public HashSet<ElementId> HiddenElementIds { get; } = new();
        public ElementId ViewTemplateId { get; set; } = ElementId.InvalidElementId;
        public XYZ ViewDirection { get; set; } = new XYZ(0, 0, -1);
        public ViewType ViewType { get; set; } = ViewType.FloorPlan;
        public bool IsTemplate { get; set; }

        /// <summary>
        /// Any id other than InvalidElementId answers true in this stub. Revit also answers false
        /// for a category that the view cannot hide.
        /// </summary>
        public bool CanCategoryBeHidden(ElementId categoryId) => categoryId != ElementId.InvalidElementId;
        public void SetCategoryHidden(ElementId categoryId, bool hide)
        {
            if (hide)
                hiddenCategories_.Add(categoryId);
            else
                hiddenCategories_.Remove(categoryId);
        }

        public bool GetCategoryHidden(ElementId categoryId) => hiddenCategories_.Contains(categoryId);

        public void SetElementOverrides(ElementId elementId, OverrideGraphicSettings overrideGraphicSettings) => overrides_[elementId] = overrideGraphicSettings;
        public OverrideGraphicSettings GetElementOverrides(ElementId elementId) => overrides_.TryGetValue(elementId, out var settings) ? settings : new OverrideGraphicSettings();
        public void SetCategoryOverrides(ElementId categoryId, OverrideGraphicSettings overrideGraphicSettings) => categoryOverrides_[categoryId] = overrideGraphicSettings;
        public OverrideGraphicSettings GetCategoryOverrides(ElementId categoryId) => categoryOverrides_.TryGetValue(categoryId, out var settings) ? settings : new OverrideGraphicSettings();

        public bool CanEnableTemporaryViewPropertiesMode() => !IsTemplate;
        /// <summary>
        /// Only TemporaryViewProperties is tracked here, so every other mode answers false. Revit
        /// reports whichever temporary mode the view is actually in.
        /// </summary>
        public bool IsInTemporaryViewMode(TemporaryViewMode mode) => mode == TemporaryViewMode.TemporaryViewProperties && temporaryTemplateId_ != null;
        public bool EnableTemporaryViewPropertiesMode(ElementId templateId)
        {
            if (!CanEnableTemporaryViewPropertiesMode())
                return false;
            temporaryTemplateId_ = templateId;
            return true;
        }

        /// <summary>
        /// Other modes are ignored in this stub, whereas Revit turns off the mode it is given.
        /// </summary>
        public void DisableTemporaryViewMode(TemporaryViewMode mode)
        {
            if (mode == TemporaryViewMode.TemporaryViewProperties)
                temporaryTemplateId_ = null;
        }
    }

    public class View3D : View
    {
        public View3D() => ViewType = ViewType.ThreeD;
        public bool IsLocked { get; set; }
    }

    public class DesignOption : Element
    {
        public bool IsPrimary { get; set; }
        public static ElementId GetActiveDesignOptionId(Document document) => document.ActiveDesignOptionId;
    }

    public class FillPattern
    {
        public FillPattern(bool isSolidFill) => IsSolidFill = isSolidFill;
        public bool IsSolidFill { get; }
    }

    public class FillPatternElement : Element
    {
        /// <summary>stand-in: the pattern of the element.</summary>
        public FillPattern FillPattern { get; set; }
        public FillPattern GetFillPattern() => FillPattern;
    }

    public class TextElement : Element
    {
        public string Text { get; set; }
    }

    public class Rectangle
    {
        public Rectangle(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }
    }

    public class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint)
        {
            MinimumPoint = minimumPoint;
            MaximumPoint = maximumPoint;
        }

        public XYZ MinimumPoint { get; }
        public XYZ MaximumPoint { get; }
    }
}
