using pelriVio.Core.DependencyInjection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace pelriVio.Tests;

/// <summary>
/// Registers the product's assemblies with Locator.Instance once, as the add-in's start does.
/// </summary>
internal static class AddIn
{
    private static readonly Lazy<bool> Registered = new(() =>
    {
        pelriVio.Core.DependencyInjection.Locator.Instance.RegisterAssemblies(typeof(pelriVio.Core.BetaCodes.BetaCodeService).Assembly);
        return true;
    });

    public static ILocator Locator => EnsureRegistered();

    public static ILocator EnsureRegistered()
    {
        _ = Registered.Value;
        return pelriVio.Core.DependencyInjection.Locator.Instance;
    }
}
