/*
 * Sets the light and dark image URIs one at a time; WithImage sets both.
 */
namespace pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

public interface IRibbonItemBuilderWithImageSupport<out TImpl>
{
    TImpl WithImageLight(Uri imageSource);

    TImpl WithImageDark(Uri imageSource);
}
