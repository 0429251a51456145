/*
 * Sets a numeric help identifier, which is unsigned and so cannot be negative.
 */
namespace pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

public interface IRibbonItemBuilderWithContextualHelpSupport<out TImpl>
{
    TImpl WithHelpId(uint helpId);
}
