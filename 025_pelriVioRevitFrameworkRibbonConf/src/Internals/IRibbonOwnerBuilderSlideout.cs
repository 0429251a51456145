/*
 * Opens a slideout builder; unlike the other owner interfaces, it takes no id.
 */
namespace pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

public interface IRibbonOwnerBuilderSlideout
{
    IRibbonSlideoutBuilder ConfigureSlideout();
}
