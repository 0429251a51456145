/*
 * Wraps a MEF CompositionContainer as an ILocator. Parts come from the assemblies or types that
 * the Register methods add as catalogs to one AggregateCatalog, and every lookup passes straight
 * through to the container built over that catalog. The container watches the aggregate catalog,
 * so catalogs added after construction are seen by later lookups. A locator can be built over an
 * ancestor, whose exports its lookups then also see.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;

// Notes: after initialization of the static LazyInstance property in the Locator class, you can never change its values.
namespace pelriVio.Core.DependencyInjection.Mef
{
    public sealed class MefLocator : ILocator, IDisposable
    {
        /// <summary>
        /// Holds every catalog registered on this locator; the container reads its parts from here.
        /// </summary>
        private readonly AggregateCatalog aggregateCatalog_;
        private readonly CompositionContainer compositionContainer_;
        private bool composed_ = false;


        public MefLocator()
        {
            this.aggregateCatalog_ = new AggregateCatalog();
            // DisableSilentRejection makes unsatisfiable imports throw instead of quietly dropping
            // the affected parts from lookups.
            this.compositionContainer_ = new CompositionContainer(this.aggregateCatalog_,
                CompositionOptions.DisableSilentRejection);
            // Exports this instance under the ILocator contract, so parts can import the locator
            // that composes them.
            this.compositionContainer_.ComposeExportedValue<ILocator>(this);

            return;
        }


        public MefLocator (MefLocator ancestorLocator)
        {
            this.aggregateCatalog_ = new AggregateCatalog();
            // Passing the ancestor's container as an export provider lets this container's lookups
            // see the ancestor's exports, while catalogs registered on this child stay invisible
            // to the ancestor.
            this.compositionContainer_ = new CompositionContainer(this.aggregateCatalog_,
                CompositionOptions.DisableSilentRejection, 
                ancestorLocator.compositionContainer_);
            this.compositionContainer_.ComposeExportedValue<ILocator>(this);

            return;
        }


        public void RegisterAssembly(Assembly assembly)
        {
            if (assembly == null)
                throw new ArgumentNullException("assembly");

            // Every Register method refuses to change the catalog while composed_ is set.
            if (this.composed_)
                throw new InvalidOperationException("The Locator has already been built and therefore cannot be changed anymore.");

            // Each call wraps the assembly in a new AssemblyCatalog. Registering the same assembly
            // twice therefore adds its parts twice, and a single-value lookup of one of their
            // contracts then fails because two exports match.
            this.aggregateCatalog_.Catalogs.Add(new AssemblyCatalog(assembly));

            return;
        }


        public void RegisterAssemblies(params Assembly[] assemblies)
        {
            if (assemblies == null)
                throw new ArgumentNullException("assemblies");

            if (this.composed_)
                throw new InvalidOperationException("The Locator has already been built and therefore cannot be changed anymore.");

            // The set is nested as one AggregateCatalog, so it arrives as a single catalog change.
            // An empty array adds an empty catalog and no parts.
            this.aggregateCatalog_.Catalogs.Add(new AggregateCatalog(assemblies.Select(x => new AssemblyCatalog(x))));

            return;
        }


        public void RegisterType(Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");

            if (this.composed_)
                throw new InvalidOperationException("The Locator has already been built and therefore cannot be changed anymore.");

            // A type without MEF export attributes yields no part in a TypeCatalog, so registering
            // it changes no lookup result.
            this.aggregateCatalog_.Catalogs.Add(new TypeCatalog(type));

            return;
        }


        public void RegisterTypes (params Type[] types)
        {
            if (types == null)
                throw new ArgumentNullException("types");

            if (this.composed_)
                throw new InvalidOperationException("The Locator has already been built and therefore cannot be changed anymore.");

            this.aggregateCatalog_.Catalogs.Add(new TypeCatalog(types));

            return;
        }


        public void Build()
        {
            if (this.composed_)
                throw new InvalidOperationException("The Locator has already been built and cannot be build again.");
            
            return;
        }


        /// <summary>
        /// Answers by attempting a full single-value resolution. It returns false on any exception,
        /// including no matching export, two or more matching exports, or a failure while building
        /// the part or its imports. On success the part is actually created.
        /// </summary>
        public bool IsRegistered<T>()
        {
            if (!this.composed_)
                this.Build();

            try
            {
                this.GetExportedValue<T>();
                return true;
            }
            catch
            {
                return false;
            }
        }


        #region Implementation of ILocator

        /// <summary>
        /// The lookups add no checks of their own. GetExport throws unless exactly one export
        /// matches, and the returned Lazy creates the part only when Value is read.
        /// </summary>
        public Lazy<T> GetExport<T>()
        {
            return compositionContainer_.GetExport<T>();
        }


        public Lazy<T> GetExport<T>(string contractName)
        {
            return compositionContainer_.GetExport<T>(contractName);
        }


        public Lazy<T, TMetadata> GetExport<T, TMetadata>()
        {
            return compositionContainer_.GetExport<T, TMetadata>();
        }


        public Lazy<T, TMetadata> GetExport<T, TMetadata>(string contractName)
        {
            return compositionContainer_.GetExport<T, TMetadata>(contractName);
        }


        /// <summary>
        /// The plural lookups return an empty sequence when nothing matches instead of throwing.
        /// </summary>
        public IEnumerable<Lazy<T>> GetExports<T>()
        {
            return compositionContainer_.GetExports<T>();
        }


        public IEnumerable<Lazy<T>> GetExports<T>(string contractName)
        {
            return compositionContainer_.GetExports<T>(contractName);
        }


        public IEnumerable<Lazy<T, TMetadata>> GetExports<T, TMetadata>()
        {
            return compositionContainer_.GetExports<T, TMetadata>();
        }


        public IEnumerable<Lazy<T, TMetadata>> GetExports<T, TMetadata>(string contractName)
        {
            return compositionContainer_.GetExports<T, TMetadata>(contractName);
        }


        public T GetExportedValue<T>()
        {
            return compositionContainer_.GetExportedValue<T>();
        }


        public T GetExportedValue<T>(string contractName)
        {
            return compositionContainer_.GetExportedValue<T>(contractName);
        }


        /// <summary>
        /// Returns default(T) when no export matches, but still throws when more than one does.
        /// </summary>
        public T GetExportedValueOrDefault<T>()
        {
            return compositionContainer_.GetExportedValueOrDefault<T>();
        }


        public T GetExportedValueOrDefault<T>(string contractName)
        {
            return compositionContainer_.GetExportedValueOrDefault<T>(contractName);
        }


        public IEnumerable<T> GetExportedValues<T>()
        {
            return compositionContainer_.GetExportedValues<T>();
        }


        public IEnumerable<T> GetExportedValues<T>(string contractName)
        {
            return compositionContainer_.GetExportedValues<T>(contractName);
        }

        #endregion
        #region Implementation of IDisposable

        /// <summary>
        /// Only the container is disposed, which releases the disposable parts it created; the
        /// aggregate catalog is left untouched.
        /// </summary>
        public void Dispose()
        {
            this.compositionContainer_?.Dispose();
        }

        #endregion
    }
}
