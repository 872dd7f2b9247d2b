// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class APIObject
    {
        public bool IsReadOnly { get; internal set; }
    }

    /// <summary>An element keeps its parameters and extensible-storage entities; a document gives it its id.</summary>
    public class Element
    {
        private List<Parameter> _parameters = new List<Parameter>();
        private Dictionary<Guid, ExtensibleStorage.Entity> _entities = new Dictionary<Guid, ExtensibleStorage.Entity>();
        private ElementId _typeId = ElementId.InvalidElementId;

        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;

        public string UniqueId { get; internal set; } = string.Empty;

        public Document Document { get; internal set; }

        public bool IsValidObject { get; internal set; } = true;

        public Category Category { get; internal set; }

        public virtual string Name { get; set; } = string.Empty;

        public ElementId AssemblyInstanceId { get; internal set; } = ElementId.InvalidElementId;

        public ElementId GroupId { get; internal set; } = ElementId.InvalidElementId;

        public ElementId LevelId { get; internal set; } = ElementId.InvalidElementId;

        public ElementId OwnerViewId { get; internal set; } = ElementId.InvalidElementId;

        public bool Pinned { get; set; }

        public Location Location { get; internal set; }

        public ParameterSet Parameters => new ParameterSet(_parameters);

        public Parameter get_Parameter(BuiltInParameter parameterId) =>
            FindParameter(p => p.Definition is InternalDefinition d && d.BuiltInParameter == parameterId && parameterId != BuiltInParameter.INVALID);

        public Parameter get_Parameter(Guid guid) => FindParameter(p => p.GUID == guid && guid != Guid.Empty);

        public Parameter get_Parameter(Definition definition) => FindParameter(p => p.Definition == definition);

        public Parameter LookupParameter(string name) => FindParameter(p => p.Definition?.Name == name);

        public IList<Parameter> GetParameters(string name)
        {
            LookupParameter(name); // binds the parameter the document's bindings give the element
            return _parameters.Where(p => p.Definition?.Name == name).ToList();
        }

        /// <summary>Keeps a parameter on the element.</summary>
        internal Parameter AddParameter(Parameter parameter)
        {
            parameter.Element = this;
            _parameters.Add(parameter);
            return parameter;
        }

        /// <summary>A parameter of the element, or one the document's parameter bindings give its category.</summary>
        private Parameter FindParameter(Func<Parameter, bool> match) =>
            _parameters.FirstOrDefault(match) ?? Document?.ParameterBindings.BindParameter(this, match);

        public ElementId GetTypeId() => _typeId;

        public ElementId ChangeTypeId(ElementId typeId)
        {
            _typeId = typeId;
            Document?.Changed(this);
            return typeId;
        }

        /// <summary>
        /// This stub always gives an empty list and ignores the filter, unlike Revit, which gives
        /// the ids of the elements that depend on this one and pass the filter.
        /// </summary>
        public IList<ElementId> GetDependentElements(ElementFilter filter) => new List<ElementId>();

        /// <summary>The element's box, when one was given it.</summary>
        internal BoundingBoxXYZ BoundingBox { get; set; }

        /// <summary>
        /// The view argument is ignored here: the same box comes back for any view. Revit gives the
        /// box as seen in a given view, and the model box when the view is null.
        /// </summary>
        public BoundingBoxXYZ get_BoundingBox(View view) => BoundingBox;

        /// <summary>
        /// This stub always gives null, unlike Revit, which gives the element's geometry for the
        /// options when it has any. Code that walks solids, curves or instances through it will
        /// find nothing here.
        /// </summary>
        public GeometryElement get_Geometry(Options options) => null;

        /// <summary>A copy of the entity kept for the schema; an invalid entity when there is none.</summary>
        public ExtensibleStorage.Entity GetEntity(ExtensibleStorage.Schema schema) =>
            schema != null && _entities.TryGetValue(schema.GUID, out var entity) ? entity.Copy() : new ExtensibleStorage.Entity();

        /// <summary>Keeps a copy of the entity under its schema.</summary>
        public void SetEntity(ExtensibleStorage.Entity entity)
        {
            _entities[entity.Schema.GUID] = entity.Copy();
            Document?.Changed(this);
        }

        internal void EraseEntities(Guid schemaGuid) => _entities.Remove(schemaGuid);

        /// <summary>A copy with parameters and entities of its own, not yet in a document.</summary>
        internal Element Copy()
        {
            var copy = (Element)MemberwiseClone();
            copy._parameters = new List<Parameter>();
            foreach (var parameter in _parameters)
                copy.AddParameter(parameter.Copy());
            copy._entities = new Dictionary<Guid, ExtensibleStorage.Entity>(_entities);
            copy.Location = Location?.Copy();
            return copy;
        }

        public static ChangeType GetChangeTypeAny() => new ChangeType("Any");

        public static ChangeType GetChangeTypeElementAddition() => new ChangeType("ElementAddition");

        public static ChangeType GetChangeTypeElementDeletion() => new ChangeType("ElementDeletion");

        public static ChangeType GetChangeTypeGeometry() => new ChangeType("Geometry");

        public static ChangeType GetChangeTypeParameter(ElementId parameterId) => new ChangeType("Parameter " + parameterId);
    }

    public class ParameterSet : APIObject, IEnumerable<Parameter>
    {
        private readonly List<Parameter> _parameters;

        internal ParameterSet(IEnumerable<Parameter> parameters)
        {
            _parameters = parameters.ToList();
        }

        public IEnumerator<Parameter> GetEnumerator() => _parameters.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ElementType : Element
    {
        public virtual string FamilyName { get; internal set; } = string.Empty;

        /// <summary>A copy of the type under the new name, in the same document.</summary>
        public ElementType Duplicate(string name)
        {
            var copy = Document.AddElement((ElementType)Copy());
            copy.Name = name;
            return copy;
        }

        /// <summary>Nothing is drawn here: a blank image of the size asked for.</summary>
        public System.Drawing.Bitmap GetPreviewImage(System.Drawing.Size size) => new System.Drawing.Bitmap(size.Width, size.Height);
    }

    public class Family : Element
    {
        public bool IsEditable { get; internal set; }

        public bool IsInPlace { get; internal set; }

        /// <summary>The category of the elements the family makes.</summary>
        public Category FamilyCategory { get; internal set; }

        /// <summary>The family symbols of the document that belong to this family.</summary>
        public ISet<ElementId> GetFamilySymbolIds() =>
            new HashSet<ElementId>(Document?.Elements.OfType<FamilySymbol>().Where(s => s.Family == this).Select(s => s.Id) ?? Enumerable.Empty<ElementId>());
    }

    public class FamilySymbol : ElementType
    {
        public Family Family { get; internal set; }

        public override string FamilyName => Family?.Name ?? string.Empty;

        public bool IsActive { get; private set; }

        public void Activate() => IsActive = true;
    }

    /// <summary>An element placed with a transform of its own.</summary>
    public class Instance : Element
    {
        internal Transform Transform { get; set; } = Transform.Identity;

        public Transform GetTransform() => new Transform(Transform);

        public Transform GetTotalTransform() => new Transform(Transform);
    }

    public class FamilyInstance : Instance
    {
        public FamilySymbol Symbol
        {
            get => Document?.GetElement(GetTypeId()) as FamilySymbol;
            set => ChangeTypeId(value.Id);
        }

        public Element Host { get; internal set; }

        public Element SuperComponent { get; internal set; }

        public MEPModel MEPModel { get; internal set; }

        public XYZ HandOrientation => Transform.BasisX;

        public XYZ FacingOrientation => Transform.BasisY;

        internal SweptProfile SweptProfile { get; set; }

        public bool HasSweptProfile() => SweptProfile != null;

        public SweptProfile GetSweptProfile() => SweptProfile;

        /// <summary>The family instances of the document nested in this one.</summary>
        public ICollection<ElementId> GetSubComponentIds() =>
            Document?.Elements.OfType<FamilyInstance>().Where(f => f.SuperComponent == this).Select(f => f.Id).ToList() ?? new List<ElementId>();
    }

    public class SweptProfile
    {
        private readonly Profile _profile;

        internal SweptProfile(Profile profile)
        {
            _profile = profile;
        }

        public Profile GetSweptProfile() => _profile;
    }

    public class Profile
    {
        internal Profile(IEnumerable<Curve> curves)
        {
            Curves = curves.ToList();
        }

        public IList<Curve> Curves { get; }
    }

    public class DirectShape : Element
    {
        private readonly List<GeometryObject> _shape = new List<GeometryObject>();

        public ElementId TypeId => GetTypeId();

        public void SetTypeId(ElementId typeId) => ChangeTypeId(typeId);

        public void SetShape(IList<GeometryObject> shape)
        {
            _shape.Clear();
            _shape.AddRange(shape);
        }

        /// <summary>The shape becomes the builder's result.</summary>
        public void SetShape(BRepBuilder shapeBuilder) => SetShape(new List<GeometryObject> { shapeBuilder.GetResult() });

        public void AppendShape(IList<GeometryObject> shape) => _shape.AddRange(shape);

        /// <summary>The library keeps no geometry of its definitions here: an instance of one has none.</summary>
        public static IList<GeometryObject> CreateGeometryInstance(Document document, string definitionId, Transform transform) =>
            new List<GeometryObject>();

        public static DirectShape CreateElement(Document document, ElementId categoryId)
        {
            var shape = document.AddElement(new DirectShape());
            shape.Category = document.GetCategory(categoryId);
            return shape;
        }
    }

    public class DirectShapeType : ElementType
    {
        public void SetFamilyName(string familyName) => FamilyName = familyName;

        public static DirectShapeType Create(Document document, string name, ElementId categoryId)
        {
            var type = document.AddElement(new DirectShapeType { Name = name });
            type.Category = document.GetCategory(categoryId);
            return type;
        }
    }

    /// <summary>One a document: keeps the definition types added on it.</summary>
    public class DirectShapeLibrary
    {
        private readonly Dictionary<string, ElementId> _definitionTypes = new Dictionary<string, ElementId>();

        public void AddDefinitionType(string id, ElementId typeId) => _definitionTypes[id] = typeId;

        public static DirectShapeLibrary GetDirectShapeLibrary(Document document) => document.DirectShapeLibrary;
    }

    public class DatumPlane : Element
    {
    }

    public class Level : DatumPlane
    {
        public double Elevation { get; internal set; }

        public Reference GetPlaneReference() => new Reference(this);

        public double ProjectElevation => Elevation;

        public static Level Create(Document document, double elevation)
        {
            var level = document.AddElement(new Level { Elevation = elevation });
            level.Category = document.GetCategory(new ElementId(BuiltInCategory.OST_Levels));
            return level;
        }
    }

    public class Grid : DatumPlane
    {
        public Curve Curve { get; internal set; }

        public bool IsCurved => !(Curve is Line);
    }

    public class ReferencePlane : Element
    {
        internal Plane Plane { get; set; }

        public Plane GetPlane() => Plane;
    }

    public class SketchPlane : Element
    {
        private Plane _plane;

        public Plane GetPlane() => _plane;

        public static SketchPlane Create(Document document, Plane plane) => document.AddElement(new SketchPlane { _plane = plane });
    }

    public class CurveElement : Element
    {
    }

    public class ModelCurve : CurveElement
    {
    }

    public class ModelLine : ModelCurve
    {
    }

    public class DetailCurve : CurveElement
    {
    }

    public class Group : Element
    {
        /// <summary>The elements of the document that belong to this group.</summary>
        public IList<ElementId> GetMemberIds() => Document?.Elements.Where(e => e.GroupId == Id).Select(e => e.Id).ToList() ?? new List<ElementId>();
    }

    public class Material : Element
    {
        public Color Color { get; set; }

        public int Shininess { get; set; }

        public int Smoothness { get; set; }

        public int Transparency { get; set; }

        public ElementId StructuralAssetId { get; set; } = ElementId.InvalidElementId;

        /// <summary>
        /// Revit's Material.Create throws when the name is already in use. This stub does not
        /// check, so two materials may share a name here.
        /// </summary>
        public static ElementId Create(Document document, string name) => document.AddElement(new Material { Name = name }).Id;

        public static bool IsNameUnique(Document document, string name) => !document.Elements.OfType<Material>().Any(m => m.Name == name);
    }

    public class FillPatternElement : Element
    {
        private readonly FillPattern _fillPattern = new FillPattern();

        public FillPattern GetFillPattern() => _fillPattern;
    }

    public class FillPattern
    {
        public bool IsSolidFill { get; internal set; }
    }

    public class Floor : Element
    {
    }

    public class RoofBase : Element
    {
    }

    public class RevitLinkInstance : Instance
    {
        internal Document LinkDocument { get; set; }

        public Document GetLinkDocument() => LinkDocument;
    }

    public class RevitLinkType : ElementType
    {
        /// <summary>Loaded when an instance of the type has its linked document.</summary>
        public static bool IsLoaded(Document document, ElementId typeId) =>
            document.Elements.OfType<RevitLinkInstance>().Any(i => i.GetTypeId() == typeId && i.LinkDocument != null);
    }

    public class ParameterElement : Element
    {
        internal Definition Definition { get; set; }

        public Definition GetDefinition() => Definition;
    }

    public class SharedParameterElement : ParameterElement
    {
        public Guid GuidValue { get; internal set; }
    }

    public class PropertySetElement : Element
    {
        private readonly StructuralAsset _structuralAsset = new StructuralAsset();

        public StructuralAsset GetStructuralAsset() => _structuralAsset;
    }

    public class StructuralAsset
    {
        public double Density { get; set; }
    }

    public class ProjectInfo : Element
    {
        public string Address { get; set; } = string.Empty;

        public string BuildingName { get; set; } = string.Empty;

        public string Number { get; set; } = string.Empty;

        public string ClientName { get; set; } = string.Empty;

        public string IssueDate { get; set; } = string.Empty;

        public string OrganizationDescription { get; set; } = string.Empty;

        public string OrganizationName { get; set; } = string.Empty;

        public string Status { get; set; } = string.Empty;
    }

    public class ProjectLocation : Element
    {
        internal Transform Transform { get; set; } = Transform.Identity;

        public Transform GetTransform() => new Transform(Transform);

        public Transform GetTotalTransform() => new Transform(Transform);
    }

    public class BasePoint : Element
    {
        public XYZ Position { get; internal set; } = XYZ.Zero;
    }

    public class InternalOrigin : Element
    {
        public XYZ Position { get; internal set; } = XYZ.Zero;
    }

    public class Location : APIObject
    {
        public virtual bool Move(XYZ translation) => false;

        public virtual bool Rotate(Line axis, double angle) => false;

        internal Location Copy() => (Location)MemberwiseClone();
    }

    public class LocationCurve : Location
    {
        public Curve Curve { get; internal set; }

        public override bool Move(XYZ translation) => Transformed(Transform.CreateTranslation(translation));

        public override bool Rotate(Line axis, double angle) => Transformed(Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin));

        private bool Transformed(Transform transform)
        {
            if (Curve == null)
                return false;
            Curve = Curve.CreateTransformed(transform);
            return true;
        }
    }

    public class LocationPoint : Location
    {
        public LocationPoint()
        {
        }

        public LocationPoint(XYZ point)
        {
            Point = point;
        }

        public XYZ Point { get; internal set; }

        public double Rotation { get; internal set; }

        public override bool Move(XYZ translation)
        {
            Point = Point.Add(translation);
            return true;
        }

        public override bool Rotate(Line axis, double angle)
        {
            Point = Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin).OfPoint(Point);
            Rotation += angle;
            return true;
        }
    }

    public class ElementSet : APIObject
    {
    }

    public class CopyPasteOptions
    {
    }

    public static class ElementTransformUtils
    {
        public static void MoveElement(Document document, ElementId elementId, XYZ translation)
        {
            var element = document.GetElement(elementId);
            if (element?.Location?.Move(translation) == true)
                document.Changed(element);
        }

        public static void MoveElements(Document document, ICollection<ElementId> elementIds, XYZ translation)
        {
            foreach (var id in elementIds)
                MoveElement(document, id, translation);
        }

        public static void RotateElement(Document document, ElementId elementId, Line axis, double angle)
        {
            var element = document.GetElement(elementId);
            if (element?.Location?.Rotate(axis, angle) == true)
                document.Changed(element);
        }

        public static void RotateElements(Document document, ICollection<ElementId> elementIds, Line axis, double angle)
        {
            foreach (var id in elementIds)
                RotateElement(document, id, axis, angle);
        }

        public static ICollection<ElementId> CopyElement(Document document, ElementId elementId, XYZ translation) =>
            CopyElements(document, new[] { elementId }, translation);

        /// <summary>Copies the elements into the document under new ids, moved by the translation.</summary>
        public static ICollection<ElementId> CopyElements(Document document, ICollection<ElementId> elementIds, XYZ translation)
        {
            var copies = new List<ElementId>();
            foreach (var id in elementIds)
            {
                var element = document.GetElement(id);
                if (element == null)
                    continue;
                var copy = document.AddElement(element.Copy());
                copy.Location?.Move(translation);
                copies.Add(copy.Id);
            }
            return copies;
        }

        /// <summary>Copies the view-owned elements into the destination view, moved by the transform's translation.</summary>
        public static ICollection<ElementId> CopyElements(View sourceView, ICollection<ElementId> elementIds, View destinationView, Transform additionalTransform, CopyPasteOptions options)
        {
            var copies = CopyElements(destinationView.Document, elementIds, additionalTransform?.Origin ?? XYZ.Zero);
            foreach (var id in copies)
                destinationView.Document.GetElement(id).OwnerViewId = destinationView.Id;
            return copies;
        }
    }

    public static class NamingUtils
    {
        /// <summary>
        /// This stub only rejects null, empty or whitespace names. Revit's IsValidName also rejects
        /// names that contain characters Revit prohibits in object names.
        /// </summary>
        public static bool IsValidName(string name) => !string.IsNullOrWhiteSpace(name);
    }
}
