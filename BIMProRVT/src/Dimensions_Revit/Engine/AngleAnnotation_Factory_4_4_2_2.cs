/*
 * Creates angular dimension annotations in a Revit view for two kinds of candidates: two-connector
 * multi-direction elbows whose bend is neither 90 degrees nor, unless allowed, 45 degrees, and
 * rotations between connectors of o-lets, taps and multi-direction elements that lie on a shared
 * collinear line. PlaceAnnotations drives the flow. It stores the view, then asks
 * SupportedBuildCases for each selected angular rule's candidates and wraps each candidate in a
 * builder. Finally it has every builder place its annotation and collects the results. The view
 * has to be stored first, because the elbow filters read View. The 45-degree filters use flags
 * that the constructor derives from the rules.
 */
using Autodesk.Revit.DB;
using Dimensions;
using Dimensions.Common.Enumerations;
using Dimensions.Common.Interfaces;
using Dimensions_Revit.Engine.AngularAndRotation;
using BradeLia.Geometry;
using BradeLia.Logging;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Families;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using View = Autodesk.Revit.DB.View;

namespace Dimensions_Revit.Engine
{
    /// <summary>
    /// Holds the inputs for one annotation run. Each call to PlaceAnnotations rebuilds the builder
    /// list and replaces PlacedAnnotations.
    /// </summary>
    internal class AngleAnnotation_Factory_4_4_2_2
    {
        /// <summary>
        /// Elements found by family name in the constructor and passed unchanged to every builder.
        /// </summary>
        private List<BIMProElement_Revit> _boxElements;
        /// <summary>
        /// Filled by initializeBuilders and consumed by placeAnnotations. Each PlaceAnnotations
        /// call replaces it.
        /// </summary>
        private List<IAngleAnnotationBuilder_4_4_2_2> _angleAnnotationBuilders;

        public List<BIMProElement_Revit> ElementsToAnnotate { get; }
        public List<IDimensionRule_4_4_2_2> Rules { get; }
        public Document Doc { get; }
        public bool Include45DegreeAngles { get; }
        public bool Include45DegreeRotations { get; }
        public View View { get; private set; }
        internal BIMProElementPool ElementPool { get; private set; }

        /// <summary>
        /// Maps each supported dimension kind to its candidates and builder factory. The dictionary
        /// is rebuilt on every read, so the rotation candidates are recomputed each time. The elbow
        /// candidates are deferred LINQ queries that run only when enumerated, so they see whatever
        /// View holds at that moment.
        /// </summary>
        private ReadOnlyDictionary<BradeLiaDimensions, BuildCriteria> SupportedBuildCases
        {
            get
            {
                return new ReadOnlyDictionary<BradeLiaDimensions, BuildCriteria>(
                    new Dictionary<BradeLiaDimensions, BuildCriteria>()
                    {
                        {
                            BradeLiaDimensions.Angles,
                            new BuildCriteria()
                            {
                                Name = "Elbow Angle Dimension",
                                Elements = getBastardAngleElbows_Dimensionable().Union(getBastardAngleElbows_NonDimensionable()),
                                GetBuilder = (x, rule) => new AngleDimensionBuilder_Elbow_4_4_2_2(x, Doc, rule, _boxElements, ElementPool)
                            }
                        },
                        {
                            BradeLiaDimensions.Rotations,
                            new BuildCriteria()
                            {
                                Name = "Rotations (Any MultiDirection)",
                                Elements = getRotations_Dimensionable(),
                                GetBuilder = (x, rule) => new AngleDimensionBuilder_Rotation_4_4_2_2(x as AngularDimension_Object_Rotation_4_4_2_2, Doc, rule, _boxElements, ElementPool)
                            }
                        }
                    });
            }
        }
        /// <summary>
        /// Result of the most recent PlaceAnnotations call. It stays null until the first call.
        /// </summary>
        public List<Element> PlacedAnnotations { get; private set; }


        /// <summary>
        /// Bundles a display name, the candidate objects and a factory that turns one candidate
        /// plus an angular rule into a builder.
        /// </summary>
        private class BuildCriteria
        {
            public string Name { get; set; }
            public IEnumerable<IAngularAnnotation_Object> Elements { get; set; }
            public Func<IAngularAnnotation_Object, IDimensionOptions_Angular, IAngleAnnotationBuilder_4_4_2_2> GetBuilder { get; set; }
        }

        #region Constructors
        public AngleAnnotation_Factory_4_4_2_2(
            IEnumerable<BIMProElement_Revit> elementsToDimension,
            IEnumerable<IDimensionRule_4_4_2_2> rules,
            Document doc,
            ObroLix.HELPERS.Creation.BIMProElementPool elementPool)
        {
            // If the caller passes a List, that same list instance is kept rather than copied.
            ElementsToAnnotate = elementsToDimension as List<BIMProElement_Revit> ?? elementsToDimension.ToList();
            Rules = rules.ToList();
            Doc = doc;
            ElementPool = elementPool;
            // A flag is true if any rule of the matching kind that also implements
            // IDimensionOptions_Angular has Include45s set. IsSelected is not checked here, so an
            // unselected rule can still enable 45-degree candidates.
            Include45DegreeAngles = Rules.Any(x =>
            {
                return x.BradeLiaDimension == BradeLiaDimensions.Angles ?
                    x as IDimensionOptions_Angular is { } ? (x as IDimensionOptions_Angular).Include45s : false
                : false;
            });

            Include45DegreeRotations = Rules.Any(x =>
            {
                return x.BradeLiaDimension == BradeLiaDimensions.Rotations ?
                    x as IDimensionOptions_Angular is { } ? (x as IDimensionOptions_Angular).Include45s : false
                : false;
            });
            // Looks up the family elements by the given family name once, at construction.
            _boxElements = FamilyUtils.GetAllFamilyElements(doc, "FabPro_Box").ToList();
        }
        #endregion Constructors

        #region Methods

        #region Builders
        /// <summary>
        /// Builds one builder per candidate element per matching rule. Two selected rules of the
        /// same dimension kind therefore produce two builders for each candidate.
        /// </summary>
        private void initializeBuilders()
        {
            //Builder objects are needed between steps.
            _angleAnnotationBuilders = new List<IAngleAnnotationBuilder_4_4_2_2>();
            // Only selected rules that implement IDimensionOptions_Angular are used, because the
            // builder factories take that interface.
            var activeAngularRules = Rules
                .Where(x => x.IsSelected)
                .Where(p => p is IDimensionOptions_Angular ? true : false);

            foreach (var rule in activeAngularRules)
            {
                // Rules whose BradeLiaDimension has no entry in SupportedBuildCases are skipped
                // without logging.
                if (SupportedBuildCases.TryGetValue(rule.BradeLiaDimension, out BuildCriteria buildCriteria))
                {
                    // For elbows, this enumeration is what runs the View-dependent filters.
                    foreach (var element in buildCriteria.Elements)
                    {
                        var builder = buildCriteria.GetBuilder(element, rule as IDimensionOptions_Angular);
                        // A null builder is logged with the case name and left out of the list, so
                        // placement never sees it.
                        if (builder == null)
                        {
                            Log.Instance.Error($"Failed to initialize angular annotation builder for {buildCriteria.Name.GetDescription()}");
                        }
                        else
                        {
                            _angleAnnotationBuilders.Add(builder);
                        }
                    }
                }
            }
        }
        #endregion Builders

        /// <summary>
        /// The order matters: View is read by the elbow filters while the builders are created, so
        /// it has to be set before initializeBuilders runs.
        /// </summary>
        public List<Element> PlaceAnnotations(View view)
        {
            View = view;
            initializeBuilders();
            return PlacedAnnotations = placeAnnotations(view);
        }

        /// <summary>
        /// Each builder is isolated. A null result is skipped, and an exception is logged and the
        /// loop moves on, so one failure does not stop the rest from being placed.
        /// </summary>
        private List<Element> placeAnnotations(View view)
        {
            var elementsReturned = new List<Element>();
            foreach (var AngleAnnotationBuilder in _angleAnnotationBuilders)
            {
                if (AngleAnnotationBuilder == null) continue;

                try
                {
                    Element annotation = AngleAnnotationBuilder.PlaceAnnotation(view);
                    if (annotation == null)
                        continue;

                    elementsReturned.Add(annotation);
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex, "Failed to placed angular annotation.");
                }
            }

            return elementsReturned;
        }
        /// <summary>
        /// If any element to annotate has a connector with more than one size, no rotations are
        /// produced for the whole set. Otherwise the pipeline runs in three steps: group the
        /// elements by collinear line, expand the groups into connectors that are not along the
        /// line, and pair each connector with its group's base.
        /// </summary>
        private IEnumerable<IAngularAnnotation_Object> getRotations_Dimensionable()
        {
            //Rotations cannot occur on Lets
            if (ElementsToAnnotate.Any(x => x.ConnectorDatas_Revit.Any(y => y.Sizes.Count > 1)))
            {
                return new List<IAngularAnnotation_Object>();
            }

            Dictionary<GroupingLine, List<BIMProElement_Revit>> groupedElements = getCollinearElements();
            var allPossibleAngularElbows = getAngleDimensionObjectsGrouped(groupedElements);
            return getPairsOfNonOthogonalDirections(allPossibleAngularElbows);
        }

        /// <summary>
        /// <para>Get all pairs of Collinear connectors.</para> 
        /// <para>NOTE - a.) MULTI-DIREIECTION CONNECTORS are considered the BASE DIRECTION </para>
        /// <para>NOTE - b.) THE FIRST CONNECTOR is considered the BASE DIRECTION </para> 
        /// </summary>
        /// <param name="collinearElementGroups"></param>
        /// <returns name="allPossibleAngularElbows"><para>A list of all possible "AngularDimension_Object_4_4_2_2" pairs made from the collinear connectors.</para></returns>
        private List<AngularDimension_Object_Rotation_4_4_2_2> getPairsOfNonOthogonalDirections(
            Dictionary<GroupingLine, List<(ConnectorData_Revit con, BIMProElement_Revit el)>> collinearElementGroups)
        {
            List<AngularDimension_Object_Rotation_4_4_2_2> allPossibleAngularElbows = new List<AngularDimension_Object_Rotation_4_4_2_2>();
            foreach (var group in collinearElementGroups)
            {
                // The plane is normal to the shared line, so projecting connector directions onto
                // it compares only their rotation about that line.
                Plane baseProjectionPlane = Plane.CreateByNormalAndOrigin(group.Key.Direction.AsXYZ(), group.Key.Origin.AsXYZ());
                //Create a subset of all possible elbows. Relative to the BaseConnector (either the first or the MSDirectionFound.)
                List<(ConnectorData_Revit con, BIMProElement_Revit el)> sortedGroup = group.Value
                    .Distinct()
                    //Take only the Primary connector if the element is an OLet
                    .Where(x => !x.el.IsOLetOrTap || x.con.IsPrimary)
                    .SortInDirection(group.Key.Direction, y => y.con.CoordinateXYZ.AsVector3())
                    .ToList();
                //Multi-direction directions must be considered as the direction. Either all possible, or moving towards the target.
                (ConnectorData_Revit con, BIMProElement_Revit el) baseConnector = sortedGroup.Any(x => x.el.IsMultiDirection)
                    ? sortedGroup.FirstOrDefault(x => x.el.IsMultiDirection)
                    : sortedGroup.FirstOrDefault();
                // A multi-direction element takes priority as the base. Otherwise the first
                // connector in the direction-sorted order is used.
                XYZ baseDirectionProjected = baseConnector.con.Direction.DirectionInPlane(baseProjectionPlane);

                // Each remaining connector is paired with the base when its projected direction
                // exists and is neither parallel to the base (within one degree) nor orthogonal to
                // it. O-let secondary connectors are excluded. A 45-degree rotation is kept only
                // when Include45DegreeRotations is set.
                var rot = sortedGroup
                    .Where(x => x != baseConnector //non-reflexive
                         && x.con.Direction.DirectionInPlane(baseProjectionPlane) is { } //is not null
                         && !baseDirectionProjected.IsParallelTo(x.con.Direction.DirectionInPlane(baseProjectionPlane), BradeLia.Maths.Constants.OneDegree_Radians)
                         && !baseDirectionProjected.IsOrthogonalTo(x.con.Direction.DirectionInPlane(baseProjectionPlane), 0.0026041666666666665)
                         && (!x.el.IsOLetOrTap || x.con.IsPrimary) //Omit OLet Secondary Connectors
                         && (Include45DegreeRotations || !is45(baseDirectionProjected.AngleTo(x.con.Direction.DirectionInPlane(baseProjectionPlane)))))
                    .Select(x => new AngularDimension_Object_Rotation_4_4_2_2(group.Key, baseConnector.con, x.con));

                allPossibleAngularElbows.AddRange(rot);
            }

            return allPossibleAngularElbows;
        }

        /// <summary>
        /// Turns each line's elements into (connector, element) pairs and drops connectors that
        /// point along the line (tolerance 0.001). A line is kept only when more than one connector
        /// remains, since a single connector has nothing to be compared against.
        /// </summary>
        private Dictionary<GroupingLine,
                 List<(ConnectorData_Revit con, BIMProElement_Revit el)>>
            getAngleDimensionObjectsGrouped(
                Dictionary<GroupingLine, List<BIMProElement_Revit>> linesWithCollinearElements)
        {
            Dictionary<GroupingLine, List<(ConnectorData_Revit con, BIMProElement_Revit el)>> collinearConnectorGroups = new();
            foreach (var _line in linesWithCollinearElements.Keys)
            {
                var allConnectorsOnLine = linesWithCollinearElements[_line]
                    //Take all connectors
                    .SelectMany(x => x.ConnectorDatas_Revit.Select(y => (con: y, el: x)))
                    //Filter duplicate directions
                    .Where(x => !LogicalFunctions.IsParallelTo(x.con.VectorDirection, _line.Direction, 0.001))
                    .ToList();

                //Don't add lines with only one connector - it means all directions are parallel!
                if (allConnectorsOnLine.Count() > 1)
                {
                    collinearConnectorGroups.Add(_line, allConnectorsOnLine);
                }
            }
            return collinearConnectorGroups;
        }

        /// <summary>
        /// Only o-lets, taps and multi-direction elements are grouped by collinear line, using the
        /// element pool.
        /// </summary>
        private Dictionary<GroupingLine, List<BIMProElement_Revit>> getCollinearElements()
        {
            //When looking for rotations, only consider O-Lets
            return ElementsToAnnotate
                .Where(x => x.IsOLetOrTap || x.IsMultiDirection)
                .GroupByCollinearLine(ElementPool, true);
        }
        /// <summary>
        /// When there is zero pitch length, some elbows can become T elbows by design/design representation/_
        /// and a dimension would not appear. Adjusting to 45 or retaining zero is not an option and a
        /// dimension must be added manually, or via select - taking the selected angles specifically.
        /// </summary>
        /// <returns></returns>
        private IEnumerable<BIMProElement_Revit> getBastardAngleElbows_Dimensionable()
        {
            //Where elbow element has only 2 valid connectors
            return ElementsToAnnotate
                .Where(x => isValidElbow(x) && angleIsDimensionableInView(x));
        }
        /// <summary>
        /// Complements the dimensionable query. Together the two cover every valid elbow.
        /// </summary>
        private IEnumerable<BIMProElement_Revit> getBastardAngleElbows_NonDimensionable()
        {
            //Where elbow element has only 2 valid connectors
            return ElementsToAnnotate
                .Where(x => isValidElbow(x) && !angleIsDimensionableInView(x));
        }
        /// <summary>
        /// A valid elbow is a multi-direction element with exactly two connectors that is not at 90
        /// degrees. A 45-degree elbow counts only when Include45DegreeAngles is set.
        /// </summary>
        private bool isValidElbow(BIMProElement_Revit elbow)
        {
            return elbow.IsMultiDirection
                    && elbow.ConnectorDatas.Count() == 2
                    && !is90(elbow)
                    && (Include45DegreeAngles || !is45(elbow));
        }
        /// <summary>
        /// Compares the first connector's direction with the last; with exactly two connectors,
        /// these are the elbow's two ends.
        /// </summary>
        private bool is90(IAngularAnnotation_Object angleObject)
        {
            return angleObject.ConnectorDatas.First().VectorDirection.IsOrthogonalTo(angleObject.ConnectorDatas.Last().VectorDirection, .001);
        }
        private bool is45(IAngularAnnotation_Object angleObject)
        {
            // Uses the nearest angle between the first and last connector directions, then applies
            // the radian test.
            Angle ang = angleObject.ConnectorDatas.First().VectorDirection.AngleTo_Nearest(angleObject.ConnectorDatas.Last().VectorDirection);
            return is45(ang.Value);
        }
        /// <summary>
        /// Both values are rounded to three decimals before comparing. For example, 0.7854 rounds
        /// to 0.785, which matches π/4, while 0.7860 rounds to 0.786 and does not. A 3π/4 bend,
        /// about 2.356, also counts as 45.
        /// </summary>
        private bool is45(double angleInRadians)
        {
            return Math.Round(angleInRadians, 3) == Math.Round(Math.PI / 4, 3)
                || Math.Round(angleInRadians, 3) == Math.Round(3 * Math.PI / 4, 3);
        }
        /// <summary>
        /// A 3D view always qualifies. In any other view, the elbow's arc normal must not be
        /// orthogonal to the view direction. For example, an elbow lying flat has a vertical
        /// normal, which is not orthogonal to a plan view's vertical direction, so it qualifies. An
        /// elbow standing in a vertical plane has a horizontal normal, which is orthogonal to that
        /// direction, so it does not.
        /// </summary>
        private bool angleIsDimensionableInView(BIMProElement_Revit elbow)
        {
            //angle is in a plane with a normal not orthogonal to the view direction, so it is possible to deduce angle.
            return View is View3D || !getAngleArcNormal(elbow).IsOrthogonalTo(View.ViewDirection, 0.0026041666666666665);
        }
        /// <summary>
        /// The cross product of the two connector directions gives the normal of the plane the bend
        /// lies in.
        /// </summary>
        private XYZ getAngleArcNormal(BIMProElement_Revit elbow)
        {
            return elbow.ConnectorDatas_Revit.First().Direction.CrossProduct(elbow.ConnectorDatas_Revit.Last().Direction);
        }
        #endregion Methods

    }
}
