/*
 * Hosts the add-in's link between Revit and the native engine. MEF builds one App, whose
 * constructor stores the dispatcher, issue reporter, redimensioner and selection service in static
 * fields, so the static helpers work only after that. OnStartup subscribes document, view,
 * selection and import-command handlers, registers the label updater and starts the engine;
 * OnShutdown removes the same handlers and stops it. Engine dialogs register their native pointers
 * in a shared list, and every selection change refreshes each registered dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Exceptions;
using System.ComponentModel.Composition;
using System.Waf.Applications;
using pelriVio.Revit.Framework;
using pelriVio.Core;
using pelriVio.Core.DependencyInjection;
using pelriVio.Revit.Common.Interfaces;
using pelriVio.Common.Issues;

namespace RevitCadWrapper
{
    [Export(typeof(IExtensionModuleController))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class App : IExtensionModuleController
    {
        [ImportingConstructor]
        private App(IRevitDispatcher dispatcher, IssueReporterImpl issueReporter, IRedimensionService redimensioner, ISelectionService selection)
        {
            m_issueReporter = issueReporter;

            m_dispatcher = dispatcher;
            m_redimensioner = redimensioner;
            m_selection = selection;
        }

        /// <summary>
        /// Subscribes the handlers OnShutdown removes, registers the label updater and starts the
        /// native engine.
        /// </summary>
        public virtual Result OnStartup(UIControlledApplication application)
        {
            // The handlers are kept in fields because OnShutdown must remove the very same
            // delegate instances. Removing a freshly created lambda would leave these subscribed.
            m_documentOpenedHandler = (sender, e) => Module1.OnDocumentOpened(e.Document);
            m_documentClosingHandler = (sender, e) => Module1.OnDocumentClosing(e.Document);
            m_ViewActivatedHandler = (sender, e) =>
            {
                // Keeps the previous application when the sender is not a UIApplication, so
                // GetDocument still has one to use.
                m_uiApp = sender as UIApplication ?? m_uiApp;
                Module1.OnViewActivated(e.Document);
            };
            m_pickFirstChangedHandler = PickFirstChangedHae;
            // Binding Revit's CAD import command lets the engine act, through BeforeExecuted,
            // before each import runs.
            m_importNetCommandHandler = application.CreateAddInCommandBinding(RevitCommandId.LookupPostableCommandId(PostableCommand.ImportCAD));
            m_PreCommandHandler = (sender, e) => Module1.OnBeforeImport(e.ActiveDocument);

            application.ControlledApplication.DocumentOpened += m_documentOpenedHandler;
            application.ControlledApplication.DocumentClosing += m_documentClosingHandler;
            application.ViewActivated += m_ViewActivatedHandler;
            m_selection.SelectionChanged += m_pickFirstChangedHandler;
            m_importNetCommandHandler.BeforeExecuted += m_PreCommandHandler;

            var labelUpdater = new LabelUpdater(application.ActiveAddInId);
            // The registration and its trigger are added only when no updater with this id is
            // registered yet.
            if (!UpdaterRegistry.IsUpdaterRegistered(labelUpdater.GetUpdaterId()))
            {
                UpdaterRegistry.RegisterUpdater(labelUpdater);
                // Revit calls the updater for any change of an element whose labels the engine keeps.
                UpdaterRegistry.AddTrigger(labelUpdater.GetUpdaterId(), new ElementMulticategoryFilter(Module1.GetTagCategories()), Element.GetChangeTypeAny());
            }

            Module1.InitCad();

            // Keeps this instance reachable up to this point.
            GC.KeepAlive(this);
            return Result.Succeeded;
        }

        /// <summary>
        /// Runs the engine command on Revit's thread, through the dispatcher.
        /// </summary>
        public static void StartNetCalcCommand(int moduleType, string command, string option)
        {
            // Returns at once. The command is built now but runs later, when the dispatcher calls
            // its delegate with the UIApplication.
            m_dispatcher.AsyncInvoke(new DeferredCommand(moduleType, command, option).GetInvokeDelegate());
        }

        public static void ShowNotification(string message)
        {
            TaskDialog.Show("pelriVio", message);
        }

        /// <summary>
        /// The graphic overrides that show elements in the given colour.
        /// </summary>
        public static void InitShowElementsGrOverride(Color color)
        {
            // Each setter returns the same settings object, so one chain sets both the surface
            // pattern colour and the line colour. A new call replaces the earlier settings.
            overrideGrSettings_ = new OverrideGraphicSettings()
                .SetSurfaceForegroundPatternColor(color)
                .SetProjectionLineColor(color);
        }

        public virtual Result OnShutdown(UIControlledApplication application)
        {
            // Removes what OnStartup added, using the same stored delegates.
            application.ControlledApplication.DocumentOpened -= m_documentOpenedHandler;
            application.ControlledApplication.DocumentClosing -= m_documentClosingHandler;
            application.ViewActivated -= m_ViewActivatedHandler;
            m_selection.SelectionChanged -= m_pickFirstChangedHandler;
            m_importNetCommandHandler.BeforeExecuted -= m_PreCommandHandler;

            Module1.TerminateCad();

            GC.KeepAlive(this);
            return Result.Succeeded;
        }

        public static ISelectionService getSelectionService()
        {
            return m_selection;
        }

        public static void AsyncInvoke(Action<UIApplication> task)
        {
            m_dispatcher.AsyncInvoke(task);
        }

        public static OverrideGraphicSettings? overrideGrSettings_ = null;
        public static UIApplication? m_uiApp = null;
        public static string? m_strRegAppName = null;

        private static Dictionary<string, System.Reflection.Assembly?> m_loadedAssemblies = new Dictionary<string, System.Reflection.Assembly?>();

        private EventHandler<DocumentOpenedEventArgs> m_documentOpenedHandler = null!;
        private EventHandler<DocumentClosingEventArgs> m_documentClosingHandler = null!;
        private static EventHandler<FailuresProcessingEventArgs>? m_postponeFailureHandler;
        private static EventHandler<ViewActivatedEventArgs>? m_ViewActivatedHandler;
        private static EventHandler<ChangedSelectionEventArgs>? m_pickFirstChangedHandler;
        private static AddInCommandBinding? m_importNetCommandHandler;
        private static EventHandler<BeforeExecutedEventArgs>? m_PreCommandHandler;

        /// <summary>
        /// Walks the registered dialogs on each selection change. It does nothing before the first
        /// dialog is registered and skips entries or pointers that are null. Each remaining dialog
        /// is refreshed through Module1.UpdateCustomWindow with 0.
        /// </summary>
        private static unsafe void PickFirstChangedHae(object sender, ChangedSelectionEventArgs e)
        {
            if (m_reactOnPickFirstModified == null) return;

            foreach (var dialogPtr in m_reactOnPickFirstModified)
            {
                if (dialogPtr == null)
                    continue;
                var pDialog = dialogPtr.m_dlg;
                if (pDialog != null)
                    Module1.UpdateCustomWindow((global::NativeRecord232A*)pDialog, 0);
            }
        }

        public static Document? GetDocument()
        {
            // Returns null when no UI application is set or no document is active.
            return m_uiApp?.ActiveUIDocument?.Document;
        }

        /// <summary>
        /// Created on the first add and never reset to null, so afterwards it may be empty but is
        /// non-null.
        /// </summary>
        private static List<ManagedDialogWrapper>? m_reactOnPickFirstModified = null;

        /// <summary>
        /// There is no duplicate check: adding the same pointer twice gives two entries, and both
        /// are refreshed on each selection change.
        /// </summary>
        unsafe public static void AddDialogToReactOnPickfirstModified(global::NativeRecord304A* pDialog)
        {
            if (m_reactOnPickFirstModified == null)
                m_reactOnPickFirstModified = new List<ManagedDialogWrapper>();
            var wrapper = new ManagedDialogWrapper(pDialog);
            m_reactOnPickFirstModified.Add(wrapper);
        }

        /// <summary>
        /// A linear search removes only the first matching entry. With entries [A, B, A], removing
        /// A leaves [B, A], and a pointer not in the list changes nothing.
        /// </summary>
        unsafe public static void RemoveDialogToReactOnPickfirstModified(global::NativeRecord304A* pDialog)
        {
            if (m_reactOnPickFirstModified != null)
            {
                int i = 0;
                while (i < m_reactOnPickFirstModified.Count)
                {
                    if (m_reactOnPickFirstModified[i].m_dlg == pDialog)
                        break;

                    i++;
                }
                if (i < m_reactOnPickFirstModified.Count)
                    m_reactOnPickFirstModified.RemoveAt(i);

            }
        }

        public static IssueReporterImpl IssueReporter => m_issueReporter;
        public static IRedimensionService Redimensioner => m_redimensioner;

        /// <summary>
        /// Set only by the constructor, so the static members that use them need App to have been
        /// created first.
        /// </summary>
        private static IssueReporterImpl m_issueReporter = null!;
        private static IRedimensionService m_redimensioner = null!;
        private static IRevitDispatcher m_dispatcher = null!;
        private static ISelectionService m_selection = null!;
    }

    public class ElementUtilities
    {
        public ElementUtilities()
        { }

    }
    /// <summary>
    /// Holds a native dialog pointer for the pick-first list, where entries are matched by pointer
    /// value.
    /// </summary>
    public class ManagedDialogWrapper
    {
        unsafe public ManagedDialogWrapper(global::NativeRecord304A* dlg)
        {
            m_dlg = dlg;
        }

        unsafe public global::NativeRecord304A* m_dlg;
    }
}
