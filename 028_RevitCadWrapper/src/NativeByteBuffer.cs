/*
 * Owns a native byte buffer, frees it through Module1 when disposed and then clears the pointer.
 */
using System;

internal class NativeByteBuffer : NativeResourceBase, IDisposable
{
    private unsafe sbyte* buffer;

    private unsafe void ReleaseBuffer()
    {
        Module1.FreeMemory(buffer);
        buffer = null;
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void DisposeCore(bool disposing)
    {
        // Frees whatever the disposing flag is.
        ReleaseBuffer();
    }

    public void Dispose()
    {
        DisposeCore(true);
        GC.SuppressFinalize(this);
    }
}
