/*
 * Wraps a Revit element as a BIMProElement and derives everything annotation code needs from it.
 * Create filters elements by type and category; the constructor then fills type, form, connectors,
 * dimensions, center, category and bought-out state in a fixed order. Geometry is read lazily, and
 * per-view lines and points are built on first request for each SketchableView_Revit and cached in
 * dictionaries exposed through read-only wrappers. The same file holds small helpers:
 * ConnectorSizeData copies sizes between connectors, CoordinateModel_Revit carries a Revit point
 * with a signed distance, and ParameterMap compares on name and source.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Creation;
using Elements;
using ObroLix.HELPERS.Annotations;
using ObroLix.HELPERS.Creation;
using ObroLix.ProjectManagement;
using BradeLia.Common.Constants;
using BradeLia.Common.Interfaces;
using BradeLia.Data;
using BradeLia.Extensions;
using BradeLia.Geometry;
using BradeLia.Logging;
using BradeLia.Revit;
using BradeLia.Revit.Data;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Traversal;
using static BradeLia.Revit.Traversal.Selections;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using BradeLia.Traversal;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Xml.Linq;
using ViewFrames_Revit;
using static ObroLix.HELPERS.Creation.BIMProElementPool;

using RevitCurve = Autodesk.Revit.DB.Curve;
using RevitLine = Autodesk.Revit.DB.Line;
using XYZ = Autodesk.Revit.DB.XYZ;
using Common=Dimensions.Common;

namespace ObroLix.HELPERS
{
    /// <summary>
    /// Object for handling of elements from BIMPro
    /// </summary>
    internal class BIMProElement_Revit : BIMProElement, Common.Interfaces.IAngularAnnotation_Object, ITraversable, ITraversable_Revit
    {
        /// <summary>
        /// Deferred geometry read. RefreshGeometry swaps in a fresh Lazy so the next access to
        /// Geometry reads the element again.
        /// </summary>
        private Lazy<ReadOnlyCollection<GeometryObject>> _geometry;

        /// <summary>
        /// Comes from get_BoundingBox(null), the model box rather than a view box. Revit returns
        /// null for elements without geometry.
        /// </summary>
        internal BoundingBoxXYZ Bounds { get; private set; }

        /// <summary>
        /// Computed from FormType, so it is only meaningful after setFormType has run in the
        /// constructor.
        /// </summary>
        internal XYZ CenterXYZ { get; private set; }

        /// <summary>
        /// True for a fabrication part that carries insulation.
        /// </summary>
        internal bool HasInsulation => (Element as FabricationPart)?.HasInsulation ?? false;

        /// <summary>
        /// Null for instances built only through the id-based constructor.
        /// </summary>
        public Element Element { get; private set; }

        /// <summary>
        /// The objects that look after this element, such as an AssemblyProvider while it stands
        /// in a spool.
        /// </summary>
        internal List<object> Managers { get; } = new List<object>();

        /// <summary>
        /// The interface sees only the Revit-specific connector data, filtered by type from
        /// ConnectorDatas.
        /// </summary>
        IEnumerable<ConnectorData> Common.Interfaces.IAngularAnnotation_Object.ConnectorDatas => ConnectorDatas_Revit;

        public IEnumerable<ConnectorData_Revit> ConnectorDatas_Revit => ConnectorDatas.OfType<ConnectorData_Revit>();

        public IEnumerable<Connector> Connectors => ConnectorDatas_Revit.Select(x => x.Connector);

        internal ReadOnlyCollection<GeometryObject> Geometry => _geometry.Value;

        /// <summary>
        /// Wraps _modelXyzs. SetModelXyzs replaces the wrapper only when it finds at least one
        /// point.
        /// </summary>
        internal ReadOnlyCollection<XYZ> ModelXyZs { get; private set; }

        /// <summary>
        /// Read-only view over _sketchableViewLines. Entries added to the inner dictionary show
        /// through it because the wrapper does not copy.
        /// </summary>
        internal ReadOnlyDictionary<SketchableView_Revit, List<RevitLine>> SketchableViewLines { get; private set; }

        internal ReadOnlyDictionary<SketchableView_Revit, List<XYZ>> SketchableViewXyzs { get; private set; }

        internal HashSet<TagAvoidOverlapsPlacement> TagAvoidOverlapsPlacement { get; private set; }

        List<XYZ> _modelXyzs;

        Dictionary<SketchableView_Revit, List<RevitLine>> _sketchableViewLines;

        Dictionary<SketchableView_Revit, List<XYZ>> _sketchableViewXyzs;

        /// <summary>
        /// Starts every cache empty and arms the lazy geometry read before any Revit data is
        /// attached.
        /// </summary>
        protected BIMProElement_Revit(string id, string uniqueId, string assemblyInstanceId) :
            base(id, uniqueId, assemblyInstanceId)
        {
            RefreshGeometry();

            _modelXyzs = new List<XYZ>();
            ModelXyZs = new ReadOnlyCollection<XYZ>(_modelXyzs);

            _sketchableViewLines = new Dictionary<SketchableView_Revit, List<RevitLine>>();
            SketchableViewLines = new ReadOnlyDictionary<SketchableView_Revit, List<RevitLine>>(_sketchableViewLines);

            _sketchableViewXyzs = new Dictionary<SketchableView_Revit, List<XYZ>>();
            SketchableViewXyzs = new ReadOnlyDictionary<SketchableView_Revit, List<XYZ>>(_sketchableViewXyzs);

            TagAvoidOverlapsPlacement = new HashSet<TagAvoidOverlapsPlacement>();
        }

        /// <summary>
        /// Order matters here. Element type must be set before form type, form type before the
        /// center, and the unsorted connector data before the center description reads the first
        /// connector. The sorted connector data then replaces the unsorted list at the end.
        /// </summary>
        protected BIMProElement_Revit(Element element, BIMProElementPool elementPool) :
               this(id: element.Id.ToString(), uniqueId: element.UniqueId, assemblyInstanceId: element.AssemblyInstanceId.ToString())
        {
            Element = element;
            Bounds = Element.get_BoundingBox(null);
            setRevitElementType();
            setFormType();
            SetConnectionData_Unsorted(elementPool);
            setDimensions();
            CenterXYZ = element.GetCenter(FormType);

            // Taken from the unsorted list, so the description may come from a different connector
            // than the first one after sorting.
            var firstConnector = ConnectorDatas.FirstOrDefault();

            Center = new CoordinateModel_Revit(
                coordinate: CenterXYZ,
                coordinateDescription: "Center",
                description: firstConnector == null ? string.Empty : firstConnector.GeometryModel.Description,
                geometryType: "Center",
                endTypeId: (int)EndTypeIds.Center
                )
            {
            };

            // Invalid or -1 category ids give an empty name. Otherwise the id is cast to
            // BuiltInCategory, and a value outside the enum prints as its number.
            CategoryName = element == null || element.Category == null || element.Category.Id == ElementId.InvalidElementId || element.Category.Id.GetValue_Integer() == -1
                         ? string.Empty
                         : ((BuiltInCategory)element.Category.Id.GetValue_Integer()).ToString();

            MepType = GetMepType(this);

            SetBoughtOut();
            SetConnectionData_Sorted();

            // Deferred, so the pool is queried only when the data set is first used.
            _elementDataIntializer = new Lazy<ItemDataSet>(() => elementPool.ElementDataPool.GetElementDataSet(element));
        }

        /// <summary>
        /// Uses the assembly categories as the allowed set.
        /// </summary>
        public static BIMProElement_Revit Create(Element element, BIMProElementPool elementPool)
        {
            return Create(element, elementPool, CategoryHelpers.AssemblyCategories);
        }

        /// <summary>
        /// Returns null instead of throwing when the element is null or its type is not an
        /// ElementType. It also returns null when the category is missing, outside the allowed set,
        /// or listed in InvalidCatsForCalcs. A null set falls back to the assembly categories.
        /// </summary>
        public static BIMProElement_Revit Create(Element element, BIMProElementPool elementPool, HashSet<BuiltInCategory> elementCategories)
        {
            elementCategories = elementCategories ?? CategoryHelpers.AssemblyCategories;

            if (element == null)
            {
                return null;
            }
            if (element.Document.GetElement(element.GetTypeId()) is ElementType == false)
            {
                return null;
            }
            if (element.Category == null || elementCategories.Contains((BuiltInCategory)element.Category.Id.GetValue_Integer()) == false)
            {
                return null;
            }
            if (element.Category != null && CategoryHelpers.InvalidCatsForCalcs.Contains((BuiltInCategory)element.Category.Id.GetValue_Integer()))
            {
                return null;
            }

            return new BIMProElement_Revit(element, elementPool);
        }

        /// <summary>
        /// Intersects all revit geometry with the given line.
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        internal List<XYZ> GetAllGeometryIntersections(SketchableView_Revit sketchableView, RevitLine line)
        {
            // Builds and caches this view's lines on first use; later calls reuse them.
            if (SketchableViewLines == null || SketchableViewLines.Count == 0 || !SketchableViewLines.ContainsKey(sketchableView))
            {
                SetViewLines(sketchableView: sketchableView);
            }

            var coords = new List<XYZ>();

            foreach (var editedLine in SketchableViewLines[sketchableView])
            {
                IntersectionResultArray results;
                // Only overlapping results count, and each view line contributes just its first
                // intersection point. Lines that touch no part of the given line add nothing, so
                // an empty list means no hit.
                if (editedLine.Intersect(line, out results) == SetComparisonResult.Overlap)
                {
                    if (results.Size > 0)
                    {
                        coords.Add(results[0].XYZPoint);
                    }
                }
            }

            return coords;
        }

        /// <summary>
        /// Gets the furthest BIMProElement from another within a collection.
        /// </summary>
        /// <param name="others"></param>
        /// <param name="coord"></param>
        /// <returns></returns>
        public static BIMProElement_Revit GetFurthest(IEnumerable<BIMProElement_Revit> others, XYZ coord)
        {
            // An empty sequence returns null. On equal distances the element met first is kept,
            // because only a strictly greater distance replaces it.
            BIMProElement_Revit furthest = null;
            foreach (BIMProElement_Revit other in others)
            {
                if (furthest == null)
                {
                    furthest = other;
                }
                else if (coord.DistanceTo(other.CenterXYZ) > coord.DistanceTo(furthest.CenterXYZ))
                {
                    furthest = other;
                }
            }
            return furthest;
        }


        /// <summary>
        /// Fabrication parts use their own IsBoughtOut. Other elements read an integer parameter,
        /// found by GUID, from the element type. A missing type or parameter gives false, and any
        /// nonzero integer gives true.
        /// </summary>
        private void SetBoughtOut()
        {
            // Get the Bought Out Parameter to see if part is available for purchase
            if (Element is FabricationPart fabricationElement)
            {
                new FieldValue
                {
                    FieldDefinition = new PropertyDefinition(nameof(FabricationPart.IsBoughtOut), typeof(bool).Name),
                    Value = fabricationElement.IsBoughtOut
                };
                IsBoughtOut = fabricationElement.IsBoughtOut;
            }
            else
            {
                var elementTypeId = Element.GetTypeId();
                var elementType = Element.Document.GetElement(elementTypeId) as ElementType;
                var fieldValue = new FieldValue
                {
                    FieldDefinition = new ParameterDefinition(nameof(IsBoughtOut), string.Empty, typeof(int).Name, "BoughtOut", string.Empty, Guid.Empty),
                    Value = elementType?.get_Parameter(new Guid("a8e2172b-f1bc-46ba-825a-8818341dcda1"))?.AsInteger()
                };

                var value = fieldValue?.Value as int?;
                // Convert.ToBoolean on an int is true for any nonzero value.
                IsBoughtOut = value.HasValue && value.HasValue && Convert.ToBoolean(value.Value);
            }
        }

        private void SetConnectionData_Unsorted(ObjectPool<ITraversable> elementPool)
        {
            ConnectorDatas = this.GetConnectionData_Unsorted(elementPool);
        }

        private void SetConnectionData_Sorted()
        {
            ConnectorDatas = this.GetConnectorCoordinates();
        }

        private void setDimensions()
        {
            // Always reset, so non-fabrication elements end with an empty list. Definitions for
            // which DimensionModel_Revit.Create returns null are skipped.
            DimensionModels = new List<DimensionModel>();

            FabricationConfiguration fabricationConfiguration = FabricationConfiguration.GetFabricationConfiguration(Element.Document);

            if (Element is FabricationPart part)
            {
                foreach (FabricationDimensionDefinition fabricationDimensionDefinition in part.GetDimensions())
                {
                    var result = Dimensions_Revit.DimensionModel_Revit.Create(part, fabricationDimensionDefinition);
                    if (result != null)
                    {
                        DimensionModels.Add(result);
                    }
                }
            }
        }

        internal void SetDimensionableReferences(IEnumerable<IDimensionableReference> dimensionableReferences)
        {
            // Keeps the caller's list when one is passed, otherwise copies. A null argument makes
            // ToList throw ArgumentNullException.
            _dimensionableReferences = dimensionableReferences as List<IDimensionableReference> ?? dimensionableReferences.ToList();
        }

        private void setFormType()
        {
            FormType = ElementUtils.GetFormType(Element, RevitElementType, false);
        }

        private ReadOnlyCollection<GeometryObject> SetGeometry()
        {
            return new ReadOnlyCollection<GeometryObject>(Element.GetGeometryObjects().ToList());
        }

        /// <summary>
        /// Replaces the model point list with coordinates derived from this element's geometry.
        /// </summary>
        internal void SetModelXyzs()
        {
            var document = Element.Document;

            if (Geometry == null || Geometry.Count == 0)
            {
                SetGeometry();
            }

            _modelXyzs = new List<XYZ>();
            _modelXyzs = GeometryUtils_4_4_2_2.GetCoordsByGeometry(this);

            // Null or empty results leave ModelXyZs on its previous wrapper.
            if (_modelXyzs != null && _modelXyzs.Count > 0)
            {
                ModelXyZs = new ReadOnlyCollection<XYZ>(_modelXyzs);
            }
        }

        private void setRevitElementType()
        {
            RevitElementType = GetRevitElementType(Element);
        }

        internal static BradeLia.Common.Enumerations.RevitElementType GetRevitElementType(Element element)
        {
            return ElementIdentification.GetRevitElementType(element);
        }

        /// <summary>
        /// Builds the element's outline in a view's coordinates as short lines, once per view. Only
        /// Visible and InvisibleStuff geometry is read, and loose points are used only for
        /// fabrication parts.
        /// </summary>
        internal void SetViewLines(SketchableView_Revit sketchableView)
        {
            if (_sketchableViewLines.ContainsKey(sketchableView))
            {
                return;
            }

            var retval = new List<RevitLine>();

            try
            {
                var document = Element.Document;

                if (Geometry == null || Geometry.Count == 0)
                {
                    SetGeometry();
                }

                var coords = new List<XYZ>();

                var validVisibilities = new HashSet<Visibility>() { Visibility.Visible, Visibility.InvisibleStuff };

                foreach (var geom in Geometry.Where(p => validVisibilities.Contains(p.Visibility) &&
                (Element is FabricationPart || (p is Point) == false)).ToList())
                {
                    if (geom is Point point && point.Coord != null)
                    {
                        coords.Add(point.Coord);
                    }
                    else if (geom is Solid solid)
                    {
                        // Straight MEP curves keep every tessellated edge point, since their
                        // outline is simple.
                        if (Element is MEPCurve && IsStraight)
                        {
                            foreach (Edge edge in solid.Edges)
                            {
                                foreach (var coord in edge.AsCurve().Tessellate())
                                {
                                    coords.Add(coord);
                                }
                            }
                        }
                        else if (Element is FamilyInstance)
                        {
                            // Family instance solids keep about 5% of their edge points. For 130
                            // points, multiple = Convert.ToInt32(6.5) = 6, because Convert rounds
                            // half to even. That keeps indices 0, 6, …, 126, or 22 points. Under
                            // 10 points the step rounds to 0, is raised to 1, and every point is
                            // kept.
                            var coordsOtherSolids = new List<XYZ>();

                            foreach (Edge edge in solid.Edges)
                            {
                                coordsOtherSolids.AddRange(edge.AsCurve().Tessellate());
                            }

                            double percentSampling = .05;
                            int multiple = Convert.ToInt32(coordsOtherSolids.Count * percentSampling);

                            if (multiple < 1)
                            {
                                multiple = 1;
                            }

                            for (int i = 0; i < coordsOtherSolids.Count; i += multiple)
                            {
                                coords.Add(coordsOtherSolids[i]);
                            }
                        }
                    }
                    else if (geom is Mesh mesh && IsFlange)
                    {
                        double percentSampling = .05;
                        int multiple = Convert.ToInt32(mesh.Vertices.Count * percentSampling);
                        if (multiple < 1)
                        {
                            multiple = 1;
                        }
                        for (int i = 0; i < mesh.Vertices.Count; i += multiple)
                        {
                            coords.Add(mesh.Vertices[i]);
                        }
                    }
                }

                // Points are moved into view coordinates, then joined into lines using Revit's
                // short curve tolerance as the minimum length.
                retval = GeometryUtils_4_4_2_2.ConvertCoordsToLines(GenericAnnotations.TranslateCoordsToView(sketchableView, coords), document.Application.ShortCurveTolerance);

                _sketchableViewLines.Add(sketchableView, retval);
                SketchableViewLines = new ReadOnlyDictionary<SketchableView_Revit, List<RevitLine>>(_sketchableViewLines);
            }
            catch (SEHException exception)
            {
                // Nothing is cached after an SEHException, so a later call tries this view again.
                Log.Instance.Error(exception, "SetViewLines SEHException");
            }
            catch (Exception exception)
            {
                // Other failures cache an empty list, so later calls return quickly with no lines
                // instead of retrying.
                if (_sketchableViewLines.ContainsKey(sketchableView) == false)
                {
                    _sketchableViewLines.Add(sketchableView, new List<RevitLine>());
                }
                Log.Instance.Error(exception);
            }
        }

        /// <summary>
        /// Makes sure model points exist, then translates them into this view's coordinates once
        /// and caches the result per view.
        /// </summary>
        internal void SetViewXyzs(SketchableView_Revit sketchableView)
        {
            if (Geometry == null || Geometry.Count == 0)
            {
                SetGeometry();
            }
            if (ModelXyZs == null || ModelXyZs.Count == 0)
            {
                SetModelXyzs();
            }

            if (SketchableViewXyzs != null && SketchableViewXyzs.Count > 0 && SketchableViewXyzs.ContainsKey(sketchableView))
            {
                return;
            }

            var retVal = GenericAnnotations.TranslateCoordsToView(sketchableView, _modelXyzs);
            // The early return above prevents a duplicate key here, which Dictionary.Add would
            // reject.
            _sketchableViewXyzs.Add(sketchableView, retVal);
            SketchableViewXyzs = new ReadOnlyDictionary<SketchableView_Revit, List<XYZ>>(_sketchableViewXyzs);
        }

        /// <summary>
        /// Only resets the geometry; cached view lines and points are left as they were.
        /// </summary>
        internal void RefreshGeometry()
        {
            _geometry = new Lazy<ReadOnlyCollection<GeometryObject>>(SetGeometry);
        }
    }

    /// <summary>
    /// Holds connector size in one of two forms: diameter for round profiles, or width and height
    /// for rectangular and oval ones.
    /// </summary>
    internal class ConnectorSizeData
    {
        public double Diameter { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        /// <summary>
        /// Reads the first connector after sorting by id and throws when the element has none.
        /// </summary>
        public static ConnectorSizeData Read(Element element)
        {
            var connectors = element.GetConnectorsSortedById(true);
            if (connectors.Count == 0)
            {
                throw new ArgumentException("Element does not have valid connectors.");
            }
            return Read(connectors.First());
        }

        public static ConnectorSizeData Read(Connector connector)
        {
            var sizeData = new ConnectorSizeData();

            // Diameter is twice the radius, so radius 0.25 gives 0.5. Shapes other than round,
            // rectangular and oval leave every value at zero, which Write then rejects.
            if (connector.Shape == ConnectorProfileType.Round)
            {
                sizeData.Diameter = connector.Radius * 2;
            }
            else if (connector.Shape == ConnectorProfileType.Rectangular || connector.Shape == ConnectorProfileType.Oval)
            {
                sizeData.Height = connector.Height;
                sizeData.Width = connector.Width;
            }

            return sizeData;
        }

        /// <summary>
        /// Validates before the loop, so when no size is set no connector is changed.
        /// </summary>
        public void Write(List<Connector> connectors)
        {
            if (Diameter == 0)
            {
                if (Width == 0 || Height == 0)
                {
                    throw new Exception("Size Data has not been set.");
                }
            }

            foreach (var connector in connectors)
            {
                Write(connector);
            }

        }
        /// <summary>
        /// A size counts as set when the diameter is nonzero, or when both width and height are
        /// nonzero. A positive diameter writes the radius as half of it, so 0.5 becomes 0.25.
        /// Otherwise width and height are written.
        /// </summary>
        public void Write(Connector connector)
        {
            if (Diameter == 0)
            {
                if (Width == 0 || Height == 0)
                {
                    throw new Exception("Size Data has not been set.");
                }
            }

            if (Diameter > 0)
            {
                connector.Radius = 0.5 * Diameter;
            }
            else
            {
                connector.Height = Height;
                connector.Width = Width;
            }
        }
    }

    internal class CoordinateModel_Revit : CoordinateModel
    {
        internal XYZ Coordinate { get; set; }

        /// <summary>
        /// Copies the point into X, Y and Z and clears the size fields, since a bare coordinate has
        /// no connector size.
        /// </summary>
        internal CoordinateModel_Revit(XYZ coordinate, string coordinateDescription, string description, string geometryType, int? endTypeId)
            : this()
        {
            Coordinate = coordinate;
            Diameter = null;
            EndTypeId = endTypeId;
            GeometryModel = new GeometryModel()
            {
                CoordinateDescription = coordinateDescription,
                Description = description,
                GeometryType = geometryType,
            };
            IsConnector = false;
            Length = null;
            Shape = null;
            Width = null;
            X = coordinate.X;
            Y = coordinate.Y;
            Z = coordinate.Z;
        }

        public CoordinateModel_Revit()
        {
        }

        /// <summary>
        /// Builds an unbound line through Coordinate along direction and projects both points onto
        /// it. The sign is positive when the step from this point's projection to the other's
        /// points along the normalized direction, and negative otherwise. The size comes from the
        /// DistanceTo overload that takes the line.
        /// </summary>
        public double DistanceToSigned(XYZ other, XYZ direction)
        {
            var line = RevitLine.CreateUnbound(Coordinate, direction);
            var otherToThis = line.Project(Coordinate).XYZPoint.DirectionTo(line.Project(other).XYZPoint);
            return (direction.Normalize().IsAlmostEqualTo(otherToThis) ? 1 : -1) * Coordinate.DistanceTo(other, line);
        }
    }

    public class ParameterMap
    {
        public string BIMProName { get; set; }

        public string BIMProSource { get; set; }

        public string ParameterName { get; set; }

        public ParameterMap()
        {
        }

        /// <summary>
        /// ParameterName plays no part in equality; two maps match on BIMProName and BIMProSource
        /// alone.
        /// </summary>
        public override bool Equals(object obj)
        {
            var parameterMap = obj as ParameterMap;
            if (parameterMap == null)
            {
                return false;
            }
            return BIMProName == parameterMap.BIMProName &&
                   BIMProSource == parameterMap.BIMProSource;
        }

        /// <summary>
        /// Hashes the same two fields that Equals compares, so equal maps give equal hash codes, as
        /// dictionaries and hash sets require.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -1896315901;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(BIMProName);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(BIMProSource);
            return hashCode;
        }
    }
}
