using System.ComponentModel.Composition;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using pelriVio.Core.DependencyInjection;

namespace pelriVio.Revit.Framework
{
    /// <summary>
    /// The add-in's start: registers the add-in's assemblies with the locator, starts every
    /// extension module, tells them when another document becomes active and shuts them down.
    /// </summary>
    public class FrameworkController : IExternalApplication
    {
        private static readonly HashSet<Assembly> registered_ = new();
        private IReadOnlyList<IExtensionModuleController> modules_ = Array.Empty<IExtensionModuleController>();
        private Document activeDocument_;

        public static event EventHandler<DocumentSwitchedEventArgs> DocumentSwitched;

        public Result OnStartup(UIControlledApplication application)
        {
            var folder = Path.GetDirectoryName(typeof(FrameworkController).Assembly.Location);
            foreach (var assembly in AddInAssemblies(folder).Where(registered_.Add))
                Register(assembly);

            modules_ = Locator.Instance.GetExportedValues<IExtensionModuleController>().ToList();
            application.ViewActivated += OnViewActivated;

            return modules_.Select(m => m.OnStartup(application)).Aggregate(Result.Succeeded, (all, one) => one == Result.Succeeded ? all : one);
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            application.ViewActivated -= OnViewActivated;
            return modules_.Select(m => m.OnShutdown(application)).Aggregate(Result.Succeeded, (all, one) => one == Result.Succeeded ? all : one);
        }

        /// <summary>
        /// The assemblies beside this one that take part in composition; each is registered once.
        /// </summary>
        private static IEnumerable<Assembly> AddInAssemblies(string folder)
        {
            var composition = typeof(ExportAttribute).Assembly.GetName().Name;
            foreach (var file in Directory.GetFiles(folder, "*.dll").OrderBy(f => f, StringComparer.Ordinal))
            {
                Assembly assembly;
                try
                {
                    assembly = Assembly.LoadFrom(file);
                }
                catch (BadImageFormatException)
                {
                    continue;
                }

                if (assembly.GetReferencedAssemblies().Any(a => a.Name == composition))
                    yield return assembly;
            }
        }

        /// <summary>
        /// Registers the assembly; of one whose types do not all load (a WPF part where WPF is
        /// missing), the types that load.
        /// </summary>
        private static void Register(Assembly assembly)
        {
            try
            {
                assembly.GetTypes();
                Locator.Instance.RegisterAssembly(assembly);
            }
            catch (ReflectionTypeLoadException e)
            {
                Locator.Instance.RegisterTypes(e.Types.Where(t => t != null).ToArray());
            }
        }

        private void OnViewActivated(object sender, ViewActivatedEventArgs e)
        {
            var previous = activeDocument_;
            activeDocument_ = e.Document;
            if (previous != e.Document)
                DocumentSwitched?.Invoke(this, new DocumentSwitchedEventArgs(previous, e.Document));
        }
    }
}
