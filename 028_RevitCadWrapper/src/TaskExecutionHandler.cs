using System;
using System.Collections.Concurrent;
using Autodesk.Revit.UI;

/// <summary>
/// Revit external event handler that runs queued actions against the UI application.
/// </summary>
internal class TaskExecutionHandler : IExternalEventHandler
{
    public UIApplication uiApplication;
    public ConcurrentQueue<Action<UIApplication>> pendingActions;
    public System.Threading.Thread revitThread;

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

    /// <summary>
    /// Revit runs this on its API thread: keeps the application and the thread, and runs the queued actions.
    /// </summary>
    public void Execute(UIApplication app)
    {
        uiApplication = app;
        revitThread = System.Threading.Thread.CurrentThread;
        while (pendingActions.TryDequeue(out var action))
            action(app);
    }
}
