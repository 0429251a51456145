/*
 * Holds a process-wide stack of EventHandler delegates and calls them all when the current
 * AppDomain unloads or the process exits. The single Instance comes from the private constructor,
 * which hooks InvokeAll to both events. Register pushes handlers and InvokeAll walks them, both
 * under the same static lock. Stack enumeration runs newest first, so handlers fire in reverse
 * order of registration; nothing is popped, so a second event calls them all again.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Threading;

internal class DelegateStack : Stack
{
    private static object lockObject = new object();

    internal static DelegateStack Instance = new DelegateStack();

    [SecuritySafeCritical]
    internal void Register(EventHandler handler)
    {
        bool flag = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            // The ref flag becomes true only once the lock is held, so the finally releases the
            // lock only in that case.
            Monitor.Enter(DelegateStack.lockObject, ref flag);
            // Prepares the handler ahead of time so it can run inside the constrained region
            // during shutdown.
            RuntimeHelpers.PrepareDelegate(handler);
            base.Push(handler);
        }
        finally
        {
            if (flag)
            {
                Monitor.Exit(DelegateStack.lockObject);
            }
        }
    }

    [SecuritySafeCritical]
    private DelegateStack()
    {
        EventHandler value = new EventHandler(this.InvokeAll);
        AppDomain.CurrentDomain.DomainUnload += value;
        AppDomain.CurrentDomain.ProcessExit += value;
    }

    [PrePrepareMethod]
    [SecurityCritical]
    private void InvokeAll(object sender, EventArgs args)
    {
        bool flag = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            Monitor.Enter(DelegateStack.lockObject, ref flag);
            IEnumerator enumerator = base.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    EventHandler eventHandler = (EventHandler)enumerator.Current;
                    // An exception from a handler ends the loop; the finally blocks still dispose
                    // the enumerator and release the lock.
                    eventHandler(sender, args);
                }
            }
            finally
            {
                IEnumerator enumerator2 = enumerator;
                IDisposable disposable = enumerator2 as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }
        finally
        {
            if (flag)
            {
                Monitor.Exit(DelegateStack.lockObject);
            }
        }
    }
}
