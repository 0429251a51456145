/*
 * Exported through MEF as an extension module. On startup it subscribes a handler to the
 * framework's document-switched event and removes it again on shutdown. The handler itself takes
 * no action when the document switches.
 */
using System.ComponentModel.Composition;
using Autodesk.Revit.UI;
using pelriVio.Revit.Framework;

namespace pelriVio.Revit.VoidPlanning.Shared
{
    [Export(typeof(IExtensionModuleController))]
    internal class ModuleController : IExtensionModuleController
    {
        public Result OnStartup(UIControlledApplication uiControlledApp)
        {
            FrameworkController.DocumentSwitched += OnDocumentSwitched;
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication uiControlledApp)
        {
            FrameworkController.DocumentSwitched -= OnDocumentSwitched;
            return Result.Succeeded;
        }

        private void OnDocumentSwitched(object sender, DocumentSwitchedEventArgs e)
        {
        }
    }
}
