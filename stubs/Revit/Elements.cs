// Stand-in for the Revit API (Autodesk.Revit.DB): ids, elements, documents, parameters, categories.
// Elements hold their values; a Document holds its elements. Members marked "stand-in" replace
// Revit's own ways of creating and setting up a model.
namespace Autodesk.Revit.DB
{
    public class ElementId : IEquatable<ElementId>, IComparable<ElementId>
    {
        public ElementId(long id) => Value = id;
        public ElementId(int id) => Value = id;
        public ElementId(BuiltInCategory category) => Value = (long)category;
        public ElementId(BuiltInParameter parameter) => Value = (long)parameter;

        public static ElementId InvalidElementId { get; } = new(-1L);

        public long Value { get; }

        public bool Equals(ElementId other) => other is not null && other.Value == Value;
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => Value.GetHashCode();
        public int CompareTo(ElementId other) => Value.CompareTo(other.Value);
        public override string ToString() => Value.ToString(System.Globalization.CultureInfo.InvariantCulture);

        public static bool operator ==(ElementId left, ElementId right) => left is null ? right is null : left.Equals(right);
        public static bool operator !=(ElementId left, ElementId right) => !(left == right);
    }

    public class Element : IDisposable
    {
        /// <summary>stand-in: the parameters Revit keeps on the element.</summary>
        public Dictionary<BuiltInParameter, Parameter> Parameters { get; } = new();
        /// <summary>stand-in: the element's shared and family parameters by name.</summary>
        public Dictionary<string, Parameter> NamedParameters { get; } = new();

        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        /// <summary>
        /// A bare random GUID in this stub; Revit's unique id is a GUID-based string that ends with
        /// the element id in hexadecimal.
        /// </summary>
        public string UniqueId { get; } = Guid.NewGuid().ToString();
        public virtual string Name { get; set; } = string.Empty;
        public Document Document { get; internal set; }
        public Location Location { get; set; }
        public Category Category { get; set; }
        public bool IsValidObject { get; internal set; } = true;
        /// <summary>stand-in: the element's type.</summary>
        public ElementId TypeId { get; set; } = ElementId.InvalidElementId;
        /// <summary>stand-in: the element's design option, or null when it is in the main model.</summary>
        public DesignOption DesignOption { get; set; }
        /// <summary>stand-in: the element's geometry.</summary>
        public GeometryElement Geometry { get; set; }

        public static ChangeType GetChangeTypeAny() => new();
        public ElementId GetTypeId() => TypeId;
        public Parameter get_Parameter(BuiltInParameter parameterId) => Parameters.TryGetValue(parameterId, out var parameter) ? parameter : null;
        public Parameter LookupParameter(string name)
        {
            if (!NamedParameters.TryGetValue(name, out var parameter) && Category != null && Document?.ParameterBindings.IsBound(name, Category) == true)
                NamedParameters[name] = parameter = new Parameter(null);
            return parameter;
        }
        /// <summary>
        /// The options are ignored here; Revit builds the geometry according to them, such as the
        /// detail level and the view.
        /// </summary>
        public GeometryElement get_Geometry(Options options) => Geometry;
        public bool IsHidden(View view) => view.HiddenElementIds.Contains(Id);
        public void Dispose()
        {
        }
    }

    public class ElementType : Element
    {
    }

    public class Document : IDisposable
    {
        private static readonly ApplicationServices.Application application_ = new();
        private readonly Dictionary<ElementId, Element> elements_ = new();
        private readonly Dictionary<BuiltInCategory, Category> categories_ = new();
        private long nextId_ = 1;

        /// <summary>stand-in: a new, empty project or family document.</summary>
        public Document(bool isFamilyDocument = false)
        {
            IsFamilyDocument = isFamilyDocument;
            ProjectInformation = AddElement(new ProjectInfo { Category = GetCategory(BuiltInCategory.OST_ProjectInformation) });
            FamilyCreate = new Creation.FamilyItemFactory(this);
            ParameterBindings = new BindingMap(this);
        }

        /// <summary>Revit's one application, which every document shares.</summary>
        public ApplicationServices.Application Application => application_;
        public BindingMap ParameterBindings { get; }
        public bool IsModifiable => OpenTransaction != null;

        public string Title { get; set; } = string.Empty;
        public string PathName { get; set; } = string.Empty;
        public bool IsFamilyDocument { get; }
        public bool IsValidObject { get; private set; } = true;
        public View ActiveView { get; set; }
        public ProjectInfo ProjectInformation { get; }
        public Creation.FamilyItemFactory FamilyCreate { get; }
        public FamilyManager FamilyManager { get; } = new();
        /// <summary>stand-in: the design option that is active, or the invalid id for the main model.</summary>
        public ElementId ActiveDesignOptionId { get; set; } = ElementId.InvalidElementId;

        internal IEnumerable<Element> Elements => elements_.Values;
        internal Transaction OpenTransaction { get; set; }

        internal Dictionary<ElementId, Element> Snapshot() => new(elements_);

        /// <summary>
        /// Only the set of elements is put back here. The snapshot holds the same element objects,
        /// so values changed on them stay changed; Revit rolls back every change.
        /// </summary>
        internal void Restore(Dictionary<ElementId, Element> snapshot)
        {
            foreach (var element in elements_.Values.Where(e => !snapshot.ContainsKey(e.Id)))
                element.IsValidObject = false;
            elements_.Clear();
            foreach (var (id, element) in snapshot)
            {
                element.IsValidObject = true;
                elements_.Add(id, element);
            }
        }

        /// <summary>stand-in: adds a new element to the document, as Revit's creation methods do.</summary>
        public T AddElement<T>(T element) where T : Element
        {
            element.Id = new ElementId(nextId_++);
            element.Document = this;
            elements_.Add(element.Id, element);
            return element;
        }

        internal Category GetCategory(BuiltInCategory category)
        {
            if (!categories_.TryGetValue(category, out var result))
                categories_[category] = result = new Category(category);
            return result;
        }

        public Element GetElement(ElementId id) => id != null && elements_.TryGetValue(id, out var element) ? element : null;

        public Element GetElement(string uniqueId) => elements_.Values.FirstOrDefault(e => e.UniqueId == uniqueId);

        /// <summary>
        /// This stub needs no open transaction and removes only the given element; Revit throws
        /// outside a transaction, and it also deletes dependent elements and returns their ids.
        /// </summary>
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            if (!elements_.Remove(elementId, out var element))
                throw new ArgumentException("The element does not exist in the document.", nameof(elementId));
            element.IsValidObject = false;
            return new List<ElementId> { elementId };
        }

        /// <summary>
        /// The stand-in computes geometry when it is asked for, so there is nothing to bring up to date.
        /// </summary>
        public void Regenerate()
        {
        }

        /// <summary>stand-in: closes the document; it is no longer valid.</summary>
        public bool Close(bool saveModified = false)
        {
            // saveModified is ignored and nothing is saved here; Revit saves a modified document
            // when it is true.
            IsValidObject = false;
            return true;
        }

        public void Dispose()
        {
        }
    }

    public class ProjectInfo : Element
    {
    }

    public class Parameter
    {
        private object value_;

        /// <summary>stand-in: a parameter holding the given value.</summary>
        public Parameter(object value) => value_ = value;

        public double AsDouble() => Convert.ToDouble(value_ ?? 0.0);
        public int AsInteger() => Convert.ToInt32(value_ ?? 0);
        public ElementId AsElementId() => value_ as ElementId ?? ElementId.InvalidElementId;
        public string AsString() => value_ as string;
        /// <summary>
        /// Here the raw value is written with invariant culture and no units; Revit formats it in
        /// the document's display units.
        /// </summary>
        public string AsValueString() => Convert.ToString(value_, System.Globalization.CultureInfo.InvariantCulture);
        /// <summary>
        /// Each Set takes any value and returns true in this stub, even outside a transaction;
        /// Revit checks the storage type and whether the parameter is read-only.
        /// </summary>
        public bool Set(string value) { value_ = value; return true; }
        public bool Set(double value) { value_ = value; return true; }
        public bool Set(int value) { value_ = value; return true; }
        public bool Set(ElementId value) { value_ = value; return true; }
    }

    public class Category
    {
        internal Category(BuiltInCategory category)
        {
            BuiltInCategory = category;
            Id = new ElementId(category);
            // The enum member name stands in for the name here; Revit gives the category's display
            // name.
            Name = category.ToString();
        }

        public ElementId Id { get; }
        public string Name { get; }
        public BuiltInCategory BuiltInCategory { get; }

        public static Category GetCategory(Document document, BuiltInCategory categoryId) => document.GetCategory(categoryId);
    }

    /// <summary>
    /// Built-in categories; the values are the negative ids the product's numeric casts use.
    /// </summary>
    public enum BuiltInCategory
    {
        INVALID = -1,
        OST_FlexDuctCurves = -2008020,
        OST_DuctCurves = -2008000,
        OST_DuctFitting = -2008010,
        OST_MechanicalEquipment = -2001140,
        OST_DuctAccessory = -2008016,
        OST_FlexPipeCurves = -2008050,
        OST_PipeCurves = -2008044,
        OST_PipeFitting = -2008049,
        OST_PipeAccessory = -2008055,
        OST_PlumbingFixtures = -2001160,
        OST_DuctInsulations = -2008123,
        OST_DuctLinings = -2008124,
        OST_PipeInsulations = -2008122,
        OST_DesignOptions = -2000004,
        OST_Levels = -2000240,
        OST_DuctTerminal = -2008013,
        OST_FabricationDuctwork = -2008193,
        OST_Conduit = -2008132,
        OST_MEPSpaces = -2003600,
        OST_FabricationPipework = -2008208,
        OST_PlaceHolderPipes = -2008162,
        OST_Walls = -2000011,
        OST_Floors = -2000032,
        OST_ProjectInformation = -2003101,
    }

    public enum BuiltInParameter
    {
        INVALID = -1,
        VIEW_DESIGN_OPTION = -1006970,
        ELEMENT_COARSE_SCALE_VISIBILITY = -1012102,
        ROOF_ATTR_THICKNESS_PARAM = -1001321,
        FLOOR_ATTRIBUTE_THICKNESS_PARAM = -1001304,
        STAIRS_LANDING_THICKNESS = -1008503,
        DATUM_CURVE_ELEMENT_IS_SPECIAL_PARAM = -1007203,
    }

    public class ForgeTypeId : IEquatable<ForgeTypeId>
    {
        public ForgeTypeId(string typeId) => TypeId = typeId;

        public string TypeId { get; }

        public bool Equals(ForgeTypeId other) => other is not null && other.TypeId == TypeId;
        public override bool Equals(object obj) => Equals(obj as ForgeTypeId);
        public override int GetHashCode() => TypeId?.GetHashCode() ?? 0;
        public static bool operator ==(ForgeTypeId left, ForgeTypeId right) => left is null ? right is null : left.Equals(right);
        public static bool operator !=(ForgeTypeId left, ForgeTypeId right) => !(left == right);
    }

    public static class UnitTypeId
    {
        public static ForgeTypeId Meters { get; } = new("autodesk.unit.unit:meters");
        public static ForgeTypeId Millimeters { get; } = new("autodesk.unit.unit:millimeters");
        public static ForgeTypeId Feet { get; } = new("autodesk.unit.unit:feet");
    }

    public static class SpecTypeId
    {
        public static class String
        {
            public static ForgeTypeId Text { get; } = new("autodesk.spec:spec.string-2.0.0");
        }
    }

    public static class GroupTypeId
    {
        public static ForgeTypeId General { get; } = new("autodesk.parameter.group:general");
    }

    /// <summary>
    /// Internal units are feet.
    /// </summary>
    public static class UnitUtils
    {
        private static double FeetPer(ForgeTypeId unit)
        {
            if (unit == UnitTypeId.Meters)
                return 1 / 0.3048;
            if (unit == UnitTypeId.Millimeters)
                return 1 / 304.8;
            if (unit == UnitTypeId.Feet)
                return 1;
            // Only these three units convert in this stub; Revit converts any measurable unit.
            throw new ArgumentException("Unsupported unit.", nameof(unit));
        }

        public static double ConvertFromInternalUnits(double value, ForgeTypeId unitTypeId) => value / FeetPer(unitTypeId);

        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) => value * FeetPer(unitTypeId);
    }

    public class Reference
    {
        /// <summary>stand-in: a reference to an element, or to an element of a linked document.</summary>
        public Reference(ElementId elementId, XYZ globalPoint = null, ElementId linkedElementId = null)
        {
            ElementId = elementId;
            GlobalPoint = globalPoint;
            LinkedElementId = linkedElementId ?? ElementId.InvalidElementId;
        }

        public ElementId ElementId { get; }
        public ElementId LinkedElementId { get; }
        public XYZ GlobalPoint { get; }
    }

    public class OverrideGraphicSettings
    {
        public ElementId SurfaceForegroundPatternId { get; private set; } = ElementId.InvalidElementId;
        public Color SurfaceForegroundPatternColor { get; private set; }
        public Color ProjectionLineColor { get; private set; }
        public int Transparency { get; private set; }

        public OverrideGraphicSettings SetSurfaceForegroundPatternId(ElementId fillPatternId) { SurfaceForegroundPatternId = fillPatternId; return this; }
        public OverrideGraphicSettings SetSurfaceForegroundPatternColor(Color color) { SurfaceForegroundPatternColor = color; return this; }
        public OverrideGraphicSettings SetProjectionLineColor(Color color) { ProjectionLineColor = color; return this; }
        /// <summary>
        /// There is no range check here; Revit throws for a transparency outside 0 to 100.
        /// </summary>
        public OverrideGraphicSettings SetSurfaceTransparency(int transparency) { Transparency = transparency; return this; }
    }

    public class Color
    {
        public Color(byte red, byte green, byte blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
    }
}

namespace Autodesk.Revit.DB
{
    public enum TransactionStatus
    {
        Uninitialized,
        Started,
        RolledBack,
        Committed,
    }

    /// <summary>
    /// A transaction; rolling it back restores the document's set of elements as it was at the start.
    /// </summary>
    public class Transaction : IDisposable
    {
        private readonly Document document_;
        private Dictionary<ElementId, Element> snapshot_;

        public Transaction(Document document, string name)
        {
            document_ = document;
            Name = name;
        }

        public string Name { get; }
        public TransactionStatus Status { get; private set; } = TransactionStatus.Uninitialized;

        public TransactionStatus Start()
        {
            if (document_.OpenTransaction != null)
                throw new InvalidOperationException("A transaction is already open in the document.");
            document_.OpenTransaction = this;
            snapshot_ = document_.Snapshot();
            return Status = TransactionStatus.Started;
        }

        public TransactionStatus Commit() => End(TransactionStatus.Committed);

        public TransactionStatus RollBack()
        {
            if (Status == TransactionStatus.Started)
                document_.Restore(snapshot_);
            return End(TransactionStatus.RolledBack);
        }

        public TransactionStatus GetStatus() => Status;

        private TransactionStatus End(TransactionStatus status)
        {
            if (Status != TransactionStatus.Started)
                throw new InvalidOperationException("The transaction is not started.");
            document_.OpenTransaction = null;
            return Status = status;
        }

        public void Dispose()
        {
            if (Status == TransactionStatus.Started)
                RollBack();
        }
    }

    /// <summary>
    /// A part of the open transaction; rolling it back restores the document's set of elements as it
    /// was at its start, committing it leaves its changes to the open transaction.
    /// </summary>
    public class SubTransaction : IDisposable
    {
        private readonly Document document_;
        private Dictionary<ElementId, Element> snapshot_;
        private TransactionStatus status_ = TransactionStatus.Uninitialized;

        public SubTransaction(Document document) => document_ = document;

        public TransactionStatus Start()
        {
            if (document_.OpenTransaction == null)
                throw new InvalidOperationException("A sub-transaction needs an open transaction.");
            snapshot_ = document_.Snapshot();
            return status_ = TransactionStatus.Started;
        }

        public TransactionStatus Commit() => End(TransactionStatus.Committed);

        public TransactionStatus RollBack()
        {
            if (status_ == TransactionStatus.Started)
                document_.Restore(snapshot_);
            return End(TransactionStatus.RolledBack);
        }

        public TransactionStatus GetStatus() => status_;

        private TransactionStatus End(TransactionStatus status)
        {
            if (status_ != TransactionStatus.Started)
                throw new InvalidOperationException("The sub-transaction is not started.");
            return status_ = status;
        }

        public void Dispose()
        {
            if (status_ == TransactionStatus.Started)
                RollBack();
        }
    }

    /// <summary>
    /// A group of transactions; rolling it back restores the document's set of elements as it was at the start.
    /// </summary>
    public class TransactionGroup : IDisposable
    {
        private readonly Document document_;
        private Dictionary<ElementId, Element> snapshot_;

        public TransactionGroup(Document document, string name)
        {
            document_ = document;
            Name = name;
        }

        public string Name { get; }
        public TransactionStatus Status { get; private set; } = TransactionStatus.Uninitialized;

        public TransactionStatus Start()
        {
            if (document_.OpenTransaction != null)
                throw new InvalidOperationException("A transaction group cannot be started during an open transaction.");
            snapshot_ = document_.Snapshot();
            return Status = TransactionStatus.Started;
        }

        /// <summary>
        /// Assimilate ends the group with no status check; Revit throws unless the group has been
        /// started.
        /// </summary>
        public TransactionStatus Assimilate() => Status = TransactionStatus.Committed;

        public TransactionStatus RollBack()
        {
            if (Status == TransactionStatus.Started)
                document_.Restore(snapshot_);
            return Status = TransactionStatus.RolledBack;
        }

        public void Dispose()
        {
            if (Status == TransactionStatus.Started)
                RollBack();
        }
    }
}
