/*
 * Tests the logger and the wrappers that read native node, attribute and catalog lists. The logger
 * test checks three things: lines written while the logger is stopped never reach its file, each
 * line lands as "[caller] message" in a single pelriVio_*.log file, and PurgeLogFiles removes only
 * pattern-matching files older than its day limit. The enumerator test builds native memory by
 * hand with Named and List, so the enumerables and ProNode read real pointers laid out as
 * name-first blocks and count-then-array lists.
 */
using System.Runtime.InteropServices;
using pelriVio.CommDll;
using pelriVio.Core.Common;
using Xunit;

namespace pelriVio.Tests.Native;

public unsafe class CommDllTests
{
    /// <summary>
    /// The logs folder under AddIn.AppData, which the test reads and writes on disk.
    /// </summary>
    private static string LogFolder => Path.Combine(AddIn.AppData, "pelriVio", "Logs");

    [Fact]
    public void LoggerStartsWritesStopsAndPurgesOnlyOldFiles()
    {
        // Reading AddIn.Locator runs AddIn's static initialization before a Logger is built; the
        // value itself is discarded.
        _ = AddIn.Locator;
        var logger = new Logger();
        // Stopping first gives a known stopped state, so the write that follows must be dropped
        // rather than logged.
        logger.Stop();
        Assert.False(logger.IsStarted());
        Logger.WriteGlobal("test", "before start");

        Assert.True(logger.Start());
        Assert.True(logger.IsStarted());
        Logger.WriteGlobal("RevitDispatcher.AsyncInvoke", "queued");
        logger.Stop();
        Assert.False(logger.IsStarted());

        // Assert.Single needs exactly one pelriVio log in the folder, so a leftover log from
        // another run fails the test here.
        var log = Assert.Single(Directory.GetFiles(LogFolder, "pelriVio_*.log"));
        var text = File.ReadAllText(log);
        Assert.Contains("[RevitDispatcher.AsyncInvoke] queued", text);
        Assert.DoesNotContain("before start", text);

        // Both files are aged ten days by last write time; only the first matches the pelriVio_
        // pattern.
        var old = Path.Combine(LogFolder, "pelriVio_20000101.log");
        var other = Path.Combine(LogFolder, "other_20000101.log");
        File.WriteAllText(old, "");
        File.WriteAllText(other, "");
        File.SetLastWriteTime(old, DateTime.Now.AddDays(-10));
        File.SetLastWriteTime(other, DateTime.Now.AddDays(-10));
        // A 30-day limit keeps the ten-day-old file; a 5-day limit removes it. The fresh current
        // log and the non-matching file survive both calls.
        logger.PurgeLogFiles(30);
        Assert.True(File.Exists(old));
        logger.PurgeLogFiles(5);
        Assert.False(File.Exists(old));
        Assert.True(File.Exists(log));
        Assert.True(File.Exists(other));

        // After a restart, even a zero-day purge leaves the current log path usable, and the next
        // write appends to it.
        Assert.True(logger.Start());
        logger.PurgeLogFiles(0);
        Logger.WriteGlobal("test", "after purge");
        Assert.Contains("after purge", File.ReadAllText(log));
    }

    /// <summary>
    /// A native block whose first field is its name handle, as nodes and attributes are laid out.
    /// </summary>
    private static T* Named<T>(string name) where T : unmanaged
    {
        // The name's HGlobal UTF-16 pointer goes into the first pointer-sized slot; every other
        // byte of the block stays zero.
        var block = NativeMemory.AllocZeroed(120);
        *(IntPtr*)block = Marshal.StringToHGlobalUni(name);
        return (T*)block;
    }

    /// <summary>
    /// A native list block: the count, then the pointer to the item array.
    /// </summary>
    private static T* List<T>(params IntPtr[] items) where T : unmanaged
    {
        // The item array is allocated first, and the list block then holds its address. With no
        // items, Alloc is asked for zero bytes and the count is 0.
        var array = (IntPtr*)NativeMemory.Alloc((nuint)(items.Length * sizeof(IntPtr)));
        for (var i = 0; i < items.Length; i++)
            array[i] = items[i];
        // Two longs: the count in list[0] and the array address in list[1]. Two items give list[0]
        // = 2.
        var list = (long*)NativeMemory.AllocZeroed(16);
        list[0] = items.Length;
        list[1] = (long)array;
        return (T*)list;
    }

    [Fact]
    public void NodesAndAttributesReadTheirNamesAndEnumeratorsWalkAndReset()
    {
        // Named blocks stand in for node objects; the enumerable reads each name through the
        // block's first field.
        var pipe = Named<CProNodeBase>("Pipe");
        var duct = Named<CProNodeBase>("Duct");
        var nodes = new ProNodeEnumerable(List<ProNodeList>((IntPtr)pipe, (IntPtr)duct));

        Assert.Equal(new[] { "Pipe", "Duct" }, nodes.Select(n => n.Name));
        // The enumerator walks Pipe then Duct, and a third MoveNext returns false. Reset goes back
        // before the first item, so the next MoveNext yields Pipe again.
        using (var enumerator = nodes.GetEnumerator())
        {
            Assert.True(enumerator.MoveNext());
            Assert.True(enumerator.MoveNext());
            Assert.Equal("Duct", enumerator.Current.Name);
            Assert.False(enumerator.MoveNext());
            enumerator.Reset();
            Assert.True(enumerator.MoveNext());
            Assert.Equal("Pipe", enumerator.Current.Name);
        }

        // Attributes use the same layout. CS0618 is silenced because the attribute Name member is
        // marked obsolete.
        var attributes = new ProAttributeEnumerable(List<ProAttributeList>((IntPtr)Named<CProAttBase>("DN"), (IntPtr)Named<CProAttBase>("Length")));
#pragma warning disable CS0618
        Assert.Equal(new[] { "DN", "Length" }, attributes.Select(a => a.Name));
#pragma warning restore CS0618
        Assert.Empty(new ProNodeEnumerable(List<ProNodeList>()));
        // The items 1 and 2 are not addresses, so counting the catalog entries passes only if
        // enumeration never reads through them.
        Assert.Equal(2, new CatalogInfoEnumerable(List<CatalogInfoList>((IntPtr)1, (IntPtr)2)).Count());

        // Dispose runs once explicitly and once more at the end of the using block, so ProNode
        // must tolerate a second Dispose.
        using (var owned = new ProNode(pipe, true))
        {
            Assert.Equal("Pipe", owned.Name);
            owned.Dispose();
        }
    }
}
