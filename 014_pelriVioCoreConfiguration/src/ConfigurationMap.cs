/*
 * Maps typed properties onto variables held by an IVariableManager, all under one shared key
 * prefix. Each getter and setter overload builds the key by joining the prefix with the calling
 * member's name and forwards it, with the value or default, to the manager. The class keeps no
 * state beyond the manager and the prefix.
 */
using System.Runtime.CompilerServices;

namespace pelriVio.Core.Configuration;

public class ConfigurationMap
{
    readonly IVariableManager variableManager_;
    /// <summary>
    /// Prepended unchanged to every key; for example, prefix "Net." and a calling property named
    /// Port give the key "Net.Port".
    /// </summary>
    readonly string prefix_;

    public ConfigurationMap(IVariableManager variableManager, string prefix)
    {
        variableManager_ = variableManager;
        prefix_ = prefix;
    }

    /// <summary>
    /// Called from inside a property, propertyName becomes that property's name through
    /// CallerMemberName, and passing it explicitly overrides this.
    /// </summary>
    public bool GetValueOrDefault(bool defaultValue, [CallerMemberName] string propertyName=null)
    {
        return variableManager_.GetValueOrDefault(prefix_ + propertyName, defaultValue);
    }

    public int GetValueOrDefault(int defaultValue, [CallerMemberName] string propertyName=null)
    {
        return variableManager_.GetValueOrDefault(prefix_ + propertyName, defaultValue);
    }
    public long GetValueOrDefault(long defaultValue, [CallerMemberName] string propertyName=null)
    {
        return variableManager_.GetValueOrDefault(prefix_ + propertyName, defaultValue);
    }
    public double GetValueOrDefault(double defaultValue, [CallerMemberName] string propertyName=null)
    {
        return variableManager_.GetValueOrDefault(prefix_ + propertyName, defaultValue);
    }
    public string GetValueOrDefault(string defaultValue, [CallerMemberName] string propertyName=null)
    {
        return variableManager_.GetValueOrDefault(prefix_ + propertyName, defaultValue);
    }

    /// <summary>
    /// Each setter returns the manager's bool result unchanged.
    /// </summary>
    public bool SetValue(string value, [CallerMemberName] string propertyName=null)
    {
        return variableManager_.SetValue(prefix_ + propertyName, value);
    }

    public bool SetValue(int value, [CallerMemberName] string propertyName=null)
    {
        return variableManager_.SetValue(prefix_ + propertyName, value);
    }
    public bool SetValue(double value, [CallerMemberName] string propertyName=null)
    {
        return variableManager_.SetValue(prefix_ + propertyName, value);
    }
    public bool SetValue(bool value, [CallerMemberName] string propertyName=null)
    {
        return variableManager_.SetValue(prefix_ + propertyName, value);
    }
    public bool SetValue(long value, [CallerMemberName] string propertyName=null)
    {
        return variableManager_.SetValue(prefix_ + propertyName, value);
    }
}
