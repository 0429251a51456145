using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Fabrication;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using pelriVio.Core.Localization;
using pelriVio.Revit.Common;
using pelriVio.Revit.Common.Piping;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace pelriVio.Revit.CadWrapper
{
    public static class Utilities
    {

        /// <summary>
        /// Non-numeric, empty, null or out-of-range text gives InvalidElementId instead of
        /// throwing.
        /// </summary>
        public static ElementId ToElementId(string sid)
        {
            try
            {
                int nid = Convert.ToInt32(sid);
                return new ElementId(nid);
            }
            catch (Exception) { }
            return ElementId.InvalidElementId;
        }

        /// <summary>
        /// Retrieves the ElementId of the first solid fill pattern found in the specified Revit document.
        /// </summary>
        /// <remarks>The method searches for the first FillPatternElement in the document that has a
        /// solid fill pattern. If no such pattern exists, the method returns ElementId.InvalidElementId. This is useful
        /// for applications that need to apply solid fills to Revit elements.</remarks>
        /// <param name="doc">The Revit document to search for the solid fill pattern.</param>
        /// <returns>The ElementId of the solid fill pattern if found; otherwise, ElementId.InvalidElementId if no solid fill
        /// pattern exists in the document.</returns>
        public static ElementId GetSolidFillPatternId(Document doc)
        {
            var fillPatterns = new FilteredElementCollector(doc).OfClass(typeof(FillPatternElement));
            foreach(FillPatternElement element in fillPatterns)
            {
                // Return the first solid fill pattern
                if (element.GetFillPattern()?.IsSolidFill ?? false)
                    return element.Id;
            }
            return ElementId.InvalidElementId;
        }

        /// <summary>
        /// The visible argument is passed straight to SetCategoryHidden, so true hides the
        /// category.
        /// </summary>
        public static void SetCategoryVisibility(View view, ElementId categoryId, bool visible)
        {
            bool modified = false;
            // Loops at most twice: after detaching the view template once, the hide check is
            // retried; modified prevents asking again.
            while (true)
            {
                if (view.CanCategoryBeHidden(categoryId))
                {
                    view.SetCategoryHidden(categoryId, visible);
                    break;
                }

                if (!modified && view.ViewTemplateId != ElementId.InvalidElementId)
                {
                    string question = i18n._TR("Die Ansichtsvorlage verhindert Änderungen der Sichtbarkeit der Modellkategorien in der aktuellen Ansicht. Soll diese Ansicht von der Ansichtsvorlage gelöst werden?");
                    MessageBoxResult res = MessageBox.Show(question, i18n._TR("Hinweis"), MessageBoxButton.YesNo, MessageBoxImage.Question);
                    if (res == MessageBoxResult.Yes)
                    {
                        modified = true;
                        view.ViewTemplateId = ElementId.InvalidElementId;
                        continue;
                    }
                }
                // Reached when the category cannot be hidden and there is no template, or the user
                // declined; the request is then dropped silently.
                break;
            }
        }

        /// <summary>
        /// Searches for all elements of the given type in the current view and hides them or shows them again.
        /// </summary>
        /// <param name="bHide">Determines whether the elements should be hidden or displayed.</param>
        public static int HideShowInsulation(Document doc, bool bHide)
        {
            ElementId activeDesignOptionId = GetActiveDesignOption(doc.ActiveView);

            var categories = new BuiltInCategory[]
            {
                BuiltInCategory.OST_PipeInsulations,
                BuiltInCategory.OST_DuctInsulations,
            };
            // filterActiveView is left false, so the collection spans the whole document, limited
            // only by design option.
            IEnumerable<Element> insulationElements = GetElementsOfType(doc, activeDesignOptionId, doc.ActiveView.Id, categories);

            if (bHide)
            {
                //  here the logic will search if all insulation elements are well hidden
                //  in that case, there is nothing to do
                bool bAllHidden = true;
                foreach (var element in insulationElements)
                {
                    if (element.IsHidden(doc.ActiveView))
                        continue;
                    bAllHidden = false;
                    break;
                }
                if (bAllHidden)
                    return 0;
            }

            foreach (BuiltInCategory category in categories)
            {
                Category insulationCategory = doc.GetCategory(category);
                if (insulationCategory == null)
                    continue;

                // Visibility is switched per category rather than per element.
                SetCategoryVisibility(doc.ActiveView, insulationCategory.Id, bHide);
            }

            return 1;
        }

        /// <summary>
        /// GEt duct or pipe id from pipe or duct insulation id
        /// </summary>
        public static ElementId GetHostIdFromInsulation(View view, ElementId insulationElementId)
        {
            // A null view throws NullReferenceException at view.Document rather than an argument
            // exception.
            if (insulationElementId == null) throw new ArgumentNullException(nameof(insulationElementId));

            Document doc = view.Document;
            Element elem = doc.GetElement(insulationElementId);
            if (elem is PipeInsulation pipeInsulation)
                return pipeInsulation.HostElementId;
            if(elem is DuctInsulation ductInsulation)
                return ductInsulation.HostElementId;
            // Any element that is not insulation returns its own id, and an invalid id maps to
            // InvalidElementId.
            return insulationElementId.IsValid() ? insulationElementId : ElementId.InvalidElementId;
        }

        /// <summary>
        /// Retrieves the ElementId of the current active Design Option
        /// </summary>
        public static ElementId GetActiveDesignOption(this View view)
        {
            Document doc = view.Document;
            FilteredElementCollector lst = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_DesignOptions);
            // Documents without design options return InvalidElementId before any parameter is
            // read.
            if (lst.GetElementCount() == 0)
                return ElementId.InvalidElementId;

            // view represents the Views Design Option
            Parameter pa = view.get_Parameter(BuiltInParameter.VIEW_DESIGN_OPTION);
            if (pa != null)
            {
                ElementId id = pa.AsElementId();
                if (id != null && id != ElementId.InvalidElementId)
                    return id;
            }

            ElementId activeDesignOptionId = DesignOption.GetActiveDesignOptionId(doc);
            if (activeDesignOptionId != null && activeDesignOptionId != ElementId.InvalidElementId)
                return activeDesignOptionId;

            // fall back to looking for primary design options
            DesignOption primaryDesignOption = lst.OfType<DesignOption>().FirstOrDefault(o => o.IsPrimary);

            return primaryDesignOption?.Id ?? ElementId.InvalidElementId;
        }

        /// <summary>
        /// Retrieves all visible (non hidden) elements from the given BuildingInCategory list that match the given active design option id and active view id
        /// </summary>
        /// 
        /// <param name="doc">The Document to search for the elements</param>
        /// <param name="activeDesignOptionId">The id of the active design option</param>
        /// <param name="activeViewId">The id of the active view</param>
        /// <param name="categories">The categories of the elements</param>
        /// <param name="filterActiveView">Whether only visible elements of the active view are returned</param>
        /// <returns>The matching elements</returns>
        public static IEnumerable<Element> GetElementsOfType(Document doc, ElementId activeDesignOptionId, ElementId activeViewId, ICollection<BuiltInCategory> categories, bool filterActiveView = false)
        {
            ElementFilter designOptionIdFilter = null;
            if (activeDesignOptionId != ElementId.InvalidElementId)
            {
                // Collects every design option except the active one, so that elements in those
                // options can be excluded.
                FilteredElementCollector fecDesignOptions = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_DesignOptions).Excluding(new[] { activeDesignOptionId });

                var allDesignOptionIds = fecDesignOptions.ToElementIds();
                if (allDesignOptionIds.Count > 0)
                    designOptionIdFilter = new LogicalAndFilter(allDesignOptionIds.Select(designOptionId => new ElementDesignOptionFilter(designOptionId, true)).ToList<ElementFilter>());
            }

            // The view-scoped collector is used only when filterActiveView is set and the view id
            // is valid.
            FilteredElementCollector fecInsulations = (filterActiveView && activeViewId != ElementId.InvalidElementId) ? new FilteredElementCollector(doc, activeViewId) : new FilteredElementCollector(doc);

            fecInsulations = fecInsulations.WhereElementIsNotElementType().WherePasses(new ElementMulticategoryFilter(categories));
            
            fecInsulations = designOptionIdFilter == null ? fecInsulations : fecInsulations.WherePasses(designOptionIdFilter);

            // Visibility is evaluated lazily during enumeration and only when filterActiveView is
            // set.
            return filterActiveView ? fecInsulations.Where(e => e.IsVisible()) : fecInsulations;
        }

        /// <summary>
        /// Tries to locate the element with the given element Id or name
        /// </summary>
        /// 
        /// <param name="document">The Document to search for the element</param>
        /// <param name="strElementId">The element's id as string</param>
        /// <param name="element">Found element</param>
        /// <returns>true if element found, false otherwise</returns>
        public static bool TryGetElement(Document document, string strElementId, out Element element)
        {
            if (document == null) throw new ArgumentNullException(nameof(document));
            if (strElementId is null) throw new ArgumentNullException(nameof(strElementId));

            element = null;
            // Numeric text is looked up as an integer id; anything else is tried as a unique id
            // string.
            if (!int.TryParse(strElementId, out int nElementId))
            {
                element = document.GetElement(strElementId);
                return element != null;
            }
            else
            {
                ElementId elementId = new ElementId(nElementId);
                // A parsed value that forms an invalid id returns false without a lookup.
                if (elementId.IsInvalid())
                    return false;
                element = document.GetElement(elementId);
                return element != null;
            }
        }

        /// <summary>
        /// Retrieves material names of a pipe or insulation
        /// </summary>
        /// 
        /// <param name="document">The Revit doc to read from</param>
        /// <param name="elementId">The id of element to read material from</param>
        /// <param name="pipematerialname">Material name of the pipe, if found</param>
        /// <param name="insulationmaterialname">Material name of the pipe insulation, if found</param>
        /// <returns>True if a material name was found</returns>
        public static bool TryGetMaterialNamesFromElement(Document document, ElementId elementId, out string pipematerialname, out string insulationmaterialname)
        {
            if (document == null) throw new ArgumentNullException(nameof(document));
            if (elementId == null) throw new ArgumentNullException(nameof(elementId));

            pipematerialname = null;
            insulationmaterialname = null;

            Element element = document.GetElement(elementId);
            // A missing element throws ArgumentNullException even though the caller passed a
            // non-null id.
            if (element == null) throw new ArgumentNullException(nameof(element));
            // Only pipes yield names; every other element returns false.
            if (element is Pipe)
            {
                Pipe pipeElement = element as Pipe;
                if (pipeElement == null)
                    return null != pipematerialname;
                if (pipeElement.PipeSegment == null)
                    return null != pipematerialname;
                // An invalid material id means no names, even if insulation exists.
                if (pipeElement.PipeSegment?.MaterialId?.IsNullOrInvalid() ?? false)
                    return null != pipematerialname;

                Element materialElement = document.GetElement(pipeElement.PipeSegment.MaterialId);
                if (materialElement != null)
                    pipematerialname = materialElement.Name;

                // No insulation? Returns 1 elem only
                if (!pipeElement.TryGetInsulation(out PipeInsulation insulate) || insulate == null)
                    return null != pipematerialname || null != insulationmaterialname;

                // Takes the insulation element's Name, not a material lookup.
                insulationmaterialname = insulate.Name;
            }

            return null != pipematerialname || null != insulationmaterialname;
        }
    }
}
