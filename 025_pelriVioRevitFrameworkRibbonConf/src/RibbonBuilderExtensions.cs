/*
 * Convenience extensions over the builder interfaces. Each Guid overload forwards to the string-id
 * method with the Guid's default ToString text, so a Guid id arrives as a plain string. The image
 * helpers take one resource path and set it as the light image. They derive a dark path by
 * inserting _dark before the last dot, turn both paths into URIs through
 * ResourceHelper.GetPackUri, and return the same builder so chaining continues.
 */
using System.Reflection;
using pelriVio.Core.Common.Windows;
using pelriVio.Revit.Framework.Ribbon.Configuration.Internals;

namespace pelriVio.Revit.Framework.Ribbon.Configuration;

public static class RibbonBuilderExtensions
{
    /// <summary>
    /// Guid.ToString() uses the D format: 32 lowercase hex digits in 8-4-4-4-12 groups separated by
    /// hyphens.
    /// </summary>
    public static IRibbonTabBuilder ConfigureTab(this IRibbonOwnerBuilderTab ribbonOwnerBuilderTab, Guid tabId)
    {
        return ribbonOwnerBuilderTab.ConfigureTab(tabId.ToString());
    }

    public static IRibbonPanelBuilder ConfigurePanel(this IRibbonOwnerBuilderPanel ribbonOwnerBuilderPanel, Guid panelId)
    {
        return ribbonOwnerBuilderPanel.ConfigurePanel(panelId.ToString());
    }

    public static IRibbonStackBuilder ConfigureStack(this IRibbonOwnerBuilderStack ribbonOwnerBuilderStack, Guid stackId)
    {
        return ribbonOwnerBuilderStack.ConfigureStack(stackId.ToString());
    }

    public static IRibbonSplitButtonBuilder ConfigureSplitButton(this IRibbonOwnerBuilderSplitButton ribbonOwnerBuilderSplitButton, Guid splitButtonId)
    {
        return ribbonOwnerBuilderSplitButton.ConfigureSplitButton(splitButtonId.ToString());
    }

    public static IRibbonPulldownButtonBuilder ConfigurePulldownButton(this IRibbonOwnerBuilderPulldownButton ribbonOwnerBuilderPulldownButton, Guid pulldownButtonId)
    {
        return ribbonOwnerBuilderPulldownButton.ConfigurePulldownButton(pulldownButtonId.ToString());
    }

    public static IRibbonPushButtonBuilder ConfigurePushButton(this IRibbonOwnerBuilderPushButton ribbonOwnerBuilderPushButton, Guid pushButtonId)
    {
        return ribbonOwnerBuilderPushButton.ConfigurePushButton(pushButtonId.ToString());
    }

    public static IRibbonComboBoxBuilder ConfigureComboBox(this IRibbonOwnerBuilderComboBox ribbonOwnerBuilderComboBox, Guid comboBoxId)
    {
        return ribbonOwnerBuilderComboBox.ConfigureComboBox(comboBoxId.ToString());
    }

    public static IRibbonComboBoxMemberBuilder ConfigureComboBoxMember(this IRibbonOwnerBuilderComboBoxMember ribbonOwnerBuilderComboBoxMember, Guid comboBoxMemberOwnerId)
    {
        return ribbonOwnerBuilderComboBoxMember.ConfigureComboBoxMember(comboBoxMemberOwnerId.ToString());
    }

    /// <summary>
    /// Constraining T to IRibbonItemBuilderWithImageSupport&lt;T&gt; lets the method return the
    /// caller's concrete builder type, for example IRibbonComboBoxBuilder, without a cast.
    /// </summary>
    public static T WithImage<T>(this T itemBuilderWithImageSupport, string imageSource, Assembly? resourceAssembly = null)
        where T : IRibbonItemBuilderWithImageSupport<T>
    {
        // When resourceAssembly is null, Assembly.GetCallingAssembly() is read here, inside the
        // extension, so it resolves to the assembly whose code called WithImage rather than to
        // this library.
        itemBuilderWithImageSupport.WithImageLight(ResourceHelper.GetPackUri(imageSource, resourceAssembly ?? Assembly.GetCallingAssembly()));
        itemBuilderWithImageSupport.WithImageDark(ResourceHelper.GetPackUri(GetDarkImageSource(imageSource), resourceAssembly ?? Assembly.GetCallingAssembly()));

        return itemBuilderWithImageSupport;
    }

    /// <summary>
    /// Same pattern as WithImage, filling the small light and dark pair from one path.
    /// </summary>
    public static T WithSmallImage<T>(this T itemBuilderWithMultipleImagesSupport, string imageSource, Assembly? resourceAssembly = null)
        where T : IRibbonItemBuilderWithMultipleImagesSupport<T>
    {
        itemBuilderWithMultipleImagesSupport.WithSmallImageLight(ResourceHelper.GetPackUri(imageSource, resourceAssembly ?? Assembly.GetCallingAssembly()));
        itemBuilderWithMultipleImagesSupport.WithSmallImageDark(ResourceHelper.GetPackUri(GetDarkImageSource(imageSource), resourceAssembly ?? Assembly.GetCallingAssembly()));

        return itemBuilderWithMultipleImagesSupport;
    }

    /// <summary>
    /// Same pattern as WithImage, filling the large light and dark pair from one path.
    /// </summary>
    public static T WithLargeImage<T>(this T itemBuilderWithMultipleImagesSupport, string imageSource, Assembly? resourceAssembly = null)
        where T : IRibbonItemBuilderWithMultipleImagesSupport<T>
    {
        itemBuilderWithMultipleImagesSupport.WithLargeImageLight(ResourceHelper.GetPackUri(imageSource, resourceAssembly ?? Assembly.GetCallingAssembly()));
        itemBuilderWithMultipleImagesSupport.WithLargeImageDark(ResourceHelper.GetPackUri(GetDarkImageSource(imageSource), resourceAssembly ?? Assembly.GetCallingAssembly()));

        return itemBuilderWithMultipleImagesSupport;
    }

    /// <summary>
    /// Inserts _dark before the last dot, so icons/save.png becomes icons/save_dark.png. A path
    /// with no dot gives -1, and string.Insert then throws ArgumentOutOfRangeException. If a folder
    /// name holds the only dot, the suffix lands in the folder part.
    /// </summary>
    private static string GetDarkImageSource(string imageSource)
    {
        int dotPosition = imageSource.LastIndexOf(".", StringComparison.OrdinalIgnoreCase);
        string imageSourceWithDarkSuffix = imageSource.Insert(dotPosition, "_dark");

        return imageSourceWithDarkSuffix;
    }
}
