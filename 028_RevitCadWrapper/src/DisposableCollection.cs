/*
 * Owns a linked list of arbitrary objects and, on Dispose, calls Dispose on each one that
 * implements IDisposable.
 */
using System;
using System.Collections.Generic;

internal class DisposableCollection : IDisposable
{
    internal readonly LinkedList<object> items = new LinkedList<object>();

    private void DisposeItems()
    {
        foreach (object item in items)
        {
            // Null entries and objects that do not implement IDisposable both yield null here and
            // are skipped.
            IDisposable disposable = item as IDisposable;
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }

    protected virtual void DisposeCore(bool disposing)
    {
        // Items are released only on the explicit Dispose path; a false flag releases nothing.
        if (disposing)
        {
            DisposeItems();
        }
    }

    public void Dispose()
    {
        DisposeCore(true);
        GC.SuppressFinalize(this);
    }
}
