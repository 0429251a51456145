namespace pelriVio.Revit.Framework.Ribbon.Configuration;

/// <summary>
/// Implemented by modules that contribute ribbon items. Each contributes by calling the builder it
/// is given.
/// </summary>
public interface IRibbonItemProvider
{
    void Register(IRibbonBuilder ribbonBuilder);
}
