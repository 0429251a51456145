/*
 * Opens a tab builder for the given string id; RibbonBuilderExtensions adds a Guid overload.
 */
namespace pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

public interface IRibbonOwnerBuilderTab
{
    IRibbonTabBuilder ConfigureTab(string tabId);
}
