/*
 * Exposes the optional UIApplication predicate stored for an item's visibility.
 */
using Autodesk.Revit.UI;

namespace pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

public interface IRibbonChildConfigurationWithDynamicVisibilitySupport
{
    Func<UIApplication, bool>? IsVisibleFunc { get; }
}
