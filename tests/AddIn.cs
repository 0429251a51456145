using pelriVio.Core.DependencyInjection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace pelriVio.Tests;

/// <summary>
/// Registers the product's assemblies with Locator.Instance once, as the add-in's start does.
/// </summary>
internal static class AddIn
{
    /// <summary>
    /// The user's application data folder of this test run (the configuration file and preferences live there).
    /// </summary>
    public static readonly string AppData = Directory.CreateTempSubdirectory("pelriVio-tests-").FullName;

    private static readonly Lazy<bool> Registered = new(() =>
    {
        pelriVio.Core.DependencyInjection.Locator.Instance.RegisterAssemblies(
            typeof(pelriVio.Core.BetaCodes.BetaCodeService).Assembly,
            typeof(pelriVio.Core.Configuration.ConfigVariableManager).Assembly,
            typeof(pelriVio.Core.Localization.TranslationManager).Assembly,
            typeof(pelriVio.Core.Help.HelpManager).Assembly);
        return true;
    });

    static AddIn()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", AppData);
        Environment.SetEnvironmentVariable("APPDATA", AppData);
    }

    public static ILocator Locator => EnsureRegistered();

    public static ILocator EnsureRegistered()
    {
        _ = Registered.Value;
        return pelriVio.Core.DependencyInjection.Locator.Instance;
    }
}
