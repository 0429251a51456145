using System;
using System.Collections.Generic;
using Autodesk.Revit.UI;

/// <summary>
/// Revit external event handler that runs queued actions against the UI application.
/// </summary>
internal class TaskExecutionHandler : IExternalEventHandler
{
    public UIApplication uiApplication;
    public Queue<Action<UIApplication>> pendingActions;

    /// <summary>
    /// Revit shows this name for the external event.
    /// </summary>
    public virtual string GetName()
    {
        return "PELRIVIO Task Execution";
    }

    public TaskExecutionHandler()
    {
    }
}
