/*
 * Setter for a fixed visibility flag; IsVisible() with no argument passes true.
 */
namespace pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

public interface IRibbonItemBuilderWithVisibilitySupport<out TImpl>
{
    TImpl IsVisible(bool visible = true);
}
