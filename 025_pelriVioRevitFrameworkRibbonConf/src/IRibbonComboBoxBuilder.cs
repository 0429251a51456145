/*
 * Fluent builder for a ribbon combo box. Each inherited capability interface is closed over
 * IRibbonComboBoxBuilder itself, so every setter returns this builder type and calls chain. It
 * also opens builders for the box's members through ConfigureComboBoxMember.
 */
using Autodesk.Revit.UI.Events;
using pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

namespace pelriVio.Revit.Framework.Ribbon.Configuration;

public interface IRibbonComboBoxBuilder :
    IRibbonBaseBuilderComboBox<IRibbonComboBoxBuilder>,
    IRibbonItemBuilderWithDescriptionSupport<IRibbonComboBoxBuilder>,
    IRibbonItemBuilderWithImageSupport<IRibbonComboBoxBuilder>,
    IRibbonItemBuilderWithTooltipSupport<IRibbonComboBoxBuilder>,
    IRibbonItemBuilderWithContextualHelpSupport<IRibbonComboBoxBuilder>,
    IRibbonItemBuilderWithOrderingSupport<IRibbonComboBoxBuilder>,
    IRibbonItemBuilderWithAvailabilitySupport<IRibbonComboBoxBuilder>,
    IRibbonItemBuilderWithVisibilitySupport<IRibbonComboBoxBuilder>,
    IRibbonOwnerBuilderComboBoxMember
{
    /// <summary>
    /// The three On methods take handlers for Revit combo box events; each handler gets the sender
    /// and the matching Revit event arguments.
    /// </summary>
    IRibbonComboBoxBuilder OnCurrentChanged(Action<object, ComboBoxCurrentChangedEventArgs> handler);

    IRibbonComboBoxBuilder OnDropDownOpened(Action<object, ComboBoxDropDownOpenedEventArgs> handler);

    IRibbonComboBoxBuilder OnDropDownClosed(Action<object, ComboBoxDropDownClosedEventArgs> handler);
}
