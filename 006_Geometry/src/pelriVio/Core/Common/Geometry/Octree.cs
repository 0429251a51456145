/*
 * Owns a native octree through a raw handle. The constructor builds it from a count and a bounding
 * box, Resolution reads a value through it, and Dispose releases it once. Each native call is
 * followed by GC.KeepAlive, which keeps the instance reachable until that call has returned.
 */
namespace pelriVio.Core.Common.Geometry;

using System;
using System.Runtime.InteropServices;

public sealed class Octree : IDisposable
{
    private unsafe OctreeHandle* handle;

    public unsafe Octree(int n, BoundingBox3D box)
    {
        OctreeHandle* memory = (OctreeHandle*)Module1.b(64ul);
        bool constructed = false;
        OctreeHandle* created;
        try
        {
            if (memory != null)
            {
                // The cast to uint makes a negative n wrap, so -1 arrives as 4294967295.
                created = Module1.a(memory, (uint)n, *box.impl());
            }
            else
            {
                created = null;
            }
            constructed = true;
        }
        finally
        {
            // Constructed is still false here only when the native call above threw. In that case
            // memory and the same 64-byte size go to Module1.b before the exception propagates.
            if (!constructed) { Module1.b(memory, 64ul); }
        }
        this.handle = created;
        GC.KeepAlive(this);
    }
    private unsafe void ReleaseNative()
    {
        OctreeHandle* current = this.handle;
        if (current != null)
        {
            Module1.bgm((OctreeNodeHandle*)current);
            Module1.b(current, 64ul);
            // Clearing the handle makes any later Dispose skip the release.
            this.handle = null;
        }
        GC.KeepAlive(this);
    }
    public void ComputeEnvelope(double zmin, double zmax)
    {
    }
    public unsafe int Resolution 
    { 
        get 
        {
            int resolution = Module1.a(Module1.a(this.handle));
            GC.KeepAlive(this);
            return resolution;
        }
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
