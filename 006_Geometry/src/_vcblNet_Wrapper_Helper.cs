/*
 * Three thin holders each wrap one reference: a non-generic collection, a dictionary or a list.
 * They expose it through accessors, counting, swapping, and enumerator or cursor calls that fill a
 * caller's ref variable instead of returning a value. The constructors, AssignFrom and CopyFrom
 * copy only the reference, so several holders can share one underlying collection and see each
 * other's changes. Dispose runs an empty virtual hook and leaves the wrapped reference as it is.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;

internal class CollectionWrapper : IDisposable
{
    /// <summary>
    /// This field is shared with the source wrapper after copy construction, AssignFrom or
    /// CopyFrom. It is null after the parameterless constructor, and then Count and GetEnumerator
    /// throw NullReferenceException.
    /// </summary>
    internal ICollection items;

    public CollectionWrapper(ICollection collection)
    {
        items = collection;
    }
    public CollectionWrapper(CollectionWrapper other)
    {
        items = other.items;
    }
    public CollectionWrapper()
    {
        items = null;
    }
    public CollectionWrapper AssignFrom(CollectionWrapper other)
    {
        items = other.items;
        return this;
    }
    /// <summary>
    /// This has the same effect as AssignFrom: the items are not duplicated, and returning this
    /// lets calls be chained.
    /// </summary>
    public CollectionWrapper CopyFrom(CollectionWrapper other)
    {
        items = other.items;
        return this;
    }
    public ICollection Items()
    {
        return items;
    }
    public ICollection GetCollection()
    {
        return items;
    }
    /// <summary>
    /// The state captures the collection and a fresh enumerator positioned before the first item.
    /// GetCursor below builds a state from the collection alone.
    /// </summary>
    public void GetEnumerator(ref CollectionState state)
    {
        state = new CollectionState(items, items.GetEnumerator());
    }
    public void GetCursor(ref CollectionState state)
    {
        state = new CollectionState(items);
    }
    public int Count()
    {
        return items.Count;
    }
    public void Swap(CollectionWrapper other)
    {
        // This is a reference comparison, so swapping a wrapper with itself does nothing.
        // Otherwise the two wrappers exchange what they hold, and the collections' contents stay
        // untouched.
        if (this != other)
        {
            ICollection temp = items;
            items = other.items;
            other.items = temp;
        }
    }
    protected virtual void Dispose2([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
    }

    public void Dispose()
    {
        Dispose2(true);
        GC.SuppressFinalize(this);
    }
}

internal class DictionaryWrapper : IDisposable
{
    internal IDictionary entries;

    public DictionaryWrapper(IDictionary dictionary)
    {
        entries = dictionary;
    }
    public DictionaryWrapper(DictionaryWrapper other)
    {
        entries = other.entries;
    }
    public DictionaryWrapper()
    {
        entries = null;
    }
    public DictionaryWrapper AssignFrom(DictionaryWrapper other)
    {
        entries = other.entries;
        return this;
    }
    public DictionaryWrapper CopyFrom(DictionaryWrapper other)
    {
        entries = other.entries;
        return this;
    }
    public IDictionary Entries()
    {
        return entries;
    }
    public IDictionary GetDictionary()
    {
        return entries;
    }
    public void GetEnumerator(ref DictionaryState state)
    {
        // This mirrors the collection version; an IDictionary enumerator yields key/value entries.
        state = new DictionaryState(entries, entries.GetEnumerator());
    }
    public void GetCursor(ref DictionaryState state)
    {
        state = new DictionaryState(entries);
    }
    public int Count()
    {
        return entries.Count;
    }
    public void Swap(DictionaryWrapper other)
    {
        if (this != other)
        {
            IDictionary temp = entries;
            entries = other.entries;
            other.entries = temp;
        }
    }
    protected virtual void Dispose3([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
    }

    public void Dispose()
    {
        Dispose3(true);
        GC.SuppressFinalize(this);
    }
}

internal class ListWrapper : IDisposable
{
    internal IList elements;

    public ListWrapper(IList list)
    {
        elements = list;
    }
    public ListWrapper(ListWrapper other)
    {
        elements = other.elements;
    }
    public ListWrapper()
    {
        elements = null;
    }
    public ListWrapper AssignFrom(ListWrapper other)
    {
        elements = other.elements;
        return this;
    }
    public ListWrapper CopyFrom(ListWrapper other)
    {
        elements = other.elements;
        return this;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsInRange(int index)
    {
        byte inRange;
        // Both bounds are inclusive, so Count itself passes. With 3 elements, indices 0 to 3
        // return true, while -1 and 4 return false; Count is also the position GetEndCursor uses.
        if (0 <= index && index <= elements.Count)
        {
            inRange = 1;
        }
        else
        {
            inRange = 0;
        }
        return inRange != 0;
    }
    /// <summary>
    /// This builds an index cursor. The overload below builds a boundary cursor from the same
    /// wrapper and index.
    /// </summary>
    public void GetCursorAt(ref ListIndexCursor cursor, int index)
    {
        cursor = new ListIndexCursor(this, index);
    }
    public object GetItem(int index)
    {
        return elements[index];
    }
    public void SetItem(int index, object value)
    {
        elements[index] = value;
    }
    /// <summary>
    /// This gives the same access as GetItem and SetItem, and an index outside the list is left to
    /// the underlying IList to reject.
    /// </summary>
    public object this[int index]
    {
        get { return elements[index]; }
        set { elements[index] = value; }
    }
    public IList Items()
    {
        return elements;
    }
    public IList GetCollection()
    {
        return elements;
    }
    public void GetCursorAt(ref ListBoundaryCursor cursor, int index)
    {
        cursor = new ListBoundaryCursor(this, index);
    }
    public void GetStartCursor(ref ListBoundaryCursor cursor)
    {
        cursor = new ListBoundaryCursor(this, 0);
    }
    public void GetEndCursor(ref ListBoundaryCursor cursor)
    {
        // The end cursor sits one past the last element, at 5 for a five-item list, so it never
        // refers to an element.
        int count = elements.Count;
        cursor = new ListBoundaryCursor(this, count);
    }
    public int Count()
    {
        return elements.Count;
    }
    public void Swap(ListWrapper other)
    {
        if (this != other)
        {
            IList temp = elements;
            elements = other.elements;
            other.elements = temp;
        }
    }
    protected virtual void Dispose4([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
    }

    public void Dispose()
    {
        Dispose4(true);
        GC.SuppressFinalize(this);
    }
}
