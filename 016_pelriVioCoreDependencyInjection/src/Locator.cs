using pelriVio.Core.DependencyInjection.Mef;
using System;

namespace pelriVio.Core.DependencyInjection
{
    // The Locator is a static wrapper around the MefLocator.
    public static class Locator
    {
        // This class leverages static initialization.
        public static ILocator Instance => LazyInstance.Value;


        // ReSharper disable once InconsistentNaming
        private static readonly Lazy<ILocator> LazyInstance = new(() =>
        {
            // Lazy<T> defaults to thread-safe initialization, so exactly one MefLocator is
            // created, on the first read of Instance.
            return new MefLocator();
        });
    }
}
