// The native half of the mixed-mode CommDll, written in C#: Module1's functions, the position type,
// and the other halves of the three list enumerators. Native objects live on the native heap:
// a node or attribute block begins with its name handle (a pointer to its zero-terminated UTF-16
// name), a list block is a NativePtrList, and a position points into a list's item array.
using System.Runtime.InteropServices;
using pelriVio.CommDll;

internal struct __POSITION
{
  private long __dummy;
}

/// <summary>
/// The layout of ProNodeList, ProAttributeList and CatalogInfoList: a count and the item pointers.
/// </summary>
internal unsafe struct NativePtrList
{
  public long Count;
  public void** Items;
}

/// <summary>
/// The slot of a logger index.
/// </summary>
internal struct LoggerSlot
{
  private long __dummy;
}

internal static unsafe partial class Module1
{
  private static readonly Dictionary<int, IntPtr> loggers_ = new();

  internal static void delete(void* memory, ulong size) => NativeMemory.Free(memory);

  /// <summary>
  /// Destroys a node: frees its name.
  /// </summary>
  internal static void __delDtr(CProNodeBase* node) => Marshal.FreeHGlobal(*(IntPtr*)node);

  internal static char* GetString(ATL.AtlHandle* nameHandle) => *(char**)nameHandle;

  internal static void ResetNativeCell(ATL.NativeCell* cell) => *(long*)cell = 0;

  /// <summary>
  /// A new position, at the head of the list (null when the list is empty).
  /// </summary>
  internal static __POSITION** GetHeadPosition(void* list)
  {
    var position = (__POSITION**)NativeMemory.Alloc(8);
    *position = ((NativePtrList*)list)->Count > 0 ? (__POSITION*)((NativePtrList*)list)->Items : null;
    return position;
  }

  /// <summary>
  /// The item at the position; the position moves to the next item, or to null after the last.
  /// </summary>
  internal static void* GetNext(void* list, __POSITION** position)
  {
    var item = (void**)*position;
    var last = ((NativePtrList*)list)->Items + ((NativePtrList*)list)->Count - 1;
    *position = item < last ? (__POSITION*)(item + 1) : null;
    return *item;
  }

  internal static LoggerSlot* UmanagedLoggerIndToLoggerPtr(int index)
  {
    lock (loggers_)
    {
      if (!loggers_.TryGetValue(index, out var slot))
        loggers_[index] = slot = GCHandle.ToIntPtr(GCHandle.Alloc(new LogFile(index)));
      return (LoggerSlot*)slot;
    }
  }

  internal static CLogger* CLogger_GetLogger(LoggerSlot* slot) => (CLogger*)slot;

  private static LogFile Log(CLogger* logger) => (LogFile)GCHandle.FromIntPtr((IntPtr)logger).Target;

  internal static int LOGGERSTART(CLogger* logger) => Log(logger).Start() ? 1 : 0;

  internal static void LOGGERSTOP(CLogger* logger) => Log(logger).Stop();

  internal static int LOGGERISSTARTED(CLogger* logger) => Log(logger).IsStarted ? 1 : 0;

  internal static void LOGGERPURGELOGFILES(CLogger* logger, int nDays) => Log(logger).Purge(nDays);

  internal static void LOGGERWRITE(CLogger* logger, string source, string message) => Log(logger).Write(source, message);

  /// <summary>
  /// The log of one logger index: a file per day in the log folder of the user's application data.
  /// </summary>
  private sealed class LogFile
  {
    private readonly string prefix_;
    private StreamWriter writer_;

    public LogFile(int index) => prefix_ = index == 0 ? "pelriVio_" : $"pelriVio{index}_";

    public static string Folder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "pelriVio", "Logs");

    public bool IsStarted => writer_ != null;

    public bool Start()
    {
      lock (this)
      {
        if (writer_ != null)
          return true;
        try
        {
          Directory.CreateDirectory(Folder);
          writer_ = new StreamWriter(Path.Combine(Folder, $"{prefix_}{DateTime.Now:yyyyMMdd}.log"), true) { AutoFlush = true };
          return true;
        }
        catch (IOException)
        {
          return false;
        }
        catch (UnauthorizedAccessException)
        {
          return false;
        }
      }
    }

    public void Stop()
    {
      lock (this)
      {
        writer_?.Dispose();
        writer_ = null;
      }
    }

    public void Write(string source, string message)
    {
      lock (this)
        writer_?.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{source}] {message}");
    }

    /// <summary>
    /// Deletes this logger's files last written more than nDays days ago, but the one it has open.
    /// </summary>
    public void Purge(int nDays)
    {
      if (!Directory.Exists(Folder))
        return;
      var limit = DateTime.Now.AddDays(-nDays);
      var open = (writer_?.BaseStream as FileStream)?.Name;
      foreach (var file in new DirectoryInfo(Folder).GetFiles(prefix_ + "*.log"))
      {
        if (file.LastWriteTime < limit && file.FullName != open)
          file.Delete();
      }
    }
  }
}

namespace pelriVio.Core.Common
{
  public partial class CatalogInfoEnumerator
  {
    public unsafe CatalogInfoEnumerator(global::CatalogInfoList* list)
    {
      this.list_ = list;
      this.pos_ = Module1.GetHeadPosition(list);
    }

    public unsafe bool MoveNext()
    {
      if (*this.pos_ == null)
        return false;
      this.current_ = new CatalogInfo((linCatalogInfo*)Module1.GetNext(this.list_, this.pos_));
      return true;
    }

    public unsafe void Reset()
    {
      Module1.delete(this.pos_, 8uL);
      this.pos_ = Module1.GetHeadPosition(this.list_);
      this.current_ = null;
    }
  }

  public partial class ProAttributeEnumerator
  {
    public unsafe ProAttributeEnumerator(global::ProAttributeList* list)
    {
      this.list_ = list;
      this.pos_ = Module1.GetHeadPosition(list);
    }

    public unsafe bool MoveNext()
    {
      if (*this.pos_ == null)
        return false;
      this.current_ = new ProAttribute((CProAttBase*)Module1.GetNext(this.list_, this.pos_));
      return true;
    }

    public unsafe void Reset()
    {
      Module1.delete(this.pos_, 8uL);
      this.pos_ = Module1.GetHeadPosition(this.list_);
      this.current_ = null;
    }
  }

  public partial class ProNodeEnumerator
  {
    public unsafe ProNodeEnumerator(global::ProNodeList* list)
    {
      this.list_ = list;
      this.pos_ = Module1.GetHeadPosition(list);
    }

    public unsafe bool MoveNext()
    {
      if (*this.pos_ == null)
        return false;
      this.current_ = new ProNode((CProNodeBase*)Module1.GetNext(this.list_, this.pos_));
      return true;
    }

    public unsafe void Reset()
    {
      Module1.delete(this.pos_, 8uL);
      this.pos_ = Module1.GetHeadPosition(this.list_);
      this.current_ = null;
    }
  }
}
