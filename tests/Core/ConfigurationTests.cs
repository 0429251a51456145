/*
 * Checks the configuration managers: typed values written and read back, which types and inputs
 * are refused, when a default is returned, what survives a saved file, and how ConfigurationMap
 * builds its keys. NewManager gives each test its own instance, while the saved file lives in the
 * run's temporary folder.
 */
using pelriVio.Core.Configuration;
using pelriVio.Core.DependencyInjection.Mef;
using Xunit;

namespace pelriVio.Tests.Core;

public class ConfigurationTests
{
    private static T NewManager<T>(Type implementation)
    {
        // Reading AddIn.AppData runs AddIn's static constructor. That constructor points
        // XDG_CONFIG_HOME and APPDATA at the temporary folder before any manager looks for its
        // file.
        _ = AddIn.AppData;
        // A fresh locator with one registered type gives a new instance on each call, so a later
        // manager sees only what was saved.
        var locator = new MefLocator();
        locator.RegisterType(implementation);
        return locator.GetExportedValue<T>();
    }

    private static IConfigVariableManager NewConfigManager() => NewManager<IConfigVariableManager>(typeof(ConfigVariableManager));

    [Fact]
    public void ManagersComposeThroughTheLocator()
    {
        var locator = AddIn.Locator;
        // A single config manager serves both IVariableManager and IConfigVariableManager.
        Assert.Same(locator.GetExportedValue<IVariableManager>(), locator.GetExportedValue<IConfigVariableManager>());
        Assert.IsType<InMemoryVariableManager>(locator.GetExportedValue<IInMemoryVariableManager>());
        Assert.IsType<ProductEnvironmentService>(locator.GetExportedValue<IProductEnvironmentService>());
    }

    [Fact]
    public void EachTypeRoundTripsInItsEncoding()
    {
        var manager = NewConfigManager();
        var guid = Guid.NewGuid();
        var date = new DateTime(2024, 2, 29, 13, 14, 15);

        Assert.True(manager.SetValue("i", 42));
        manager.SetValue("d", 1.25);
        manager.SetValue("b", true);
        manager.SetValue("f", 1.5f);
        manager.SetValue("l", long.MaxValue);
        manager.SetValue("by", (byte)200);
        manager.SetValue("s", (short)-7);
        manager.SetValue("g", guid);
        manager.SetValue("t", date);
        manager.SetValue("str", "text");

        Assert.Equal(42, manager.GetValueOrDefault("i", 0));
        Assert.Equal(1.25, manager.GetValueOrDefault("d", 0.0));
        Assert.True(manager.GetValueOrDefault("b", false));
        // Values convert across types on read: the stored true reads as the int 1, and the float
        // 1.5 reads as the string "1.5".
        Assert.Equal(1, manager.GetValueOrDefault("b", -1));
        Assert.Equal(1.5f, manager.GetValueOrDefault("f", 0f));
        Assert.Equal("1.5", manager.GetValueOrDefault("f", ""));
        Assert.Equal(long.MaxValue, manager.GetValueOrDefault("l", 0L));
        Assert.Equal((byte)200, manager.GetValueOrDefault("by", (byte)0));
        Assert.Equal((short)-7, manager.GetValueOrDefault("s", (short)0));
        Assert.Equal(guid, manager.GetValueOrDefault("g", Guid.Empty));
        Assert.Equal(date, manager.GetValueOrDefault("t", DateTime.MinValue));
        Assert.Equal("text", manager.GetValueOrDefault("str", ""));
    }

    [Fact]
    public void UnsupportedTypesNullsAndUnparsableTextThrow()
    {
        var manager = NewConfigManager();
        manager.SetValue("word", "abc");

        // Decimal is refused on both write and read, and an unparsable stored string throws
        // FormatException instead of falling back to the default.
        Assert.Throws<ArgumentException>(() => manager.SetValue("m", 1.5m));
        Assert.Throws<ArgumentException>(() => manager.GetValueOrDefault("m", 1.5m));
        Assert.Throws<ArgumentNullException>(() => manager.SetValue<string>("x", null));
        Assert.Throws<ArgumentNullException>(() => manager.GetValueOrDefault<int>(null, 0));
        Assert.Throws<FormatException>(() => manager.GetValueOrDefault("word", 0));
        Assert.Throws<FormatException>(() => manager.GetValueOrDefault("word", Guid.Empty));
    }

    [Fact]
    public void DefaultIsReturnedOnlyForAMissingKey()
    {
        var manager = NewConfigManager();
        manager.SetValue("zero", 0);

        // A stored zero is returned rather than the default. TryGetValue on a missing key returns
        // false and leaves the ref value unchanged.
        Assert.Equal(0, manager.GetValueOrDefault("zero", 5));
        Assert.Equal(5, manager.GetValueOrDefault("missing", 5));
        var value = 3;
        Assert.False(manager.TryGetValue("missing", ref value));
        Assert.Equal(3, value);
    }

    [Fact]
    public void SavedConfigurationIsReadByANewManagerButMemoryIsNot()
    {
        // A Guid in the key means only this test's save can have written it. The value's newline,
        // tab and backslash must survive the file, and the empty key is accepted too.
        var key = "saved" + Guid.NewGuid();
        var manager = NewConfigManager();
        manager.SetValue(key, "line one\nwith\ttab\\");
        manager.SetValue("", key);
        Assert.True(manager.SaveConfigFile());

        var reread = NewConfigManager();
        Assert.Equal("line one\nwith\ttab\\", reread.GetValueOrDefault(key, ""));
        Assert.Equal(key, reread.GetValueOrDefault("", ""));

        var memory = NewManager<IInMemoryVariableManager>(typeof(InMemoryVariableManager));
        memory.SetValue("memory" + key, 1);
        // In-memory values are neither shared between instances nor written to the config file.
        Assert.Equal(0, NewManager<IInMemoryVariableManager>(typeof(InMemoryVariableManager)).GetValueOrDefault("memory" + key, 0));
        Assert.Equal(0, NewConfigManager().GetValueOrDefault("memory" + key, 0));
    }

    private sealed class Settings
    {
        private readonly ConfigurationMap map_;
        /// <summary>
        /// Keys are the prefix plus the name of the calling property, so Diameter reads and writes
        /// Pipes.Diameter.
        /// </summary>
        public Settings(IVariableManager manager) => map_ = new ConfigurationMap(manager, "Pipes.");
        public int Diameter { get => map_.GetValueOrDefault(25); set => map_.SetValue(value); }
        public string Name { get => map_.GetValueOrDefault("none"); set => map_.SetValue(value); }
    }

    [Fact]
    public void ConfigurationMapUsesPrefixAndPropertyName()
    {
        var manager = NewManager<IInMemoryVariableManager>(typeof(InMemoryVariableManager));
        var settings = new Settings(manager);
        Assert.Equal(25, settings.Diameter);

        settings.Diameter = 40;
        settings.Name = "main";

        Assert.Equal(40, manager.GetValueOrDefault("Pipes.Diameter", 0));
        Assert.Equal("main", manager.GetValueOrDefault("Pipes.Name", ""));
        // A new Settings over the same manager reads 40, so the values live in the manager, not in
        // the map.
        Assert.Equal(40, new Settings(manager).Diameter);
    }
}
