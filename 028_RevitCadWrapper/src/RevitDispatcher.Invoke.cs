using System;
using Autodesk.Revit.UI;

internal partial class RevitDispatcher
{
    /// <summary>
    /// Runs the task now with Revit's application when the dispatcher holds it and this is Revit's
    /// thread, the one the external event handler runs on; false otherwise.
    /// </summary>
    public bool Invoke(Action<UIApplication> task)
    {
        if (!TryGetApplication(out var application) || _RevitDispatcher.revitThread != System.Threading.Thread.CurrentThread)
            return false;
        task(application);
        return true;
    }

    /// <summary>
    /// Queues the task; Revit runs it when it next runs the external event.
    /// </summary>
    public void AsyncInvoke(Action<UIApplication> task)
    {
        Trace();
        InternalInvoke(task);
    }
}
