/*
 * Fluent tab builder that sets required text, ordering and availability, and opens panels through
 * ConfigurePanel.
 */
using pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

namespace pelriVio.Revit.Framework.Ribbon.Configuration;

public interface IRibbonTabBuilder :
    IRibbonBaseBuilder<IRibbonTabBuilder>,
    IRibbonItemBuilderWithTextRequired<IRibbonTabBuilder>,
    IRibbonItemBuilderWithOrderingSupport<IRibbonTabBuilder>,
    IRibbonOwnerBuilderPanel
{
    /// <summary>
    /// Called with no argument, it passes true.
    /// </summary>
    IRibbonTabBuilder IsDevTab(bool isDevTab = true);
}
