/*
 * Keeps one shared stack of EventHandler delegates and calls them when the AppDomain unloads or
 * the process exits. The static Instance subscribes a single RaiseExitEvents delegate to both
 * events. PushHandler and RaiseExitEvents take the same static lock, so a push cannot interleave
 * with a run of the handlers.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Threading;

sealed class DomainUnloadHandlerStack : Stack
{
  #region Additional members
  [SecurityCritical]
  static object _syncRoot = new object();
  #endregion //Additional members

  internal static DomainUnloadHandlerStack Instance = new DomainUnloadHandlerStack();

  [SecuritySafeCritical]
  internal void PushHandler(EventHandler handler)
  {
    bool lockTaken = false;
    // Marks the following try as a constrained region, so the finally that releases the lock is
    // prepared before the lock is taken.
    RuntimeHelpers.PrepareConstrainedRegions();
    try
    {
      Monitor.Enter(_syncRoot, ref lockTaken);
      // Prepares the handler for constrained execution while it is pushed, ahead of the exit path
      // that will call it.
      RuntimeHelpers.PrepareDelegate(handler);
      this.Push(handler);
    }
    finally
    {
      if (lockTaken)
      {
        Monitor.Exit(_syncRoot);
      }
    }
  }

  [SecuritySafeCritical]
  private DomainUnloadHandlerStack()
  {
    EventHandler handler = new EventHandler(RaiseExitEvents);

    AppDomain.CurrentDomain.DomainUnload += handler;
    AppDomain.CurrentDomain.ProcessExit += handler;
  }

  [SecurityCritical]
  [PrePrepareMethod]
  private void RaiseExitEvents(object sender, EventArgs e)
  {
    bool lockTaken = false;
    RuntimeHelpers.PrepareConstrainedRegions();
    try
    {
      Monitor.Enter(_syncRoot, ref lockTaken);

      // Run them in the reverse order they were added. This gives us nice LIFO queue
      // semantics.

      IEnumerator enumerator = GetEnumerator();
      while (enumerator.MoveNext())
      {
        EventHandler handler = (EventHandler)enumerator.Current;
        // An exception from a handler leaves the loop and skips the rest of the handlers; the
        // finally still releases the lock.
        handler(sender, e);
      }
    }
    finally
    {
      if (lockTaken)
      {
        Monitor.Exit(_syncRoot);
      }
    }
  }
}
