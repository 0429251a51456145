/*
 * Opens a builder for one combo box member by string id, or by Guid through the extensions.
 */
namespace pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

public interface IRibbonOwnerBuilderComboBoxMember
{
    IRibbonComboBoxMemberBuilder ConfigureComboBoxMember(string comboBoxMemberId);
}
