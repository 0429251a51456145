namespace pelriVio.Core.Configuration;

/// <summary>
/// A typed key-value store of settings.
/// </summary>
public interface IVariableManager
{
    bool SetValue<T>(string key, T value);
    T GetValueOrDefault<T>(string key, T defaultValue);
    bool TryGetValue<T>(string key, ref T value);
}

/// <summary>
/// The store kept in the configuration file.
/// </summary>
public interface IConfigVariableManager : IVariableManager
{
    bool SaveConfigFile();
}

/// <summary>
/// The store kept in memory only.
/// </summary>
public interface IInMemoryVariableManager : IVariableManager
{
}

public interface IProductEnvironmentService
{
}
