/*
 * Opens a combo box builder for the given string id; RibbonBuilderExtensions adds a Guid overload.
 */
namespace pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

public interface IRibbonOwnerBuilderComboBox
{
    IRibbonComboBoxBuilder ConfigureComboBox(string comboBoxId);
}
