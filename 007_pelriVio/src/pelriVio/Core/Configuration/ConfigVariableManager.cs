/*
 * Exports the store selected by type 0 under both IVariableManager and IConfigVariableManager, and
 * adds writing that store to its configuration file.
 */
using System;
using System.ComponentModel.Composition;

namespace pelriVio.Core.Configuration
{
    [Export(typeof(IVariableManager))]
    [Export(typeof(IConfigVariableManager))]
    public sealed class ConfigVariableManager : VariableManagerCore, IConfigVariableManager
    {
        private ConfigVariableManager() :
            base(0)
        {


        }

        /// <summary>
        /// Saves all the configuration data to the configuration file.
        /// </summary>
        public Boolean SaveConfigFile()
        {
            // Any nonzero result from CppSaveData counts as success; only 0 gives false.
            var success = CppSaveData() != Byte.MinValue;
            return success;
        }
    }
}
