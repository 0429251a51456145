/*
 * Sets an item's description text and returns the builder for chaining.
 */
namespace pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

public interface IRibbonItemBuilderWithDescriptionSupport<out TImpl>
{
    TImpl WithDescription(string description);
}
