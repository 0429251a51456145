/*
 * Owns a native R-tree handle and answers intersection queries against it. Both Intersect
 * overloads pass the handle and the native form of a box or point to Module1.a and return its int
 * collection unchanged. Dispose releases the handle once and then clears it.
 */
namespace pelriVio.Core.Common.Geometry;

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

public sealed class RTree : IDisposable
{
    private unsafe RTreeHandle* handle;

    private unsafe void ReleaseNative()
    {
        RTreeHandle* current = this.handle;
        if (current != null)
        {
            // The handle is passed as both arguments here, then with a 32-byte size to Module1.b.
            // Nulling it afterwards keeps a second Dispose from repeating either call.
            Module1.a(current, current);
            Module1.b(current, 32ul);
            this.handle = null;
        }
        GC.KeepAlive(this);
    }
    public unsafe ICollection<int> Intersect(BoundingBox3D box)
    {
        NativeBoundingBox3D* bounds;
        bounds = box.impl();
        ICollection<int> result = Module1.a(this.handle, bounds);
        GC.KeepAlive(this);
        return result;
    }
    public unsafe ICollection<int> Intersect(Point3D xyz)
    {
        NativePoint3D* point;
        point = xyz.impl();
        ICollection<int> result = Module1.a(this.handle, point);
        GC.KeepAlive(this);
        return result;
    }
    protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing) { ReleaseNative(); }
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
