/*
 * Stores a dispatcher, a wait time and a Revit UI action for later use on a worker thread.
 */
using System;

using Autodesk.Revit.UI;

internal partial class AsyncInvokeWorker
{
    /// <summary>
    /// Milliseconds to wait, stored as given with no range check.
    /// </summary>
    private int _waitMS;

    // the action to take
    private Action<UIApplication> _task;

    // the dispatcher to activate
    private TaskExecutionHandler _dispatcher;

    public AsyncInvokeWorker(TaskExecutionHandler dispatcher, int waitMS, Action<UIApplication> task)
    {
        _waitMS = waitMS;
        _task = task;
        _dispatcher = dispatcher;
    }
}
