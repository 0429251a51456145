/*
 * Checks the ribbon helpers that sit on top of builders. A Guid tab id is forwarded as its D-form
 * string, and an image path becomes a light pack URI and a dark pack URI, named after the calling
 * assembly or a given one. The local Builder does nothing but record each call it receives.
 */
using pelriVio.Core.BetaCodes;
using pelriVio.Revit.Framework.Ribbon.Configuration;
using pelriVio.Revit.Framework.Ribbon.Configuration.Internals;
using Xunit;

namespace pelriVio.Tests.Framework;

public class RibbonTests
{
    /// <summary>
    /// A builder as the ribbon's caller hands it in, recording what it is asked.
    /// </summary>
    private sealed class Builder : IRibbonOwnerBuilderTab, IRibbonItemBuilderWithImageSupport<Builder>, IRibbonItemBuilderWithMultipleImagesSupport<Builder>
    {
        public List<string> Calls { get; } = new();

        public IRibbonTabBuilder ConfigureTab(string tabId) { Calls.Add(tabId); return null; }
        public Builder WithImageLight(Uri imageSource) { Calls.Add(imageSource.ToString()); return this; }
        public Builder WithImageDark(Uri imageSource) { Calls.Add(imageSource.ToString()); return this; }
        public Builder WithSmallImageLight(Uri imageSource) { Calls.Add("small " + imageSource); return this; }
        public Builder WithSmallImageDark(Uri imageSource) { Calls.Add("small " + imageSource); return this; }
        public Builder WithLargeImageLight(Uri imageSource) { Calls.Add("large " + imageSource); return this; }
        public Builder WithLargeImageDark(Uri imageSource) { Calls.Add("large " + imageSource); return this; }
    }

    [Fact]
    public void IdsAreForwardedInDFormAndImagesGetLightAndDarkPackUris()
    {
        var builder = new Builder();
        var tab = Guid.NewGuid();
        builder.ConfigureTab(tab);
        // A relative path is resolved against the test assembly, and the dark variant inserts
        // _dark before the extension. With an explicit assembly, that assembly's name is used and
        // the leading slash is not doubled. Only the last dot counts as the extension, as
        // big.icon_dark.png shows.
        builder.WithImage("Images/pipe.png");
        builder.WithLargeImage("/Images/big.icon.png", typeof(BetaCode).Assembly);

        Assert.Equal(new[]
        {
            tab.ToString("D"),
            "pack://application:,,,/pelriVio.Tests;component/Images/pipe.png",
            "pack://application:,,,/pelriVio.Tests;component/Images/pipe_dark.png",
            "large pack://application:,,,/pelriVio.Core.BetaCodes.Abstractions;component/Images/big.icon.png",
            "large pack://application:,,,/pelriVio.Core.BetaCodes.Abstractions;component/Images/big.icon_dark.png",
        }, builder.Calls);
        // A path without an extension is rejected with ArgumentOutOfRangeException.
        Assert.Throws<ArgumentOutOfRangeException>(() => builder.WithSmallImage("Images/noextension"));
    }
}
