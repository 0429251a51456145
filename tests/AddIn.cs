using Autodesk.Revit.UI;
using pelriVio.Core.DependencyInjection;
using pelriVio.Revit.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace pelriVio.Tests;

/// <summary>
/// The add-in, started once as Revit starts it: through its FrameworkController.
/// </summary>
internal static class AddIn
{
    /// <summary>
    /// The user's application data folder of this test run (configuration, preferences and logs live there).
    /// </summary>
    public static readonly string AppData = Directory.CreateTempSubdirectory("pelriVio-tests-").FullName;

    public static readonly UIControlledApplication Application = new();
    public static readonly FrameworkController Controller = new();

    private static readonly Lazy<Result> Started = new(() => Controller.OnStartup(Application));

    static AddIn()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", AppData);
        Environment.SetEnvironmentVariable("APPDATA", AppData);
    }

    public static ILocator Locator
    {
        get
        {
            Assert.Equal(Result.Succeeded, Started.Value);
            return pelriVio.Core.DependencyInjection.Locator.Instance;
        }
    }
}
