/*
 * Empty marker interfaces that tag a builder as a button or combo box kind.
 */
namespace pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

public interface IRibbonBaseBuilderButton<out TImpl> : IRibbonBaseBuilder<TImpl>
{
}

public interface IRibbonBaseBuilderComboBox<out TImpl> : IRibbonBaseBuilder<TImpl>
{
}
