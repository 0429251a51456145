/*
 * Fluent builder for a push button in which every setter returns IRibbonPushButtonBuilder, so
 * calls chain. Its images come in small and large sizes, each in light and dark variants.
 */
using Autodesk.Revit.UI;
using pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

namespace pelriVio.Revit.Framework.Ribbon.Configuration;

public interface IRibbonPushButtonBuilder :
    IRibbonBaseBuilderButton<IRibbonPushButtonBuilder>,
    IRibbonItemBuilderWithTextRequired<IRibbonPushButtonBuilder>,
    IRibbonItemBuilderWithDescriptionSupport<IRibbonPushButtonBuilder>,
    IRibbonItemBuilderWithMultipleImagesSupport<IRibbonPushButtonBuilder>,
    IRibbonItemBuilderWithTooltipSupport<IRibbonPushButtonBuilder>,
    IRibbonItemBuilderWithContextualHelpSupport<IRibbonPushButtonBuilder>,
    IRibbonItemBuilderWithOrderingSupport<IRibbonPushButtonBuilder>,
    IRibbonItemBuilderWithAvailabilitySupport<IRibbonPushButtonBuilder>,
    IRibbonItemBuilderWithVisibilitySupport<IRibbonPushButtonBuilder>,
    IRibbonItemBuilderWithDynamicAvailabilitySupport<IRibbonPushButtonBuilder>,
    IRibbonItemBuilderWithDynamicVisibilitySupport<IRibbonPushButtonBuilder>
{
    /// <summary>
    /// Takes the command's Type rather than an instance.
    /// </summary>
    IRibbonPushButtonBuilder SetCommand(Type commandType);

    /// <summary>
    /// This is separate from the two IsEnabled overloads, which take either a fixed flag or a
    /// Func&lt;UIApplication, bool&gt;.
    /// </summary>
    IRibbonPushButtonBuilder SetCommandAvailability(Type commandAvailabilityType);
}
