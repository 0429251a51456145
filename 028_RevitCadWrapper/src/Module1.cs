/*
 * Connects pointer-based native records to Revit. Many members convert or forward record pointers
 * to helper routines, while the session-taking methods answer requests by reading the active Revit
 * document, selection and views through RevitCadWrapper.App. Element identifiers cross the
 * boundary as text: GetChars turns a native string record into a .NET string, and results go back
 * by marshalling a string to unmanaged memory, copying it into a target record with AssignString,
 * then freeing it. Fabrication parts are checked by item code, by exact type or by connector
 * geometry, and ComputeConnectorAngle builds on ComputeAngleDegrees. Several session methods
 * return fixed values or do nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using pelriVio.Core.Common;
using pelriVio.Revit.Common.DataStorage;

internal unsafe partial class Module1
{
    internal static void ConnectHandlePair(NativeRecord8D* handle, NativeRecord16C* other)
    {
    }

    internal static void ReleaseHandle(NativeRecord8D* handle)
    {
    }

    internal static void BindHandleToRecord(NativeRecord8D* handle, NativeRecord112A* record)
    {
    }

    internal static void ClearHandle(NativeRecord8D* handle)
    {
    }

    /// <summary>
    /// Every path returns the code it was given; only the side effects differ. 0 and 80 return at
    /// once, and 12 calls HandleDispatch first. 22 and 34 break to the tail, which calls Abort then
    /// HandleDispatch. Any other code calls Abort in the default branch before reaching that same
    /// tail.
    /// </summary>
    internal static int DispatchCode(int code)
    {
        switch (code)
        {
            case 0:
            case 80:
                return code;
            case 12:
                HandleDispatch();
                return code;
            case 22:
            case 34:
                break;
            default:
                Abort();
                break;
        }

        Abort();
        HandleDispatch();
        return code;
    }

    internal static void ResetSession(NativeRecord40B* session)
    {
        // The reset sets the range from 0 to -1 rather than clearing the record.
        SetSessionRange(session, 0L, -1L);
    }

    /// <summary>
    /// Null gives false; otherwise the answer depends only on whether ItemCustomId is in
    /// IsTrackedItemCode's fixed set.
    /// </summary>
    internal static bool IsFabricationItemCodeValid(FabricationPart part)
    {
        if (part == null)
        {
            return false;
        }
        return IsTrackedItemCode(part.ItemCustomId);
    }

    /// <summary>
    /// True only for the twenty item codes listed below. Any other value gives false, including the
    /// -1 that GetFabricationItemCode yields for non-fabrication elements.
    /// </summary>
    internal static bool IsTrackedItemCode(int itemCode)
    {
        switch (itemCode)
        {
            case 3:
            case 4:
            case 17:
            case 20:
            case 32:
            case 54:
            case 61:
            case 95:
            case 108:
            case 109:
            case 377:
            case 523:
            case 807:
            case 831:
            case 943:
            case 952:
            case 953:
            case 1122:
            case 1155:
            case 1201:
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Null elements and elements that are not FabricationPart give false before IsAStraight is
    /// asked.
    /// </summary>
    internal static bool IsStraightFabricationPart(Element element)
    {
        if (element == null)
            return false;

        FabricationPart part = element as FabricationPart;
        if (part == null)
            return false;

        return part.IsAStraight();
    }

    /// <summary>
    /// Zero and positive codes pass except 504 and 580. For example, 504 gives false while 505
    /// gives true, and -1 gives false.
    /// </summary>
    internal static bool IsNonNegativeCode(int code)
    {
        if (code < 0)
        {
            return false;
        }

        switch (code)
        {
            case 504:
            case 580:
                return false;
        }

        return true;
    }

    /// <summary>
    /// The as-cast yields null both for a null element and for a non-fabrication element, so both
    /// get -1.
    /// </summary>
    internal static int GetFabricationItemCode(Element element)
    {
        var part = element as FabricationPart;
        if (part == null)
        {
            return -1;
        }

        return part.ItemCustomId;
    }

    /// <summary>
    /// Returns an empty string for every input, null included.
    /// </summary>
    internal static string GetFabricationLabel(FabricationPart part)
    {
        if (part == null)
        {
            return "";
        }
        return "";
    }

    /// <summary>
    /// Each call wraps the record pointer in a new TecInfoCollection.
    /// </summary>
    internal static TecInfoCollection CreateCoreWrapper(NativeRecord56C* record)
    {
        return new TecInfoCollection(record);
    }

    /// <summary>
    /// The buffer pointer is reinterpreted as the record type FlushRecord8J takes; no data is
    /// converted.
    /// </summary>
    internal static void FlushMarkerBuffer(NativeRecord8I* buffer)
    {
        FlushRecord8J((NativeRecord8J*)buffer);
    }

    internal static void ProcessNwRecord(nw* record)
    {
        ProcessNvRecord((nv*)record);
    }

    internal static void ProcessNxRecord(nx* record)
    {
        ProcessN2Record((n2*)record);
    }

    /// <summary>
    /// The record is ignored, and the shared default from GetDefaultRecord16F is returned.
    /// </summary>
    internal static NativeRecord16F* GetDefaultNuHandle(nu* record)
    {
        return GetDefaultRecord16F();
    }

    internal static void ProcessN0Record(NativeRecord8M* record)
    {
        DestroyHandleWrapper((NativeHandleWrapper*)record);
    }

    /// <summary>
    /// CompareChars gives zero when left's characters match right's text, so this is an equality
    /// test; IsCodeLessThan below uses a negative result for ordering.
    /// </summary>
    internal static bool IsSameCodeOrder(NativeHandleWrapper* left, NativeHandleWrapper* right)
    {
        return CompareChars(left, GetChars((NativeRecord8B*)right)) == 0;
    }

    /// <summary>
    /// A negative CompareChars result means left orders before right, giving a less-than predicate
    /// that pairs with the equality test above.
    /// </summary>
    internal static bool IsCodeLessThan(NativeHandleWrapper* left, NativeHandleWrapper* right)
    {
        return CompareChars(left, GetChars((NativeRecord8B*)right)) < 0;
    }

    /// <summary>
    /// Returns 1 or 0 rather than bool, and calls Abort before comparing if either pointer is null.
    /// </summary>
    internal static int AreIntsEqual(int* left, int* right)
    {
        if ((left == null) || (right == null))
        {
            Abort();
        }

        return *left == *right ? 1 : 0;
    }

    /// <summary>
    /// right is dereferenced once to reach the text pointer, which is then matched against left; 1
    /// means the texts compare equal.
    /// </summary>
    internal static int IsStringMatch(NativeHandleWrapper* left, char** right)
    {
        if ((left == null) || (right == null))
        {
            Abort();
        }

        char* text = *right;
        return CompareChars(left, text) == 0 ? 1 : 0;
    }

    /// <summary>
    /// The value is cut to its low 16 bits before being widened, so 70000 reaches ApplyArgument as
    /// 4464 (70000 minus 65536).
    /// </summary>
    internal static int ApplyUintArgument(NativeRecord304A* dialog, uint value, NativeRecord232A* record)
    {
        return ApplyArgument(dialog, (ulong)(ushort)value, record);
    }

    /// <summary>
    /// A zero count succeeds before any pointer is examined, so null pointers with count 0 return
    /// 0. After that, a null destination or source gives 22, and a destination smaller than count
    /// gives 34. For example, destinationSize 8 with count 16 returns 34 and copies nothing. Each
    /// failure stores its code through GetErrnoPointer and calls InvokeInvalidParameterHandler
    /// before returning it.
    /// </summary>
    internal static int CopyBufferChecked(void* destination, ulong destinationSize, void* source, ulong count)
    {
        if (count == 0ul)
        {
            return 0;
        }

        if (destination == null)
        {
            *GetErrnoPointer() = 22;
            InvokeInvalidParameterHandler();
            return 22;
        }

        if (source == null)
        {
            *GetErrnoPointer() = 22;
            InvokeInvalidParameterHandler();
            return 22;
        }

        if (destinationSize < count)
        {
            *GetErrnoPointer() = 34;
            InvokeInvalidParameterHandler();
            return 34;
        }

        // Reached only when both pointers are set and the destination holds at least count bytes.
        CopyMemory(destination, source, count);
        return 0;
    }

    internal static void ReleaseOiRecord(NativeCallbackHandle* handle)
    {
        ReleaseRecord24A((NativeRecord24A*)handle);
    }

    /// <summary>
    /// list and key are cast to the record and untyped pointer types that ResolveListNode takes.
    /// </summary>
    internal static NativeListNode* ResolveOpOo(op* list, oo* key)
    {
        return ResolveListNode((NativeRecord56B*)list, (void*)key);
    }

    /// <summary>
    /// Each module kind with a name constant maps to the code GetModuleCodeFromName gives for that
    /// name. Kinds without a case, such as General and Electrical, return 0 without a lookup.
    /// </summary>
    internal static int GetModuleCode(NativeRecord8F.ModuleKind kind)
    {
        char* moduleName;
        switch (kind)
        {
            case NativeRecord8F.ModuleKind.Heating:
                moduleName = HeatingModuleName;
                break;
            case NativeRecord8F.ModuleKind.PotableWater:
                moduleName = PotableWaterModuleName;
                break;
            case NativeRecord8F.ModuleKind.WasteWater:
                moduleName = WasteWaterModuleName;
                break;
            case NativeRecord8F.ModuleKind.Ventilation:
                moduleName = VentilationModuleName;
                break;
            case NativeRecord8F.ModuleKind.Gas:
                moduleName = GasModuleName;
                break;
            case NativeRecord8F.ModuleKind.Cooling:
                moduleName = CoolingModuleName;
                break;
            case NativeRecord8F.ModuleKind.Sprinkler:
                moduleName = SprinklerModuleName;
                break;
            default:
                return 0;
        }

        return GetModuleCodeFromName(moduleName);
    }

    internal static pr* ToPrPointer(NativeResult* result)
    {
        return (pr*)result;
    }

    /// <summary>
    /// tag and allocator are ignored; only the status part of result is reset, and the same pointer
    /// is handed back.
    /// </summary>
    internal static NativeResult* ReturnPsPointer(NativeResult* result, kf tag, pr* allocator)
    {
        ResetStatus((NativeStatus*)result);
        return result;
    }

    /// <summary>
    /// The first eight bytes at pointer are read as an address, which is freed only when nonzero,
    /// so an empty slot is left alone.
    /// </summary>
    internal static void FreeIfAllocated(pt* pointer)
    {
        ulong address = *(ulong*)pointer;
        if (address != 0ul)
        {
            FreeMemory(address);
        }
    }

    /// <summary>
    /// This is the largest count for which count times 24 fits in ulong: 768614336404564650 times
    /// 24 is 18446744073709551600, just under 2^64 - 1. The allocator argument is not read.
    /// </summary>
    internal static ulong GetMaxElementCount(pr* allocator)
    {
        return 768614336404564650ul;
    }

    internal static pr* ToPrPointerAlt(NativeResult* result)
    {
        return (pr*)result;
    }

    /// <summary>
    /// The count is read through the pointer and passed on, so the limit and size rules are those
    /// of AllocateElements.
    /// </summary>
    internal static NativeCallbackHandle* AllocateFromPointer(pr* allocator, ulong* count)
    {
        return AllocateElements(allocator, *count);
    }

    /// <summary>
    /// Allocates count slots of 24 bytes each and rejects counts above the GetMaxElementCount
    /// limit, so count * 24 cannot overflow.
    /// </summary>
    internal static NativeCallbackHandle* AllocateElements(pr* allocator, ulong count)
    {
        if (count > 768614336404564650ul)
        {
            ThrowLengthError();
        }

        ulong size = count * 24ul;
        void* memory;
        // Count 200 gives 4800 bytes and goes to AllocateAligned, and count 10 gives 240 bytes and
        // goes to Allocate. Count 0 returns null with nothing allocated.
        if (size >= 4096ul)
        {
            memory = AllocateAligned(size);
        }
        else if (size != 0ul)
        {
            memory = Allocate(size);
        }
        else
        {
            memory = null;
        }

        return (NativeCallbackHandle*)memory;
    }

    internal static long GetMaxLongValue()
    {
        return long.MaxValue;
    }

    /// <summary>
    /// Returns a pointer to the smaller value: first is kept when second is greater or equal, so
    /// ties return first. With *first 5 and *second 3, the result is second.
    /// </summary>
    internal static ulong* PickLargerValuePointer(ulong* first, ulong* second)
    {
        return *second >= *first ? first : second;
    }

    internal static void ReleasePwRecord(pw* record)
    {
    }

    internal static pw* ReturnPwRecord(pw* record, px* options, n4* source)
    {
        return record;
    }

    internal static void ReleaseN4Record(n4* record)
    {
    }

    internal static void CopyWithPolicy(void* destination, void* source, p2 policy)
    {
    }

    internal static int ReturnZero()
    {
        return 0;
    }

    internal static void RegisterCallback()
    {
        // The address of OnRegisteredCallback is passed as an unmanaged function pointer.
        ResolveFunctionPointer((delegate*<void>)&OnRegisteredCallback);
    }

    internal static void InitializeConstants()
    {
        // Atan(1) is π/4, so multiplying by 4 stores π at double precision.
        PiConstant = Math.Atan(1d) * 4d;
    }

    internal static void ProcessO2Record(NativeBlock* block)
    {
        ReleaseNativeObject((NativeObject*)block);
    }

    /// <summary>
    /// Succeeds only when there is a UI application, an active document and exactly one selected
    /// element. Zero or several selections return false without touching target.
    /// </summary>
    internal static bool TrySelectSingleElementToString(NativeRecord8F* session, NativeHandleWrapper* target)
    {
        if (RevitCadWrapper.App.m_uiApp != null && RevitCadWrapper.App.m_uiApp.ActiveUIDocument != null)
        {
            ICollection<ElementId> selectedIds = RevitCadWrapper.App.m_uiApp.ActiveUIDocument.Selection.GetElementIds();
            if (selectedIds.Count != 1)
            {
                return false;
            }

            // With exactly one id in the set, the first MoveNext lands on it, so Current is that
            // id.
            IEnumerator<ElementId> enumerator = selectedIds.GetEnumerator();
            enumerator.MoveNext();
            ElementId selectedId = enumerator.Current;
            // AssignString copies the text, so the HGlobal string is freed after it.
            IntPtr text = Marshal.StringToHGlobalUni(selectedId.ToString());
            AssignString(target, (char*)text.ToPointer());
            Marshal.FreeHGlobal(text);
            // The id text is written even for the invalid id, but in that case the result reports
            // false.
            return selectedId != ElementId.InvalidElementId;
        }

        return false;
    }

    /// <summary>
    /// The categories array is empty, so the prompt has no category restriction. If nothing is
    /// picked, false is returned and target is left unchanged.
    /// </summary>
    internal static bool PickElementIntoString(NativeRecord8F* session, NativeHandleWrapper* prompt, NativeHandleWrapper* target)
    {
        BuiltInCategory[] categories = new BuiltInCategory[0];
        string promptText = new string(GetChars((NativeRecord8B*)prompt));
        Element picked = pelriVio.Revit.Common.GUI.InteractionService.PickElement(RevitCadWrapper.App.m_uiApp.ActiveUIDocument, promptText, categories);
        if (picked == null)
        {
            return false;
        }

        ElementId pickedId = picked.Id;
        // A host id is looked up for the pick in the active view. When it exists and differs from
        // the picked id, the host's id is written; a host id equal to the picked id, or no host
        // id, keeps the picked element.
        ElementId hostId = pelriVio.Revit.CadWrapper.Utilities.GetHostIdFromInsulation(RevitCadWrapper.App.m_uiApp.ActiveUIDocument.Document.ActiveView, pickedId);
        ElementId resultId;
        if (hostId != null && picked.Id.Equals(hostId))
        {
            resultId = picked.Id;
        }
        else if (hostId != null)
        {
            resultId = hostId;
        }
        else
        {
            resultId = picked.Id;
        }

        // Like the single-selection case, the HGlobal string is freed once AssignString has
        // copied it.
        IntPtr text = Marshal.StringToHGlobalUni(resultId.ToString());
        AssignString(target, (char*)text.ToPointer());
        Marshal.FreeHGlobal(text);
        return true;
    }

    /// <summary>
    /// General, Electrical and Sprinkler all map to the General scope, as does any kind not listed.
    /// Each other listed kind has a scope of its own.
    /// </summary>
    internal static StorageScope GetStorageScope(NativeRecord8F.ModuleKind kind)
    {
        switch (kind)
        {
            case NativeRecord8F.ModuleKind.General:
                return NetStorageScopes.General;
            case NativeRecord8F.ModuleKind.Heating:
                return NetStorageScopes.Heating;
            case NativeRecord8F.ModuleKind.PotableWater:
                return NetStorageScopes.PotableWater;
            case NativeRecord8F.ModuleKind.WasteWater:
                return NetStorageScopes.WasteWater;
            case NativeRecord8F.ModuleKind.Ventilation:
                return NetStorageScopes.Ventilation;
            case NativeRecord8F.ModuleKind.Gas:
                return NetStorageScopes.Gas;
            case NativeRecord8F.ModuleKind.Electrical:
                return NetStorageScopes.General;
            case NativeRecord8F.ModuleKind.Cooling:
                return NetStorageScopes.Cooling;
            case NativeRecord8F.ModuleKind.Sprinkler:
                return NetStorageScopes.General;
        }

        return NetStorageScopes.General;
    }

    /// <summary>
    /// Returns false without reading any argument, and value is not written.
    /// </summary>
    internal static bool TryNoOpExtended(NativeRecord8F* session, NativeHandleWrapper* first, NativeHandleWrapper* second, NativeRecord24B* record, int* value)
    {
        return false;
    }

    /// <summary>
    /// A null document gives null. Otherwise the result is a list of every non-null element whose
    /// category is in the set built below, and that list can be empty.
    /// </summary>
    internal static ICollection<Element> CollectInsulationElements(Document document)
    {
        if (document == null)
        {
            return null;
        }

        List<Element> elements = new List<Element>();
        List<BuiltInCategory> categories = new List<BuiltInCategory>();
        categories.Add((BuiltInCategory)(-2005009));
        categories.Add((BuiltInCategory)(-2008047));
        categories.Add((BuiltInCategory)(-2008155));
        categories.Add((BuiltInCategory)(-2008060));
        categories.Add((BuiltInCategory)(-2008056));
        categories.Add((BuiltInCategory)(-2008048));
        categories.Add((BuiltInCategory)(-2008047));
        categories.Add((BuiltInCategory)(-2008003));
        categories.Add((BuiltInCategory)(-2008154));
        categories.Add((BuiltInCategory)(-2008153));
        categories.Add((BuiltInCategory)(-2008061));
        categories.Add((BuiltInCategory)(-2008004));
        categories.Add((BuiltInCategory)(-2008003));
        categories.Add((BuiltInCategory)(-2005010));
        // One extra category is added only when FabricationCategoryOption reads nonzero, so that
        // option widens the search.
        if (ReadOptionValue(FabricationCategoryOption) != 0)
        {
            categories.Add((BuiltInCategory)(-2008193));
        }

        // The collector is built on the whole document, so matching elements are gathered
        // regardless of any view.
        FilteredElementCollector collector = new FilteredElementCollector(document);
        ElementMulticategoryFilter filter = new ElementMulticategoryFilter(categories);
        foreach (Element element in collector.WherePasses(filter))
        {
            if (element != null)
            {
                elements.Add(element);
            }
        }

        return elements;
    }

    /// <summary>
    /// session is not used; the document comes from App.GetDocument.
    /// </summary>
    internal static int HideShowInsulation(NativeRecord8F* session, bool show)
    {
        return pelriVio.Revit.CadWrapper.Utilities.HideShowInsulation(RevitCadWrapper.App.GetDocument(), show);
    }

    /// <summary>
    /// AngleTo gives radians from 0 to π, so the result lies between 0 and 180 degrees;
    /// perpendicular vectors give 90.
    /// </summary>
    internal static double ComputeAngleDegrees(XYZ first, XYZ second)
    {
        return first.AngleTo(second) * 180d / 3.141592653589793;
    }

    /// <summary>
    /// Falls back to 90 when there is no connector manager, or the element is none of the three
    /// fitting kinds. It also returns 90 when the connector count differs from the expected one, or
    /// no connector pair is more than 179 degrees apart.
    /// </summary>
    internal static double ComputeConnectorAngle(Element element)
    {
        ConnectorManager connectorManager = GetConnectorManager(element);
        if (connectorManager == null)
        {
            return 90.0;
        }

        // With two connectors, axes 180 degrees apart yield 180 - 180 = 0, and axes 90 degrees
        // apart yield 180 - 90 = 90.
        if (IsPartType5Fitting(element))
        {
            XYZ basisZ0 = new XYZ();
            XYZ basisZ1 = new XYZ();
            int count = 0;
            foreach (Connector connector in connectorManager.Connectors)
            {
                if (count == 0)
                {
                    basisZ0 = connector.CoordinateSystem.BasisZ;
                }
                else
                {
                    basisZ1 = connector.CoordinateSystem.BasisZ;
                }

                // count keeps rising past two, so a part with more connectors fails the count
                // check and reaches the final 90.
                count++;
            }

            if (count == 2)
            {
                return 180.0 - ComputeAngleDegrees(basisZ0, basisZ1);
            }
        }
        else if (IsPartType6Fitting(element))
        {
            // With three connectors, a pair of axes more than 179 degrees apart is sought first.
            // The result is the smaller of the third axis's angles to that pair. For example, a
            // pair at 180 with the third axis at 90 to both returns 90.
            XYZ basisZ1 = new XYZ();
            XYZ basisZ2 = new XYZ();
            XYZ basisZ3 = new XYZ();
            int count = 0;
            foreach (Connector connector in connectorManager.Connectors)
            {
                if (count == 0)
                {
                    basisZ1 = connector.CoordinateSystem.BasisZ;
                }
                else if (count == 1)
                {
                    basisZ2 = connector.CoordinateSystem.BasisZ;
                }
                else if (count == 2)
                {
                    basisZ3 = connector.CoordinateSystem.BasisZ;
                }

                count++;
            }

            if (count == 3)
            {
                // Pairs are tried in the order 1-2, 1-3, 2-3. The first pair above 179 degrees
                // decides the result, and if none qualifies the method ends at the final return of
                // 90.
                if (ComputeAngleDegrees(basisZ1, basisZ2) > 179.0)
                {
                    return (ComputeAngleDegrees(basisZ1, basisZ3) < ComputeAngleDegrees(basisZ2, basisZ3)) ? ComputeAngleDegrees(basisZ1, basisZ3) : ComputeAngleDegrees(basisZ2, basisZ3);
                }

                if (ComputeAngleDegrees(basisZ1, basisZ3) > 179.0)
                {
                    return (ComputeAngleDegrees(basisZ1, basisZ2) < ComputeAngleDegrees(basisZ3, basisZ2)) ? ComputeAngleDegrees(basisZ1, basisZ2) : ComputeAngleDegrees(basisZ3, basisZ2);
                }

                if (ComputeAngleDegrees(basisZ2, basisZ3) > 179.0)
                {
                    return (ComputeAngleDegrees(basisZ2, basisZ1) < ComputeAngleDegrees(basisZ3, basisZ1)) ? ComputeAngleDegrees(basisZ2, basisZ1) : ComputeAngleDegrees(basisZ3, basisZ1);
                }
            }
        }
        else if (IsPartType8Fitting(element))
        {
            // With four connectors, only pairs 1-2, 1-3, 1-4, 2-3 and 2-4 are tested. Each pair is
            // compared against a single other connector: 3, 2, 2, 1 and 1 respectively. So if 1
            // and 2 are nearly opposite, the result is the smaller of angles 1-3 and 2-3, and
            // connector 4 is not considered.
            XYZ basisZ1 = new XYZ();
            XYZ basisZ2 = new XYZ();
            XYZ basisZ3 = new XYZ();
            XYZ basisZ4 = new XYZ();
            int count = 0;
            foreach (Connector connector in connectorManager.Connectors)
            {
                if (count == 0)
                {
                    basisZ1 = connector.CoordinateSystem.BasisZ;
                }
                else if (count == 1)
                {
                    basisZ2 = connector.CoordinateSystem.BasisZ;
                }
                else if (count == 2)
                {
                    basisZ3 = connector.CoordinateSystem.BasisZ;
                }
                else if (count == 3)
                {
                    basisZ4 = connector.CoordinateSystem.BasisZ;
                }

                count++;
            }

            if (count == 4)
            {
                if (ComputeAngleDegrees(basisZ1, basisZ2) > 179.0)
                {
                    return (ComputeAngleDegrees(basisZ1, basisZ3) < ComputeAngleDegrees(basisZ2, basisZ3)) ? ComputeAngleDegrees(basisZ1, basisZ3) : ComputeAngleDegrees(basisZ2, basisZ3);
                }

                if (ComputeAngleDegrees(basisZ1, basisZ3) > 179.0)
                {
                    return (ComputeAngleDegrees(basisZ1, basisZ2) < ComputeAngleDegrees(basisZ3, basisZ2)) ? ComputeAngleDegrees(basisZ1, basisZ2) : ComputeAngleDegrees(basisZ3, basisZ2);
                }

                if (ComputeAngleDegrees(basisZ1, basisZ4) > 179.0)
                {
                    return (ComputeAngleDegrees(basisZ1, basisZ2) < ComputeAngleDegrees(basisZ4, basisZ2)) ? ComputeAngleDegrees(basisZ1, basisZ2) : ComputeAngleDegrees(basisZ4, basisZ2);
                }

                if (ComputeAngleDegrees(basisZ2, basisZ3) > 179.0)
                {
                    return (ComputeAngleDegrees(basisZ2, basisZ1) < ComputeAngleDegrees(basisZ3, basisZ1)) ? ComputeAngleDegrees(basisZ2, basisZ1) : ComputeAngleDegrees(basisZ3, basisZ1);
                }

                if (ComputeAngleDegrees(basisZ2, basisZ4) > 179.0)
                {
                    return (ComputeAngleDegrees(basisZ2, basisZ1) < ComputeAngleDegrees(basisZ4, basisZ1)) ? ComputeAngleDegrees(basisZ2, basisZ1) : ComputeAngleDegrees(basisZ4, basisZ1);
                }
            }
        }

        return 90.0;
    }

    /// <summary>
    /// An empty code gives false. Any other code only prints a debug message and returns false, so
    /// position and angle are never written.
    /// </summary>
    internal static bool TryGetInsertAngle(NativeRecord8F* session, NativeHandleWrapper* code, ov* position, double* angle)
    {
        if (IsEmpty((NativeRecord8B*)code))
        {
            return false;
        }

        object[] arguments = new object[0];
        Debug.Print(string.Format("getInsertPosition() with angle-param not implemented yet!", arguments));
        return false;
    }

    /// <summary>
    /// The code is parsed as a decimal integer element id. Non-numeric or out-of-range text makes
    /// Convert.ToInt32 throw, which is caught, printed and answered with false.
    /// </summary>
    internal static bool TryGetInsertPosition(NativeRecord8F* session, NativeHandleWrapper* code, ov* position)
    {
        if (IsEmpty((NativeRecord8B*)code))
        {
            return false;
        }

        try
        {
            ElementId elementId = new ElementId(Convert.ToInt32(new string(GetChars((NativeRecord8B*)code))));
            if (elementId == null)
            {
                return false;
            }

            Element element = RevitCadWrapper.App.GetDocument().GetElement(elementId);
            if (element == null)
            {
                return false;
            }

            // Only point-located elements give a position; curve-located elements or elements
            // without a location return false and leave position unchanged.
            LocationPoint locationPoint = element.Location as LocationPoint;
            if (locationPoint == null)
            {
                return false;
            }

            // Coordinates are copied as LocationPoint reports them, in Revit's internal units,
            // with no conversion.
            SetX(position, locationPoint.Point.X);
            SetY(position, locationPoint.Point.Y);
            SetZ(position, locationPoint.Point.Z);
            return true;
        }
        catch (Exception ex)
        {
            Debug.Print(ex.Message);
        }

        return false;
    }

    internal static bool AlwaysTrue(NativeRecord8F* session, NativeHandleWrapper* code)
    {
        return true;
    }

    /// <summary>
    /// The code is turned into an id with ToElementId. True only when the element's runtime type is
    /// exactly FabricationPart; an empty code, a missing document or an unknown id gives false.
    /// </summary>
    internal static bool IsFabricationPartElement(NativeRecord8F* session, NativeHandleWrapper* code)
    {
        if (IsEmpty((NativeRecord8B*)code))
        {
            return false;
        }

        Document document = RevitCadWrapper.App.GetDocument();
        if (document == null)
        {
            return false;
        }

        Element element = document.GetElement(pelriVio.Revit.CadWrapper.Utilities.ToElementId(new string(GetChars((NativeRecord8B*)code))));
        if (element == null)
        {
            return false;
        }

        Type fabricationPartType = typeof(FabricationPart);
        return element.GetType() == fabricationPartType;
    }

    /// <summary>
    /// IsEmpty is called but its answer is discarded, so 0 is returned for every code.
    /// </summary>
    internal static int TouchCodeAndReturnZero(NativeRecord8F* session, NativeHandleWrapper* code)
    {
        IsEmpty((NativeRecord8B*)code);
        return 0;
    }

    /// <summary>
    /// For any non-empty code, value is set to 1000 and true is returned. An empty code returns
    /// false and leaves value untouched.
    /// </summary>
    internal static bool TryGetDefaultValue(NativeRecord8F* session, NativeHandleWrapper* code, int* value)
    {
        if (IsEmpty((NativeRecord8B*)code))
        {
            return false;
        }

        *value = 1000;
        return true;
    }

    /// <summary>
    /// Reports true whenever RemoveHighlights returns; all is passed straight through.
    /// </summary>
    internal static bool RemoveHighlights(NativeRecord8F* session, bool all)
    {
        pelriVio.Revit.CadWrapper.Framework.RemoveHighlights(RevitCadWrapper.App.m_uiApp.ActiveUIDocument, all);
        return true;
    }

    internal static bool TryNoOpWithDouble(NativeRecord8F* session, NativeHandleWrapper* code, NativeHandleWrapper* other, double* value)
    {
        // The IsEmpty result is not used, so false comes back for every input.
        IsEmpty((NativeRecord8B*)code);
        return false;
    }

    internal static bool TryNoOpWithPe(NativeRecord8F* session, NativeHandleWrapper* code, pe* record)
    {
        return false;
    }

    internal static bool TryNoOpWithScope(NativeRecord8F* session, NativeRecord8F.ModuleKind kind, NativeHandleWrapper* code, pe* record, bool flag)
    {
        return false;
    }

    /// <summary>
    /// Refuses when there is no active document, no active graphical view, or the view cannot enter
    /// temporary view properties mode.
    /// </summary>
    internal static bool SetTemporaryViewMode(NativeRecord8F* session, bool enable)
    {
        UIDocument uiDocument = RevitCadWrapper.App.m_uiApp.ActiveUIDocument;
        if (uiDocument == null)
        {
            return false;
        }

        View view = uiDocument.ActiveGraphicalView;
        if (view == null)
        {
            return false;
        }

        if (!view.CanEnableTemporaryViewPropertiesMode())
        {
            return false;
        }

        ElementId templateId;
        // Enabling while the mode is already on returns false with no change; otherwise the view's
        // own id is passed as the template. Disabling passes InvalidElementId and always proceeds.
        if (enable)
        {
            if (view.IsInTemporaryViewMode(TemporaryViewMode.TemporaryViewProperties))
            {
                return false;
            }

            templateId = view.Id;
        }
        else
        {
            templateId = ElementId.InvalidElementId;
        }

        view.EnableTemporaryViewPropertiesMode(templateId);
        return true;
    }

    /// <summary>
    /// Reinterprets the record as a handle wrapper and destroys it, as ProcessN0Record does.
    /// </summary>
    internal static void ReleaseQ1Record(q1* record)
    {
        DestroyHandleWrapper((NativeHandleWrapper*)record);
    }

    /// <summary>
    /// First the visual helper elements are deleted from the document with deleteAll, then every
    /// highlight is removed through RemoveHighlights with all set to true.
    /// </summary>
    internal static void ClearAllHighlights(NativeRecord8F* session)
    {
        UIDocument uiDocument = RevitCadWrapper.App.m_uiApp.ActiveUIDocument;
        pelriVio.Revit.Common.GUI.VisualHelpers.deleteAll(uiDocument.Document);
        pelriVio.Revit.CadWrapper.Framework.RemoveHighlights(uiDocument, true);
    }

    /// <summary>
    /// The native point and label become an XYZ and a string. A new UIDocument is built from
    /// App.GetDocument's document rather than taken from the active UI document.
    /// </summary>
    internal static void AddLocationHighlight(NativeRecord8F* session, ov* position, NativeHandleWrapper* label)
    {
        Document document = RevitCadWrapper.App.GetDocument();
        XYZ point = new XYZ(GetX(position), GetY(position), GetZ(position));
        string text = new string(GetChars((NativeRecord8B*)label));
        pelriVio.Revit.CadWrapper.Framework.AddLocationHighlight(new UIDocument(document), point, text);
    }

    internal static void NoOpPlacement(NativeRecord8F* session, ov* position, int* value, double angle, int flags)
    {
    }

    /// <summary>
    /// The message is copied out of the native record into a .NET string before
    /// App.ShowNotification gets it.
    /// </summary>
    internal static void ShowNotification(NativeRecord8F* session, NativeHandleWrapper* message)
    {
        RevitCadWrapper.App.ShowNotification(new string(GetChars((NativeRecord8B*)message)));
    }

    internal static bool ReturnFalse(NativeRecord8F* session)
    {
        return false;
    }

    internal static void NoOpPair(NativeRecord8F* session, ov* first, ov* second, int firstValue, int secondValue)
    {
    }

    internal static void NoOpReset(NativeRecord8F* session)
    {
    }

    internal static void NoOpKo(NativeRecord8F* session, NativeRecord40B* record, NativeHandleWrapper* code)
    {
    }

    /// <summary>
    /// Only first is destroyed; second is not touched.
    /// </summary>
    internal static void ProcessKnPair(NativeRecord8F* session, NativeHandleWrapper* first, NativeHandleWrapper* second)
    {
        DestroyHandleWrapper(first);
    }

    /// <summary>
    /// flag is reinterpreted as uint, so -1 arrives as 4294967295. The third argument is always
    /// true.
    /// </summary>
    internal static void SetRegistrationFlag(NativeRecord8F* session, int flag)
    {
        SetRegistrationValue(GetRegistrationTarget(), (uint)flag, true);
    }

    internal static int GetCharCode(NativeRecord8F* session, char* text)
    {
        return ComputeCharCode(text);
    }

    internal static void ApplyMs(NativeRecord8F* session, NativeRecord232A* record)
    {
        ApplyRecord232A(record);
    }

    internal static void ProcessQ3Record(q3* record)
    {
        ReleaseRecord56B((NativeRecord56B*)record);
    }

    internal static void ProcessQ5Record(q5* record)
    {
        ReleaseRecord56B((NativeRecord56B*)record);
    }

    /// <summary>
    /// Registers dialog with App for pickfirst changes; RemovePickfirstDialog below hands the same
    /// kind of pointer to App's matching removal.
    /// </summary>
    internal static void AddPickfirstDialog(NativeRecord8F* session, NativeRecord304A* dialog)
    {
        RevitCadWrapper.App.AddDialogToReactOnPickfirstModified(dialog);
    }

    internal static void RemovePickfirstDialog(NativeRecord8F* session, NativeRecord304A* dialog)
    {
        RevitCadWrapper.App.RemoveDialogToReactOnPickfirstModified(dialog);
    }

    /// <summary>
    /// The code record is destroyed, 0 is returned, and record is not read.
    /// </summary>
    internal static int ProcessOgRecord(NativeRecord8F* session, NativeHandleWrapper* code, og* record)
    {
        DestroyHandleWrapper(code);
        return 0;
    }

    /// <summary>
    /// Returns Standard whatever the session holds, as GetModeCodeE does for its own enum.
    /// </summary>
    internal static NativeRecord8F.ModeCode GetModeCodeTwo(NativeRecord8F* session)
    {
        return NativeRecord8F.ModeCode.Standard;
    }

    /// <summary>
    /// App.m_strRegAppName gets a managed copy of the native name, so later changes to the native
    /// buffer do not reach it. The method always returns true.
    /// </summary>
    internal static bool SetRegAppName(NativeRecord8F* session, char* name)
    {
        RevitCadWrapper.App.m_strRegAppName = new string(name);
        return true;
    }

    internal static bool AlwaysTrueSimple(NativeRecord8F* session)
    {
        return true;
    }

    internal static NativeRecord8F.ModeCodeE GetModeCodeE(NativeRecord8F* session)
    {
        return NativeRecord8F.ModeCodeE.Standard;
    }

    internal static bool TryNoOpWithPj(NativeRecord8F* session, double* value, pj* record, NativeRecord40B* other)
    {
        return false;
    }

    internal static int ReturnZeroWithInt(NativeRecord8F* session, int value)
    {
        return 0;
    }

    internal static bool AlwaysTrueWithKn(NativeRecord8F* session, NativeHandleWrapper* code)
    {
        return true;
    }

    internal static bool TryNoOpWithOv(NativeRecord8F* session, ov* position, NativeHandleWrapper* code, int* value, bool flag)
    {
        return false;
    }

    /// <summary>
    /// Returns 0 regardless of flag, unlike GetFeetPerUnit below, which returns a fixed nonzero
    /// factor.
    /// </summary>
    internal static double GetFeetFactorOrZero(NativeRecord8F* session, bool flag)
    {
        return 0d;
    }

    internal static void ProcessQ8Record(q8* record)
    {
        ProcessRkRecord((rk*)record);
    }

    internal static bool TryNoOpWithPa(NativeRecord8F* session, NativeHandleWrapper* code, pa* record, bool flag, double first, double second)
    {
        // IsEmpty is evaluated but ignored, so every call returns false.
        IsEmpty((NativeRecord8B*)code);
        return false;
    }

    /// <summary>
    /// Returns the same constant whatever the flag.
    /// </summary>
    internal static double GetFeetPerUnit(NativeRecord8F* session, bool flag)
    {
        return 0.003280839895013123;
    }

    internal static int ReturnOne(NativeRecord8F* session)
    {
        return 1;
    }

    internal static bool TryNoOpWithOgChars(NativeRecord8F* session, og* record, char* text)
    {
        return false;
    }

    internal static void NoOpWithPaPair(NativeRecord8F* session, bool flag, pa* first, pa* second)
    {
    }

    internal static void NoOpWithDoubleOg(NativeRecord8F* session, double* value, og* record)
    {
    }

    internal static void NoOpPlacementWithOv(NativeRecord8F* session, NativeHandleWrapper* code, ov* position)
    {
    }

    /// <summary>
    /// Like the other TryNoOp members, returns false without reading its arguments.
    /// </summary>
    internal static bool TryNoOpWithOgScope(NativeRecord8F* session, NativeRecord8F.ModuleKind kind, og* record, bool flag)
    {
        return false;
    }
}
