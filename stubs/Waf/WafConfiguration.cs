// Stand-in for System.Waf.WafConfiguration (System.Waf is not served by the package registry).
namespace System.Waf;

public static class WafConfiguration
{
    /// <summary>
    /// A running add-in is never inside a XAML designer, which is the only place the real one answers true.
    /// </summary>
    public static bool IsInDesignMode => false;
}
