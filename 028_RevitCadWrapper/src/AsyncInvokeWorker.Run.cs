using System.Threading;

internal partial class AsyncInvokeWorker
{
    /// <summary>
    /// On its own thread: waits the delay, then queues the task for Revit's next run of the handler.
    /// </summary>
    public void Run()
    {
        Thread.Sleep(_waitMS);
        _dispatcher.pendingActions.Enqueue(_task);
    }
}
