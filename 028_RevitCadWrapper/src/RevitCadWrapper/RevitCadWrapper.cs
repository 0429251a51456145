/*
 * Exposes engine features to the rest of the add-in. Commands is a shared part exported under two
 * service interfaces, and each of its methods forwards to App or Module1.
 */
using System;
using SysMath = System.Math;
using System.ComponentModel.Composition;
using pelriVio.Revit.Framework;
using Autodesk.Revit.UI;
using System.Waf.Applications;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB.Events;

namespace RevitCadWrapper
{
    public class Wohnungsstation
    {
        public Wohnungsstation()
        {
        }

        /// <summary>
        /// The engine's dialog for apartment stations.
        /// </summary>
        public static void ShowDialog(UIApplication uiapp)
        {
            // Set before the engine call so that App.GetDocument and other App users see this
            // application while the dialog runs.
            App.m_uiApp = uiapp;
            Module1.ShowWohnungsstationDialog();
        }
    }
    [Export(typeof(IBasicUIService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IAnalyseService))]
    public class Commands : IAnalyseService, IBasicUIService
    {
        public virtual void InvokeCommand(int moduleType, string command, string option)
        {
            // Queued through the dispatcher, so this returns before the command has run.
            App.StartNetCalcCommand(moduleType, command, option);
        }
        public virtual void RemoveHighlights(UIDocument uidoc)
        {
            pelriVio.Revit.CadWrapper.Framework.RemoveHighlights(uidoc, true);
        }
        public virtual unsafe void StartHelp()
        {
            // The help page opened is the one for the engine's current help context.
            Module1.OnlineHelp(Module1.GetHelpContext());
        }
        public virtual void ShowNewFeatures()
        {
            Module1.OnNewFeatures();
        }

        public virtual void ShowTutorials()
        {
            Module1.OnTutorials();
        }

        public virtual void ShowIdeaChannel()
        {
            Module1.OnIdeaChannel();
        }
        public virtual void StartOnlineUpdater()
        {
            Module1.StartOnlineUpdater(false);
        }

        public virtual void ShowSystemClasses(UIApplication uiapp)
        {
            Module1.ShowSystemClasses(uiapp);
        }

        public virtual void ShowWohnungsstation(UIApplication uiapp)
        {
            // Goes through Wohnungsstation.ShowDialog, which also records uiapp on App.
            Wohnungsstation.ShowDialog(uiapp);
        }
    }
}
