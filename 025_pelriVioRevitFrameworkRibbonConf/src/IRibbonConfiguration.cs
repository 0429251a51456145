using pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

namespace pelriVio.Revit.Framework.Ribbon.Configuration;

/// <summary>
/// The ribbon a builder configured.
/// </summary>
public interface IRibbonConfiguration
{
}

public interface IRibbonPanelBuilder : IRibbonBaseBuilder<IRibbonPanelBuilder>
{
}

public interface IRibbonStackBuilder : IRibbonBaseBuilder<IRibbonStackBuilder>
{
}

public interface IRibbonSplitButtonBuilder : IRibbonBaseBuilderButton<IRibbonSplitButtonBuilder>
{
}

public interface IRibbonPulldownButtonBuilder : IRibbonBaseBuilderButton<IRibbonPulldownButtonBuilder>
{
}

public interface IRibbonComboBoxMemberBuilder : IRibbonBaseBuilder<IRibbonComboBoxMemberBuilder>
{
}

public interface IRibbonSlideoutBuilder : IRibbonBaseBuilder<IRibbonSlideoutBuilder>
{
}
