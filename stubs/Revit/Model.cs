// Stand-in for the Revit API (Autodesk.Revit.DB and its Architecture, Mechanical, Plumbing,
// Electrical, Structure, Fabrication and Creation namespaces): model elements, MEP connectors,
// locations, shared parameter files (kept on disk) and the parameters bound to categories.
// Elements hold their values.
using System.Collections;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Imitates Revit model elements as plain holders of settable values. The shared parameter file
    /// is read from disk and rewritten on each group or definition creation. BindingMap refuses
    /// changes without an open transaction, and FreeFormElement and the extrusion factory refuse
    /// non-family documents.
    /// </summary>
    public class Location
    {
    }

    public class LocationCurve : Location
    {
        public LocationCurve(Curve curve) => Curve = curve;
        public Curve Curve { get; set; }
    }

    public class LocationPoint : Location
    {
        public LocationPoint(XYZ point) => Point = point;
        public XYZ Point { get; set; }
    }

    public class Family : Element
    {
        /// <summary>stand-in: the ids of the family's types.</summary>
        public HashSet<ElementId> FamilySymbolIds { get; } = new();
        public ISet<ElementId> GetFamilySymbolIds() => FamilySymbolIds;
    }

    public class FamilySymbol : ElementType
    {
        public Family Family { get; set; }
    }

    public class FamilyInstance : Element
    {
        public FamilySymbol Symbol { get; set; }
        public MEPModel MEPModel { get; set; }
    }

    public class FamilyParameter
    {
        /// <summary>
        /// The group type id is dropped, so the parameter keeps no group here, unlike Revit.
        /// </summary>
        internal FamilyParameter(ExternalDefinition definition, ForgeTypeId groupTypeId, bool isInstance)
        {
            Definition = definition;
            IsInstance = isInstance;
        }

        public Definition Definition { get; }
        public bool IsInstance { get; }
    }

    public class FamilyManager
    {
        /// <summary>stand-in: the parameters added to the family.</summary>
        public List<FamilyParameter> Parameters { get; } = new();

        /// <summary>
        /// No open transaction is required here, whereas Revit refuses family changes made outside
        /// one.
        /// </summary>
        public FamilyParameter AddParameter(ExternalDefinition familyDefinition, ForgeTypeId groupTypeId, bool isInstance)
        {
            if (Parameters.Any(p => p.Definition.Name == familyDefinition.Name))
                throw new InvalidOperationException("The family already has a parameter of that name.");
            var parameter = new FamilyParameter(familyDefinition, groupTypeId, isInstance);
            Parameters.Add(parameter);
            return parameter;
        }
    }

    public class Level : Element
    {
        public double Elevation { get; set; }
    }

    public class Material : Element
    {
    }

    public class SpatialElement : Element
    {
        /// <summary>stand-in: the boundary loops of the room or space.</summary>
        public List<List<BoundarySegment>> Boundary { get; } = new();

        public IList<IList<BoundarySegment>> GetBoundarySegments(SpatialElementBoundaryOptions options)
            => Boundary.Select(loop => (IList<BoundarySegment>)loop.ToList()).ToList();
    }

    public class SpatialElementBoundaryOptions
    {
    }

    public class BoundarySegment
    {
        /// <summary>stand-in: a boundary segment along the curve.</summary>
        public BoundarySegment(Curve curve) => Curve = curve;
        private Curve Curve { get; }
        public Curve GetCurve() => Curve;
    }

    public class DirectShape : Element
    {
        public string ApplicationId { get; set; }
    }

    public class ImportInstance : Element
    {
    }

    public class Extrusion : Element
    {
        public bool IsSolid { get; internal set; }
        public double StartOffset { get; internal set; }
        public double EndOffset { get; internal set; }
        public SketchPlane SketchPlane { get; internal set; }
    }

    public class HostObject : Element
    {
    }

    public class RoofBase : HostObject
    {
    }

    public class Floor : HostObject
    {
    }

    public class Ceiling : HostObject
    {
    }

    public class Wall : HostObject
    {
        public double Width { get; set; }
    }

    public class CeilingType : ElementType
    {
        public CompoundStructure CompoundStructure { get; set; }
        public CompoundStructure GetCompoundStructure() => CompoundStructure;
    }

    public class CompoundStructure
    {
        private readonly List<double> layerWidths_;
        /// <summary>stand-in: a structure of layers of the given widths.</summary>
        public CompoundStructure(IEnumerable<double> layerWidths) => layerWidths_ = layerWidths.ToList();
        public double GetWidth() => layerWidths_.Sum();
    }

    public class RevitLinkInstance : Element
    {
        public Document LinkDocument { get; set; }
        public Transform Transform { get; set; } = Transform.Identity;
        public Document GetLinkDocument() => LinkDocument;
        public Transform GetTransform() => Transform;
    }

    public class FreeFormElement : Element
    {
        public static FreeFormElement Create(Document document, Solid geometry)
        {
            // Only the family-document check is made; no open transaction is needed here, unlike
            // Revit.
            if (!document.IsFamilyDocument)
                throw new ArgumentException("The document is not a family document.", nameof(document));
            return document.AddElement(new FreeFormElement { Geometry = new GeometryElement(new[] { geometry }) });
        }
    }

    public class SketchPlane : Element
    {
        public Plane Plane { get; private set; }
        public static SketchPlane Create(Document document, Plane plane) => document.AddElement(new SketchPlane { Plane = plane });
        public Plane GetPlane() => Plane;
    }

    public class MEPCurve : Element
    {
        public ConnectorManager ConnectorManager { get; set; } = new();
    }

    public class MEPSystem : Element
    {
    }

    public class MEPSystemType : ElementType
    {
    }

    public class FabricationPart : Element
    {
        public int ItemCustomId { get; set; }
        public bool IsStraight { get; set; }
        public ConnectorManager ConnectorManager { get; set; } = new();
        public bool IsAStraight() => IsStraight;
    }

    public class MEPModel
    {
        public ConnectorManager ConnectorManager { get; set; } = new();
    }

    public class MechanicalFitting : MEPModel
    {
        public PartType PartType { get; set; }
    }

    /// <summary>
    /// Kinds of family part, numbered as the product tells fittings apart.
    /// </summary>
    public enum PartType
    {
        Undefined = 0,
        Elbow = 5,
        Tee = 6,
        Cross = 8,
    }

    public class ConnectorManager
    {
        public ConnectorSet Connectors { get; } = new();
    }

    public class ConnectorSet : IEnumerable
    {
        private readonly List<Connector> connectors_ = new();
        public int Size => connectors_.Count;
        public bool IsEmpty => connectors_.Count == 0;
        public void Insert(Connector item) => connectors_.Add(item);
        public IEnumerator GetEnumerator() => connectors_.GetEnumerator();
    }

    public enum ConnectorProfileType
    {
        Invalid = -1,
        Round = 0,
        Rectangular = 1,
        Oval = 2,
    }

    public enum ConnectorType
    {
        Invalid = 0,
        End = 1,
        Curve = 2,
        Physical = 3,
    }

    public class Connector
    {
        public Transform CoordinateSystem { get; set; } = Transform.Identity;
        public XYZ Origin => CoordinateSystem.Origin;
        public ConnectorProfileType Shape { get; set; }
        public double Radius { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public ConnectorType ConnectorType { get; set; } = ConnectorType.End;
        public MEPSystem MEPSystem { get; set; }
        public ConnectorSet AllRefs { get; } = new();
        public Element Owner { get; set; }
    }

    /// <summary>
    /// A shared parameter file: its groups and definitions, read from the file and written back to it
    /// as they are created, as tab-separated "GROUP name" and "PARAM group name data type" lines.
    /// </summary>
    public class DefinitionFile
    {
        internal DefinitionFile(string filename)
        {
            Filename = filename;
            Groups = new DefinitionGroups(this);
            // The file holds bare GROUP and PARAM lines that name groups and carry no GUIDs,
            // unlike Revit's shared parameter format with its META header, numbered groups and
            // parameter GUIDs.
            foreach (var fields in File.ReadLines(filename).Select(line => line.Split('\t')))
            {
                if (fields[0] == "GROUP")
                    Groups.Add(fields[1]);
                else if (fields[0] == "PARAM")
                    Groups.get_Item(fields[1]).Definitions.Add(new ExternalDefinition(fields[2], new ForgeTypeId(fields[3])));
            }
        }

        public string Filename { get; }
        public DefinitionGroups Groups { get; }

        internal void Save() => File.WriteAllLines(Filename, Groups.Cast<DefinitionGroup>().SelectMany(group => group.Definitions.Cast<Definition>()
            .Select(definition => $"PARAM\t{group.Name}\t{definition.Name}\t{definition.GetDataType().TypeId}").Prepend($"GROUP\t{group.Name}")));
    }

    public class DefinitionGroups : IEnumerable
    {
        private readonly DefinitionFile file_;
        private readonly List<DefinitionGroup> groups_ = new();

        internal DefinitionGroups(DefinitionFile file) => file_ = file;

        public DefinitionGroup get_Item(string name) => groups_.FirstOrDefault(group => group.Name == name);

        public DefinitionGroup Create(string name)
        {
            var group = Add(name);
            file_.Save();
            return group;
        }

        internal DefinitionGroup Add(string name)
        {
            var group = new DefinitionGroup(name, file_);
            groups_.Add(group);
            return group;
        }

        public IEnumerator GetEnumerator() => groups_.GetEnumerator();
    }

    public class DefinitionGroup
    {
        internal DefinitionGroup(string name, DefinitionFile file)
        {
            Name = name;
            Definitions = new Definitions(file);
        }

        public string Name { get; }
        public Definitions Definitions { get; }
    }

    public class Definitions : IEnumerable
    {
        private readonly DefinitionFile file_;
        private readonly List<Definition> definitions_ = new();

        internal Definitions(DefinitionFile file) => file_ = file;

        public Definition get_Item(string name) => definitions_.FirstOrDefault(definition => definition.Name == name);

        public Definition Create(ExternalDefinitionCreationOptions option)
        {
            var definition = new ExternalDefinition(option.Name, option.Type);
            Add(definition);
            file_.Save();
            return definition;
        }

        internal void Add(Definition definition) => definitions_.Add(definition);

        public IEnumerator GetEnumerator() => definitions_.GetEnumerator();
    }

    public class ExternalDefinitionCreationOptions
    {
        public ExternalDefinitionCreationOptions(string name, ForgeTypeId dataType)
        {
            Name = name;
            Type = dataType;
        }

        public string Name { get; }
        public ForgeTypeId Type { get; }
    }

    public class CategorySet : IEnumerable
    {
        private readonly List<Category> categories_ = new();

        public bool Insert(Category item)
        {
            ArgumentNullException.ThrowIfNull(item);
            if (Contains(item))
                return false;
            categories_.Add(item);
            return true;
        }

        public bool Contains(Category item) => categories_.Any(category => category.Id == item.Id);

        public IEnumerator GetEnumerator() => categories_.GetEnumerator();
    }

    public abstract class Binding
    {
    }

    public abstract class ElementBinding : Binding
    {
        protected ElementBinding(CategorySet categorySet) => Categories = categorySet;
        public CategorySet Categories { get; set; }
    }

    public class InstanceBinding : ElementBinding
    {
        public InstanceBinding(CategorySet categorySet) : base(categorySet)
        {
        }
    }

    /// <summary>
    /// The parameters bound to categories of a document, by definition name; an element of a bound
    /// category has the parameter. Binding changes the document, so it needs an open transaction.
    /// </summary>
    public class BindingMap
    {
        private readonly Document document_;
        private readonly Dictionary<string, Binding> bindings_ = new();

        internal BindingMap(Document document) => document_ = document;

        public Binding get_Item(Definition key) => bindings_.TryGetValue(key.Name, out var binding) ? binding : null;

        /// <summary>
        /// The group type id is ignored here, whereas Revit records it as the parameter's group.
        /// </summary>
        public bool Insert(Definition key, Binding item, ForgeTypeId groupTypeId)
        {
            RequireTransaction();
            return bindings_.TryAdd(key.Name, item);
        }

        public bool ReInsert(Definition key, Binding item, ForgeTypeId groupTypeId)
        {
            RequireTransaction();
            if (!bindings_.ContainsKey(key.Name))
                return false;
            bindings_[key.Name] = item;
            return true;
        }

        internal bool IsBound(string name, Category category)
            => bindings_.TryGetValue(name, out var binding) && binding is InstanceBinding instanceBinding && instanceBinding.Categories.Contains(category);

        private void RequireTransaction()
        {
            if (!document_.IsModifiable)
                throw new InvalidOperationException("The document has no open transaction.");
        }
    }

    public abstract class Definition
    {
        protected Definition(string name, ForgeTypeId dataType)
        {
            Name = name;
            DataType = dataType;
        }

        public string Name { get; }
        private ForgeTypeId DataType { get; }
        public ForgeTypeId GetDataType() => DataType;
    }

    public class ExternalDefinition : Definition
    {
        internal ExternalDefinition(string name, ForgeTypeId dataType) : base(name, dataType)
        {
        }
    }

    public class SpatialElementGeometryCalculator
    {
        public SpatialElementGeometryCalculator(Document document)
        {
        }

        /// <summary>
        /// Returns the first solid already stored on the element, instead of computing one from the
        /// room or space boundaries as Revit does; an element without stored geometry gives a null
        /// solid.
        /// </summary>
        public SpatialElementGeometryResults CalculateSpatialElementGeometry(SpatialElement spatialElement)
            => new(spatialElement.Geometry?.OfType<Solid>().FirstOrDefault());
    }

    public class SpatialElementGeometryResults
    {
        private readonly Solid solid_;
        internal SpatialElementGeometryResults(Solid solid) => solid_ = solid;
        public Solid GetGeometry() => solid_;
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class StairsLanding : Element
    {
    }
}

namespace Autodesk.Revit.DB.Mechanical
{
    public class DuctInsulation : Element
    {
        public ElementId HostElementId { get; set; } = ElementId.InvalidElementId;
    }

    public class MechanicalSystemType : MEPSystemType
    {
    }

    public class Space : SpatialElement
    {
        public double Volume { get; set; }
    }

    public class Duct : MEPCurve
    {
    }
}

namespace Autodesk.Revit.DB.Plumbing
{
    public class Pipe : MEPCurve
    {
        public PipeSegment PipeSegment { get; set; }
    }

    public class PipeSegment : Element
    {
        public ElementId MaterialId { get; set; } = ElementId.InvalidElementId;
    }

    public class PipeInsulation : Element
    {
        public ElementId HostElementId { get; set; } = ElementId.InvalidElementId;
    }

    public class PipingSystemType : MEPSystemType
    {
    }
}

namespace Autodesk.Revit.DB.Electrical
{
    public class ElectricalSystem : MEPSystem
    {
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType
    {
        NonStructural = 0,
    }
}

namespace Autodesk.Revit.DB.Fabrication
{
    public class FabricationConfiguration
    {
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class OperationCanceledException : System.OperationCanceledException
    {
        public OperationCanceledException()
        {
        }

        public OperationCanceledException(string message) : base(message)
        {
        }
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public class FamilyItemFactory
    {
        private readonly Document document_;

        internal FamilyItemFactory(Document document) => document_ = document;

        /// <summary>
        /// An extrusion of the profile from the sketch plane along its normal, to the end offset.
        /// </summary>
        public Extrusion NewExtrusion(bool isSolid, CurveArrArray profile, SketchPlane sketchPlane, double end)
        {
            if (!document_.IsFamilyDocument)
                throw new InvalidOperationException("Extrusions can only be created in family documents.");
            var loops = profile.Select(array => CurveLoop.Create(array.ToList())).ToList();
            var extrusion = new Extrusion { IsSolid = isSolid, EndOffset = end, SketchPlane = sketchPlane };
            if (end > 0)
                extrusion.Geometry = new GeometryElement(new[] { GeometryCreationUtilities.CreateExtrusionGeometry(loops, sketchPlane.GetPlane().Normal, end) });
            return document_.AddElement(extrusion);
        }
    }
}
