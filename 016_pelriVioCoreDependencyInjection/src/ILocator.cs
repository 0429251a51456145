/*
 * Declares how the add-in's parts are registered and how their exports are looked up. Assemblies
 * or single types are registered, Build is called, and exports are then found by type, optionally
 * narrowed by a contract name and paired with typed metadata. Each lookup comes in a Lazy form or
 * a value form, for one export or for all of them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace pelriVio.Core.DependencyInjection
{
    /// <summary>
    /// Registers the parts of the add-in and resolves their exports.
    /// </summary>
    public interface ILocator
    {
        void RegisterAssembly(Assembly assembly);
        void RegisterAssemblies(params Assembly[] assemblies);
        void RegisterType(Type type);
        void RegisterTypes(params Type[] types);
        void Build();
        bool IsRegistered<T>();

        /// <summary>
        /// The Lazy forms hand back wrappers, and the export's value is read through their Value
        /// property.
        /// </summary>
        Lazy<T> GetExport<T>();
        Lazy<T> GetExport<T>(string contractName);
        Lazy<T, TMetadata> GetExport<T, TMetadata>();
        Lazy<T, TMetadata> GetExport<T, TMetadata>(string contractName);
        IEnumerable<Lazy<T>> GetExports<T>();
        IEnumerable<Lazy<T>> GetExports<T>(string contractName);
        IEnumerable<Lazy<T, TMetadata>> GetExports<T, TMetadata>();
        IEnumerable<Lazy<T, TMetadata>> GetExports<T, TMetadata>(string contractName);
        T GetExportedValue<T>();
        T GetExportedValue<T>(string contractName);
        T GetExportedValueOrDefault<T>();
        T GetExportedValueOrDefault<T>(string contractName);
        IEnumerable<T> GetExportedValues<T>();
        IEnumerable<T> GetExportedValues<T>(string contractName);
    }
}
