/*
 * Root ribbon builder: configures tabs and returns the collected IRibbonConfiguration.
 */
using pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

namespace pelriVio.Revit.Framework.Ribbon.Configuration;

public interface IRibbonBuilder :
    IRibbonOwnerBuilderTab
{
    IRibbonConfiguration GetConfiguration();
}
