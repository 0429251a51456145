// Stand-in for the native calculation engine behind RevitCadWrapper: its placeholder structs.
// A handle or record the engine only passes around is opaque; strings are real: a string handle
// holds a pointer to a zero-terminated UTF-16 buffer on the native heap.
#pragma warning disable CS0169

/// <summary>
/// A string handle (the engine's CString): its text on the native heap, or null when empty.
/// </summary>
internal unsafe struct NativeHandleWrapper
{
    public char* Chars;
}

/// <summary>
/// A string as the engine hands it over; laid out as a NativeHandleWrapper.
/// </summary>
internal unsafe struct NativeRecord8B
{
    public char* Chars;
}

/// <summary>
/// An engine session. Its nested enums name the analysis modules and the mode codes.
/// </summary>
public struct NativeRecord8F
{
    private long storage;

    public enum ModuleKind
    {
        General,
        Heating,
        PotableWater,
        WasteWater,
        Ventilation,
        Gas,
        Electrical,
        Cooling,
        Sprinkler,
        DT_AnalyseHeating,
        DT_Analyse_TW,
        DT_Analyse_AW,
        DT_AnalyseVentilation,
        DT_AnalyseGas,
        DT_AnalyseCooling,
        DT_AnalyseSprinkler,
    }

    public enum ModeCode
    {
        Standard,
    }

    public enum ModeCodeE
    {
        Standard,
    }
}

public struct NativeRecord304A
{
    private long storage;
}

public struct NativeRecord176B
{
    private long storage;
}

public struct NativeRecord56C
{
    private long storage;
}

/// <summary>
/// A point (ov) and a vector as the engine keeps them.
/// </summary>
internal struct ov
{
    public double X, Y, Z;
}

internal struct NativeVector
{
    public double X, Y, Z;
}

/// <summary>
/// A family symbol the engine looks for: its name, laid out as a string handle.
/// </summary>
internal unsafe struct NativeSymbol
{
    public char* Name;
}

/// <summary>
/// The engine's option and entry tables for fabrication, and its registration target.
/// </summary>
internal struct NativeOptionTable
{
    public int Value;
}

internal struct NativeEntryTable
{
    public int Count;
}

internal struct NativeRegistration
{
    private long storage;
}

/// <summary>
/// The help context the engine opens its help for.
/// </summary>
internal struct NativeHelpContext
{
    public int Topic;
}

/// <summary>
/// The active net classification of a module.
/// </summary>
internal struct NativeNetClassification
{
    public NativeRecord8F.ModuleKind Module;
}

/// <summary>
/// A list of technical information records, as the engine loads it from the document.
/// </summary>
internal struct NativeNetClassList
{
    public IntPtr List;
}

internal struct NativeCallbacks
{
    internal struct Callback
    {
        private long storage;
    }
}

internal struct AlignmentContext
{
    private long storage;
}

internal struct AllocatorSource
{
    private long storage;
}

internal struct BufferCore
{
    private long storage;
}

internal struct BufferState
{
    private long storage;
}

internal struct ClearanceContext
{
    private long storage;
}

internal struct DoubleComparer
{
    private long storage;
}

internal struct DoubleValue
{
    private long storage;
}

internal struct HalfSizeContextA
{
    private long storage;
}

internal struct HalfSizeContextB
{
    private long storage;
}

internal struct HandleComparer
{
    private long storage;
}

internal struct HandleValue
{
    private long storage;
}

internal struct InitRecord
{
    private long storage;
}

internal struct ItemAllocatorA
{
    private long storage;
}

internal struct ItemAllocatorB
{
    private long storage;
}

internal struct ItemHandle
{
    private long storage;
}

internal struct ItemRecordA
{
    private long storage;
}

internal struct ItemRecordB
{
    private long storage;
}

internal struct ItemTagA
{
    private long storage;
}

internal struct ItemTagB
{
    private long storage;
}

internal struct MemoryBlockOwner
{
    private long storage;
}

internal struct NativeBlock
{
    private long storage;
}

internal struct NativeCallbackHandle
{
    private long storage;
}

internal struct NativeFlags
{
    private long storage;
}

internal struct NativeListNode
{
    private long storage;
}

internal struct NativeOptions
{
    private long storage;
}

internal struct NativePlacement
{
    private long storage;
}

internal struct NativePoint
{
    private long storage;
}

internal struct NativeRecord112A
{
    private long storage;
}

internal struct NativeRecord16C
{
    private long storage;
}

internal struct NativeRecord16D
{
    private long storage;
}

internal struct NativeRecord16F
{
    private long storage;
}

internal struct NativeRecord232A
{
    private long storage;
}

internal struct NativeRecord24A
{
    private long storage;
}

internal struct NativeRecord24B
{
    private long storage;
}

internal struct NativeRecord40B
{
    private long storage;
}

internal struct NativeRecord4A
{
    private long storage;
}

internal struct NativeRecord4C
{
    private long storage;
}

internal struct NativeRecord56B
{
    private long storage;
}

internal struct NativeRecord8D
{
    private long storage;
}

internal struct NativeRecord8I
{
    private long storage;
}

internal struct NativeRecord8J
{
    private long storage;
}

internal struct NativeRecord8M
{
    private long storage;
}

internal struct NativeResult
{
    private long storage;
}

internal struct NativeStatus
{
    private long storage;
}

internal struct NativeObject
{
    private long storage;
}


internal struct NativeTag
{
    private long storage;
}


internal struct OptionBase
{
    private long storage;
}

internal struct OptionRecord
{
    private long storage;
}

internal struct OptionSource
{
    private long storage;
}

internal struct PairBaseA
{
    private long storage;
}

internal struct PairBaseB
{
    private long storage;
}

internal struct PairRecordA
{
    private long storage;
}

internal struct PairRecordB
{
    private long storage;
}

internal struct PlaneDistanceContext
{
    private long storage;
}

internal struct PointerAllocator
{
    private long storage;
}

internal struct Record16A
{
    private long storage;
}

internal struct Record16B
{
    private long storage;
}

internal struct Record16C
{
    private long storage;
}

internal struct Record16D
{
    private long storage;
}

internal struct Record16E
{
    private long storage;
}

internal struct Record16F
{
    private long storage;
}

internal struct ResourceSource
{
    private long storage;
}

internal struct ResultHandle
{
    private long storage;
}

internal struct StateRecord
{
    private long storage;
}

internal struct kf
{
    private long storage;
}

internal struct n2
{
    private long storage;
}

internal struct n4
{
    private long storage;
}

internal struct nu
{
    private long storage;
}

internal struct nv
{
    private long storage;
}

internal struct nw
{
    private long storage;
}

internal struct nx
{
    private long storage;
}

internal struct og
{
    private long storage;
}

internal struct oo
{
    private long storage;
}

internal struct op
{
    private long storage;
}


internal struct p2
{
    private long storage;
}

internal struct pa
{
    private long storage;
}

internal struct pe
{
    private long storage;
}

internal struct pj
{
    private long storage;
}

internal struct pr
{
    private long storage;
}

internal struct pt
{
    private long storage;
}

internal struct pw
{
    private long storage;
}

internal struct px
{
    private long storage;
}

internal struct q1
{
    private long storage;
}

internal struct q3
{
    private long storage;
}

internal struct q5
{
    private long storage;
}

internal struct q8
{
    private long storage;
}

internal struct rk
{
    private long storage;
}
