/*
 * Settable light and dark theme image URIs; either may be null.
 */
namespace pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

public interface IRibbonChildConfigurationWithImageSupport
{
    Uri? ImageLight { get; set; }

    Uri? ImageDark { get; set; }
}
