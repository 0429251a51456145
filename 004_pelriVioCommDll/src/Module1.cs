/*
 * Gives managed code access to native objects through raw pointers. CatalogInfo, ProAttribute and
 * ProNode each wrap one native pointer. The Enumerable classes hand a native list pointer to a
 * matching Enumerator, which holds a separate position cell that it frees when disposed. Logger
 * forwards each call to a native logger chosen by an integer index through a chain of Module1
 * lookups. Many fixed-size structs give those native pointers a managed type. The b namespace adds
 * module-load exception types and a singleton that runs registered handlers when the AppDomain
 * unloads or the process exits.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using pelriVio.CommDll;


namespace pelriVio.CommDll
{
/// <summary>
/// Keeps the pointer it is given and has no Dispose path, so the native object's lifetime stays
/// with whoever created it.
/// </summary>
public class CatalogInfo
{
  /// <summary>
  /// Pointer into native memory; it is copied in as is and never checked for null here.
  /// </summary>
  private unsafe linCatalogInfo* pImpl_;
  public unsafe CatalogInfo(linCatalogInfo* pImpl)
  {
    this.pImpl_ = pImpl;
  }
}

}
namespace pelriVio.CommDll
{

public class CatalogManager
{
}

}
namespace pelriVio.Core.Common
{

/// <summary>
/// Each GetEnumerator call builds a fresh enumerator over the same list pointer, so two foreach
/// loops over one instance keep separate positions.
/// </summary>
public class CatalogInfoEnumerable : System.Collections.Generic.IEnumerable<CatalogInfo>
{
  private unsafe global::CatalogInfoList* list_;
  public unsafe CatalogInfoEnumerable(global::CatalogInfoList* list)
  {
    this.list_ = list;
  }
  public unsafe System.Collections.Generic.IEnumerator<CatalogInfo> GetEnumerator()
  {
    return new CatalogInfoEnumerator(list_);
  }

  /// <summary>
  /// The non-generic IEnumerable route comes through this virtual method, so an override changes
  /// only non-generic enumeration; the generic GetEnumerator is called directly.
  /// </summary>
  public virtual System.Collections.IEnumerator GetEnumeratorBase()
  {
    return this.GetEnumerator();
  }

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
  {
    return this.GetEnumeratorBase();
  }
}

}

namespace pelriVio.Core.Common
{

public partial class CatalogInfoEnumerator : System.Collections.Generic.IEnumerator<CatalogInfo>
{
  private unsafe global::CatalogInfoList* list_;
  /// <summary>
  /// Points to a separately allocated cell that holds the current list position; Destruct frees it
  /// with size 8.
  /// </summary>
  private unsafe __POSITION** pos_;
  private CatalogInfo current_;

  /// <summary>
  /// Frees the position cell and then sets pos_ to null, so the enumerator no longer holds the
  /// address of released memory; GC.KeepAlive keeps this object reachable until the native delete
  /// returns.
  /// </summary>
  private unsafe void Destruct()
  {
    Module1.delete(this.pos_, 8uL);
    this.pos_ = null;
    GC.KeepAlive(this);
  }

  /// <summary>
  /// Returns the stored wrapper as is; reading it makes no native call and does not move the
  /// position.
  /// </summary>
  public virtual CatalogInfo Current
  {
    get
    {
      return this.current_;
    }
  }

  object System.Collections.IEnumerator.Current
  {
    get
    {
      return this.Current;
    }
  }

  /// <summary>
  /// Only a true argument releases the position cell, so the cell is freed only on the explicit
  /// Dispose path.
  /// </summary>
  protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
  {
    if (A_0)
      this.Destruct();
  }

  /// <summary>
  /// Releases native state first and then suppresses finalization, so a later finalizer pass does
  /// not repeat the cleanup.
  /// </summary>
  public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
    GC.KeepAlive(this);
  }

}

}
namespace ATL
{

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct NativeCell
{
  private long __dummy;

  /// <summary>
  /// Passes the cell's address straight to Module1.ResetNativeCell; no managed state changes.
  /// </summary>
  [SpecialName]
  public static unsafe void ResetCell(NativeCell* A_0)
  {
    Module1.ResetNativeCell(A_0);
  }
}

}
/// <summary>
/// The Size attribute fixes the struct at 30 bytes, while the lone private field only gives the
/// type a member; managed code never reads it, and the same pattern repeats in the structs below.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 30)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock30
{
  private long __dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 31)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock31
{
  private long __dummy;

}

[StructLayout(LayoutKind.Sequential, Size = 61)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock61
{
  private long __dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 70)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock70
{
  private long __dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 71)]
[NativeCppClass]
[UnsafeValueType]
internal struct NativeBlock71
{
  private long __dummy;
}
[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
internal struct NativeBlock20
{
  private int __dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 28)]
[NativeCppClass]
internal struct NativeBlock28
{
  private int __dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 36)]
[NativeCppClass]
internal struct NativeBlock36
{
  private int __dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass]
internal struct NativeBlock12
{
  /// <summary>
  /// Despite its name this field is an int; the 12-byte Size attribute, not the field, sets the
  /// layout.
  /// </summary>
  private int __dummy_byte;
}

[StructLayout(LayoutKind.Sequential, Size = 112)]
[NativeCppClass]
internal struct CArchive
{
  private long __dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct CDirPath
{
  private long __dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct CDumpContext
{
  private long __dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct CFilePath
{
  private long __dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 80)]
[NativeCppClass]
internal struct CLogger
{
  private long __dummy;
}

/// <summary>
/// CAssoc and CPair are nested types with their own fixed sizes, 32 and 16 bytes, independent of
/// the 56-byte outer struct.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 56)]
[NativeCppClass]
internal struct NativeBlock56
{
  private long __dummy;

  [StructLayout(LayoutKind.Sequential, Size = 32)]
  [NativeCppClass]
  internal struct CAssoc
  {
    private long __dummy;
  }

  [StructLayout(LayoutKind.Sequential, Size = 16)]
  [NativeCppClass]
  [CLSCompliant(false)]
  public struct CPair
  {
    private long __dummy;
  }
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct NativeBlock8
{
  private long __dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 152)]
[NativeCppClass]
internal struct CNode
{
  private long __dummy;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct CObject
{
  private long __dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct CPlex
{
  private long __dummy;
}
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
public struct CProAttBase
{
  private long __dummy;
}
namespace pelriVio.CommDll
{

/// <summary>
/// The only constructor sets owner_ to false and Destruct is empty, so Dispose releases nothing and
/// the native attribute lives on.
/// </summary>
[Obsolete("Use TreeNode instead!")]
public class ProAttribute : System.IDisposable
{
  private unsafe CProAttBase* pimpl_;
  private bool owner_;
  public unsafe ProAttribute(CProAttBase* attr)
  {
    this.pimpl_ = attr;
    this.owner_ = false;
  }

  private void Destruct()
  {
  }
  public unsafe string Name
  {
    get
    {
      // Reads the name by treating pimpl_ as an ATL.AtlHandle pointer, and new string copies the
      // native characters up to the terminating null into managed memory; GC.KeepAlive holds this
      // wrapper until that copy is done.
      string returnValue = new string(Module1.GetString((ATL.AtlHandle*)this.pimpl_));
      GC.KeepAlive(this);
      return returnValue;
    }
  }

  protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
  {
    if (A_0)
    {
      this.Destruct();
    }
  }

  public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
    GC.KeepAlive(this);
  }
}

}
namespace pelriVio.Core.Common
{

/// <summary>
/// Same shape as CatalogInfoEnumerable, but it yields ProAttribute wrappers over a
/// ProAttributeList.
/// </summary>
public class ProAttributeEnumerable : System.Collections.Generic.IEnumerable<ProAttribute>
{
  private unsafe global::ProAttributeList* list_;
  public unsafe ProAttributeEnumerable(global::ProAttributeList* list)
  {
    this.list_ = list;
  }
  public unsafe System.Collections.Generic.IEnumerator<ProAttribute> GetEnumerator()
  {
    return new ProAttributeEnumerator(list_);
  }

  public virtual System.Collections.IEnumerator GetEnumeratorBase()
  {
    return this.GetEnumerator();
  }

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
  {
    return this.GetEnumeratorBase();
  }
}

}

namespace pelriVio.Core.Common
{

public partial class ProAttributeEnumerator : System.Collections.Generic.IEnumerator<ProAttribute>
{
  /// <summary>
  /// Field layout and Destruct match CatalogInfoEnumerator, including the 8-byte position cell
  /// freed on Dispose.
  /// </summary>
  private unsafe global::ProAttributeList* list_;
  private unsafe __POSITION** pos_;
  private ProAttribute current_;

  private unsafe void Destruct()
  {
    Module1.delete(this.pos_, 8uL);
    this.pos_ = null;
    GC.KeepAlive(this);
  }

  public virtual ProAttribute Current
  {
    get
    {
      return this.current_;
    }
  }

  object System.Collections.IEnumerator.Current
  {
    get
    {
      return this.Current;
    }
  }

  protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
  {
    if (A_0)
      this.Destruct();
  }

  public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
    GC.KeepAlive(this);
  }

}

}
namespace pelriVio.Core.Common
{

/// <summary>
/// Same shape as CatalogInfoEnumerable, but it yields ProNode wrappers over a ProNodeList.
/// </summary>
public class ProNodeEnumerable : System.Collections.Generic.IEnumerable<ProNode>
{
  private unsafe global::ProNodeList* list_;
  public unsafe ProNodeEnumerable(global::ProNodeList* list)
  {
    this.list_ = list;
  }
  public unsafe System.Collections.Generic.IEnumerator<ProNode> GetEnumerator()
  {
    return new ProNodeEnumerator(list_);
  }

  public virtual System.Collections.IEnumerator GetEnumeratorBase()
  {
    return this.GetEnumerator();
  }

  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
  {
    return this.GetEnumeratorBase();
  }
}

}

namespace pelriVio.Core.Common
{

public partial class ProNodeEnumerator : System.Collections.Generic.IEnumerator<ProNode>
{
  /// <summary>
  /// Same fields and release order as the other two enumerators; disposing frees only the position
  /// cell, never the list itself.
  /// </summary>
  private unsafe global::ProNodeList* list_;
  private unsafe __POSITION** pos_;
  private ProNode current_;

  private unsafe void Destruct()
  {
    Module1.delete(this.pos_, 8uL);
    this.pos_ = null;
    GC.KeepAlive(this);
  }

  public virtual ProNode Current
  {
    get
    {
      return this.current_;
    }
  }

  object System.Collections.IEnumerator.Current
  {
    get
    {
      return this.Current;
    }
  }

  protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
  {
    if (A_0)
      this.Destruct();
  }

  public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
    GC.KeepAlive(this);
  }

}

}
namespace pelriVio.CommDll
{

/// <summary>
/// Each instance is bound to one native logger by nLoggerInd_, and every call resolves index, then
/// pointer, then logger again through Module1, so nothing is cached between calls.
/// </summary>
public class Logger
{
  /// <summary>
  /// Index that selects the native logger; WriteGlobal ignores it and always uses index 0.
  /// </summary>
  private int nLoggerInd_;
  [return: MarshalAs(UnmanagedType.U1)]
  public unsafe bool Start()
  {
    int returnValue;
    // The native call returns an int, and any nonzero value counts as success: for example, 2 sets
    // returnValue to 1 and Start returns true.
    if (Module1.LOGGERSTART(Module1.CLogger_GetLogger(Module1.UmanagedLoggerIndToLoggerPtr(this.nLoggerInd_))) == 0)
    {
      returnValue = 0;
    }
    else
    {
      returnValue = 1;
    }
    GC.KeepAlive(this);
    // returnValue is only ever 0 or 1, so the byte cast followed by != 0 gives the same result as
    // testing returnValue directly.
    return (byte)returnValue != 0;
  }
  public unsafe void Stop()
  {
    Module1.LOGGERSTOP(Module1.CLogger_GetLogger(Module1.UmanagedLoggerIndToLoggerPtr(this.nLoggerInd_)));
  }
  [return: MarshalAs(UnmanagedType.U1)]
  public unsafe bool IsStarted()
  {
    int returnValue;
    // Same mapping as Start: 0 gives false and any other native result gives true.
    if (Module1.LOGGERISSTARTED(Module1.CLogger_GetLogger(Module1.UmanagedLoggerIndToLoggerPtr(this.nLoggerInd_))) == 0)
    {
      returnValue = 0;
    }
    else
    {
      returnValue = 1;
    }
    GC.KeepAlive(this);
    return (byte)returnValue != 0;
  }
  /// <summary>
  /// nDays goes to the native purge unchanged; this method does no range check on it.
  /// </summary>
  public unsafe void PurgeLogFiles(int nDays)
  {
    Module1.LOGGERPURGELOGFILES(Module1.CLogger_GetLogger(Module1.UmanagedLoggerIndToLoggerPtr(this.nLoggerInd_)), nDays);
  }
  /// <summary>
  /// Writes a line through the global logger (index 0); nothing is written while it is stopped.
  /// </summary>
  public static unsafe void WriteGlobal(string source, string message)
  {
    // Index 0 is resolved on every call, so this works without a Logger instance and without any
    // instance's nLoggerInd_.
    Module1.LOGGERWRITE(Module1.CLogger_GetLogger(Module1.UmanagedLoggerIndToLoggerPtr(0)), source, message);
  }
}

}
[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass]
internal struct HWND__
{
  private int __dummy;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ICLRRuntimeHost
{
  private long __dummy;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct ICorRuntimeHost
{
  private long __dummy;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IUnknown
{
  private long __dummy;
}
namespace pelriVio.CommDll
{

public class PrintFromNodeStringWrapper
{
}

}
namespace pelriVio.CommDll
{

public abstract class SharedParamDescriptionsWrapper
{
}

}
/// <summary>
/// Its 120-byte size matches the byte count ProNode.Destruct passes to Module1.delete.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 120)]
[NativeCppClass]
public struct CProNodeBase
{
  private long __dummy;
}
/// <summary>
/// ProAttributeList, ProNodeList and CatalogInfoList are all 56 bytes, and the Enumerable classes
/// take pointers to them.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 56)]
[NativeCppClass]
public struct ProAttributeList
{
  private long __dummy;
}
[StructLayout(LayoutKind.Sequential, Size = 56)]
[NativeCppClass]
public struct ProNodeList
{
  private long __dummy;
}
[StructLayout(LayoutKind.Sequential, Size = 56)]
[NativeCppClass]
public struct CatalogInfoList
{
  private long __dummy;
}
[StructLayout(LayoutKind.Sequential, Size = 232)]
[NativeCppClass]
internal struct CWnd
{
  private long __dummy;
}
[StructLayout(LayoutKind.Sequential, Size = 56)]
[NativeCppClass]
internal struct NativeFrame
{
  private long __dummy;
}
[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
internal struct _EXCEPTION_POINTERS
{
  private long __dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 64)]
[NativeCppClass]
internal struct EHExceptionRecord
{
  private long __dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
[UnsafeValueType]
internal struct _GUID
{
  private int __dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 64)]
[NativeCppClass]
[UnsafeValueType]
internal struct _IMAGE_DOS_HEADER
{
  private short __dummy;
}
[StructLayout(LayoutKind.Sequential, Size = 40)]
[NativeCppClass]
internal struct _RTL_CRITICAL_SECTION
{
  private long __dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass]
[UnsafeValueType]
internal struct __s_GUID
{
  private int __dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct _ldiv_t
{
  private int __dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 36)]
[NativeCppClass]
[UnsafeValueType]
internal struct _s__RTTIBaseClassDescriptor
{
  private int __dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass]
internal struct _s__RTTIClassHierarchyDescriptor
{
  private int __dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 36)]
[NativeCppClass]
internal struct _s__RTTICompleteObjectLocator2
{
  private int __dummy;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct NativeToken
{
  private long __dummy;
}
namespace ATL
{

[StructLayout(LayoutKind.Sequential, Size = 96)]
[NativeCppClass]
internal struct CAtlBaseModule
{
  private long __dummy;
}

}
namespace std
{

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct StdHandle
{
  private long __dummy;
}

}
namespace ATL
{

[StructLayout(LayoutKind.Sequential, Size = 72)]
[NativeCppClass]
internal struct CAtlComModule
{
  private long __dummy;
}

}
namespace ATL
{

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct AtlHandle
{
  private long __dummy;
}
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct IAtlStringMgr
{
  private long __dummy;
}

}
namespace ATL
{

[StructLayout(LayoutKind.Sequential, Size = 64)]
[NativeCppClass]
internal struct _ATL_OBJMAP_ENTRY110
{
  private long __dummy;
}

}
namespace pelriVio.CommDll
{

/// <summary>
/// The owner flag decides whether disposing this wrapper destroys the native node or leaves it to
/// another holder.
/// </summary>
[Obsolete("Use TreeNode instead!")]
public class ProNode : System.IDisposable
{
  private unsafe CProNodeBase* pimpl_;
  private bool owner_;
  public unsafe ProNode(CProNodeBase* node, [MarshalAs(UnmanagedType.U1)] bool owner)
  {
    this.pimpl_ = node;
    this.owner_ = owner;
  }

  /// <summary>
  /// Non-owning form: Dispose on a wrapper built this way leaves the native node untouched.
  /// </summary>
  public unsafe ProNode(CProNodeBase* node)
  {
    this.pimpl_ = node;
    this.owner_ = false;
  }

  /// <summary>
  /// For an owning wrapper, runs the native destructor, frees 120 bytes and nulls pimpl_. Example:
  /// the first Dispose destroys the node, and a second finds temp null and skips both calls.
  /// </summary>
  private unsafe void Destruct()
  {
    if (this.owner_)
    {
      CProNodeBase* temp = this.pimpl_;
      if (temp != null)
      {
        Module1.__delDtr(temp);
        Module1.delete(temp, 120uL);
        this.pimpl_ = null;
      }
    }
    GC.KeepAlive(this);
  }
  public unsafe string Name
  {
    get
    {
      // Reads the name the same way as ProAttribute.Name, through pimpl_ cast to ATL.AtlHandle,
      // and copies it into a managed string.
      string returnValue = new string(Module1.GetString((ATL.AtlHandle*)this.pimpl_));
      GC.KeepAlive(this);
      return returnValue;
    }
  }

  protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
  {
    if (A_0)
    {
      this.Destruct();
    }
  }

  public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
    GC.KeepAlive(this);
  }
}

}
namespace b
{

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
internal struct LanguageSupport
{
  private long __dummy;
}

}
[StructLayout(LayoutKind.Sequential, Size = 56)]
[NativeCppClass]
internal struct CPtrList
{
  private long __dummy;

  [StructLayout(LayoutKind.Sequential, Size = 24)]
  [NativeCppClass]
  internal struct CNode
  {
    private long __dummy;
  }
}
[StructLayout(LayoutKind.Sequential, Size = 48)]
[NativeCppClass]
internal struct CStdioFile
{
  private long __dummy;
}

[StructLayout(LayoutKind.Sequential, Size = 56)]
[NativeCppClass]
internal struct CStringList
{
  private long __dummy;
}


namespace b
{

[Serializable]
internal class ModuleLoadException : Exception
{
  /// <summary>
  /// Message text for the case where a second exception follows the primary failure that stopped
  /// the C++ module from loading.
  /// </summary>
  public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";
  protected ModuleLoadException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) :
      base(info, context)
  {
  }

  public ModuleLoadException(string message, Exception innerException) :
      base(message, innerException)
  {
  }

  public ModuleLoadException(string message) :
      base(message)
  {
  }

}

}

namespace b
{

/// <summary>
/// Carries a third exception besides Message and InnerException, and both ToString and
/// serialization include it.
/// </summary>
[Serializable]
internal class ModuleLoadExceptionHandlerException : ModuleLoadException
{
  /// <summary>
  /// Placeholders: {0} is the exception type, {1} the message, {2} the primary (inner) exception
  /// and {3} the nested exception.
  /// </summary>
  private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";
  private Exception nestedException_;
  protected ModuleLoadExceptionHandlerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) :
      base(info, context)
  {
    string name = "NestedException";
    // Reads the "NestedException" entry that GetObjectData writes, so the key strings in both
    // methods must stay identical.
    this.NestedException = (Exception)info.GetValue(name, typeof(Exception));
    GC.KeepAlive(this);
  }

  public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) :
      base(message, innerException)
  {
    this.NestedException = nestedException;
  }

  public Exception NestedException
  {
    get
    {
      return this.nestedException_;
    }
    set
    {
      this.nestedException_ = value;
    }
  }

  public override string ToString()
  {
    string innerExceptionString;
    // A null inner or nested exception becomes an empty section. Example: with no inner exception,
    // the primary block in the output is blank and the nested block still prints.
    if (InnerException != null)
      innerExceptionString = InnerException.ToString();
    else
      innerExceptionString = string.Empty;

    string nestedExceptionString;
    if (NestedException != null)
      nestedExceptionString = NestedException.ToString();
    else
      nestedExceptionString = string.Empty;

    string retValue = string.Format(formatString, GetType(), Message ?? string.Empty, innerExceptionString ?? string.Empty, nestedExceptionString ?? string.Empty);
    GC.KeepAlive(this);
    return retValue;
  }

  [System.Security.SecurityCritical]
  public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
  {
    // The base data is written first, so the standard exception fields are stored before the extra
    // entry is added.
    base.GetObjectData(info, context);
    string name = "NestedException";
    Exception value = NestedException;
    Type type = typeof(Exception);
    info.AddValue(name, value, type);
    GC.KeepAlive(this);
  }

}

}

namespace b
{

/// <summary>
/// Process-wide stack of cleanup handlers. AddHandler pushes them under lock_, and
/// SingletonDomainUnload runs them all when the domain unloads or the process exits.
/// </summary>
internal class ModuleUninitializer : System.Collections.Stack
{
  private static object lock_;
  internal static ModuleUninitializer _ModuleUninitializer;
  [System.Security.SecuritySafeCritical]
  internal void AddHandler(EventHandler handler)
  {
    bool acquiredLock = false;
    RuntimeHelpers.PrepareConstrainedRegions();
    try
    {
      RuntimeHelpers.PrepareConstrainedRegions();
      // Monitor.Enter sets acquiredLock only once the lock is actually held, so the finally block
      // releases only a lock this call took.
      System.Threading.Monitor.Enter(lock_, ref acquiredLock);
      // Prepares the handler in advance for the constrained region it later runs in during unload.
      RuntimeHelpers.PrepareDelegate(handler);
      // Stack order means handlers run newest first: adding A and then B runs B, then A.
      this.Push(handler);
    }
    finally
    {
      if (acquiredLock)
        System.Threading.Monitor.Exit(lock_);
    }
  }

  [System.Security.SecurityCritical]
  static ModuleUninitializer()
  {
    // lock_ is created before the instance, so it already exists when the first handler is added
    // through _ModuleUninitializer.
    lock_ = new object();
    _ModuleUninitializer = new ModuleUninitializer();
  }
  [System.Security.SecuritySafeCritical]
  private ModuleUninitializer()
  {
    // One delegate is attached to both DomainUnload and ProcessExit, and SingletonDomainUnload
    // never pops the stack, so each event that fires runs the whole list.
    EventHandler handler = new EventHandler(this.SingletonDomainUnload);
    AppDomain.CurrentDomain.DomainUnload += handler;
    AppDomain.CurrentDomain.ProcessExit += handler;
  }

  [System.Runtime.ConstrainedExecution.PrePrepareMethod]
  [System.Security.SecurityCritical]
  private void SingletonDomainUnload(object source, EventArgs arguments)
  {
    bool acquiredLock = false;
    RuntimeHelpers.PrepareConstrainedRegions();
    try
    {
      RuntimeHelpers.PrepareConstrainedRegions();
      // The lock stays held while every handler runs, so an AddHandler call from another thread
      // waits until the whole list has finished.
      System.Threading.Monitor.Enter(lock_, ref acquiredLock);
      foreach (EventHandler handler in this)
      {
        handler(source, arguments);
      }
    }
    finally
    {
      if (acquiredLock)
        System.Threading.Monitor.Exit(lock_);
    }
  }

}

}
/// <summary>
/// CatalogInfo holds a pointer to this 8-byte struct.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass]
public struct linCatalogInfo
{
  private long __dummy;
}
[StructLayout(LayoutKind.Sequential, Size = 112)]
[NativeCppClass]
internal struct linCatalogManager
{
  private long __dummy;
}
