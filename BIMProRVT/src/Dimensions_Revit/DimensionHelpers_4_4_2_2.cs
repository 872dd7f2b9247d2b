/*
 * Creates Revit dimensions in three ways: from prepared definitions in a view, between
 * neighbouring parallel grids, and from straight MEP or fabrication elements to their nearest
 * parallel grid, where repeated layout dimensions are then deleted. It can also add a floor plan
 * when the document has none, and it can reduce straight elements to one per colinear run.
 * GetLinearGrids supplies the grid lists that the grid-to-grid and layout methods consume.
 * GetClosestParallelGrid chooses the grid for each layout dimension. Every creating method calls
 * Document.Create or Delete, so the caller must already hold an open Revit transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Dimensions.Common.Interfaces;
using Elements;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Views;
using BradeLia.Common.Enumerations;
using BradeLia.Logging;
using BradeLia.Revit;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Revit.ElementDistillation;

namespace Dimensions_Revit
{
    internal class DimensionHelpers_4_4_2_2
    {

        /// <summary>
        /// Returns only the dimensions that were created. A definition that fails validation or
        /// throws is skipped, so the list can be shorter than the input.
        /// </summary>
        internal static List<Autodesk.Revit.DB.Dimension> CreateDimensionsByView(IEnumerable<DimensionDefinition_4_4_2_2> dimensionDefinitions, SketchableView_4_4_2_2 sketchableView, Document doc)
        {
            List<Autodesk.Revit.DB.Dimension> _ret = new List<Autodesk.Revit.DB.Dimension>();
            // A dimension needs a text line and at least two references. The definition must also
            // be longer than ShortCurveTolerance both in the model and as seen in the view. For
            // example, a run viewed end-on has near-zero length in the view and is skipped.
            Func<DimensionDefinition_4_4_2_2, bool> isValidDefinition = (_dimDefinition) =>
            {
                return _dimDefinition.TextLine != null && _dimDefinition.ReferenceArray != null && _dimDefinition.ReferenceArray.Size > 1 &&
                _dimDefinition.Length > doc.Application.ShortCurveTolerance && _dimDefinition.GetLengthInView(sketchableView) > doc.Application.ShortCurveTolerance;
            };
            foreach (DimensionDefinition_4_4_2_2 definition in Enumerable.Where<DimensionDefinition_4_4_2_2>(dimensionDefinitions, isValidDefinition))
            {
                Autodesk.Revit.DB.Dimension revitDimension = null;

                try
                {
                    if (definition.Plane != null)
                    {
                        // The definition's plane only matters in 3D views, where a new SketchPlane
                        // element is created from it for each definition. In plan and section
                        // views the plane is ignored.
                        if (sketchableView.View is View3D _3dView)
                        {
                            _3dView.SketchPlane = SketchPlane.Create(doc, definition.Plane);
                        }
                    }
                    // If the rule is not a linear options object, _options is null and reading
                    // DimensionType throws. The catch below then logs the error and moves on to
                    // the next definition.
                    IDimensionOptions_Linear _options = definition.Builder.Rule as IDimensionOptions_Linear;
                    // The view is stored on the definition before the dimension is made, so the
                    // baseline and below-text calls that receive the definition can use it.
                    definition.SketchableView = sketchableView;
                    BIMPro_DimensionType_4_4_2_2 bimProDimensionType = new BIMPro_DimensionType_4_4_2_2(_options.DimensionType, doc);
                    revitDimension = doc.Create.NewDimension(sketchableView.View, definition.TextLine, definition.ReferenceArray, bimProDimensionType.DimensionType);
                    definition.SetDimension(revitDimension);

                    // The returned parameter feeds IsBaseline. A null result there means the below
                    // text is not added, even when the options ask for it.
                    Parameter baselineElementId = revitDimension.SetBaselineOffset(bimProDimensionType, definition, _options.AddBelowText);
                    bool? isBaseline = revitDimension.IsBaseline(baselineElementId);
                    if (isBaseline != null && _options.AddBelowText)
                    {
                        revitDimension.AddBelowText(definition, isBaseline.Value);
                    }
                }
                catch (Exception ex) // dimension could not be created
                {
                    // If NewDimension succeeded and a later step threw, revitDimension is already
                    // set, so that dimension is still added to the result.
                    Log.Instance.Error(ex);
                }

                if (revitDimension != null)
                {
                    _ret.Add(revitDimension);
                }
            }

            return _ret;
        }

        /// <summary>
        /// Creates a floor plan using the first FloorPlan view family type and the first Level
        /// found. If the document has no level, nothing is created. The new view is not returned.
        /// </summary>
        internal static void AddProjectPlanViewIfNoneExist(Document _doc)
        {
            FilteredElementCollector _planviewRange = new FilteredElementCollector(_doc);
            // Templates and assembly views are excluded from this check, so a document that holds
            // only those still gets a new plan.
            if (_planviewRange.OfClass(typeof(ViewPlan)).OfType<ViewPlan>().Where(x => x.IsTemplate == false).Where(x => x.AssociatedAssemblyInstanceId == ElementId.InvalidElementId).Any() == false)
            {
                ViewFamilyType _building_plan_type = new FilteredElementCollector(_doc).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(vft => vft.ViewFamily == ViewFamily.FloorPlan);
                ElementId typicalLevelId = new FilteredElementCollector(_doc).OfClass(typeof(Level)).Cast<Level>().FirstOrDefault()?.Id;

                if (typicalLevelId != null)
                {
                    ViewPlan _newplan = ViewPlan.Create(_doc, _building_plan_type.Id, typicalLevelId);
                }
            }
        }

        /// <summary>
        /// Returns the grid parallel to the given direction (in either sense) that lies closest to
        /// coord, or null when there is none. Grids with a non-line curve are ignored.
        /// </summary>
        public static Grid GetClosestParallelGrid(List<Grid> grids, XYZ coord, XYZ direction)
        {
            if (grids == null || grids.Count == 0)
                return null;

            Document doc = grids.First().Document;
            Grid grid = null;
            List<Grid> parallelGrids = new List<Grid>();

            foreach (Grid g in grids)
            {
                if (!(g.Curve is Line line))//assume linear
                    continue;

                // Only Z is dropped and the vector is not renormalised. It therefore matches a
                // unit grid direction only when the given direction was already horizontal. For
                // example, (0.6,0,0.8) becomes (0.6,0,0), which does not equal (1,0,0).
                XYZ gridDirection = new XYZ(direction.X, direction.Y, 0);

                if (line.Direction.IsAlmostEqualTo(gridDirection, doc.Application.AngleTolerance) ||
                    line.Direction.IsAlmostEqualTo(gridDirection.Negate(), doc.Application.AngleTolerance))
                    parallelGrids.Add(g);
            }

            // A single parallel grid is returned without a distance check. With several, the loop
            // below picks the nearest.
            if (parallelGrids.Count == 0)
                grid = null;

            else if (parallelGrids.Count == 1)
                grid = parallelGrids.First();

            if (grid == null)
            {
                foreach (Grid g in parallelGrids)
                {
                    if (grid == null)
                    {
                        grid = g;
                    }
                    else if ((g.Curve as Line).Distance(coord) < (grid.Curve as Line).Distance(coord))
                    {
                        grid = g;
                    }
                }
            }

            return grid;
        }

        public static List<Grid> GetLinearGrids(Document doc)
        {
            return GetLinearGrids(Enumerable.ToList(Enumerable.Cast<Grid>(new FilteredElementCollector(doc).OfClass(typeof(Grid)))));
        }

        public static List<Grid> GetLinearGrids(List<Grid> grids)
        {
            // Curved grids are removed. The rest are ordered by name with string ordering, so "10"
            // comes before "2".
            return grids.Where(grid => !grid.IsCurved).OrderBy(grid => grid.Name).ToList();
        }

        /// <summary>
        /// Dimensions every adjacent pair of linear grids in the view and discards the created
        /// list.
        /// </summary>
        public static void AddGridToGridDimension(Document doc, View view)
        {
            AddGridToGridDimension(GetLinearGrids(doc), doc, view);
        }

        /// <summary>
        /// Groups the grids by direction, sorts each group across that direction, and dimensions
        /// each grid to the next one in the sorted order. The dimension ends come from the grids'
        /// geometry in the view.
        /// </summary>
        public static List<Dimension> AddGridToGridDimension(List<Grid> grids, Document doc, View view, DimensionType dimensionType = null)
        {
            Dictionary<XYZ, List<Grid>> groupedGrids = new Dictionary<XYZ, List<Grid>>();
            List<Dimension> returnValue = new List<Dimension>();
            foreach (Grid grid in grids)
            {
                // Each grid must have a Line curve, as the output of GetLinearGrids does.
                Line line = grid.Curve as Line;
                XYZ p0 = line.GetEndPoint(0);
                XYZ p1 = line.GetEndPoint(1);
                Line boundary = Line.CreateBound(p0, p1);
                bool parallelGridFound = false;
                foreach (KeyValuePair<XYZ, List<Grid>> direction in groupedGrids)
                {
                    // A group's key is the direction of its first grid. Grids running the opposite
                    // way join the same group.
                    if (line.Direction.IsAlmostEqualTo(direction.Key, doc.Application.AngleTolerance) ||
                        line.Direction.IsAlmostEqualTo(direction.Key.Negate(), doc.Application.AngleTolerance))
                    {
                        groupedGrids[direction.Key].Add(grid);
                        parallelGridFound = true;
                        break; //stops executing any more instructions in the loop but continues with the parent loop
                    }
                }
                if (parallelGridFound == false)
                {
                    groupedGrids.Add(line.Direction, new List<Grid>() { grid });
                }
            }


            foreach (KeyValuePair<XYZ, List<Grid>> direction in groupedGrids)
            {
                XYZ bubbleEndCoord = direction.Value.FirstOrDefault()?.Curve.GetEndPoint(0);

                // The sorting line runs perpendicular to the group in plan, 2000 feet long and
                // centred on the first grid's start point. For a group along (0,1,0), the cross
                // product with Z gives (1,0,0), so the grids are ordered by their start-point X.
                XYZ intersectingLineDirection = direction.Key.CrossProduct(XYZ.BasisZ);
                Line processingLine = Line.CreateBound(bubbleEndCoord.Add(intersectingLineDirection.Multiply(1000)), bubbleEndCoord.Add(intersectingLineDirection.Negate().Multiply(1000)));
                List<Grid> gridsSortedAlongLine = direction.Value.SortAlongLine(processingLine, x => x.Curve.GetEndPoint(0)).ToList();
                foreach (Grid gridInDirection in gridsSortedAlongLine)
                {
                    int count = gridsSortedAlongLine.Count;
                    string _gridName = gridInDirection.LookupParameter("Name").AsString();
                    // This looks up the grid by its name, which with unique grid names is
                    // gridInDirection itself. Adding one to its index pairs it with the next grid:
                    // sorted A, B, C yield A–B and B–C, and the last grid is skipped.
                    Grid grid = gridsSortedAlongLine.FirstOrDefault(p => p.Name == _gridName);
                    int index = gridsSortedAlongLine.IndexOf(grid);
                    index += 1;
                    if (index <= count - 1)//if it is not within range, dont continue
                    {
                        Grid previousGrid = gridsSortedAlongLine[index];
                        // Regenerating before the geometry is read makes the view geometry reflect
                        // earlier changes in the transaction.
                        view.Document.Regenerate();
                        IEnumerable<GeometryObject> redgeometryObjects = GeometryUtils_4_4_2_2.GetGeometryObjects(view, grid);
                        // The origin of the first line in each grid's view geometry becomes an end
                        // of the dimension line.
                        XYZ redxyzStart = redgeometryObjects?.OfType<Line>()?.FirstOrDefault()?.Origin;
                        IEnumerable<GeometryObject> greengeometryObjects = GeometryUtils_4_4_2_2.GetGeometryObjects(view, previousGrid);
                        XYZ greenxyzStart = greengeometryObjects?.OfType<Line>()?.FirstOrDefault()?.Origin;

                        if (redxyzStart != null && greenxyzStart != null)
                        {
                            // When the two origins coincide, the method returns at once with only
                            // the dimensions made so far. Any remaining pairs and groups are not
                            // processed.
                            if (redxyzStart.DistanceTo(greenxyzStart) <= gridInDirection.Document.Application.ShortCurveTolerance)
                                return returnValue;

                            Line boundary = Line.CreateBound(redxyzStart, greenxyzStart);
                            ReferenceArray refArray = new ReferenceArray();
                            refArray.Append(new Reference(grid));
                            refArray.Append(new Reference(previousGrid));
                            // Without a dimension type, NewDimension uses the document's default
                            // linear dimension type.
                            Dimension dimension = dimensionType == null ? gridInDirection.Document.Create.NewDimension(view, boundary, refArray) : gridInDirection.Document.Create.NewDimension(view, boundary, refArray, dimensionType);
                            returnValue.Add(dimension);
                        }
                    }
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Dimensions the offset from the nearest parallel grid to a straight element. It returns
        /// null when the element is too short in plan, when no parallel grid exists, or when no
        /// suitable reference is found.
        /// </summary>
        public static Dimension AddLayoutDimension(List<Grid> grids, View view, Element element, DimensionType dimensionType = null)
        {
            // Curve-type connectors are excluded. The first and last of the remaining connectors,
            // sorted by id, are taken as the run's ends, so the element must have at least one
            // such connector.
            List<Connector> connectors = element.GetConnectorsSortedById(true).Where(p => p.ConnectorType != ConnectorType.Curve).ToList();
            XYZ p0 = connectors.First().Origin;
            // The end point takes the first connector's Z, so the run is measured flat. A vertical
            // run therefore has both points at the same XY and returns null.
            XYZ p1 = new XYZ(connectors.Last().Origin.X, connectors.Last().Origin.Y, connectors.First().Origin.Z);
            if (p0.DistanceTo(p1) <= element.Document.Application.ShortCurveTolerance)
                return null;

            Line line = Line.CreateBound(p0, p1);
            // The Origin of a bound line is its start point p0, so the nearest grid is judged from
            // the first connector.
            Grid grid = GetClosestParallelGrid(grids, line.Origin, line.Direction);
            if (grid == null)
                return null;

            XYZ gridCoord = (grid.Curve as Line).Origin;

            Connector connector = connectors.FirstOrDefault();
            Reference reference = null;
            // The reference depends on the element kind and connector shape. Rectangular
            // fabrication duct uses the point closest to the grid. Round or oval fabrication duct
            // and all fabrication pipe use the line ending at the first connector. Rectangular MEP
            // curves use the parallel edge closest to the grid.
            if (element is FabricationPart fabricationPart && element.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_FabricationDuctwork)
            {
                if (connector.Shape == ConnectorProfileType.Rectangular)
                {
                    reference = GeometryUtils_4_4_2_2.GetClosestPoint(element as FabricationPart, gridCoord).Reference.ConvertToLongReference(fabricationPart);
                }
                else if (connector.Shape == ConnectorProfileType.Round || connector.Shape == ConnectorProfileType.Oval)
                {
                    reference = GeometryUtils_4_4_2_2.GetLineByEndCoord(fabricationPart, connector.Origin, false).Reference.ConvertToLongReference(fabricationPart);
                }
            }
            else if (element is FabricationPart fabricationPart2 && element.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_FabricationPipework)
            {
                reference = GeometryUtils_4_4_2_2.GetLineByEndCoord(fabricationPart2, connector.Origin, false).Reference.ConvertToLongReference(fabricationPart2);
            }
            else if (element is MEPCurve mepCurve)
            {
                if (connector.Shape == ConnectorProfileType.Rectangular)
                {
                    reference = GeometryUtils_4_4_2_2.GetClosestParallelEdge(mepCurve, gridCoord, line.Direction).Reference;
                }
                else if (connector.Shape == ConnectorProfileType.Round || connector.Shape == ConnectorProfileType.Oval)
                {
                    // Round and oval MEP curves use the first line of the element's geometry in
                    // the view.
                    reference = GeometryUtils_4_4_2_2.GetLines(view, element).FirstOrDefault().Reference;
                }
            }
            if (reference == null)
                return null;

            // The dimension line passes through p0, perpendicular to the run within the view
            // plane. It therefore measures across from the grid to the element.
            XYZ baseDirection = line.Direction.CrossProduct(view.ViewDirection);
            Line baseline = Line.CreateUnbound(line.Origin, baseDirection);
            var referencearray = new ReferenceArray();
            referencearray.Append(new Reference(grid));
            referencearray.Append(reference);

            if (dimensionType != null)
            {
                return element.Document.Create.NewDimension(view, baseline, referencearray, dimensionType);
            }
            else
            {
                return element.Document.Create.NewDimension(view, baseline, referencearray);
            }
        }

        /// <summary>
        /// Creates layout dimensions for straight elements, then deletes those judged repeated.
        /// Only the dimensions that are kept are returned.
        /// </summary>
        public static List<Dimension> AddLayoutDimensions(View view, List<Element> elements, DimensionType dimensionType)
        {
            List<Dimension> dimensions = new List<Dimension>();
            List<Dimension> unconstrainedDimensions = new List<Dimension>();

            List<Grid> grids = GetLinearGrids(view.Document);
            foreach (Element element in elements)
            {
                RevitElementType revitElementType = element.GetRevitElementType();
                // Elements whose form type is not straight get no dimension.
                if (element.GetFormType(revitElementType, false).IsStraight())
                {
                    Dimension dimension = AddLayoutDimension(grids, view, element, dimensionType);
                    if (dimension != null)
                        dimensions.Add(dimension);
                }
            }

            // A dimension is kept as soon as any already-kept dimension differs from it. It is
            // dropped only when it matches every kept one, either with a value within 1e-9 and the
            // same references in order, or with its two references swapped, where the value is not
            // compared.
            foreach (Dimension _dim in dimensions)
            {
                if (unconstrainedDimensions.Count == 0)
                    unconstrainedDimensions.Add(_dim);

                else
                {
                    bool addDimension = false;
                    foreach (Dimension d in unconstrainedDimensions)
                    {
                        if (Math.Abs(d.Value.Value - _dim.Value.Value) <= 0.000000001 && _dim.References[0].ConvertToStableRepresentation(_dim.Document) == d.References[0].ConvertToStableRepresentation(_dim.Document) && _dim.References[1].ConvertToStableRepresentation(_dim.Document) == d.References[1].ConvertToStableRepresentation(_dim.Document))
                            continue;
                        else if (_dim.References[1].ConvertToStableRepresentation(_dim.Document) == d.References[0].ConvertToStableRepresentation(_dim.Document) && _dim.References[0].ConvertToStableRepresentation(_dim.Document) == d.References[1].ConvertToStableRepresentation(_dim.Document))
                            continue;
                        else
                        {
                            addDimension = true;
                            break;
                        }
                    }

                    if (addDimension == true)
                        unconstrainedDimensions.Add(_dim);
                }
            }

            // Dimensions that were not kept are deleted from the document. The returned list holds
            // only the kept dimensions.
            foreach (Dimension _dim in dimensions)
            {
                // Each created dimension whose id is not in the kept list is removed from the
                // document.
                if (unconstrainedDimensions.Any(p => p.Id.Equals(_dim.Id)) == false)
                {
                    _dim.Document.Delete(_dim.Id);
                }
            }
            return unconstrainedDimensions;
        }

        /// <summary>
        /// Groups straight elements by plan direction, then walks the groups. An element is added
        /// to the result only if no element already in the result lies within 1/16 inch of its
        /// extended line, which leaves one element per colinear run.
        /// </summary>
        public static List<BIMProElement_Revit> GetColinearAndParallel(Document doc, List<BIMProElement_Revit> elements)
        {
            List<BIMProElement_Revit> straights = elements.Where(p => p.IsStraight).ToList();
            List<List<BIMProElement_Revit>> colinearAndParallel = new List<List<BIMProElement_Revit>>();
            List<BIMProElement_Revit> filtered = new List<BIMProElement_Revit>();
            HashSet<BIMProElement_Revit> processedElements = new HashSet<BIMProElement_Revit>();
            foreach (BIMProElement_Revit element in straights)
            {
                if (processedElements.Contains(element) == true)
                    continue;

                processedElements.Add(element);
                // Each element must have a LocationCurve whose curve is a Line.
                Line line = (element.Element.Location as LocationCurve).Curve as Line;
                // A vertical element has a zero plan direction. It is skipped here, joins no
                // group, and so never reaches the result.
                XYZ lineDirection = new XYZ(line.Direction.X, line.Direction.Y, 0);
                if (lineDirection.IsAlmostEqualTo(XYZ.Zero))
                    continue;

                bool found = false;
                foreach (var group in colinearAndParallel)
                {
                    BIMProElement_Revit firstElement = group.FirstOrDefault();
                    if (firstElement is null)
                        continue;
                    else if (element.Equals(firstElement))
                        continue;

                    if (processedElements.Contains(firstElement) == false)
                        processedElements.Add(firstElement);
                    Line firstElementLine = (firstElement.Element.Location as LocationCurve).Curve as Line;
                    XYZ firstElementLineDirection = new XYZ(firstElementLine.Direction.X, firstElementLine.Direction.Y, 0);
                    if (firstElementLineDirection.IsAlmostEqualTo(XYZ.Zero))
                        continue;
                    // This uses the default IsAlmostEqualTo tolerance, not the application's
                    // AngleTolerance used elsewhere in this class.
                    if (lineDirection.IsAlmostEqualTo(firstElementLineDirection) == true || lineDirection.IsAlmostEqualTo(firstElementLineDirection.Negate()) == true)
                    {
                        group.Add(element);
                        found = true;
                        break;
                    }
                }

                if (found == false)
                {
                    colinearAndParallel.Add(new List<BIMProElement_Revit>() { element });
                }
            }

            foreach (List<BIMProElement_Revit> list in colinearAndParallel)
            {
                List<BIMProElement_Revit> colinear = new List<BIMProElement_Revit>();
                foreach (BIMProElement_Revit element in list)
                {
                    if (colinear.Contains(element))
                        continue;

                    colinear.Add(element);
                    Line line = (element.Element.Location as LocationCurve).Curve as Line;
                    // The line is extended 10000 feet each way, so segments on the same line far
                    // along the run still count as colinear.
                    XYZ line1p0 = line.Origin.Add(line.Direction.Multiply(10000));
                    XYZ line1p1 = line.Origin.Add(line.Direction.Multiply(-10000));
                    if (line1p0.IsAlmostEqualTo(line1p1, doc.Application.ShortCurveTolerance))
                        continue;

                    Line line1 = Line.CreateBound(line1p0, line1p1);
                    bool add = false;
                    // The first element reached is accepted without comparison.
                    if (filtered.Count == 0)
                    {
                        filtered.Add(element);
                        continue;
                    }

                    foreach (BIMProElement_Revit _straightElement in filtered)
                    {
                        Line line2 = (_straightElement.Element.Location as LocationCurve).Curve as Line;
                        XYZ line2Direction = line2.Direction;
                        // Vertical elements already in the result are not compared.
                        if (line2Direction.IsAlmostEqualTo(XYZ.BasisZ) || line2Direction.IsAlmostEqualTo(XYZ.BasisZ.Negate()))
                            continue;

                        // The other line's ends are moved to the Z of this line's ends, so a
                        // difference in elevation alone does not stop two runs from counting as
                        // colinear.
                        XYZ line2p0 = new XYZ(line2.GetEndPoint(0).X, line2.GetEndPoint(0).Y, line1.GetEndPoint(0).Z);
                        XYZ line2p1 = new XYZ(line2.GetEndPoint(1).X, line2.GetEndPoint(1).Y, line1.GetEndPoint(1).Z);
                        if (line2p0.IsAlmostEqualTo(line2p1, doc.Application.ShortCurveTolerance))
                            continue;

                        Line revisedLine2 = Line.CreateBound(line2p0, line2p1);
                        // Revit internal lengths are in feet, so 1/16/12 feet is 1/16 inch. For
                        // example, a run whose start lies 1/32 inch off a kept run's extended line
                        // is treated as colinear and left out.
                        if (line1.Distance(revisedLine2.Origin) <= 1.0 / 16.0 / 12.0)
                        {
                            add = true;
                            break;
                        }
                    }
                    // Only an element that found no colinear match in the result is added. A
                    // matched element is dropped.
                    if (add == false)
                    {
                        filtered.Add(element);
                        continue;
                    }
                }
            }
            return filtered;
        }
    }
}
