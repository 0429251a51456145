/*
 * Sets an item's order priority as a double and returns the builder.
 */
namespace pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

public interface IRibbonItemBuilderWithOrderingSupport<out TImpl>
{
    TImpl WithOrderPriority(double priority);
}
