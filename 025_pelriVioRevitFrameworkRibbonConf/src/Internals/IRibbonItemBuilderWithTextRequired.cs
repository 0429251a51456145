/*
 * Sets the item's text; the tab and push button builders include this interface.
 */
namespace pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

public interface IRibbonItemBuilderWithTextRequired<out TImpl>
{
    TImpl SetText(string text);
}
