using System;
using System.ComponentModel.Composition;

namespace pelriVio.Core.Configuration
{
  /// <summary>
  /// ConfigVariableManager class
  /// </summary>
  [Export(typeof(IConfigVariableManager))]
  [Export(typeof(IVariableManager))]
  public sealed class ConfigVariableManager : VariableManagerCore, IConfigVariableManager
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ConfigVariableManager" /> class.
    /// </summary>
    private ConfigVariableManager()
      : base(VariableType.ConfigVariables)
    {
    }

    #region IConfigVariableManager Method Implementations

    /// <summary>
    /// Saves the configuration file.
    /// </summary>
    /// <returns></returns>
    public unsafe bool SaveConfigFile()
      {
          // The result of the native save call is returned unchanged, so false reports the failure
          // to the caller.
          bool result = global::Module1.a(global::Module1.f());
          // Keeps this instance reachable until the call returns.
          GC.KeepAlive(this);

          return result;
      }

      #endregion IConfigVariableManager Method Implementations
  }
}
