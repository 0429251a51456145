/*
 * Opens a stack builder for the given string id; RibbonBuilderExtensions adds a Guid overload.
 */
namespace pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

public interface IRibbonOwnerBuilderStack
{
    IRibbonStackBuilder ConfigureStack(string stackId);
}
