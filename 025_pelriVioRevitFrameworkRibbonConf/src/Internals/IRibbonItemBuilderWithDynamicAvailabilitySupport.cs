/*
 * Overload of IsEnabled that takes a predicate on UIApplication instead of a fixed flag.
 */
using Autodesk.Revit.UI;

namespace pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

public interface IRibbonItemBuilderWithDynamicAvailabilitySupport<out TImpl>
{
    TImpl IsEnabled(Func<UIApplication, bool> isEnabledFunc);
}
