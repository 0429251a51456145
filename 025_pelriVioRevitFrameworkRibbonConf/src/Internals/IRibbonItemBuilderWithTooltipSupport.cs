/*
 * Sets tooltip text and a tooltip image URI, each on its own.
 */
namespace pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

public interface IRibbonItemBuilderWithTooltipSupport<out TImpl>
{
    TImpl WithToolTip(string toolTip);

    TImpl WithToolTipImage(Uri imageSource);
}
