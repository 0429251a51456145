/*
 * Static helpers that mark issues in a Revit view and clear those marks again. Location markers go
 * through the marker service that ModuleController exposes, and colored element highlights go
 * through AVFManager, together with two fixed lists of categories that are drawn as wireframe or
 * hidden. RemoveHighlights undoes both kinds of mark and then calls VisualHelpers.deleteAll. Every
 * public method swallows exceptions, and the bool methods report failure as false. The services
 * are reached through static properties on ModuleController, so until MEF has built that
 * controller these calls fail silently.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using pelriVio.Revit.Common;
using pelriVio.Revit.Common.GUI;
using pelriVio.Revit.Framework;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Color = System.Drawing.Color;

namespace pelriVio.Revit.CadWrapper
{
    public static class Framework
    {
        private static Guid ReportsTabGuid { get; } = new Guid("AD4A2BEF-1F36-4E2D-AA51-0AE58E69236A");

        private static string IssueIconPath { get; }

        public static void NavigateToReportsTab()
        {
            try
            {
                // If the desktop service resolves to null, nothing happens, and any exception from
                // the navigation is ignored.
                ModuleController.DesktopService?.NavigateTo(ReportsTabGuid);
            }
            catch { }
        }

        public static bool AddLocationHighlight(UIDocument uiDoc, XYZ location, string severity)
        {
            try
            {
                // The severity text only chooses the marker's icon file; see ImagePath below.
                LocationMarker marker = new(severity)
                {
                    LocationPoint = location,
                };
                // This returns false when the marker service is null, when the service returns
                // false, or when it throws.
                return ModuleController.MarkerService?.AddLocationMarkers(uiDoc, new ILocationMarker[] { marker }) ?? false;
            }
            catch { return false; }
        }


        /// <summary>
        /// Shows the MEP categories as wireframe, hides the auxiliary categories and highlights the given elements in the corresponding color.
        /// </summary>
        public static bool AddElementHighlights(UIDocument uiDoc, IDictionary<ElementId, Color> elementIdToColor)
        {
            try {
                // Select is deferred, so GetCategory runs only when AVFManager enumerates these
                // sequences.
                IEnumerable<Category> wireframedCategories = WireframedCategories.Select(bc => uiDoc.Document.GetCategory(bc));
                IEnumerable<Category> hiddenCategories = HiddenCategories.Select(bc => uiDoc.Document.GetCategory(bc));
                // The dictionary is flattened into (ElementId, Color) pairs, one per element.
                return AVFManager.Instance.AddElementHighlights(uiDoc.Document, elementIdToColor.Select(kvp => (kvp.Key, kvp.Value)), wireframedCategories, hiddenCategories);
            }
            catch { return false; }
        }

        /// <summary>
        /// disableTemporaryView is passed straight on to AVFManager.
        /// </summary>
        public static void RemoveHighlights(UIDocument uiDoc, bool disableTemporaryView = true)
        {
            try
            {
                // All three cleanup steps share one try block, so if one of them throws, the later
                // steps are skipped.
                AVFManager.Instance.RemoveElementHighlights(uiDoc.Document, disableTemporaryView);
                ModuleController.MarkerService?.RemoveLocationMarkers(uiDoc);
                VisualHelpers.deleteAll(uiDoc.Document);
            }
            catch { }
        }

        #region Nested Type: LocationMarker
        /// <summary>
        /// Marker that holds a point and a severity, from which it builds the path of its icon
        /// file.
        /// </summary>
        private class LocationMarker : ILocationMarker
        {
            private static string rootPath;

            /// <summary>
            /// The static constructor resolves the folder of the loaded assembly once, and every
            /// marker reuses it.
            /// </summary>
            static LocationMarker()
            {
                rootPath = System.IO.Path.GetDirectoryName(typeof(LocationMarker).Assembly.Location);
            }

            private readonly string severity;

            public LocationMarker(string severity)
            {
                this.severity = severity;
            }

            public XYZ LocationPoint { get; init; }

            /// <summary>
            /// For severity "2" this gives &lt;assembly
            /// folder&gt;\Support\Resources\IssueIcon2_32.bmp, and an empty severity gives
            /// IssueIcon_32.bmp.
            /// </summary>
            string ILocationMarker.ImagePath => System.IO.Path.Combine(rootPath, "Support", "Resources", "IssueIcon" + severity + "_32.bmp");
        }
        #endregion

        /// <summary>
        /// Categories passed to AVFManager to be drawn as wireframe while elements are highlighted;
        /// some entries are cast from raw integers.
        /// </summary>
        private static BuiltInCategory[] WireframedCategories = new BuiltInCategory[]
        {
            BuiltInCategory.OST_FlexDuctCurves,
            BuiltInCategory.OST_DuctCurves,
            BuiltInCategory.OST_DuctFitting,
            BuiltInCategory.OST_MechanicalEquipment,
            BuiltInCategory.OST_DuctAccessory,
            (BuiltInCategory)(-2008193),
            BuiltInCategory.OST_FlexPipeCurves,
            BuiltInCategory.OST_PipeCurves,
            (BuiltInCategory)(-2008208),
            BuiltInCategory.OST_PipeFitting,
            (BuiltInCategory)(-2008161),
            BuiltInCategory.OST_PipeAccessory,
            BuiltInCategory.OST_PlumbingFixtures
        };

        /// <summary>
        /// Categories passed to AVFManager to be hidden while elements are highlighted; many
        /// entries are cast from raw integers.
        /// </summary>
        private static BuiltInCategory[] HiddenCategories = new BuiltInCategory[]
        {
            BuiltInCategory.OST_DuctInsulations,
            (BuiltInCategory)(-2008063),
            (BuiltInCategory)(-2008067),
            (BuiltInCategory)(-2008198),
            (BuiltInCategory)(-2008065),
            BuiltInCategory.OST_DuctLinings,
            (BuiltInCategory)(-2008068),
            (BuiltInCategory)(-2008064),
            (BuiltInCategory)(-2008220),
            BuiltInCategory.OST_PipeInsulations,
            (BuiltInCategory)(-2008221),
            (BuiltInCategory)(-2008071),
            (BuiltInCategory)(-2008070),
            (BuiltInCategory)(-2008073)
        };
    }
}
