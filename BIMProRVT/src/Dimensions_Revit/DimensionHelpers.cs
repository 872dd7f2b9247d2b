/*
 * Creates and filters Revit dimensions for views: it turns prepared dimension definitions into
 * dimensions, dimensions neighbouring parallel grids, and dimensions straight MEP or fabrication
 * elements to their nearest parallel grid. GetLinearGrids supplies the grids for both the
 * grid-to-grid path and AddLayoutDimensions, and GetClosestParallelGrid picks the grid that
 * AddLayoutDimension measures from. AddLayoutDimensions first creates every candidate dimension,
 * then deletes the ones that repeat an earlier one. GetColinearAndParallel is a separate filter
 * that keeps one straight element for each line that several elements share. The methods that
 * create or delete elements change the document, so under the Revit API they must run inside an
 * open transaction.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using BradeLia.Common.Enumerations;
using BradeLia.Common;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;
using Document = Autodesk.Revit.DB.Document;
using Dimension = Autodesk.Revit.DB.Dimension;
using Element = Autodesk.Revit.DB.Element;
using FabrictationPart = Autodesk.Revit.DB.FabricationPart;
using ModelCurve = Autodesk.Revit.DB.ModelCurve;
using Parameter = Autodesk.Revit.DB.Parameter;
using Line = Autodesk.Revit.DB.Line;
using Point = Autodesk.Revit.DB.Point;
using Reference = Autodesk.Revit.DB.Reference;
using Dimensions.Common.Interfaces;
using Dimensions_Revit;
using RevitElement = Autodesk.Revit.DB.Element;
using Grid = Autodesk.Revit.DB.Grid;
using View = Autodesk.Revit.DB.View;
using Level = Autodesk.Revit.DB.Level;
using ViewFrames_Revit;
using ObroLix.HELPERS.Extensions;
using ElementUtils = ObroLix.HELPERS.ElementUtils;

namespace Dimensions_Revit
{
    /// <summary>
    /// Static helpers with no state of their own; each method reads or changes only the document
    /// reached through its arguments.
    /// </summary>
    internal class DimensionHelpers
    {
        /// <summary>
        /// Builds one dimension for each definition that passes the filter and returns those
        /// created, in input order. A definition that throws is logged and skipped, so one bad
        /// definition does not stop the rest.
        /// </summary>
        internal static List<Dimension> CreateDimensionsByView(IEnumerable<DimensionDefinition_Revit> dimensionDefinitions, SketchableView_Revit sketchableView, Document doc)
        {
            List<Dimension> _resultList = new List<Dimension>();

            // A definition is dimensioned only when it has a text line and at least two
            // references. Both its model length and its length as seen in the view must also
            // exceed the application's short curve tolerance; shorter ones are skipped rather than
            // attempted.
            Func<DimensionDefinition_Revit, ReferenceArray, bool> _whereFilter = (_dimDefinition, _referenceArray) =>
                                _dimDefinition.TextLine != null &&
                                _referenceArray != null &&
                                _referenceArray.Size > 1 &&
                                _dimDefinition.Length > doc.Application.ShortCurveTolerance &&
                                _dimDefinition.GetLengthInView(sketchableView) > doc.Application.ShortCurveTolerance;

            foreach (DimensionDefinition_Revit dimDefinition in dimensionDefinitions)
            {
                Dimension newDim = null;
                try
                {
                    ReferenceArray refArray = dimDefinition.LeftToRightReferences.GetReferenceArray();

                    if (!_whereFilter(dimDefinition, refArray))
                        continue;

                    if (dimDefinition.Plane != null)
                    {
                        // Only 3D views get a sketch plane built from the definition's plane; for
                        // other views the plane is ignored.
                        if (sketchableView.View is View3D _viw3D)
                        {
                            _viw3D.SketchPlane = SketchPlane.Create(doc, dimDefinition.Plane);
                         }
                    }
                        
                    // If the rule is not linear options, _dimRule is null and the next access
                    // throws; the catch logs it and the definition is skipped.
                    var _dimRule = dimDefinition.Builder.Rule as IDimensionOptions_Linear;

                    dimDefinition.SketchableView = sketchableView;
                    BIMPro_DimensionType Dt = new BIMPro_DimensionType(_dimRule.DimensionType, doc);
                    // From here on the dimension exists in the document. If a later step throws,
                    // newDim is still non-null and the dimension is still added to the result.
                    newDim = doc.Create.NewDimension(sketchableView.View, dimDefinition.TextLine, refArray, Dt.DimensionType);
                    dimDefinition.SetDimension(newDim);

                    // The parameter returned by the offset step is what IsBaseline inspects, so
                    // these two calls must stay in this order.
                    var _parameter = newDim.SetBaselineOffset(Dt, dimDefinition, _dimRule.AddBelowText);
                    var _isBaseLine = newDim.IsBaseline(_parameter);

                    // Below text is added only when IsBaseline yields a value and the rule's
                    // AddBelowText flag is set.
                    if (_isBaseLine.HasValue && _dimRule.AddBelowText)
                        newDim.AddBelowText(dimDefinition, refArray, _isBaseLine.Value);
                }
                catch (Exception e)
                {
                    BradeLia.Logging.Log.Instance.Error(e);
                }
                if (newDim != null)
                    _resultList.Add(newDim);
            }

            return _resultList;
        }

        /// <summary>
        /// Creates a floor plan view on the first level found when the document has no plan view
        /// that is neither a template nor tied to an assembly. If no level exists, nothing is
        /// created.
        /// </summary>
        internal static void AddProjectPlanViewIfNoneExist(Document _doc)
        {
            // Templates and assembly views are excluded, so a document holding only those still
            // gets a new plan.
            var _planViews = new FilteredElementCollector(_doc)
                    .OfClass(typeof(ViewPlan))
                    .OfType<ViewPlan>()
                    .Where(x => !x.IsTemplate)
                    .Where(x => x.AssociatedAssemblyInstanceId == ElementId.InvalidElementId);

            if (!_planViews.Any())
            {
                var _allViews = new FilteredElementCollector(_doc).OfClass(typeof(ViewFamilyType));

                // The first floor plan view family type is used, and the level is the first one
                // the collector yields rather than the lowest one.
                ViewFamilyType newViewType = _allViews.Cast<ViewFamilyType>()
                .FirstOrDefault(vft => vft.ViewFamily == ViewFamily.FloorPlan);

                var levelCollector = new FilteredElementCollector(_doc)
                .OfClass(typeof(Level));

                var _planLevel = levelCollector.Cast<Level>().FirstOrDefault()?.Id;

                if (_planLevel != null)
                {

                    ViewPlan.Create(_doc, newViewType.Id, _planLevel);

                }
            }
        }
        /// <summary>
        /// Returns the grid in grids whose line runs parallel or antiparallel to direction in plan
        /// and lies nearest to coord. Returns null when grids is empty or none is parallel, and
        /// grids whose curve is not a Line are skipped.
        /// </summary>
        public static Grid GetClosestParallelGrid(List<Grid> grids, XYZ coord, XYZ direction)
        {
            if (grids == null || grids.Count == 0)
                return null;

            Document doc = grids.First().Document;
            Grid _closestParrallelGrids = null;

            List<Grid> _parrallelGrids = new List<Grid>();
            foreach (Grid grid in grids)
            {
                Line gridLine = grid.Curve as Line;
                if (gridLine == null)
                    continue;

                // Only the direction's X and Y are kept, so the match is made in plan. For
                // example, a grid along (1,0,0) matches a direction of (1,0,0) or (-1,0,0) within
                // the angle tolerance.
                XYZ _flatenDirection = new XYZ(direction.X, direction.Y, 0);

                if (gridLine.Direction.IsAlmostEqualTo(_flatenDirection, doc.Application.AngleTolerance) ||
                    gridLine.Direction.IsAlmostEqualTo(_flatenDirection.Negate(), doc.Application.AngleTolerance))
                {
                    _parrallelGrids.Add(grid);
                }
            }
            // A single parallel grid is taken directly. With several, the loop below keeps the one
            // with the smallest Line.Distance to coord, and when distances are equal the earlier
            // grid in the list stays.
            if (_parrallelGrids.Count == 0)
            {
                _closestParrallelGrids = null;
            }
            else if (_parrallelGrids.Count == 1)
            {
                _closestParrallelGrids = _parrallelGrids.First();
            }

            if (_closestParrallelGrids == null)
            {
                foreach (Grid _grid in _parrallelGrids)
                {
                    if (_closestParrallelGrids == null)
                    {
                        _closestParrallelGrids = _grid;
                    }
                    else if ((_grid.Curve as Line).Distance(coord) < (_closestParrallelGrids.Curve as Line).Distance(coord))
                    {
                        _closestParrallelGrids = _grid;
                    }
                }
            }
            return _closestParrallelGrids;
        }

        /// <summary>
        /// Collects every grid in the document and hands them to the list overload.
        /// </summary>
        public static List<Grid> GetLinearGrids(Document doc)
        {
            return GetLinearGrids(new FilteredElementCollector(doc).OfClass(typeof(Grid)).Cast<Grid>().ToList());
        }

        /// <summary>
        /// Drops curved grids and sorts the rest by name as strings, so a grid named "10" comes
        /// before one named "2".
        /// </summary>
        public static List<Grid> GetLinearGrids(List<Grid> grids)
        {
            return grids.Where(grid => !grid.IsCurved).OrderBy(grid => grid.Name).ToList();
        }
        /// <summary>
        /// Dimensions all straight grids in the document with the default dimension type and
        /// discards the returned list.
        /// </summary>
        public static void AddGridToGridDimension(Document doc, View view)
        {
            AddGridToGridDimension(GetLinearGrids(doc), doc, view);
        }

        /// <summary>
        /// Groups grids by direction, sorts each group across its direction and dimensions each
        /// adjacent pair. A null dimensionType uses the overload without a type.
        /// </summary>
        public static List<Dimension> AddGridToGridDimension(List<Grid> grids, Document doc, View view, DimensionType dimensionType = null)
        {
            // Each key is the direction of the first grid seen in its group. A later grid joins
            // the first key it is parallel or antiparallel to within the angle tolerance,
            // otherwise it starts a new group.
            Dictionary<XYZ, List<Grid>> _colinealGrids = new Dictionary<XYZ, List<Grid>>();
            List<Dimension> _gridDimensions = new List<Dimension>();
            foreach (Grid grid in grids)
            {
                // Every grid passed in must have a straight curve, as GetLinearGrids ensures, or
                // gridLine is null and the next line throws.
                Line gridLine = grid.Curve as Line;
                XYZ coord1 = gridLine.GetEndPoint(0);
                XYZ coord2 = gridLine.GetEndPoint(1);

                Line bound_grid_line = Line.CreateBound(coord1, coord2);

                bool _keyExist = false;
                foreach (KeyValuePair<XYZ, List<Grid>> _kvP in _colinealGrids)
                {
                    if (gridLine.Direction.IsAlmostEqualTo(_kvP.Key, doc.Application.AngleTolerance) ||
                        gridLine.Direction.IsAlmostEqualTo(_kvP.Key.Negate(), doc.Application.AngleTolerance))
                    {
                        _colinealGrids[_kvP.Key].Add(grid);
                        _keyExist = true;
                        break;
                    }
                }
                if (!_keyExist)
                    _colinealGrids.Add(gridLine.Direction, new List<Grid>() { grid });
            }

            foreach (var kvP in _colinealGrids)
            {
                XYZ pickPoint = kvP.Value.FirstOrDefault()?.Curve.GetEndPoint(0);
                // Crossing the group direction with Z gives a horizontal vector perpendicular to
                // the grids. A line running 1000 units each way along it from the first grid's
                // start point is the axis the grids are sorted along; for grids along X this axis
                // runs along Y.
                XYZ intersectingXYZ = kvP.Key.CrossProduct(XYZ.BasisZ);
                Line rotatedtBoundLine = Line.CreateBound(pickPoint.Add(intersectingXYZ.Multiply(1000)), pickPoint.Add(intersectingXYZ.Negate().Multiply(1000)));
                var rotatedList = kvP.Value.SortAlongLine(rotatedtBoundLine, x => x.Curve.GetEndPoint(0)).ToList();

                // Each grid is paired with the one after it in sorted order. For example, grids
                // sorted as A, B, C give dimensions A–B and B–C, and C, being last, gets none.
                foreach (Grid _grid in rotatedList)
                {
                    int count = rotatedList.Count;
                    // The current grid is found again by its name, so if two grids share a name,
                    // the first one in sorted order is used.
                    string _gridName = _grid.LookupParameter("Name").AsString();
                    Grid _rotatedMaxGrid = rotatedList.FirstOrDefault(p => p.Name == _gridName);
                    int maxGridIndex = rotatedList.IndexOf(_rotatedMaxGrid) + 1;

                    if (maxGridIndex <= count - 1)
                    {
                        var minGrid = rotatedList[maxGridIndex];
                        view.Document.Regenerate();

                        // Each end point is the origin of the first Line in the grid's geometry as
                        // shown in this view. If either grid yields no such line, that pair is
                        // skipped.
                        var endPoint1 = GeometryUtils_4_4_2_2.GetGeometryObjects(view, _rotatedMaxGrid)?.OfType<Line>()?.FirstOrDefault()?.Origin;
                        var endPoint2 = GeometryUtils_4_4_2_2.GetGeometryObjects(view, minGrid)?.OfType<Line>()?.FirstOrDefault()?.Origin;

                        if (endPoint1 != null && endPoint2 != null)
                        {
                            // When the two points are within the short curve tolerance, the method
                            // returns the dimensions made so far and does not visit the remaining
                            // pairs or groups.
                            if (endPoint1.DistanceTo(endPoint2) <= _grid.Document.Application.ShortCurveTolerance)
                                 return _gridDimensions;
                            
                            Line gline2 = Line.CreateBound(endPoint1, endPoint2);

                            ReferenceArray refArray = new ReferenceArray();
                            refArray.Append(new Reference(_rotatedMaxGrid));
                            refArray.Append(new Reference(minGrid));

                            Dimension maxMinGridDim = dimensionType == null ? _grid.Document.Create.NewDimension(view, gline2, refArray) : _grid.Document.Create.NewDimension(view, gline2, refArray, dimensionType);
                            _gridDimensions.Add(maxMinGridDim);
                        }
                    }
                }
            }
            return _gridDimensions;
        }


        /// <summary>
        /// Dimensions a straight element to the nearest grid parallel to it. Returns null when the
        /// element is too short in plan, no parallel grid exists, or no reference to the element is
        /// found.
        /// </summary>
        public static Dimension AddLayoutDimension(List<Grid> grids, View view, Element element, DimensionType dimensionType)
        {
            // Curve connectors are excluded, and First and Last below need at least one remaining
            // connector or they throw.
            List<Connector> _connectors = Connectors.GetConnectorsSortedById(element, true).Where(p => p.ConnectorType != ConnectorType.Curve).ToList();
            XYZ coord1 = _connectors.First().Origin;

            // The last connector is moved to the first connector's height, so the line measures
            // plan length. For example, connectors at (0,0,0) and (0,0,10) collapse to one point
            // and the method returns null.
            XYZ coord2 = new XYZ(_connectors.Last().Origin.X, _connectors.Last().Origin.Y, _connectors.First().Origin.Z);

            if (coord1.DistanceTo(coord2) <= element.Document.Application.ShortCurveTolerance)
                return null;

            Line bound_line = Line.CreateBound(coord1, coord2);

            Grid closestElementGrid = GetClosestParallelGrid(grids, bound_line.Origin, bound_line.Direction);

            if (closestElementGrid == null)
                return null;

            // The grid line's origin is the point used to choose which part of the element is
            // referenced.
            XYZ gridPoint = (closestElementGrid.Curve as Line).Origin;

            // The shape of the first connector decides how the element is referenced.
            Connector _connector = _connectors.FirstOrDefault();

            Reference elementReference = null;

            // Fabrication parts are split by category id. In the first category, rectangular
            // profiles use the geometry closest to the grid point, and round or oval profiles use
            // the line ending at the connector. The second category always uses that line, and
            // each reference is converted to a long reference of the element.
            if (element is FabricationPart && element.Category.Id.GetValue_Integer() == -2008193)
            {
                if (_connector.Shape == ConnectorProfileType.Rectangular)
                {
                    elementReference = GeometryUtils_4_4_2_2.GetClosestPoint((element as FabricationPart), gridPoint).Reference.ConvertToLongReference(element);
                }
                else if ((_connector.Shape == ConnectorProfileType.Round || _connector.Shape == ConnectorProfileType.Oval))
                {
                    elementReference = GeometryUtils_4_4_2_2.GetLineByEndCoord(element as FabricationPart, _connector.Origin, false).Reference.ConvertToLongReference(element);
                }
            }
            else if (element is FabricationPart && element.Category.Id.GetValue_Integer() == -2008208)
            {
                elementReference = GeometryUtils_4_4_2_2.GetLineByEndCoord(element as FabricationPart, _connector.Origin, false).Reference.ConvertToLongReference(element);
            }
            else if (element is MEPCurve)
            {
                if (_connector.Shape == ConnectorProfileType.Rectangular)
                {
                    elementReference = GeometryUtils_4_4_2_2.GetClosestParallelEdge((element as MEPCurve), gridPoint, bound_line.Direction).Reference;
                }
                else if (_connector.Shape == ConnectorProfileType.Round || _connector.Shape == ConnectorProfileType.Oval)
                {
                    elementReference = (GeometryUtils_4_4_2_2.GetLines(view, element).FirstOrDefault() as Curve).Reference;
                }
            }

            // Any other element type or profile shape leaves the reference null, and no dimension
            // is made.
            if (elementReference == null)
                return null;

            // Crossing the element direction with the view direction gives a dimension line across
            // the element in the view plane, so the dimension measures the perpendicular gap
            // between grid and element. In a view with direction (0,0,1), an element along X gets
            // a line along -Y.
            XYZ translatedDirection = bound_line.Direction.CrossProduct(view.ViewDirection);

            Line translatedBoundLine = Line.CreateUnbound(bound_line.Origin, translatedDirection);

            ReferenceArray refArray = new ReferenceArray();
            refArray.Append(new Reference(closestElementGrid));
            refArray.Append(elementReference);

            if (dimensionType != null)
                return element.Document.Create.NewDimension(view, translatedBoundLine, refArray, dimensionType);
            else
                return element.Document.Create.NewDimension(view, translatedBoundLine, refArray);
        }

        /// <summary>
        /// Dimensions every straight element to its nearest parallel grid, then removes repeated
        /// dimensions. Elements that are not straight, or that yield no dimension, are skipped.
        /// </summary>
        public static List<Dimension> AddLayoutDimensions(View view, List<Element> elements, DimensionType dimensionType)
        {
            List<Dimension> _dimensions = new List<Dimension>();
            List<Dimension> _resultDims = new List<Dimension>();

            var _grids = GetLinearGrids(view.Document);
            foreach (var element in elements)
            {
                var revitElementType = BIMProElement_Revit.GetRevitElementType(element);


                // The form type comes from the element and its Revit type, and only straight forms
                // are dimensioned.
                if (Elements.FormTypes.IsStraight(ElementUtils.GetFormType(element, revitElementType, false)))
                {
                    Dimension dim = AddLayoutDimension(_grids, view, element, dimensionType);

                    if (dim != null)
                    {
                        _dimensions.Add(dim);
                    }
                }
            }
            // A dimension counts as a repeat when its value is within 1e-9 of a kept one and its
            // references, compared by stable representation, match in the same order. It also
            // counts as a repeat when its references match in swapped order. The first of each set
            // of repeats is kept.
            foreach (Dimension _dim in _dimensions)
            {
                if (_resultDims.Count == 0)
                {
                    _resultDims.Add(_dim);
                }
                else
                {
                    bool _exist = false;
                    foreach (Dimension _resDim in _resultDims)
                    {
                        if ((Math.Abs(_resDim.Value.Value - _dim.Value.Value) <= 0.000000001) &&
                            (_dim.References[0].ConvertToStableRepresentation(_dim.Document) == _resDim.References[0].ConvertToStableRepresentation(_dim.Document) &&
                            (_dim.References[1].ConvertToStableRepresentation(_dim.Document) == _resDim.References[1].ConvertToStableRepresentation(_dim.Document))) ||
                            (_dim.References[1].ConvertToStableRepresentation(_dim.Document) == _resDim.References[0].ConvertToStableRepresentation(_dim.Document) &&
                             (_dim.References[0].ConvertToStableRepresentation(_dim.Document) == _resDim.References[1].ConvertToStableRepresentation(_dim.Document))))
                        {
                            _exist = true;
                            break;
                        }
                    }
                    if (!_exist)
                    {
                        _resultDims.Add(_dim);
                    }
                }
            }

            // Duplicates are deleted from the document, and only the kept dimensions are
            // returned.
            foreach (var _dim in _dimensions)
            {
                if (!_resultDims.Any(p => p.Id.Equals(_dim.Id)))
                {
                    _dim.Document.Delete(_dim.Id);
                }
            }

            return _resultDims;
        }

        /// <summary>
        /// Returns one straight element per line position. Elements are grouped by plan direction,
        /// then within each group an element is kept only when no element kept so far lies on its
        /// line.
        /// </summary>
        public static List<BIMProElement_Revit> GetColinearAndParallel(Document doc, List<BIMProElement_Revit> elements)
        {
            // First, we group the colinear elements together
            IEnumerable<BIMProElement_Revit> straightElements = elements.Where(p => p.IsStraight).ToList();
            List<List<BIMProElement_Revit>> _groupedColinearElements = new List<List<BIMProElement_Revit>>();
            List<BIMProElement_Revit> _result = new List<BIMProElement_Revit>();
            HashSet<BIMProElement_Revit> _alreadyCheckedElements = new HashSet<BIMProElement_Revit>();
            foreach (BIMProElement_Revit element in straightElements)
            {
                if (!_alreadyCheckedElements.Contains(element))
                {
                    _alreadyCheckedElements.Add(element);
                    // Each straight element must have a LocationCurve whose curve is a Line, or a
                    // cast yields null and the next access throws.
                    Line _elementLine = (element.Element.Location as LocationCurve).Curve as Line;
                    // The direction is flattened to plan, so a vertical element has zero plan
                    // direction and is left out of every group.
                    XYZ elementDirection = new XYZ(_elementLine.Direction.X, _elementLine.Direction.Y, 0);

                    if (elementDirection.IsAlmostEqualTo(XYZ.Zero))
                        continue;

                    bool keyExists = false;
                    // Groups are matched through their first element, comparing parallel or
                    // antiparallel plan directions with the default tolerance, so an element joins
                    // the first group it matches.
                    foreach (List<BIMProElement_Revit> _elements in _groupedColinearElements)
                    {
                        BIMProElement_Revit _firstElement = _elements.FirstOrDefault();
                        if (_firstElement == null || element.Equals(_firstElement))
                            continue;

                        _alreadyCheckedElements.Add(_firstElement);

                        Line _firstElementLine = (_firstElement.Element.Location as LocationCurve).Curve as Line;
                        XYZ firstElementDirection = new XYZ(_firstElementLine.Direction.X, _firstElementLine.Direction.Y, 0);

                        if (firstElementDirection.IsAlmostEqualTo(XYZ.Zero))
                            continue;

                        if (elementDirection.IsAlmostEqualTo(firstElementDirection) ||
                            elementDirection.IsAlmostEqualTo(firstElementDirection.Negate()))
                        {
                            _elements.Add(element);
                            keyExists = true;
                            break;
                        }
                    }
                    if (!keyExists)
                        _groupedColinearElements.Add(new List<BIMProElement_Revit>() { element });
                }
            }

            foreach (List<BIMProElement_Revit> _elements in _groupedColinearElements)
            {
                List<BIMProElement_Revit> _alreadyAdded = new List<BIMProElement_Revit>();
                foreach (BIMProElement_Revit element in _elements)
                {
                    if (!_alreadyAdded.Contains(element))
                    {
                        _alreadyAdded.Add(element);
                        Line _elementLine = (element.Element.Location as LocationCurve).Curve as Line;

                        // The element's line is extended 10000 units each way, so distances are
                        // measured to the extended line rather than to the element's own segment.
                        XYZ point1 = _elementLine.Origin.Add(_elementLine.Direction.Multiply(10000));
                        XYZ point2 = _elementLine.Origin.Add(_elementLine.Direction.Multiply(-10000));

                        if (point1.IsAlmostEqualTo(point2, doc.Application.ShortCurveTolerance))
                            continue;

                        Line boundLine = Line.CreateBound(point1, point2);

                        bool AlreadyAdded = false;
                        if (_result.Count == 0)
                        {
                            _result.Add(element);
                        }
                        else
                        {
                            // Kept elements from every group are checked, not only this group's,
                            // but kept elements with a vertical line are not compared. For each of
                            // the others, the kept line's end points take the extended line's end
                            // heights. The element counts as covered when the origin of that
                            // adjusted line lies within 0.0052083333 of the extended line.
                            foreach (var _res in _result)
                            {
                                Line _resLine = (_res.Element.Location as LocationCurve).Curve as Line;
                                if (!_resLine.Direction.IsAlmostEqualTo(XYZ.BasisZ) &&
                                    !_resLine.Direction.IsAlmostEqualTo(XYZ.BasisZ.Negate()))
                                {

                                    XYZ resPoint1 = new XYZ(_resLine.GetEndPoint(0).X, _resLine.GetEndPoint(0).Y, boundLine.GetEndPoint(0).Z);
                                    XYZ resPoint2 = new XYZ(_resLine.GetEndPoint(1).X, _resLine.GetEndPoint(1).Y, boundLine.GetEndPoint(1).Z);
                                    if (resPoint1.IsAlmostEqualTo(resPoint2, doc.Application.ShortCurveTolerance))
                                        continue;

                                    Line rotatedResultLine = Line.CreateBound(resPoint1, resPoint2);

                                    if (boundLine.Distance(rotatedResultLine.Origin) <= 0.0052083333)
                                    {
                                        AlreadyAdded = true;
                                        break;
                                    }
                                }
                            }
                            if (!AlreadyAdded)
                            {
                                _result.Add(element);
                            }
                        }
                    }
                }
            }
            // Kept elements stay in group order, with groups ordered by first appearance and each
            // group in input order.
            return _result;
        }
    }
}
