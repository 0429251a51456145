/*
 * Setter for a fixed enabled flag; calling IsEnabled() with no argument passes true.
 */
namespace pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

public interface IRibbonItemBuilderWithAvailabilitySupport<out TImpl>
{
    TImpl IsEnabled(bool enabled = true);
}
