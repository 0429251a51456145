/*
 * Owns a pointer to a native block. ReleaseSession passes that pointer to a native session
 * release, and Dispose destroys the object in the block and frees it.
 */
using System;

using Autodesk.Revit.UI;

internal class NativeHandleOwner : IDisposable
{
    private unsafe NativeBlock* block;

    private unsafe void ReleaseBlock()
    {
        NativeBlock* current = block;
        // Because the pointer is cleared after freeing, a second Dispose finds null and does
        // nothing.
        if (current != null)
        {
            Module1.DestroyNativeObject((NativeObject*)current);
            Module1.FreeNativeMemory(current, 64ul);
            block = null;
        }
    }

    public unsafe void ReleaseSession(UIApplication application)
    {
        // The block stays owned here and is freed only by Dispose.
        Module1.ReleaseNativeSession((NativeObject*)block);
    }

    protected virtual void DisposeCore(bool disposing)
    {
        if (disposing)
        {
            ReleaseBlock();
        }
    }

    public void Dispose()
    {
        DisposeCore(true);
        GC.SuppressFinalize(this);
    }
}
