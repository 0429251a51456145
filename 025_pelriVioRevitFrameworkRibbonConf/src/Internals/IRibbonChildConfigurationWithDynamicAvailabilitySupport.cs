/*
 * Exposes the optional UIApplication predicate stored for an item's enabled state.
 */
using Autodesk.Revit.UI;

namespace pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

public interface IRibbonChildConfigurationWithDynamicAvailabilitySupport
{
    Func<UIApplication, bool>? IsEnabledFunc { get; }
}
