/*
 * Four nullable image URIs: small and large sizes, each with light and dark variants.
 */
namespace pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

public interface IRibbonChildConfigurationWithMultipleImagesSupport
{
    Uri? SmallImageLight { get; set; }

    Uri? SmallImageDark { get; set; }

    Uri? LargeImageLight { get; set; }

    Uri? LargeImageDark { get; set; }
}
