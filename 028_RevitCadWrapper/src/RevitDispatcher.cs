/*
 * Lets code on any thread run actions against Revit's UI application. OnStartup must run first: it
 * creates the handler, gives it a concurrent action queue and binds an external event to that
 * handler. InternalInvoke enqueues an action and raises the event, and Revit then calls the
 * handler, which holds the queue and the uiApplication value read by TryGetApplication.
 * BeginInvoke tries Invoke first and falls back to AsyncInvoke. The overload with a wait time also
 * starts a worker thread on the handler. Trace logs a filtered list of up to ten callers.
 */
using System;
using System.Waf.Foundation;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

using Autodesk.Revit.UI;

using pelriVio.CommDll;
using pelriVio.Revit.Framework;

/// <summary>
/// A dispatcher for Revit's API.
/// </summary>
[System.ComponentModel.Composition.Export(typeof(IRevitDispatcher)),
System.ComponentModel.Composition.Export(typeof(IExtensionModuleController)),
System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
internal partial class RevitDispatcher : IExtensionModuleController, IRevitDispatcher
{
    /// <summary>
    /// Both are null until OnStartup runs, so every invoke path requires startup first.
    /// </summary>
    ExternalEvent _ExternalEvent = null;
    TaskExecutionHandler _RevitDispatcher = null;

    void InternalInvoke(Action<UIApplication> task)
    {
        using (var revitLock = new Mutex())
        {
            revitLock.WaitOne();

            // The action is enqueued before Raise so that it is already in the queue when Revit
            // runs the handler.
            _RevitDispatcher.pendingActions.Enqueue(task);
            _ExternalEvent.Raise();

            revitLock.ReleaseMutex();
        }
        GC.KeepAlive(this);
    }

    void Trace()
    {
        var st = new StackTrace();
        // Frame 0 is Trace itself, so starting at 1 examines at most ten callers.
        for (int i = 1; i <= Math.Min(10, st.FrameCount); ++i)
        {
            var frame = st.GetFrame(i);
            if (frame != null)
            {
                var method =  frame.GetMethod();
                if (method.DeclaringType != null)
                {
                    var classPath = method.DeclaringType != null ? method.DeclaringType.FullName : "";
                    var methodName = method.Name;
                    var Output = $"{classPath}.{methodName}";
                    // Skips names containing Invoke, ctor, get_ or set_, and classes starting with
                    // System. or MS.Internal. For example, System.Threading.Thread matches its
                    // first 7 characters and is dropped, while a caller such as Foo.Bar.Run is
                    // printed and logged.
                    if (Output.IndexOf("Invoke", StringComparison.CurrentCulture) <0 &&
                        Output.IndexOf("ctor", StringComparison.CurrentCulture) <0 &&
                        Output.IndexOf("get_", StringComparison.CurrentCulture) <0 &&
                        Output.IndexOf("set_", StringComparison.CurrentCulture) < 0 &&
                        String.Compare(classPath, 0, "System.", 0, 7, StringComparison.CurrentCulture) != 0 &&
                        String.Compare(classPath, 0, "MS.Internal.", 0, 12, StringComparison.CurrentCulture) != 0)
                    { 
                        Debug.Print(Output);
                        Logger.WriteGlobal("RevitDispatcher.AsyncInvoke", Output);
                    }
                }
            }
        }
        GC.KeepAlive(this);
    }

    public Result OnStartup(UIControlledApplication application)
    {
        // The order matters: the queue is attached to the handler before ExternalEvent.Create
        // binds that handler instance to the event.
        _RevitDispatcher = new TaskExecutionHandler();
        var ActionQueue = new ConcurrentQueue<Action<UIApplication>>();
        _RevitDispatcher.pendingActions = ActionQueue;
        _ExternalEvent = ExternalEvent.Create(_RevitDispatcher);
        
        GC.KeepAlive(this);
        return Result.Succeeded;
    }

    public Result OnShutdown(UIControlledApplication application)
    {
        return Result.Succeeded;
    }

    public bool BeginInvoke(Action<UIApplication> task)
    {
        // Returns true only when Invoke reports success. Otherwise the task goes to AsyncInvoke
        // and false is returned.
        if (Invoke(task) == true)
        {
            // ok = true
            return true;
        }
        else
        {
            AsyncInvoke(task);
            return false;
        }
    }

    public void AsyncInvoke(Action<UIApplication> task, int waitMS)
    {
        AsyncInvokeWorker asyncInvoke = new AsyncInvokeWorker(_RevitDispatcher, waitMS, task);
        // The worker thread runs with the same handler and wait time, and the one-argument
        // AsyncInvoke is then also called with the same task.
        Thread thread = new Thread(asyncInvoke.Run);
        thread.Start();

        AsyncInvoke(task);
    }

    public bool TryGetApplication(out UIApplication application)
    {
        // The null-conditional yields null before OnStartup or before the handler holds an
        // application, and the method then returns false.
        application = _RevitDispatcher?.uiApplication;
        return application != null;
    }
}
