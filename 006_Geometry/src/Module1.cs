// The native half of the geometry wrapper, written in C#: Module1's functions and the structs
// behind the handles. Memory comes from the native heap.
using System.Collections;
using System.Runtime.InteropServices;

internal struct NativePoint3D
{
    public double X, Y, Z;
}

internal struct NativeBoundingBox3D
{
    public NativePoint3D Min, Max;
}

/// <summary>
/// An octree of the given depth over its box; its settings (the depth) lead the block.
/// </summary>
internal struct OctreeHandle
{
    public OctreeSettings Settings;
    public NativeBoundingBox3D Box;
}

internal struct OctreeSettings
{
    public uint Depth;
}

/// <summary>
/// The nodes of an octree; a tree without inserted items has none allocated.
/// </summary>
internal struct OctreeNodeHandle
{
    private long storage;
}

/// <summary>
/// An R-tree: its items, each an id with its box, live in a managed list behind a handle.
/// </summary>
internal struct RTreeHandle
{
    public IntPtr Items;
}

internal static unsafe class Module1
{
    internal static void* b(ulong size) => NativeMemory.AllocZeroed((nuint)size);

    internal static void b(void* memory, ulong size) => NativeMemory.Free(memory);

    internal static OctreeHandle* a(OctreeHandle* memory, uint depth, NativeBoundingBox3D box)
    {
        memory->Settings.Depth = depth;
        memory->Box = box;
        return memory;
    }

    internal static OctreeSettings* a(OctreeHandle* octree) => &octree->Settings;

    /// <summary>
    /// Cells per axis: 2 to the power of the depth.
    /// </summary>
    internal static int a(OctreeSettings* settings) => 1 << (int)settings->Depth;

    internal static void bgm(OctreeNodeHandle* nodes)
    {
    }

    /// <summary>
    /// Releases the items of the tree.
    /// </summary>
    internal static void a(RTreeHandle* tree, RTreeHandle* items)
    {
        if (items->Items != IntPtr.Zero)
            GCHandle.FromIntPtr(items->Items).Free();
        tree->Items = IntPtr.Zero;
    }

    internal static ICollection<int> a(RTreeHandle* tree, NativeBoundingBox3D* box)
        => Query(tree, x => x.Min.X <= box->Max.X && box->Min.X <= x.Max.X
            && x.Min.Y <= box->Max.Y && box->Min.Y <= x.Max.Y
            && x.Min.Z <= box->Max.Z && box->Min.Z <= x.Max.Z);

    internal static ICollection<int> a(RTreeHandle* tree, NativePoint3D* point)
    {
        var box = new NativeBoundingBox3D { Min = *point, Max = *point };
        return a(tree, &box);
    }

    private static ICollection<int> Query(RTreeHandle* tree, Func<NativeBoundingBox3D, bool> meets)
    {
        if (tree == null || tree->Items == IntPtr.Zero)
            return new List<int>();

        var items = (List<(int Id, NativeBoundingBox3D Box)>)GCHandle.FromIntPtr(tree->Items).Target;
        return items.Where(x => meets(x.Box)).Select(x => x.Id).ToList();
    }
}

/// <summary>
/// The state of a collection walk: the collection and, for an enumeration, its enumerator.
/// </summary>
internal struct CollectionState
{
    public ICollection Collection;
    public IEnumerator Enumerator;

    public CollectionState(ICollection collection, IEnumerator enumerator)
    {
        Collection = collection;
        Enumerator = enumerator;
    }

    public CollectionState(ICollection collection) : this(collection, null)
    {
    }
}

internal struct DictionaryState
{
    public IDictionary Dictionary;
    public IDictionaryEnumerator Enumerator;

    public DictionaryState(IDictionary dictionary, IDictionaryEnumerator enumerator)
    {
        Dictionary = dictionary;
        Enumerator = enumerator;
    }

    public DictionaryState(IDictionary dictionary) : this(dictionary, null)
    {
    }
}

/// <summary>
/// A position in a wrapped list.
/// </summary>
internal struct ListIndexCursor
{
    public ListWrapper List;
    public int Index;

    public ListIndexCursor(ListWrapper list, int index)
    {
        List = list;
        Index = index;
    }
}

/// <summary>
/// A position in a wrapped list that may also stand at its end (Count).
/// </summary>
internal struct ListBoundaryCursor
{
    public ListWrapper List;
    public int Index;

    public ListBoundaryCursor(ListWrapper list, int index)
    {
        List = list;
        Index = index;
    }
}

namespace pelriVio.Core.Common.Geometry
{
    public sealed unsafe class Point3D
    {
        private readonly NativePoint3D* impl_ = (NativePoint3D*)NativeMemory.AllocZeroed((nuint)sizeof(NativePoint3D));

        public Point3D(double x, double y, double z)
        {
            *impl_ = new NativePoint3D { X = x, Y = y, Z = z };
        }

        ~Point3D() => NativeMemory.Free(impl_);

        internal NativePoint3D* impl() => impl_;
    }

    public sealed unsafe class BoundingBox3D
    {
        private readonly NativeBoundingBox3D* impl_ = (NativeBoundingBox3D*)NativeMemory.AllocZeroed((nuint)sizeof(NativeBoundingBox3D));

        public BoundingBox3D(Point3D min, Point3D max)
        {
            impl_->Min = *min.impl();
            impl_->Max = *max.impl();
        }

        ~BoundingBox3D() => NativeMemory.Free(impl_);

        internal NativeBoundingBox3D* impl() => impl_;
    }
}
