// Stand-in for the Revit API (Autodesk.Revit.DB): the element collector and its filters. A collector
// narrows the document's elements in place and returns itself.
using System.Collections;

namespace Autodesk.Revit.DB
{
    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> elements_;

        /// <summary>
        /// With no filter applied, this stub enumerates and counts every element; Revit throws when
        /// a collector without a filter is iterated or its elements are extracted.
        /// </summary>
        public FilteredElementCollector(Document document) => elements_ = document.Elements.ToList();

        /// <summary>
        /// The elements visible in the view: no element types, none hidden in the view or whose category it hides.
        /// </summary>
        public FilteredElementCollector(Document document, ElementId viewId)
        {
            // A view id that names no view fails here with a cast or null reference error; Revit
            // throws an ArgumentException instead.
            var view = (View)document.GetElement(viewId);
            elements_ = document.Elements
                .Where(e => e is not ElementType && e != view && !e.IsHidden(view) && (e.Category == null || !view.GetCategoryHidden(e.Category.Id)))
                .ToList();
        }

        private FilteredElementCollector Narrow(Func<Element, bool> passes)
        {
            elements_ = elements_.Where(passes).ToList();
            return this;
        }

        public FilteredElementCollector OfClass(Type type) => Narrow(type.IsInstanceOfType);
        public FilteredElementCollector OfCategory(BuiltInCategory category) => Narrow(e => e.Category?.BuiltInCategory == category);
        public FilteredElementCollector WhereElementIsNotElementType() => Narrow(e => e is not ElementType);
        public FilteredElementCollector WherePasses(ElementFilter filter) => Narrow(filter.PassesFilter);
        public FilteredElementCollector Excluding(ICollection<ElementId> idsToExclude) => Narrow(e => !idsToExclude.Contains(e.Id));

        public ICollection<ElementId> ToElementIds() => elements_.Select(e => e.Id).ToList();
        public int GetElementCount() => elements_.Count();

        public IEnumerator<Element> GetEnumerator() => elements_.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class ElementFilter
    {
        public abstract bool PassesFilter(Element element);
    }

    public class LogicalAndFilter : ElementFilter
    {
        private readonly List<ElementFilter> filters_;
        public LogicalAndFilter(IList<ElementFilter> filters) => filters_ = filters.ToList();
        public override bool PassesFilter(Element element) => filters_.All(f => f.PassesFilter(element));
    }

    public class ElementDesignOptionFilter : ElementFilter
    {
        private readonly ElementId designOptionId_;
        private readonly bool inverted_;

        public ElementDesignOptionFilter(ElementId designOptionId, bool inverted)
        {
            designOptionId_ = designOptionId;
            inverted_ = inverted;
        }

        public override bool PassesFilter(Element element)
            => ((element.DesignOption?.Id ?? ElementId.InvalidElementId) == designOptionId_) != inverted_;
    }

    public class ElementMulticategoryFilter : ElementFilter
    {
        private readonly HashSet<BuiltInCategory> categories_;
        public ElementMulticategoryFilter(ICollection<BuiltInCategory> categories) => categories_ = new HashSet<BuiltInCategory>(categories);
        public override bool PassesFilter(Element element) => element.Category != null && categories_.Contains(element.Category.BuiltInCategory);
    }

    public class ElementClassFilter : ElementFilter
    {
        private readonly Type type_;
        public ElementClassFilter(Type type) => type_ = type;
        public override bool PassesFilter(Element element) => type_.IsInstanceOfType(element);
    }
}
