/*
 * MEF exports this class as an extension module controller. Its importing constructor copies the
 * two lazy service handles into static fields, so static helpers such as Framework can reach the
 * services without holding an instance. Until MEF has built the controller, those fields are null
 * and reading either property throws. Startup and shutdown do no work and report success.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using pelriVio.Revit.Common.Interfaces;
using pelriVio.Revit.Framework;
using System;
using System.ComponentModel.Composition;

namespace pelriVio.Revit.CadWrapper
{
    [Export(typeof(IExtensionModuleController))]
    internal class ModuleController : IExtensionModuleController
    {
        private static Lazy<IDesktopService> desktopService;
        private static Lazy<ILocationMarkerService> markerService;

        internal static IDesktopService DesktopService => desktopService.Value;

        internal static ILocationMarkerService MarkerService => markerService.Value;

        /// <summary>
        /// The constructor is private, so only MEF builds this controller; each new construction
        /// replaces the static handles.
        /// </summary>
        [ImportingConstructor]
        private ModuleController(
            Lazy<IDesktopService> desktopService,
            Lazy<ILocationMarkerService> markerService)
        {
            ModuleController.desktopService = desktopService;
            ModuleController.markerService = markerService;
        }

        #region Implementation of IExtensionModuleController
        Result IExtensionModuleController.OnStartup(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        Result IExtensionModuleController.OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
        #endregion

    }
}
