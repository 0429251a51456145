using System.Reflection;

namespace pelriVio.Core.Common.Windows;

public static class ResourceHelper
{
    static ResourceHelper()
    {
        // WPF registers the pack scheme when it loads; where it has not, the URI is still built.
        if (!UriParser.IsKnownScheme("pack"))
            UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority), "pack", -1);
    }

    /// <summary>
    /// The pack URI of a resource compiled into the assembly, e.g.
    /// pack://application:,,,/Assembly;component/Images/a.png for "Images/a.png".
    /// </summary>
    public static Uri GetPackUri(string imageSource, Assembly assembly)
        => new($"pack://application:,,,/{assembly.GetName().Name};component/{imageSource.TrimStart('/')}", UriKind.Absolute);
}
