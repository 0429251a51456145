/*
 * Static helpers that connect native records, passed as raw pointers, with the Revit API. The
 * Revit methods read the current model through App.GetDocument() or the active view through
 * App.m_uiApp. They turn native handle text into strings or element ids with ToChars, and they
 * return plain bools, doubles, indexes, element lists or unmanaged text. The connector methods use
 * only connector geometry (BasisZ, Origin, Radius, Width) to measure half sizes, plane distances
 * and alignment. A large group of pointer helpers reinterprets one record type as another, swaps
 * or copies pointers, and checks a count against an overflow limit before choosing AllocateAligned
 * or AllocateSmall; fixed category lists name the MEP categories the module works with.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using pelriVio.Revit.CadWrapper;
using RevitCadWrapper;

/// <summary>
/// Verschiedene Funktionen für Module dieser Library
/// </summary>
internal unsafe partial class Module1
{
    /// <summary>
    /// checks if a family with the given name is loaded in the current document.
    /// </summary>
    internal static unsafe bool FamilyExists(NativeRecord8F* context, NativeHandleWrapper* en)
    {
        // Gathers every Family element of the document from App.GetDocument() and returns true at
        // the first one whose Name exactly equals the text held by en; an empty collector or no
        // match gives false.
        FilteredElementCollector collector1 = new FilteredElementCollector(App.GetDocument());
        ElementClassFilter filter1 = new ElementClassFilter(typeof(Family));
        collector1.WherePasses(filter1);
        foreach (Element element in collector1)
        {
            // The comparison is ordinal and case-sensitive, so "Valve" and "valve" count as
            // different families.
            if (element.Name == new string(ToChars((NativeRecord8B*)en)))
            {
                return true;
            }
        }
        return false;
    }

    internal static unsafe void Reset(NativeRecord8F* context, ItemHandle* itemOut, ItemHandle* itemIn)
    {

    }

    internal static bool AlwaysDisabled() { return false; }

    /// <summary>
    /// Work around to get the parameter into the correct visible group
    /// </summary>
    internal static bool AddSharedParameter(
      Document doc, 
      Autodesk.Revit.DB.FamilyManager familyManager,
      DefinitionFile file,
      System.String name)
    {
        // All four arguments must be non-null; otherwise the method returns false without touching
        // the family or the document.
        if (familyManager != null && file != null && name != null && doc != null)
        {
            Autodesk.Revit.DB.ExternalDefinition myDefinition = null;
            // Groups are searched in file order, and the first definition whose Name matches
            // exactly wins; the inner break only leaves the definitions loop, so the check after
            // it decides whether to search the next group.
            foreach (Autodesk.Revit.DB.DefinitionGroup myDefGroup in file.Groups)
            {
                if(myDefGroup == null)
                    continue;
                foreach (Autodesk.Revit.DB.ExternalDefinition def in myDefGroup.Definitions)
                {
                    if (def.Name == name)
                    {
                        myDefinition = def;
                        break;
                    }
                }
                // Still no match, so the next group is searched; once a match exists, the outer
                // break stops the search and later groups with the same name are ignored.
                if(myDefinition == null)
                    continue;
                break;
            }
        
            if (myDefinition == null)
            {
                System.Diagnostics.Debug.Write("Keine Definition!\r\n");
                return false;
            }
            // Adds the definition to the family under the General group, and the true argument
            // makes it an instance parameter; Revit only allows this inside an open transaction on
            // a family document, so the caller must provide both.
            var myParameter = familyManager.AddParameter(myDefinition, GroupTypeId.General, true);
            if (myParameter == null)
            {
                System.Diagnostics.Debug.Write("Neuer Parameter wurde NICHT erstellt!\r\n");
                return false;
            }
            // Regenerates so that the new parameter is reflected in the model before the caller
            // works with the family again.
            doc.Regenerate();
            return true;
        }
        return false;
    }

    /// <summary>
    /// The label standards shipped in the program's folder, beside this assembly.
    /// </summary>
    internal static unsafe string GetStandardsFolder(bool imperial, ResourceSource* familyName)
    {
        // Builds the path from the assembly's own folder plus three fixed subfolders and appends
        // the separator, so callers can concatenate a file name directly; for an assembly in
        // folder D the result is D\User-standards\LabelsRevit\2017\ on Windows.
        return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(Module1).Assembly.Location), "User-standards", "LabelsRevit", "2017") + System.IO.Path.DirectorySeparatorChar;
        // Must end with a backslash!
    }

    internal static unsafe string GetTemplateChangedKey(bool imperial, ResourceSource* familyName)
    {
        // Returns the same fixed key whatever the unit flag or family name.
        return "LIN_HT_LABELTEMPLATE_changed";
    }

    internal static bool SetFirstTextNote(Document doc, System.String text)
    {
        if (text != null && doc != null)
        {
            var newText = text;
            TextElement tE = null;
            // Takes the first TextElement the collector yields, so with several notes the one
            // changed depends on collector order, not on which note the caller had in mind.
            foreach (var it in new FilteredElementCollector(doc).OfClass(typeof(TextElement)))
            {
                // OfClass already limits the collector to TextElement, so the first item normally
                // ends the loop.
                TextElement tElement = it as TextElement;
                if (tElement == null)
                    continue;
                tE = tElement;
                break;
            }
            // A document without any text element returns false and nothing is changed; writing
            // Text needs an open transaction.
            if (tE == null)
            {
                return false;
            }
            tE.Text = newText;
            return true;
        }
        return false;
    }

    internal static unsafe bool IsThreeDViewActive(NativeRecord8F* context)
    {
        // Requires an open document in the UI; only a view of type ThreeD gives true, so sheets,
        // plans and sections give false.
        return (App.m_uiApp.ActiveUIDocument.ActiveGraphicalView.ViewType == Autodesk.Revit.DB.ViewType.ThreeD);
    }

    internal static unsafe bool IsActiveViewLocked(NativeRecord8F* context)
    {
        // The active graphical view is cast to View3D; for any other kind of view the cast yields
        // null.
        Autodesk.Revit.DB.View3D active3dView = 
        App.m_uiApp.ActiveUIDocument.ActiveGraphicalView as Autodesk.Revit.DB.View3D;

        // A view that is not 3D is reported as locked, so callers treat it the same as a locked 3D
        // view and avoid actions that need an unlocked one.
        if (active3dView == null)
            return true;

        return active3dView.IsLocked;
    }

    internal static unsafe bool CanHandleRef(NativeRecord8F* context, NativeHandleWrapper* en, ResultHandle** result)
    {
        return false;
    }

    internal static unsafe bool CanHandle(NativeRecord8F* context, NativeHandleWrapper* en, ResultHandle* result)
    {
        return false;
    }

    internal static unsafe bool ValidateCallback(NativeRecord8F* context, NativeHandleWrapper* en, NativeCallbacks.Callback callback, void* data)
    {
        return false;
    }

    internal static unsafe bool AcceptsCallback(NativeRecord8F* context, NativeHandleWrapper* en, NativeCallbacks.Callback callback, void* data)
    {
        return false;
    }

    internal static unsafe bool AcceptsDistance(NativeRecord8F* context, NativeHandleWrapper* en, double* distance, NativeHandleWrapper* rollOut)
    {
        return true;
    }

    internal static unsafe bool AcceptsConnectorPair(NativeRecord8F* context, NativeHandleWrapper* en, NativeHandleWrapper* fitting, NativeHandleWrapper* riser)
    {
        return true;
    }

    internal static unsafe bool RejectAfterHandling(NativeRecord8F* context, NativeHandleWrapper* en, NativePoint* position, NativeVector* direction, double* angle)
    {
        // The handle is passed to CloneHandle before returning, and the result is false whatever
        // that call does.
        CloneHandle(en);
        return false;
    }

    internal static unsafe bool RejectOperation(NativeRecord8F* context, NativePoint* position, NativeVector* direction, double* angle, NativeVector* target)
    {
        return false;
    }

    internal static double GetElementAngle(Autodesk.Revit.DB.Element element, Autodesk.Revit.DB.XYZ p1, Autodesk.Revit.DB.XYZ p2)
    {
        if (element != null && p1 != null && p2 != null)
        {
            // The angle comes from ComputeConnectorAngle; p1 and p2 are only checked for null and
            // are not used in the calculation.
            double val = ComputeConnectorAngle(element);
            // Exactly 0.0 or 180 are mapped to -1.0, the same value as for missing input, so
            // callers cannot tell them apart; the comparison is exact, so 179.9999 is returned
            // unchanged.
            if (val == 0.0 || val == 180)
            {
                return -1.0;
            }
            return val;
        }
        return -1.0;
    }

    internal static bool HasDataType(Autodesk.Revit.DB.Definition definition, Autodesk.Revit.DB.ForgeTypeId forgeTypeId)
    {
        // Compares the definition's data type with the given ForgeTypeId; definition must not be
        // null because it is dereferenced without a check.
        if (definition.GetDataType() == forgeTypeId)
            return true;
        return false;
    }

    internal static unsafe double GetConnectorHalfSize(HalfSizeContextA* owner, Connector connector_p)
    {
        // Round connectors give their radius; every other profile gives half the width, and the
        // height is ignored, so a rectangular connector 0.6 wide and 0.2 high gives 0.3.
        if (connector_p.Shape == Autodesk.Revit.DB.ConnectorProfileType.Round)
            return connector_p.Radius;
        return connector_p.Width * 0.5;
    }

    /// <summary>
    /// True when any two of the three connector Z axes have a dot product of 1, within
    /// MathUtils.Tolerance, meaning they point the same way. Opposite axes give -1 and do not count.
    /// </summary>
    internal static unsafe bool AreConnectorsAligned(AlignmentContext* owner, Connector* start_p, Connector* end_p, Connector* middle_conn_p)
    {
        XYZ z_dir_start = start_p->CoordinateSystem.BasisZ;
        XYZ z_dir_end = end_p->CoordinateSystem.BasisZ;
        // The start and end axes are compared first, and the middle connector is read only when
        // they differ; a dot product of 1 minus 1 is 0. For perpendicular axes the dot product is
        // 0, so the value tested is -1 and does not pass.
        if (pelriVio.Core.Common.MathUtils.IsAlmostZero(z_dir_start.DotProduct(z_dir_end) - 1))
            return true;

        XYZ z_middle_dir = middle_conn_p->CoordinateSystem.BasisZ;

        if (pelriVio.Core.Common.MathUtils.IsAlmostZero(z_dir_start.DotProduct(z_middle_dir) - 1))
            return true;

        if (pelriVio.Core.Common.MathUtils.IsAlmostZero(z_dir_end.DotProduct(z_middle_dir) - 1))
            return true;

        return false;
    }

    /// <summary>
    /// Same rule as the HalfSizeContextA overload: the radius for round profiles, otherwise half
    /// the width.
    /// </summary>
    internal static unsafe double GetConnectorHalfSize(HalfSizeContextB* owner, Connector connector_p)
    {
        if (connector_p.Shape == Autodesk.Revit.DB.ConnectorProfileType.Round)
            return connector_p.Radius;
        return connector_p.Width * 0.5;
    }

    internal static unsafe double GetPlaneDistance(PlaneDistanceContext* owner, Connector connector_p, Connector middleConnector_p)
    {
        XYZ dirZ = connector_p.CoordinateSystem.BasisZ;
        XYZ ptLocation = connector_p.Origin;
        XYZ ptTapLocation = middleConnector_p.Origin;
        // Projects the vector from the connector origin to the middle connector origin onto the
        // connector's Z axis, which gives the distance of the middle origin from the connector's
        // plane; Abs makes the side irrelevant. Origin (0,0,0), axis (0,0,1) and middle (3,4,2)
        // give 2.
        return System.Math.Abs(dirZ.DotProduct(ptTapLocation - ptLocation));
    }

    internal static unsafe double GetClearance(ClearanceContext* owner, Connector start_p, Connector end_p)
    {
        double middleRadius;
        // The half size of the end connector is worked out inline with the same rule as
        // GetConnectorHalfSize.
        if (end_p.Shape == Autodesk.Revit.DB.ConnectorProfileType.Round)
        {
            middleRadius = end_p.Radius;
        }
        else
        {
            middleRadius = end_p.Width * 0.5;
        }
        XYZ dirZ = start_p.CoordinateSystem.BasisZ;
        XYZ ptLocation = start_p.Origin;
        XYZ ptTapLocation = 
            end_p.Origin - ptLocation;
        // The distance from the start connector's plane to the end origin minus the end's half
        // size; it turns negative when the end profile reaches across the plane. A distance of 2
        // with radius 0.5 gives 1.5.
        return System.Math.Abs(dirZ.DotProduct(ptTapLocation)) - middleRadius;
    }

    internal static unsafe bool AcceptsPlacement(NativeRecord8F* context, NativeHandleWrapper* en, NativePlacement* wire_node_3p_r)
    {
        return true;
    }

    internal static unsafe void ApplyViewDirection(NativeRecord8F* context, NativeVector* rotation)
    {
        // Reads the active view's ViewDirection, which in Revit points from the model toward the
        // viewer.
        XYZ direction = App.m_uiApp.ActiveUIDocument.ActiveView.ViewDirection;

        double z = direction.Z;
        double y = direction.Y;
        double x = direction.X;

        // The components are handed over as x, y, z in that order, and reverseVector is then
        // applied to the vector written into rotation.
        getDirFromVector(rotation, x, y, z);
        reverseVector(rotation);
    }

    internal static unsafe NativeRecord232A* GetActiveWindow(NativeRecord8F* context)
    {
        // Without a UI application, or with a zero main window handle, the empty model name is
        // returned instead.
        if (App.m_uiApp != null)
        {
            NativeRecord4C* hwnd = (NativeRecord4C*)App.m_uiApp.MainWindowHandle.ToPointer();
            if (hwnd != null)
            {
                // GetModelName ignores the window and copies the active document's Title, or an
                // empty string if there is no document, into unmanaged memory with
                // Marshal.StringToHGlobalUni; the receiver owns that block and must free it with
                // Marshal.FreeHGlobal.
                return GetModelName(hwnd);
            }
        }
        return GetEmptyModelName();
    }

    internal static unsafe NativeRecord4A* GetDefaultResult(NativeRecord8F* context)
    {
        return HelpMenu;
    }

    internal static unsafe void ShowReportsTab(NativeRecord8F* context)
    {
        Framework.NavigateToReportsTab();
    }

    internal static unsafe int GetLevelIndex(NativeRecord8F* context, NativeHandleWrapper* en)
    {
        // A missing document gives -1, the only negative result.
        Autodesk.Revit.DB.Document tDoc = App.GetDocument();
        if (tDoc == null)
            return -1;
        Autodesk.Revit.DB.FilteredElementCollector levelCollector = 
        	new Autodesk.Revit.DB.FilteredElementCollector(tDoc);
        // Collects level instances, not level types, and counts them in the order the collector
        // yields them.
        levelCollector.OfCategory(
        	Autodesk.Revit.DB.BuiltInCategory.OST_Levels)
        	.WhereElementIsNotElementType();
        int index = 0;
        // The handle text is turned into an element id so that it can be compared with each
        // level's Id.
        Autodesk.Revit.DB.ElementId id = 
        	pelriVio.Revit.CadWrapper.Utilities.ToElementId(
        	new string(ToChars((NativeRecord8B*)en))
        	);
        foreach (Autodesk.Revit.DB.Element lvl in levelCollector)
        {
            Autodesk.Revit.DB.Level level = lvl as Autodesk.Revit.DB.Level;
            if(level == null)
                continue;
            Autodesk.Revit.DB.Parameter special = 
            	level.get_Parameter(
            		Autodesk.Revit.DB.BuiltInParameter.DATUM_CURVE_ELEMENT_IS_SPECIAL_PARAM
            	);
            // Levels whose special flag is set and non-zero are neither counted nor matched. With
            // levels A (special), B and C and target C, the result is 1.
            if (special != null && special.AsInteger() != 0)
            {

            }
            else
            {
                // When no counted level matches, the loop runs to the end and the result is the
                // number of counted levels, which is one past the last valid index.
                if(level.Id == id)
                    break;
                index++;
            }
        }
        return index;
    }

    internal static unsafe double GetDuctLengthInSpace(NativeRecord8F* context, NativeHandleWrapper* en_mep, NativeHandleWrapper* en_space)
    {
        Autodesk.Revit.DB.Document doc = App.GetDocument();
        // Each failed step below returns 0.0, so the caller cannot tell a missing element from a
        // duct that does not cross the space.
        if (doc == null)
            return 0.0;
        Autodesk.Revit.DB.ElementId idMEP =
        pelriVio.Revit.CadWrapper.Utilities.ToElementId(new string(ToChars((NativeRecord8B*)en_mep)));
        if (idMEP == null)
            return 0.0;

        Autodesk.Revit.DB.Element mepElement = doc.GetElement(idMEP);
        if (mepElement == null)
            return 0.0;
        Autodesk.Revit.DB.MEPCurve mepCurve = mepElement as Autodesk.Revit.DB.MEPCurve;
        if (mepCurve == null)
        {
            return 0.0;
        }
        Autodesk.Revit.DB.ElementId idSpace =
        
        pelriVio.Revit.CadWrapper.Utilities.ToElementId(new string(ToChars((NativeRecord8B*)en_space)));
        if (idSpace == null)
        {

            return 0.0;
        }

        Autodesk.Revit.DB.Mechanical.Space space =
        doc.GetElement(idSpace) as Autodesk.Revit.DB.Mechanical.Space;
        if (space == null)
        {
            return 0.0;
        }
        // A space with zero volume has no bounded geometry to intersect, so it is rejected before
        // the geometry calculation.
        if (space.Volume == 0.0)
        {
            return 0.0;
        }
        // Builds the closed solid of the space from its boundaries; this call can be costly on
        // large models.
        Autodesk.Revit.DB.Solid spaceSolid =
        new Autodesk.Revit.DB.SpatialElementGeometryCalculator(doc).
        CalculateSpatialElementGeometry(space).GetGeometry();
        if (spaceSolid == null)
        {
            return 0.0;
        }
        // Only curve-based MEP elements have a LocationCurve; any other location ends with 0.0.
        Autodesk.Revit.DB.LocationCurve mepLocCurve = 
        mepCurve.Location as Autodesk.Revit.DB.LocationCurve;
        if (mepLocCurve == null)
        {
            return 0.0;
        }

        Autodesk.Revit.DB.SolidCurveIntersectionOptions opt = 
        new Autodesk.Revit.DB.SolidCurveIntersectionOptions();
        // With default options the intersection yields the segments of the curve that lie inside
        // the solid.
        Autodesk.Revit.DB.SolidCurveIntersection intersection = 
        spaceSolid.IntersectWithCurve(mepLocCurve.Curve, opt);
        double allLength = 0.0;
        // Sums every inside segment, so a duct that leaves and re-enters the space counts both
        // pieces; with a length of 10 of which 4 lies inside, the result is 4, in Revit's internal
        // length units.
        foreach (Autodesk.Revit.DB.Curve crv in intersection)
        {
            allLength += crv.Length;
        }
        return allLength;
    }

    internal static unsafe bool AcceptsCharacter(NativeRecord8F* context, char* path)
    {
        
        return false;
    }

    internal static unsafe ResultHandle* ResolveTarget(
    	NativeRecord8F* context, char* path, ResultHandle* p1, 
    	[MarshalAs(UnmanagedType.U1)] bool p2)
    {
        return null;
    }

    // testet die erste Wertebelegung auf param_value
    internal static unsafe bool MatchesFirstChar([MarshalAs(UnmanagedType.U2)] char param_value, NativeHandleWrapper* en)
    {
        // True only for text of exactly one character equal to param_value; "a" matches 'a', but
        // "ab" and empty text do not.
        if (GetLength((NativeRecord8B*)en) == 1 && GetCharAt((NativeRecord8B*)en, 0) == param_value)
            return true;
        else
            return false;
    }

    internal static unsafe PairRecordA* Assign(PairRecordA* record, ItemRecordA* item, ItemTagA* tag)
    {
        // Reinterprets the record as its base type, fills it through DefinePair and returns the
        // same pointer so calls can be chained.
        DefinePair((PairBaseA*)record, item, tag);
        return record;
    }

    internal static unsafe PairRecordB* Assign(PairRecordB* record, ItemRecordB* item, ItemTagB* tag)
    {
        DefinePair((PairBaseB*)record, item, tag);
        return record;
    }

    internal static unsafe OptionRecord* Assign(OptionRecord* record, NativeHandleWrapper* handle, NativeOptions* options)
    {
        // Fills the option record through DefineOption on its base view and returns the record
        // itself.
        DefineOption((OptionBase*)record, handle, options);
        return record;
    }

    internal static unsafe HandleValue* PassThrough4(HandleValue* value)
    {
        return value;
    }

    internal static unsafe DoubleValue* PassThrough4(DoubleValue* value)
    {
        return value;
    }

    internal static unsafe PointerAllocator* SelectFirst(PointerAllocator* first, PointerAllocator* other)
    {
        return first;
    }

    internal static unsafe ItemAllocatorA* ToRangeView(AllocatorSource* source)
    {
        return ((ItemAllocatorA*)(source));
    }

    internal static unsafe PointerAllocator* ToBufferView(BufferState* state)
    {
        return ((PointerAllocator*)(state));
    }

    internal static unsafe PointerAllocator* CastBuffer(BufferState* state)
    {
        return ((PointerAllocator*)(state));
    }

    internal static unsafe NativeHandleWrapper* GetFirstElement(OptionRecord* record)
    {
        return GetFirstHandle(record);
    }

    internal static unsafe BufferCore* PassThrough(BufferCore* buffer)
    {
        return buffer;
    }

    internal static unsafe PointerAllocator* PassThrough(PointerAllocator* allocator)
    {
        return allocator;
    }

    /// <summary>
    /// Stores the value at source into target and returns the pointer target held before, so the
    /// caller keeps ownership of the old pointer.
    /// </summary>
    internal static unsafe NativeHandleWrapper* ExchangePointer(NativeHandleWrapper** target, void** source)
    {
        NativeHandleWrapper* previous = *target;
        *target = (NativeHandleWrapper*)*source;
        return previous;
    }

    internal static unsafe BufferState* InitializeWith(BufferState* state, NativeTag tag, PointerAllocator* allocator, NativeHandleWrapper** first, NativeHandleWrapper** last, NativeHandleWrapper** end)
    {
        // AssignBuffer receives the three pointer values read through first, last and end, not the
        // locations that hold them.
        AssignBuffer((BufferCore*)state, *first, *last, *end);
        return state;
    }

    internal static unsafe BufferState* ResetBuffer(BufferState* state, NativeTag tag, PointerAllocator* allocator)
    {
        // Clears the buffer through its BufferCore view and returns the same state pointer.
        ClearBuffer((BufferCore*)state);
        return state;
    }

    internal static unsafe BufferState* ResetBuffer(BufferState* state, NativeFlags flags)
    {
        ClearBuffer((BufferCore*)state);
        return state;
    }

    internal static unsafe NativeBlock* PassThrough(NativeBlock* block)
    {
        return block;
    }

    internal static unsafe HandleValue* PassThrough3(HandleValue* value)
    {
        return value;
    }

    internal static unsafe DoubleValue* PassThrough3(DoubleValue* value)
    {
        return value;
    }

    internal static unsafe ItemTagA* PassThrough(ItemTagA* tag)
    {
        return tag;
    }

    internal static unsafe ItemTagA* PassThrough2(ItemTagA* tag)
    {
        return tag;
    }

    internal static unsafe StateRecord* ResetState(StateRecord* state, NativeTag tag, DoubleComparer* comparer, NativeFlags* flags)
    {
        // The state record is reinterpreted as an ItemTagA and cleared through ClearTag before
        // being returned.
        ClearTag((ItemTagA*)state);
        return state;
    }

    internal static unsafe ItemTagB* PassThrough(ItemTagB* tag)
    {
        return tag;
    }

    internal static unsafe void ReleaseHandle(MemoryBlockOwner* owner)
    {
        // The first eight bytes of the owner hold the block address; zero means nothing was
        // allocated, and ReleaseMemory is skipped.
        ulong begin = ((ulong)(*((long*)(owner))));
        if (begin != 0)
        {
            ReleaseMemory(begin);
        }
    }

    internal static unsafe bool IsLessThan(DoubleComparer* comparer, double* left, double* right)
    {
        // A strict less-than, so equal values are not ordered before each other, and any
        // comparison with NaN gives false.
        return (*left) < (*right);
    }

    internal static unsafe ItemRecordA* AllocateItems(ItemAllocatorA* allocator, ulong n)
    {
        // Items are 48 bytes each; this limit keeps n * 48 within ulong range, and larger counts
        // go to ThrowLengthError.
        if (n > 384307168202282325ul)
            ThrowLengthError();

        ulong bytes = n * 48ul;
        // 4096 bytes or more go to AllocateAligned, 1 to 4095 bytes go to AllocateSmall, and zero
        // bytes give null; n = 100 needs 4800 bytes and takes the aligned path, while n = 2 needs
        // 96 and takes the small path.
        void* p = bytes >= 4096ul ? AllocateAligned(bytes) : bytes != 0 ? AllocateSmall(bytes) : null;
        return (ItemRecordA*)p;
    }

    internal static unsafe DoubleComparer* ToStateView(StateRecord* state)
    {
        return (DoubleComparer*)state;
    }

    internal static unsafe ulong GetMaxCount(PointerAllocator* allocator)
    {
        // The same limit that AllocatePointers enforces for 8-byte entries, so a caller can check
        // a count before allocating.
        return 2305843009213693951ul;
    }

    internal static unsafe HandleValue* PassThrough2(HandleValue* value)
    {
        return value;
    }

    internal static unsafe DoubleValue* PassThrough2(DoubleValue* value)
    {
        return value;
    }

    internal static unsafe void MergeInto(OptionRecord* target, OptionRecord* source)
    {

    }

    internal static unsafe NativeHandleWrapper** PassThrough(NativeHandleWrapper** handle)
    {
        return handle;
    }

    internal static unsafe NativeHandleWrapper* PassThrough5(NativeHandleWrapper* handle)
    {
        return handle;
    }

    /// <summary>
    /// Copies only the pointer value, so both locations then refer to the same items and neither
    /// owns them alone.
    /// </summary>
    internal static unsafe void CopyPointer(ItemRecordA** target, ItemRecordA** source)
    {
        *target = *source;
    }

    internal static unsafe ItemTagB* PassThrough2(ItemTagB* tag)
    {
        return tag;
    }

    internal static unsafe NativeHandleWrapper* AllocateFromPointer(PointerAllocator* allocator, ulong* n)
    {
        // Reads the count through n and allocates that many pointer slots with AllocatePointers.
        return AllocatePointers(allocator, *n);
    }

    internal static unsafe double* AsDoublePointer(DoubleValue* value)
    {
        return ((double*)(value));
    }

    internal static unsafe NativeHandleWrapper* CastToPointer(HandleValue* value)
    {
        return ((NativeHandleWrapper*)(value));
    }

    internal static unsafe bool IsOrderedBefore(HandleComparer* comparer, NativeHandleWrapper* left, NativeHandleWrapper* right)
    {
        // True when CompareHandle reports left below the text of right; equal handles give false,
        // which keeps the order strict.
        return (0 > CompareHandle(left, ToChars((NativeRecord8B*)right)));
    }

    internal static unsafe NativeHandleWrapper* AllocatePointers(PointerAllocator* allocator, ulong n)
    {
        // Each slot is 8 bytes, and this limit keeps n * 8 within ulong range.
        if (n > 2305843009213693951ul)
            ThrowLengthError();

        ulong bytes = n * 8ul;
        // Same split as AllocateItems: n = 512 gives 4096 bytes on the aligned path, n = 511 gives
        // 4088 bytes on the small path, and n = 0 gives null.
        void* p = bytes >= 4096ul ? AllocateAligned(bytes) : bytes != 0 ? AllocateSmall(bytes) : null;
        return (NativeHandleWrapper*)p;
    }

    internal static unsafe void Release(Record16C* record)
    {
        // Reinterprets the record as Record16A and hands it to DestroyRecord; the Record16D
        // overload does the same through Record16B.
        DestroyRecord((Record16A*)record);
    }

    internal static unsafe void Release(Record16D* record)
    {
        DestroyRecord((Record16B*)record);
    }

    internal static unsafe HandleComparer* CastToComparer(Record16E* record)
    {
        return (HandleComparer*)record;
    }

    internal static unsafe ItemAllocatorB* CastToSpanView(Record16F* record)
    {
        return (ItemAllocatorB*)record;
    }

    /// <summary>
    /// Matches the count limit AllocateItems checks for 48-byte items; the ItemAllocatorB overload
    /// returns the same value.
    /// </summary>
    internal static unsafe ulong GetMaxItemCount(ItemAllocatorA* allocator)
    {
        return (384307168202282325ul);
    }

    internal static unsafe ulong GetMaxItemCount(ItemAllocatorB* allocator)
    {
        return (384307168202282325ul);
    }

    internal static unsafe ItemAllocatorA* ToRangeView2(AllocatorSource* source)
    {
        return ((ItemAllocatorA*)(source));
    }

    internal static unsafe ItemAllocatorB* ToSpanView(Record16F* record)
    {
        return (ItemAllocatorB*)record;
    }

    internal static unsafe HandleValue* PassThrough(HandleValue* value)
    {
        return value;
    }

    internal static unsafe DoubleValue* PassThrough(DoubleValue* value)
    {
        return value;
    }

    /// <summary>
    /// Same swap as ExchangePointer for item records: the old value of target is returned and
    /// target takes the value at source.
    /// </summary>
    internal static unsafe ItemRecordA* ExchangeItemPointer(ItemRecordA** target, ItemRecordA** source)
    {
        ItemRecordA* previous = *target;
        *target = *source;
        return previous;
    }

    internal static unsafe void ClearItemPointer(ItemRecordA** item)
    {

    }

    internal static unsafe void CopyRange(PointerAllocator* allocator, NativeHandleWrapper* first, NativeHandleWrapper* last)
    {
        // Only the range is passed to CopyHandles; the allocator takes no part in the copy, and
        // the checked variant below does the same.
        CopyHandles(first, last);
    }

    internal static unsafe void CopyRangeChecked(PointerAllocator* allocator, NativeHandleWrapper* first, NativeHandleWrapper* last)
    {
        CopyHandles(first, last);
    }

    internal static unsafe void ClearItemPointer(ItemRecordB** item)
    {

    }

    internal static unsafe void ProcessItem(ItemAllocatorB* allocator, HandleValue* value)
    {
        // The value is reinterpreted as a handle and passed to CloneHandle; the allocator is not
        // used.
        CloneHandle((NativeHandleWrapper*)value);
    }

    internal static unsafe NativeHandleWrapper* PassThrough2(NativeHandleWrapper* handle)
    {
        return handle;
    }

    internal static unsafe ItemRecordB* AllocateItems(ItemAllocatorB* allocator, ulong n)
    {
        if (n > 384307168202282325ul)
            ThrowLengthError();

        // Same size rule and limit as the ItemAllocatorA overload, returning the block typed as
        // ItemRecordB.
        ulong bytes = n * 48ul;
        void* p = bytes >= 4096ul ? AllocateAligned(bytes) : bytes != 0 ? AllocateSmall(bytes) : null;
        return (ItemRecordB*)p;
    }

    internal static unsafe void CopyPointer(ItemRecordB** target, ItemRecordB** source)
    {
        *target = *source;
    }

    internal static unsafe void CopyItemPointer(ItemRecordA** target, ItemRecordA** source)
    {
        *target = *source;
    }

    internal static unsafe NativeHandleWrapper* PassThrough(NativeHandleWrapper* handle)
    {
        return handle;
    }

    internal static unsafe NativeHandleWrapper* PassThrough4(NativeHandleWrapper* handle)
    {
        return handle;
    }

    internal static unsafe void Initialize(InitRecord* record, void* data)
    {

    }

    internal static unsafe void MergeOptions(NativeOptions* options, NativeOptions* other)
    {

    }

    internal static unsafe void ApplyOptions(NativeOptions* options, OptionSource* source)
    {

    }

    internal static unsafe NativeHandleWrapper* PassThrough3(NativeHandleWrapper* handle)
    {
        return handle;
    }

    internal static unsafe int ToErrorNumber(char* fileName)
    {
        // Delegates to GetErrorNumber with the file name and returns its result unchanged.
        return GetErrorNumber(fileName);
    }

    internal static unsafe int CopyMemorySafe(void* memPtr, ulong size, void* tmpl, ulong n)
    {
        // A zero count succeeds at once, even when both pointers are null.
        if (n == 0)
        {
            return 0;
        }

        // The checks run in a fixed order: null destination, then null source, then size; each
        // failure sets errno, reports the invalid parameter and returns the same code.
        if (memPtr == null)
        {
            *GetErrno() = 22;
            ReportInvalidParameter();
            return 22;
        }
        if (tmpl == null)
        {
            *GetErrno() = 22;
            ReportInvalidParameter();
            return 22;
        }
        // A destination smaller than the request copies nothing, so size 16 with n = 32 returns
        // 34; size equal to n is allowed.
        if (size < n)
        {
            *GetErrno() = 34;
            ReportInvalidParameter();
            return 34;
        }
        CopyMemoryBlock(memPtr, tmpl, n);
        return 0;
    }

    internal static unsafe IList<Element> CollectElements(Document doc, bool* is_valve, 
    NativeSymbol* target_symbol_preloaded, NativeSymbol* target_symbol_symbol, NativeHandleWrapper* valve_desc)
    {
        IList<Element> result;
        // The flag pointer is dereferenced without a check, so is_valve must point to valid
        // memory; valves also match by their type's Description text, other symbols only by name.
        if (*is_valve)
        {
            result = CollectValveElements(doc, target_symbol_symbol, valve_desc);
        }
        else
        {
            result = CollectSymbolElements(doc, target_symbol_preloaded, target_symbol_symbol);
        }
        return result;
    }

    /// <summary>
    /// The family instances of the symbol, or of the preloaded symbol.
    /// </summary>
    internal static unsafe IList<Element> CollectSymbolElements(Document document, NativeSymbol* preloaded, NativeSymbol* symbol)
        => new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
            .Where(i => i.Symbol?.Name == new string(symbol->Name) || preloaded != null && i.Symbol?.Name == new string(preloaded->Name)).Cast<Element>().ToList();

    /// <summary>
    /// The family instances of the symbol, or whose type describes the valve.
    /// </summary>
    internal static unsafe IList<Element> CollectValveElements(Document document, NativeSymbol* symbol, NativeHandleWrapper* description)
        => new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
            .Where(i => i.Symbol?.Name == new string(symbol->Name) || i.Symbol?.LookupParameter("Description")?.AsString() == new string(description->Chars)).Cast<Element>().ToList();

    /// <summary>
    /// The title of the active model, as zero-terminated text.
    /// </summary>
    internal static unsafe NativeRecord232A* GetModelName(NativeRecord4C* window)
        => (NativeRecord232A*)Marshal.StringToHGlobalUni(App.GetDocument()?.Title ?? string.Empty);

    internal static unsafe List<BuiltInCategory> GetMechanicalCategories()
    {
        // Seven categories are always present, in this order.
        List<BuiltInCategory> member = new List<BuiltInCategory>();
        member.Add(BuiltInCategory.OST_DuctAccessory);
        member.Add(BuiltInCategory.OST_DuctFitting);
        member.Add(BuiltInCategory.OST_DuctTerminal);
        member.Add(BuiltInCategory.OST_MechanicalEquipment);
        member.Add(BuiltInCategory.OST_PipeAccessory);
        member.Add(BuiltInCategory.OST_PipeFitting);
        member.Add(BuiltInCategory.OST_PlumbingFixtures);
        // Fabrication ductwork is added only when FabricationEntries holds at least one entry.
        if (GetCount(FabricationEntries) != 0)
        {
            member.Add(BuiltInCategory.OST_FabricationDuctwork);
        }
        return member;
    }

    internal static List<BuiltInCategory> GetTagCategories()
    {
        // The three curve categories: conduit, duct and pipe.
        List<BuiltInCategory> list = new List<BuiltInCategory>();
        list.Add(BuiltInCategory.OST_Conduit);
        list.Add(BuiltInCategory.OST_DuctCurves);
        list.Add(BuiltInCategory.OST_PipeCurves);
        return list;
    }

    internal static List<BuiltInCategory> GetViewCategories()
    {
        // Only the flexible duct and flexible pipe categories.
        List<BuiltInCategory> list = new List<BuiltInCategory>();
        list.Add(BuiltInCategory.OST_FlexDuctCurves);
        list.Add(BuiltInCategory.OST_FlexPipeCurves);
        return list;
    }

    internal static List<BuiltInCategory> GetTextCategories()
    {
        // A single category: MEP spaces.
        List<BuiltInCategory> list = new List<BuiltInCategory>();
        list.Add(BuiltInCategory.OST_MEPSpaces);
        return list;
    }

    internal static List<BuiltInCategory> GetAllCategories()
    {
        // Thirteen duct and pipe categories, including both fabrication categories
        // unconditionally, unlike GetMechanicalCategories.
        List<BuiltInCategory> list = new List<BuiltInCategory>();
        list.Add(BuiltInCategory.OST_FlexDuctCurves);
        list.Add(BuiltInCategory.OST_DuctCurves);
        list.Add(BuiltInCategory.OST_DuctFitting);
        list.Add(BuiltInCategory.OST_MechanicalEquipment);
        list.Add(BuiltInCategory.OST_DuctAccessory);
        list.Add(BuiltInCategory.OST_FabricationDuctwork);
        list.Add(BuiltInCategory.OST_FlexPipeCurves);
        list.Add(BuiltInCategory.OST_PipeCurves);
        list.Add(BuiltInCategory.OST_FabricationPipework);
        list.Add(BuiltInCategory.OST_PipeFitting);
        list.Add(BuiltInCategory.OST_PlaceHolderPipes);
        list.Add(BuiltInCategory.OST_PipeAccessory);
        list.Add(BuiltInCategory.OST_PlumbingFixtures);
        return list;
    }
}
