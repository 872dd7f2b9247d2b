/*
 * Builds and places angle dimensions for bent elbows and for rotations between branch connectors
 * along shared straight lines, then hides the FabPro_Box family instances the new dimensions
 * reference. The constructor captures the elements, the angular rules and every FabPro_Box
 * instance in the document. Each PlaceAnnotations call stores the view, builds one builder per
 * qualifying element and selected rule, and then lets every builder place its annotation. Elbows
 * are filtered by connector count and angle, and rotations by grouping collinear elements and
 * pairing non-parallel, non-perpendicular connector directions. Because elbow filtering reads
 * View, the view must be set before builders are created.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Dimensions;
using Dimensions.Common;
using Dimensions.Common.Enumerations;
using Dimensions.Common.Interfaces;
using Dimensions_Revit.Engine.AngularAndRotation;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Families;
using BradeLia.Logging;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Vectors;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.VectorMath;
using BradeLia.UI.Extensions;
using BradeLia.Revit.ElementDistillation;
using View = Autodesk.Revit.DB.View;
using Line = Autodesk.Revit.DB.Line;

namespace Dimensions_Revit.Engine
{
    /// <summary>
    /// Turns angular rules into annotation builders for the current view and collects the
    /// dimensions they place.
    /// </summary>
    internal class AngleAnnotation_Factory
    {
        /// <summary>
        /// Ties one annotation kind to its candidate elements and to the function that makes a
        /// builder for one candidate and rule.
        /// </summary>
        private class BuildCriteria
        {
            public string Name { get; set; }
            /// <summary>
            /// Lazy query, so the candidates are evaluated only when initializeBuilders enumerates
            /// them.
            /// </summary>
            public IEnumerable<IAngularAnnotation_Object> Elements { get; set; }
            public Func<IAngularAnnotation_Object, IDimensionOptions_Angular, IAngleAnnotationBuilder> GetBuilder { get; set; }

        }
        /// <summary>
        /// Starts empty but is replaced in the constructor; every builder receives this same list.
        /// </summary>
        private List<BIMProElement_Revit> _allExistingBoxElements = new List<BIMProElement_Revit>();
        /// <summary>
        /// Stays null until initializeBuilders runs and is rebuilt on each PlaceAnnotations call.
        /// </summary>
        private List<IAngleAnnotationBuilder> _angleAnnotationBuilders;
        public List<BIMProElement_Revit> ElementsToAnnotate { get; }
        public List<IDimensionOptions_Angular> Rules { get; }
        public Document Doc { get; }
        /// <summary>
        /// True when any angular rule of this kind asks for 45s, whether or not that rule is
        /// selected.
        /// </summary>
        public bool Include45DegreeAngles { get; }
        public bool Include45DegreeRotations { get;  }
        public View View { get; private set; }
        internal BIMProElementPool ElementPool { get; private set; }
        /// <summary>
        /// Returns a new dictionary on each read, so each lookup builds fresh, unevaluated element
        /// queries that pick up the current View.
        /// </summary>
        private ReadOnlyDictionary<BradeLiaDimensions, BuildCriteria> SupportedBuildCases
        {
            get
            {
                return new ReadOnlyDictionary<BradeLiaDimensions, BuildCriteria>(new Dictionary<BradeLiaDimensions, BuildCriteria>()
                {
                    {
                        BradeLiaDimensions.Angles, new BuildCriteria()
                        {
                            Name = "Elbow Angle Dimension",
                            Elements = getBastardAngleElbows_Dimensionable().Union(getBastardAngleElbows_NonDimensionable()),
                            GetBuilder = (x, rule) =>
                            {
                                return new AngleDimensionBuilder_Elbow(x, Doc, rule, _allExistingBoxElements, ElementPool);
                            }
                        }
                    },
                    {
                        BradeLiaDimensions.Rotations, new BuildCriteria()
                        {
                            Name = "Rotations (Any MultiDirection)",
                            Elements = getRotations_Dimensionable(),
                            GetBuilder = (x, rule) =>
                            {
                                // The as cast passes null to the builder when the candidate is not
                                // a rotation object.
                                return new AngleDimensionBuilder_Rotation(x as AngularDimension_Object_Rotation, Doc, rule, _allExistingBoxElements, ElementPool);
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Annotions that were placed in the last invokation of <see cref="PlaceAnnotations(View)"/>.
        /// </summary>
        public List<Element> PlacedAnnotations { get; private set; } = new List<Element>();

        /// <summary>
        /// Defines the behaviour by which the annotations should be generated.
        /// </summary>
        /// <param name="elementsToDimension">The elements to consider for dimensioning in this instance.</param>
        /// <param name="rules">The dimensioning rules that determines, which dimensions should be placed.</param>
        /// <param name="doc">The document.</param>
        /// <param name="elementPool">The elements</param>
        public AngleAnnotation_Factory(IEnumerable<BIMProElement_Revit> elementsToDimension, IEnumerable<IDimensionRule> rules, Document doc, BIMProElementPool elementPool)
        {
            // A list argument is kept as the same instance and not copied; any other sequence is
            // materialised once.
            ElementsToAnnotate = elementsToDimension as List<BIMProElement_Revit> ?? elementsToDimension.ToList();
            Rules = rules.OfType<IDimensionOptions_Angular>().ToList();
            Doc = doc;
            ElementPool = elementPool;
            // These flags are fixed here and read later by the elbow and rotation filters.
            Include45DegreeAngles = Rules.Any(x => x.BradeLiaDimension == BradeLiaDimensions.Angles && x.Include45s);
            Include45DegreeRotations = Rules.Any(x => x.BradeLiaDimension == BradeLiaDimensions.Rotations && x.Include45s);
            // Uses its own element pool, separate from ElementPool.
            _allExistingBoxElements = GetAllFamilyElements(doc, "FabPro_Box").ToList();
        }
        /// <summary>
        /// Finds the FabPro_Box instances that the given dimensions reference, each one once.
        /// </summary>
        private List<Element> getUsedBoxElements(List<Element> placedAnnotations)
        {
            return placedAnnotations
                .OfType<Dimension>()
                .ToList()
                .SelectMany(p => p.References.OfType<Reference>())
                .ToList()
                .Select(p => p.ElementId)
                .Where(p => p != null && p.GetValue_Integer() > -1)
                .Distinct()
                .Select(p => Doc.GetElement(p))
                .ToList()
                .OfType<FamilyInstance>()
                .Where(p => p.Symbol?.Name == "FabPro_Box")
                .OfType<Element>()
                .ToList();
        }

        /// <summary>
        /// Creates one builder for each candidate element of each selected angular rule that has a
        /// supported case.
        /// </summary>
        private void initializeBuilders()
        {
            _angleAnnotationBuilders = new List<IAngleAnnotationBuilder>();
            // A rule that does not implement ISelectable, or is not selected, creates no builders.
            foreach (var ruleAngular in Rules.OfType<ISelectable>().Where(x => x.IsSelected).OfType<IDimensionOptions_Angular>())
            {
                BuildCriteria criteria;
                // Dimension kinds with no entry in SupportedBuildCases are skipped without
                // logging.
                if (SupportedBuildCases.TryGetValue(ruleAngular.BradeLiaDimension, out criteria))
                {
                    foreach (var elementToDimension in criteria.Elements)
                    {
                        // A null builder is logged and left out, so the placement loop sees only
                        // real builders.
                        var builder = criteria.GetBuilder.Invoke(elementToDimension, ruleAngular);
                        if(builder == null)
                        {
                            Log.Instance.Error("Failed to initialize angular annotation builder for " + criteria.Name.GetDescription());
                        }
                        else
                        {
                            _angleAnnotationBuilders.Add(builder);

                        }
                    }
                }
            }
        }
        /// <summary>
        /// Adds angle annotations in the given <paramref name="view"/> according to the corresponding rules.
        /// </summary>
        /// <param name="view">The view.</param>
        public List<Element> PlaceAnnotations(View view)
        {
            // Must come before initializeBuilders, because the elbow filter reads
            // View.ViewDirection for views that are not 3D.
            View = view;
            // Earlier builders are discarded, so each call places annotations only for the current
            // view.
            initializeBuilders();
            return PlacedAnnotations = placeAnnotations(view);
        }
        private List<Element> placeAnnotations(View view)
        {
            var placedAnnotations = new List<Element>();

            // Each builder is tried on its own; a null result is skipped and an exception is
            // logged, so one failure does not stop the rest.
            foreach (var annotationBuilder in _angleAnnotationBuilders)
            {
                if (annotationBuilder != null)
                {
                    try
                    {
                        var dim = annotationBuilder.PlaceAnnotation(view);
                        if (dim == null)
                        {
                            continue;
                        }
                        placedAnnotations.Add(dim);
                    }
                    catch (Exception ex)
                    {
                        Log.Instance.Error(ex, "Failed to placed angular annotation.");
                    }
                }
            }
            // Only the boxes that the placed dimensions actually reference get hidden.
            var existingBoxElements = getUsedBoxElements(placedAnnotations);
            foreach (var box in existingBoxElements)
            {
                var parameter_IsVisible = box.LookupParameter("IsVisible");
                if (parameter_IsVisible != null && !parameter_IsVisible.IsReadOnly)
                {
                    // Writes 0 to hide the box; a missing or read-only IsVisible parameter leaves
                    // the box unchanged.
                    parameter_IsVisible.Set(0);
                }
            }
         
            return placedAnnotations;
        }

        /// <summary>
        /// Finds the rotation pairs to dimension among branch and multi-direction elements.
        /// </summary>
        private IEnumerable<IAngularAnnotation_Object> getRotations_Dimensionable()
        {
            // A single connector with more than one size, such as a reducing one, on any element
            // makes the result empty for all elements.
            if(ElementsToAnnotate.Any(x => x.ConnectorDatas_Revit.Any(y => y.Sizes.Count > 1)))
            {
                //At this point, we only want concentric items.
                //There will be a conflict with well-formed tees and most tapss and o-lets.
                return new List<IAngularAnnotation_Object>();
            }
            var collinearLines = getCollinearElements();

            var angleRotationPairs = getAngleDimensionObjectsGrouped(collinearLines);
            return getPairsOfNonOthogonalDirections(angleRotationPairs);
        }

        /// <summary>
        /// For each collinear group, pairs a base connector with every other connector whose
        /// direction, projected across the line, is neither parallel nor perpendicular to the base.
        /// </summary>
        private List<AngularDimension_Object_Rotation> getPairsOfNonOthogonalDirections(Dictionary<GroupingLine, List<(ConnectorData_Revit, BIMProElement_Revit)>> collinearElementGroups)
        {
            var pairs = new List<AngularDimension_Object_Rotation>();

            foreach (var group in collinearElementGroups)
            {
                // With the line direction as the normal, projecting onto this plane leaves only
                // the rotation around the line.
                var baseProjectionPlane = Plane.CreateByNormalAndOrigin(group.Key.Direction.AsXYZ(), group.Key.Origin.AsXYZ());
                // Taps and o-lets add only their primary connector, and the sort orders connectors
                // by position along the line direction.
                var sortedMultidirections = group.Value.Distinct().Where(x => x.Item2.IsOLetOrTap == false || x.Item1.IsPrimary)
                    .SortInDirection(group.Key.Direction, x => x.Item1.CoordinateXYZ.AsVector3(9)).ToList();
                // Takes the first multi-direction connector along the line as the base, or the
                // first connector when there is none.
                var baseConnector = sortedMultidirections.Any(x => x.Item2.IsMultiDirection) ? sortedMultidirections.FirstOrDefault(x => x.Item2.IsMultiDirection) : sortedMultidirections.FirstOrDefault();
                // A projection can be null for directions that cannot be projected, so candidates
                // are checked again before comparing.
                var baseDirectionProjected = baseConnector.Item1.Direction.DirectionInPlane(baseProjectionPlane);
                var pairSet = sortedMultidirections.Where(
                    x =>
                    {
                        if (x.Item1 != baseConnector.Item1 || x.Item2 != baseConnector.Item2)
                        {
                            var directionProjected = x.Item1.Direction.DirectionInPlane(baseProjectionPlane);
                            if (directionProjected != null)
                            {
                                // Within one degree counts as parallel, and such pairs show no
                                // useful rotation.
                                var notParallel = !baseDirectionProjected.IsParallelTo(directionProjected, BradeLia.Maths.Constants.OneDegree_Radians);
                                // Directions within a 1/384 tolerance of square are treated as 90
                                // degrees and dropped.
                                var notPerpendicular = !baseDirectionProjected.IsOrthogonalTo(directionProjected, 1 / (double)384);
                                if (notParallel && notPerpendicular)
                                {
                                    if (x.Item2.IsOLetOrTap == false || x.Item1.IsPrimary)
                                    {
                                        // A 45 or 135 degree rotation is kept only when a rotation
                                        // rule includes 45s.
                                        return Include45DegreeRotations || !is45(baseDirectionProjected.AngleTo(directionProjected));
                                    }
                                }
                            }
                        }
                        return false;
                    }
                );
                // Every pair shares the same base connector, so a group with n qualifying
                // connectors gives n pairs.
                var angularPairs = (from pair in pairSet
                                    select new AngularDimension_Object_Rotation(@group.Key, baseConnector.Item1, pair.Item1));
                pairs.AddRange(angularPairs);
            }

            return pairs;
        }

        /// <summary>
        /// Filters out the elements that are not able to be annotates, if we assume all elements to be grouped must run in the same dirwction after resolvement.
        /// Then we group element connectors with the same direction of other elements together in a dictionary with the element it belongs to.
        /// | DirectionResolution => Connectors |
        /// </summary>
        private Dictionary<GroupingLine, List<(ConnectorData_Revit, BIMProElement_Revit)>> getAngleDimensionObjectsGrouped(Dictionary<GroupingLine, List<BIMProElement_Revit>> linesWithCollinearElements)
        {
            // Keys that keep fewer than two such connectors are left out of the result.
            var anglePairsGroupedByLine = new Dictionary<GroupingLine, List<(ConnectorData_Revit, BIMProElement_Revit)>>();
            foreach (var _line in linesWithCollinearElements.Keys)
            {
                // Drops connectors running along the line within 0.001, leaving branch and angled
                // directions as (connector, element) tuples.
                var connectorsWithParallels = linesWithCollinearElements[_line]
                    .SelectMany(x => x.ConnectorDatas_Revit.Select(y => (y, x)))
                    .Where(x => !x.Item1.VectorDirection.IsParallelTo(_line.Direction, 0.001)).ToList();
                // A rotation needs two connectors, so groups with fewer are dropped.
                if (connectorsWithParallels.Count > 1)
                {
                    anglePairsGroupedByLine.Add(_line, connectorsWithParallels);
                }
            }

            return anglePairsGroupedByLine;
        }

        /// <summary>
        /// Groups taps, o-lets and multi-direction elements by the straight line they share, using
        /// ElementPool.
        /// </summary>
        private Dictionary<GroupingLine, List<BIMProElement_Revit>> getCollinearElements()
        {
            return ElementsToAnnotate.Where(x => x.IsOLetOrTap || x.IsMultiDirection).GroupByCollinearLine(ElementPool);
        }

        /// <summary>
        /// Elbows whose bend can be dimensioned in the current View; this depends on View being
        /// set.
        /// </summary>
        private IEnumerable<BIMProElement_Revit> getBastardAngleElbows_Dimensionable() => ElementsToAnnotate.Where(x => isValidElbow(x) && angleIsDimensionableInView(x));
        private IEnumerable<BIMProElement_Revit> getBastardAngleElbows_NonDimensionable() => ElementsToAnnotate.Where(x => isValidElbow(x) && !angleIsDimensionableInView(x));

        /// <summary>
        /// A valid elbow has exactly two connectors and is not a right angle, and 45s count only
        /// when an angle rule allows them.
        /// </summary>
        private bool isValidElbow(BIMProElement_Revit elbow) => elbow.IsMultiDirection && elbow.ConnectorDatas.Count() == 2 && !is90(elbow) && (Include45DegreeAngles || !is45(elbow));

        /// <summary>
        /// Compares the first and last connector directions with a 1/1000 tolerance.
        /// </summary>
        private bool is90(IAngularAnnotation_Object angleObject) => angleObject.ConnectorDatas.First().VectorDirection.IsOrthogonalTo(angleObject.ConnectorDatas.Last().VectorDirection, 1 / (double)1000);

        private bool is45(IAngularAnnotation_Object angleObject)
        {
            // Reads the angle between the first and last connector directions and assumes it has a
            // value.
            var angle = angleObject.ConnectorDatas.First().VectorDirection.AngleTo_Nearest(angleObject.ConnectorDatas.Last().VectorDirection);
            return is45(angle.Value);
        }

        /// <summary>
        /// Compares after rounding to three decimals, so 45 degrees (0.785398 rad) matches 0.7851
        /// but not 0.7858; 135 degrees is checked the same way.
        /// </summary>
        private bool is45(double angleInRadians) => Math.Round(angleInRadians,3) == Math.Round(((double)45 * (Math.PI / 180)),3) || Math.Round(angleInRadians, 3) == Math.Round(((double)135 * (Math.PI / 180)), 3);

        /// <summary>
        /// 3D views always qualify; otherwise the bend plane must not contain the view direction,
        /// which would show the angle edge-on.
        /// </summary>
        private bool angleIsDimensionableInView(BIMProElement_Revit elbow) => (View is View3D || !getAngleArcNormal(elbow).IsOrthogonalTo(View.ViewDirection, 1 / (double)384));

        /// <summary>
        /// The cross product of the two connector directions is normal to the plane of the bend.
        /// </summary>
        private XYZ getAngleArcNormal(BIMProElement_Revit elbow) => elbow.ConnectorDatas_Revit.First().Direction.CrossProduct(elbow.ConnectorDatas_Revit.Last().Direction);
        private static IEnumerable<BIMProElement_Revit> GetAllFamilyElements(Document doc, string familyName)
        {

            // Builds a new pool for the wrapped instances instead of using the factory's
            // ElementPool.
            var _elementPool =  new BIMProElementPool(doc);
            return FamilyUtils.GetAllFamilyInstances(doc, familyName).Select(x => BIMProElement_Revit.Create(x, _elementPool));
            
        }
    }
}
