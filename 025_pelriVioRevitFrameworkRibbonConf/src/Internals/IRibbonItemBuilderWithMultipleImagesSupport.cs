/*
 * Sets each of four image URIs separately; WithSmallImage and WithLargeImage fill the light and
 * dark pairs.
 */
namespace pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

public interface IRibbonItemBuilderWithMultipleImagesSupport<out TImpl>
{
    TImpl WithSmallImageLight(Uri imageSource);

    TImpl WithSmallImageDark(Uri imageSource);

    TImpl WithLargeImageLight(Uri imageSource);

    TImpl WithLargeImageDark(Uri imageSource);
}
