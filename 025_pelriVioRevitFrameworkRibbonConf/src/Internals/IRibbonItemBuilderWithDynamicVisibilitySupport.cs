/*
 * Overload of IsVisible that takes a predicate on UIApplication instead of a fixed flag.
 */
using Autodesk.Revit.UI;

namespace pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

public interface IRibbonItemBuilderWithDynamicVisibilitySupport<out TImpl>
{
    TImpl IsVisible(Func<UIApplication, bool> isVisibleFunc);
}
