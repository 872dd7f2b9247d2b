// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB.ExtensibleStorage;

[assembly: InternalsVisibleTo("BIMPro.Tests")]

namespace Autodesk.Revit.DB
{
    /// <summary>Keeps the elements added on it, each under an id of its own counter.</summary>
    public class Document
    {
        /// <summary>
        /// Holds a document's elements by id, counts open transactions and reports the ids added,
        /// modified and deleted since the last commit to the application's DocumentChanged
        /// handlers, while Creation.Document adds new elements through AddElement.
        /// </summary>
        private readonly Dictionary<ElementId, Element> _elements = new Dictionary<ElementId, Element>();
        private readonly Dictionary<ElementId, Category> _categories = new Dictionary<ElementId, Category>();
        private readonly Units _units = new Units();
        private readonly HashSet<ElementId> _added = new HashSet<ElementId>();
        private readonly HashSet<ElementId> _modified = new HashSet<ElementId>();
        private readonly HashSet<ElementId> _deleted = new HashSet<ElementId>();
        private long _nextId = 1;

        internal Document()
        {
            Create = new Creation.Document(this);
            Settings = new Settings(this);
            ProjectInformation = AddElement(new ProjectInfo());
            ActiveProjectLocation = AddElement(new ProjectLocation());
        }

        /// <summary>For the host program: a new document of the file at that path, titled by the file's name.</summary>
        public Document(string pathName) : this()
        {
            PathName = pathName;
            Title = System.IO.Path.GetFileNameWithoutExtension(pathName);
        }

        /// <summary>Gives the element an id and a unique id and keeps it.</summary>
        internal T AddElement<T>(T element) where T : Element
        {
            element.Id = NewId();
            element.UniqueId = Guid.NewGuid().ToString();
            element.Document = this;
            _elements[element.Id] = element;
            _added.Add(element.Id);
            return element;
        }

        /// <summary>Notes a change of one of the document's elements, for the next commit to report.</summary>
        internal void Changed(Element element)
        {
            if (element.Document == this && !_added.Contains(element.Id))
                _modified.Add(element.Id);
        }

        /// <summary>The first transaction started: changes are noted from here on.</summary>
        internal void BeginChanges()
        {
            _added.Clear();
            _modified.Clear();
            _deleted.Clear();
        }

        /// <summary>
        /// The last transaction committed: the application's handlers process the failures posted, then learn
        /// the elements added, modified and deleted.
        /// </summary>
        internal void CommitChanges(string transactionName)
        {
            if (PostedFailures.Count > 0)
                Application?.RaiseFailuresProcessing(new Events.FailuresProcessingEventArgs(new FailuresAccessor(this)));
            Application?.RaiseDocumentChanged(new Events.DocumentChangedEventArgs(this, _added.ToList(), _modified.ToList(),
                _deleted.ToList(), new List<string> { transactionName }, Events.UndoOperation.TransactionCommitted));
            BeginChanges();
        }

        /// <summary>The next id of the document's counter.</summary>
        internal ElementId NewId() => new ElementId(_nextId++);

        internal IEnumerable<Element> Elements => _elements.Values;

        /// <summary>The number of transactions started and not yet ended on this document.</summary>
        internal int OpenTransactions { get; set; }

        internal DirectShapeLibrary DirectShapeLibrary { get; } = new DirectShapeLibrary();

        internal List<Workset> Worksets { get; } = new List<Workset>();

        internal List<FailureMessage> PostedFailures { get; } = new List<FailureMessage>();

        /// <summary>The category of a built-in category id, one object a document.</summary>
        internal Category GetCategory(ElementId categoryId)
        {
            if (categoryId == null || categoryId == ElementId.InvalidElementId)
                return null;
            if (!_categories.TryGetValue(categoryId, out var category))
                _categories[categoryId] = category = new Category(this, categoryId, ((BuiltInCategory)categoryId.IntegerValue).ToString().Replace("OST_", string.Empty));
            return category;
        }

        public Creation.Document Create { get; }

        public ApplicationServices.Application Application { get; internal set; } = new ApplicationServices.Application();

        public View ActiveView { get; internal set; }

        public string Title { get; internal set; } = string.Empty;

        public string PathName { get; internal set; } = string.Empty;

        public bool IsValidObject { get; private set; } = true;

        public bool IsModifiable => OpenTransactions > 0;

        public bool IsReadOnly { get; internal set; }

        public bool IsFamilyDocument { get; internal set; }

        public bool IsLinked { get; internal set; }

        public bool IsModelInCloud { get; internal set; }

        public bool IsWorkshared { get; internal set; }

        public DisplayUnit DisplayUnitSystem { get; internal set; } = DisplayUnit.IMPERIAL;

        public Settings Settings { get; }

        public BindingMap ParameterBindings { get; } = new BindingMap();

        public FamilyManager FamilyManager { get; } = new FamilyManager();

        public PrintManager PrintManager { get; } = new PrintManager();

        public ProjectInfo ProjectInformation { get; }

        public ProjectLocation ActiveProjectLocation { get; }

        public ProjectLocationSet ProjectLocations => new ProjectLocationSet(Elements.OfType<ProjectLocation>());

        public Units GetUnits() => _units;

        public Element GetElement(ElementId id) => id != null && _elements.TryGetValue(id, out var element) ? element : null;

        public Element GetElement(string uniqueId) => _elements.Values.FirstOrDefault(e => e.UniqueId == uniqueId);

        public Element GetElement(Reference reference) => GetElement(reference?.ElementId);

        public ICollection<ElementId> Delete(ElementId elementId) => Delete(new[] { elementId });

        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds)
        {
            var deleted = new List<ElementId>();
            // Only the ids given are removed: Revit also deletes the elements that depend on them,
            // returns their ids too, and throws outside a transaction, which this stub doesn't
            // check.
            foreach (var id in elementIds.ToList())
            {
                if (id != null && _elements.Remove(id, out var element))
                {
                    element.IsValidObject = false;
                    deleted.Add(id);
                    _modified.Remove(id);
                    if (!_added.Remove(id))
                        _deleted.Add(id);
                }
            }
            return deleted;
        }

        /// <summary>
        /// Empty here, while Revit recomputes the model's geometry and parameters.
        /// </summary>
        public void Regenerate()
        {
        }

        public bool Close(bool saveModified)
        {
            // saveModified is ignored and nothing is written, while Revit saves a modified
            // document when it is true.
            IsValidObject = false;
            return true;
        }

        /// <summary>Opens the family in a family document of its own.</summary>
        public Document EditFamily(Family family) => new Document { IsFamilyDocument = true, Title = family.Name };

        /// <summary>No family file is read here: nothing is loaded.</summary>
        public bool LoadFamily(string filename, out Family family)
        {
            family = null;
            return false;
        }

        public bool LoadFamily(string filename, IFamilyLoadOptions familyLoadOptions, out Family family) => LoadFamily(filename, out family);

        public void EraseSchemaAndAllEntities(Schema schema)
        {
            foreach (var element in Elements)
                element.EraseEntities(schema.GUID);
            Schema.Erase(schema);
        }

        /// <summary>No file is written here: every export reports failure.</summary>
        public bool Export(string folder, string name, ICollection<ElementId> views, DXFExportOptions options) => false;

        public bool Export(string folder, string name, ICollection<ElementId> views, DWGExportOptions options) => false;

        public bool Export(string folder, string name, IFCExportOptions options) => false;

        public bool Export(string folder, IList<ElementId> viewIds, PDFExportOptions options) => false;

        public void PostFailure(FailureMessage message) => PostedFailures.Add(message);

        /// <summary>The failures posted on the document whose severity is a warning.</summary>
        public IList<FailureMessage> GetWarnings() =>
            PostedFailures.Where(m => FailureDefinition.SeverityOf(m.GetFailureDefinitionId()) == FailureSeverity.Warning).ToList();

        /// <summary>
        /// Every parameter gives StorageType.None here, while Revit gives the storage type of that
        /// built-in parameter.
        /// </summary>
        public StorageType get_TypeOfStorage(BuiltInParameter parameterId) => StorageType.None;

        public ModelPath GetCloudModelPath() => new ModelPath();

        /// <summary>
        /// Always InvalidElementId here, while Revit gives the category's default type.
        /// </summary>
        public ElementId GetDefaultFamilyTypeId(ElementId categoryId) => ElementId.InvalidElementId;
    }

    public interface IFamilyLoadOptions
    {
    }

    public class ProjectLocationSet : APIObject, IEnumerable<ProjectLocation>
    {
        private readonly List<ProjectLocation> _locations;

        internal ProjectLocationSet(IEnumerable<ProjectLocation> locations)
        {
            _locations = locations.ToList();
        }

        public IEnumerator<ProjectLocation> GetEnumerator() => _locations.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ModelPath
    {
        public Guid GetModelGUID() => Guid.Empty;

        public Guid GetProjectGUID() => Guid.Empty;
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Structure;

    /// <summary>Creates elements in its document.</summary>
    public class Document
    {
        private readonly DB.Document _document;

        internal Document(DB.Document document)
        {
            _document = document;
        }

        /// <summary>
        /// structuralType is ignored here, unlike Revit, which uses it to set the instance's
        /// structural role.
        /// </summary>
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, StructuralType structuralType) =>
            PlaceInstance(location, symbol, null);

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, StructuralType structuralType)
        {
            var instance = PlaceInstance(location, symbol, null);
            instance.LevelId = level?.Id ?? ElementId.InvalidElementId;
            return instance;
        }

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, View specView) => PlaceInstance(location, symbol, specView);

        /// <summary>
        /// The reference and referenceDirection are ignored, so no instance is hosted on a face as
        /// it is in Revit.
        /// </summary>
        public FamilyInstance NewFamilyInstance(Reference reference, XYZ location, XYZ referenceDirection, FamilySymbol symbol) =>
            PlaceInstance(location, symbol, null);

        public ModelCurve NewModelCurve(Curve geometryCurve, SketchPlane sketchPlane)
        {
            // sketchPlane is ignored, while Revit throws when the curve doesn't lie in that plane.
            var curve = _document.AddElement(geometryCurve is Line ? new ModelLine() : new ModelCurve());
            curve.Location = new LocationCurve { Curve = geometryCurve };
            curve.Category = _document.GetCategory(new ElementId(BuiltInCategory.OST_Lines));
            return curve;
        }

        public DetailCurve NewDetailCurve(View view, Curve geometryCurve)
        {
            var curve = _document.AddElement(new DetailCurve { OwnerViewId = view.Id });
            curve.Location = new LocationCurve { Curve = geometryCurve };
            curve.Category = _document.GetCategory(new ElementId(BuiltInCategory.OST_Lines));
            return curve;
        }

        public Dimension NewDimension(View view, Line line, ReferenceArray references) => NewDimension(view, line, references, null);

        public Dimension NewDimension(View view, Line line, ReferenceArray references, DimensionType dimensionType)
        {
            // line and references are ignored, while Revit builds the dimension from them and
            // throws when they can't be dimensioned.
            var dimension = _document.AddElement(new Dimension { OwnerViewId = view.Id });
            dimension.Category = _document.GetCategory(new ElementId(BuiltInCategory.OST_Dimensions));
            if (dimensionType != null)
                dimension.ChangeTypeId(dimensionType.Id);
            return dimension;
        }

        private FamilyInstance PlaceInstance(XYZ location, FamilySymbol symbol, View view)
        {
            // Revit throws unless the symbol is active, and no such check is made here.
            var instance = _document.AddElement(new FamilyInstance { OwnerViewId = view?.Id ?? ElementId.InvalidElementId });
            instance.ChangeTypeId(symbol.Id);
            instance.Category = symbol.Category;
            instance.Location = new LocationPoint(location);
            instance.Transform = Transform.CreateTranslation(location);
            return instance;
        }
    }
}
