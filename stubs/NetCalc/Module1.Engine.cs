// Stand-in for the native calculation engine behind RevitCadWrapper: the functions 028's Module1
// and classes call but do not define. Strings, memory, errno and allocation are real (native
// heap, zero-terminated UTF-16); what only the engine can do (its commands, dialogs, help,
// updater and notifications) is recorded in Calls and written to the global log, never answered
// with made-up results. The engine's data (its net classes) is what it is given (NetClasses).
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using pelriVio.CommDll;

internal unsafe partial class Module1
{
    [ThreadStatic]
    private static int* errno_;
    private static readonly char* emptyChars_ = (char*)NativeMemory.AllocZeroed(2);
    private static NativeRecord8F.ModuleKind activeModule_;

    /// <summary>stand-in: what was asked of the engine, in order.</summary>
    internal static List<string> Calls { get; } = new();

    internal static double PiConstant;
    internal static char* HeatingModuleName = Chars("Heizung");
    internal static char* PotableWaterModuleName = Chars("Trinkwasser");
    internal static char* WasteWaterModuleName = Chars("Abwasser");
    internal static char* VentilationModuleName = Chars("Lüftung");
    internal static char* GasModuleName = Chars("Gas");
    internal static char* CoolingModuleName = Chars("Kälte");
    internal static char* SprinklerModuleName = Chars("Sprinkler");
    internal static NativeRecord4A* HelpMenu = (NativeRecord4A*)NativeMemory.AllocZeroed(8);
    internal static NativeEntryTable* FabricationEntries = (NativeEntryTable*)NativeMemory.AllocZeroed((nuint)sizeof(NativeEntryTable));
    internal static NativeOptionTable* FabricationCategoryOption = (NativeOptionTable*)NativeMemory.AllocZeroed((nuint)sizeof(NativeOptionTable));

    private static object Record(string call)
    {
        lock (Calls)
            Calls.Add(call);
        Logger.WriteGlobal("NetCalc", call);
        return call;
    }

    private static char* Chars(string text)
    {
        var chars = (char*)NativeMemory.Alloc((nuint)((text.Length + 1) * 2));
        text.AsSpan().CopyTo(new Span<char>(chars, text.Length));
        chars[text.Length] = '\0';
        return chars;
    }

    private static string Text(char* chars) => chars == null ? string.Empty : new string(chars);

    // Engine life, commands, dialogs, help and notifications: recorded.
    internal static void InitCad()
    {
        new Logger().Start();
        Record("InitCad");
    }

    internal static void TerminateCad() => Record("TerminateCad");
    internal static object RunNetCalcCommand(int moduleType, string command, string option) => Record($"Command {(NativeRecord8F.ModuleKind)moduleType} {command} {option}");
    internal static void ShowWohnungsstationDialog() => Record("Dialog Wohnungsstation");
    internal static void ShowSystemClasses(UIApplication uiApplication) => Record("Dialog SystemClasses");
    internal static void UpdateCustomWindow(NativeRecord232A* window, int flags) => Record($"UpdateCustomWindow {flags}");
    internal static NativeHelpContext* GetHelpContext()
    {
        var context = (NativeHelpContext*)NativeMemory.AllocZeroed((nuint)sizeof(NativeHelpContext));
        context->Topic = (int)activeModule_;
        return context;
    }

    internal static void OnlineHelp(NativeHelpContext* context)
    {
        Record($"OnlineHelp {(NativeRecord8F.ModuleKind)context->Topic}");
        NativeMemory.Free(context);
    }

    internal static void OnNewFeatures() => Record("NewFeatures");
    internal static void OnTutorials() => Record("Tutorials");
    internal static void OnIdeaChannel() => Record("IdeaChannel");
    internal static void StartOnlineUpdater(bool silent) => Record($"OnlineUpdater {silent}");
    internal static void OnDocumentOpened(Document document) => Record($"DocumentOpened {document.Title}");
    internal static void OnDocumentClosing(Document document) => Record($"DocumentClosing {document.Title}");
    internal static void OnViewActivated(Document document) => Record($"ViewActivated {document.Title}");
    internal static void OnBeforeImport(Document document) => Record($"BeforeImport {document?.Title}");
    internal static void OnElementsModified(Document document, ICollection<ElementId> ids) => Record($"ElementsModified {string.Join(",", ids)}");
    /// <summary>
    /// The text a message record carries: it begins with its zero-terminated text.
    /// </summary>
    internal static string GetMessageText(NativeRecord16D* message) => Text(*(char**)message);

    // Net classifications: a technical information record begins with its GUID and file name strings.
    internal static void SetActiveModule(NativeRecord8F.ModuleKind kind) => activeModule_ = kind;

    internal static NativeNetClassification ActiveNetClassification(NativeRecord8F.ModuleKind kind) => new() { Module = kind };

    /// <summary>stand-in: the net classes the engine holds for each module, as GUID and file name.</summary>
    internal static Dictionary<NativeRecord8F.ModuleKind, List<(string Guid, string FileName)>> NetClasses { get; } = new();

    /// <summary>
    /// A new list of the module's records, a count and the record pointers.
    /// </summary>
    internal static NativeNetClassList LoadDataNetClassesFromDoc(NativeNetClassification classification)
    {
        var classes = NetClasses.TryGetValue(classification.Module, out var given) ? given : new();
        var list = (long*)NativeMemory.AllocZeroed(16);
        var records = (char***)NativeMemory.AllocZeroed((nuint)(Math.Max(1, classes.Count) * sizeof(IntPtr)));
        for (var i = 0; i < classes.Count; i++)
        {
            records[i] = (char**)NativeMemory.AllocZeroed(176);
            records[i][0] = Chars(classes[i].Guid);
            records[i][1] = Chars(classes[i].FileName);
        }

        list[0] = classes.Count;
        list[1] = (long)records;
        return new NativeNetClassList { List = (IntPtr)list };
    }

    internal static pelriVio.Core.Common.TecInfoCollection ToTecInfoCollection(NativeNetClassList list) => new((NativeRecord56C*)list.List);

    internal static char* NetEquipment_GUID(NativeRecord8B* record) => ((char**)record)[0] is var chars && chars != null ? chars : emptyChars_;
    internal static char* NetEquipment_FileName(NativeRecord8B* record) => ((char**)record)[1] is var chars && chars != null ? chars : emptyChars_;

    /// <summary>
    /// A new cursor on the first record of the list (null when it is empty).
    /// </summary>
    internal static void* GetHeadNode(NativeRecord56C* list)
    {
        var node = (void**)NativeMemory.Alloc(8);
        *node = ((long*)list)[0] > 0 ? (void*)((long*)list)[1] : null;
        return node;
    }

    /// <summary>
    /// The record at the cursor, which moves on; null after the last.
    /// </summary>
    internal static NativeRecord176B* GetNextRecord(NativeRecord56C* list, NativeListNode** node)
    {
        var item = (IntPtr*)*node;
        if (item == null)
            return null;
        var last = (IntPtr*)((long*)list)[1] + ((long*)list)[0] - 1;
        *node = item < last ? (NativeListNode*)(item + 1) : null;
        return (NativeRecord176B*)*item;
    }

    // Strings.
    internal static char* GetChars(NativeRecord8B* text) => text->Chars != null ? text->Chars : emptyChars_;
    internal static char* ToChars(NativeRecord8B* text) => GetChars(text);
    internal static bool IsEmpty(NativeRecord8B* text) => text->Chars == null || text->Chars[0] == '\0';
    internal static int GetLength(NativeRecord8B* text) => Text(text->Chars).Length;
    internal static char GetCharAt(NativeRecord8B* text, int index) => text->Chars[index];
    internal static int CompareChars(NativeHandleWrapper* handle, char* text) => string.CompareOrdinal(Text(handle->Chars), Text(text));
    internal static int CompareHandle(NativeHandleWrapper* handle, char* text) => CompareChars(handle, text);

    internal static void AssignString(NativeHandleWrapper* handle, char* text)
    {
        var old = handle->Chars;
        handle->Chars = text == null ? null : Chars(Text(text));
        if (old != null)
            NativeMemory.Free(old);
    }

    internal static void CopyHandles(NativeHandleWrapper* target, NativeHandleWrapper* source) => AssignString(target, source->Chars);

    /// <summary>
    /// Gives the handle its own copy of the text it shares.
    /// </summary>
    internal static void CloneHandle(NativeHandleWrapper* handle)
    {
        if (handle->Chars != null)
            handle->Chars = Chars(Text(handle->Chars));
    }

    internal static void DestroyHandleWrapper(NativeHandleWrapper* handle) => AssignString(handle, null);
    internal static int ComputeCharCode(char* text) => text == null ? 0 : text[0];
    internal static int GetModuleCodeFromName(char* moduleName) => string.IsNullOrEmpty(Text(moduleName)) ? 0 : Text(moduleName).Aggregate(0, (code, c) => code * 31 + c);
    internal static int GetErrorNumber(char* fileName) => System.IO.File.Exists(Text(fileName)) ? 0 : 2;
    internal static NativeHandleWrapper* GetFirstHandle(OptionRecord* record) => (NativeHandleWrapper*)record;
    internal static NativeRecord232A* GetEmptyModelName() => (NativeRecord232A*)emptyChars_;

    // Memory and errno.
    internal static int* GetErrnoPointer() => errno_ != null ? errno_ : errno_ = (int*)NativeMemory.AllocZeroed(sizeof(int));
    internal static int* GetErrno() => GetErrnoPointer();
    internal static void CopyMemory(void* destination, void* source, ulong count) => Buffer.MemoryCopy(source, destination, count, count);
    internal static void CopyMemoryBlock(void* destination, void* source, ulong count) => CopyMemory(destination, source, count);
    internal static void* AllocateAligned(ulong size) => NativeMemory.Alloc((nuint)size);
    internal static void* Allocate(ulong size) => NativeMemory.Alloc((nuint)size);
    internal static void* AllocateSmall(ulong size) => Allocate(size);
    internal static void FreeMemory(ulong address) => NativeMemory.Free((void*)address);
    internal static void FreeMemory(sbyte* memory) => NativeMemory.Free(memory);
    internal static void ReleaseMemory(ulong address) => FreeMemory(address);
    internal static void FreeNative(void* memory, ulong size) => NativeMemory.Free(memory);
    internal static void FreeNativeMemory(NativeBlock* memory, ulong size) => NativeMemory.Free(memory);
    internal static void ThrowLengthError() => throw new ArgumentOutOfRangeException("count", "The requested length is too large.");
    internal static void Abort() => throw new InvalidOperationException("The engine aborted.");
    internal static void HandleDispatch() => Record("HandleDispatch");
    internal static void InvokeInvalidParameterHandler() => Record($"InvalidParameter errno {*GetErrnoPointer()}");
    internal static void ReportInvalidParameter() => InvokeInvalidParameterHandler();

    // Points and vectors.
    internal static void SetX(ov* point, double value) => point->X = value;
    internal static void SetY(ov* point, double value) => point->Y = value;
    internal static void SetZ(ov* point, double value) => point->Z = value;
    internal static double GetX(ov* point) => point->X;
    internal static double GetY(ov* point) => point->Y;
    internal static double GetZ(ov* point) => point->Z;

    internal static void getDirFromVector(NativeVector* vector, double x, double y, double z)
    {
        var length = Math.Sqrt(x * x + y * y + z * z);
        *vector = length > 0 ? new NativeVector { X = x / length, Y = y / length, Z = z / length } : default;
    }

    internal static void reverseVector(NativeVector* vector) => *vector = new NativeVector { X = -vector->X, Y = -vector->Y, Z = -vector->Z };

    // Fabrication tables and registration.
    internal static int ReadOptionValue(NativeOptionTable* option) => option->Value;
    internal static int GetCount(NativeEntryTable* entries) => entries->Count;
    internal static NativeRegistration* GetRegistrationTarget() => (NativeRegistration*)HelpMenu;
    internal static void SetRegistrationValue(NativeRegistration* target, uint value, bool enabled) => Record($"Registration {value} {enabled}");

    // Records the engine only passes around: nothing to do on this side.
    internal static void SetSessionRange(NativeRecord40B* session, long start, long end) { }
    internal static NativeRecord16F* GetDefaultRecord16F() => (NativeRecord16F*)HelpMenu;
    internal static void FlushRecord8J(NativeRecord8J* record) { }
    internal static void ProcessNvRecord(nv* record) { }
    internal static void ProcessN2Record(n2* record) { }
    internal static void ProcessRkRecord(rk* record) { }
    internal static void ReleaseRecord24A(NativeRecord24A* record) { }
    internal static void ReleaseRecord56B(NativeRecord56B* record) { }
    internal static void ResetStatus(NativeStatus* status) { }
    internal static void ReleaseNativeObject(NativeObject* value) { }
    internal static void DestroyNativeObject(NativeObject* value) { }
    internal static void ReleaseNativeSession(NativeObject* value) => Record("ReleaseSession");
    internal static void ApplyRecord232A(NativeRecord232A* record) { }
    internal static int ApplyArgument(NativeRecord304A* dialog, ulong value, NativeRecord232A* record) => (int)value;
    internal static NativeListNode* ResolveListNode(NativeRecord56B* list, void* key) => (NativeListNode*)key;
    internal static void ResolveFunctionPointer(delegate*<void> function) { }
    internal static void OnRegisteredCallback() { }
    internal static void ClearBuffer(BufferCore* buffer) { }
    internal static void ClearTag(ItemTagA* tag) { }
    internal static void DefinePair(PairBaseA* pair, ItemRecordA* item, ItemTagA* tag) { }
    internal static void DefinePair(PairBaseB* pair, ItemRecordB* item, ItemTagB* tag) { }
    internal static void DefineOption(OptionBase* option, NativeHandleWrapper* handle, NativeOptions* options) { }
    internal static void AssignBuffer(BufferCore* buffer, NativeHandleWrapper* first, NativeHandleWrapper* second, NativeHandleWrapper* third) { }
    internal static void DestroyRecord(Record16A* record) { }
    internal static void DestroyRecord(Record16B* record) { }
}
