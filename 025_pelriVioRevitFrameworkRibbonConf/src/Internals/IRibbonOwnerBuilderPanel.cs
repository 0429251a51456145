/*
 * Opens a panel builder for the given string id; RibbonBuilderExtensions adds a Guid overload.
 */
namespace pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

public interface IRibbonOwnerBuilderPanel
{
    IRibbonPanelBuilder ConfigurePanel(string panelId);
}
