using pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

namespace pelriVio.Revit.Framework.Ribbon.Configuration;

/// <summary>
/// The ribbon a builder configured: its tabs are its children.
/// </summary>
public interface IRibbonConfiguration : IRibbonOwnerConfiguration
{
}

/// <summary>
/// A panel holds push buttons, stacks, split and pulldown buttons, combo boxes and a slideout.
/// </summary>
public interface IRibbonPanelBuilder : IRibbonBaseBuilder<IRibbonPanelBuilder>,
    IRibbonOwnerBuilderPushButton, IRibbonOwnerBuilderStack, IRibbonOwnerBuilderSplitButton,
    IRibbonOwnerBuilderPulldownButton, IRibbonOwnerBuilderComboBox, IRibbonOwnerBuilderSlideout
{
}

/// <summary>
/// A stack holds push, split and pulldown buttons and combo boxes.
/// </summary>
public interface IRibbonStackBuilder : IRibbonBaseBuilder<IRibbonStackBuilder>,
    IRibbonOwnerBuilderPushButton, IRibbonOwnerBuilderSplitButton, IRibbonOwnerBuilderPulldownButton,
    IRibbonOwnerBuilderComboBox
{
}

/// <summary>
/// A split button holds push buttons.
/// </summary>
public interface IRibbonSplitButtonBuilder : IRibbonBaseBuilderButton<IRibbonSplitButtonBuilder>,
    IRibbonOwnerBuilderPushButton
{
}

/// <summary>
/// A pulldown button holds push buttons.
/// </summary>
public interface IRibbonPulldownButtonBuilder : IRibbonBaseBuilderButton<IRibbonPulldownButtonBuilder>,
    IRibbonOwnerBuilderPushButton
{
}

public interface IRibbonComboBoxMemberBuilder : IRibbonBaseBuilder<IRibbonComboBoxMemberBuilder>
{
}

/// <summary>
/// A slideout holds what a panel holds but a slideout.
/// </summary>
public interface IRibbonSlideoutBuilder : IRibbonBaseBuilder<IRibbonSlideoutBuilder>,
    IRibbonOwnerBuilderPushButton, IRibbonOwnerBuilderStack, IRibbonOwnerBuilderSplitButton,
    IRibbonOwnerBuilderPulldownButton, IRibbonOwnerBuilderComboBox
{
}
