/*
 * Owner-side view of child configurations; GetOrCreateChild hands the id to childFactory, which
 * builds the child.
 */
namespace pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

public interface IRibbonOwnerConfiguration
{
    IReadOnlyCollection<IRibbonChildConfiguration> Children { get; }

    IRibbonChildConfiguration GetOrCreateChild(string id, Func<string, IRibbonChildConfiguration> childFactory);
}
