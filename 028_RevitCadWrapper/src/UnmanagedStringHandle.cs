/*
 * Copies a string into unmanaged memory as UTF-16, writes its address through the caller's char**
 * target and frees that memory on Dispose.
 */
using System;
using System.Runtime.InteropServices;

internal class UnmanagedStringHandle : NativeResourceBase, IDisposable
{
    private IntPtr handle;

    public unsafe UnmanagedStringHandle(char** target, string text)
    {
        // A null text gives IntPtr.Zero, so the target receives a null pointer and nothing is
        // freed later.
        handle = Marshal.StringToHGlobalUni(text);
        *target = (char*)handle.ToPointer();
    }

    private void ReleaseHandle()
    {
        // Clearing the handle after freeing makes a repeated Dispose skip the free.
        if (handle != IntPtr.Zero)
        {
            Marshal.FreeHGlobal(handle);
            handle = IntPtr.Zero;
        }
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void DisposeCore(bool disposing)
    {
        ReleaseHandle();
    }

    public void Dispose()
    {
        DisposeCore(true);
        GC.SuppressFinalize(this);
    }
}
