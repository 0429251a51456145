/*
 * Opens a push button builder for the given string id; RibbonBuilderExtensions adds a Guid
 * overload.
 */
namespace pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

public interface IRibbonOwnerBuilderPushButton
{
    IRibbonPushButtonBuilder ConfigurePushButton(string pushButtonId);
}
