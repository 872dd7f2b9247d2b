/*
 * Turns a set of Revit elements and a list of dimension rules into dimension definitions for a
 * view, and can place them as Revit dimensions. For each selected rule it gathers element sets
 * (hangers with their straights, olets or taps with straights, rolling-offset boxes, an overall
 * box), makes one builder per set and collects the builders' definitions. Duplicate definitions
 * are then dropped, hanger dimensions can be rebuilt as chains between datum references, and text
 * lines are shifted so labels overlap less. setElements must run before builders are made, because
 * the overall box and the rolling-offset bases read the assembly set it creates.
 */
using Autodesk.Revit.DB;
using Dimensions;
using Dimensions.Common.Enumerations;
using Dimensions.DimensionRules;
using Dimensions.Engine;
using Dimensions.Engine.DimensionBuilders;
using Dimensions_Revit.Engine.DimensionBuilders;
using Dimensions_Revit.Families;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using ObroLix.Hangers;
using ObroLix.Spools;
using BradeLia.Common.Enumerations;
using BradeLia.Logging;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using ViewFrames_Revit;
using ViewFrames_Revit.Views;

namespace Dimensions_Revit.Engine
{
    /// <summary>
    /// Holds the shared state for one build: builders and definitions are rebuilt on each
    /// BuildDefinitions call, while the elements, assembly set and lazily made overall box stay for
    /// the life of the instance.
    /// </summary>
    internal class DimensionBuild_Director_Revit : IDimensionBuild_Director
    {
        /// <summary>
        /// Deduplicated definitions from the last BuildDefinitions call; the overlap and datum
        /// steps read and replace this list.
        /// </summary>
        private List<DimensionDefinition_Revit> _dimensionDefinitions;

        #region properties

        /// <summary>
        /// Wraps the assembly found in setElements, or null when no element has a valid assembly
        /// id, together with all the elements; its Basis drives the rolling-offset and overall
        /// boxes.
        /// </summary>
        private AssemblyElementSet _assemblySet { get; set; }

        /// <summary>
        /// Hides the base property so callers get the Revit view type; the getter yields null if
        /// the base holds a view of another type.
        /// </summary>
        public new SketchableView_Revit SketchableView
        {
            get => base.SketchableView as SketchableView_Revit;
            set => base.SketchableView = value;
        }

        private XYZ _viewDirectionUp => SketchableView.UpDirection;
        private XYZ _viewDirectionRight => SketchableView.RightDirection;
        private XYZ _viewDirection => SketchableView.ViewDirection;

        /// <summary>
        /// Base distance used when spacing crossing text lines: 0.5/12 (about 0.0417) when
        /// _is3dView is true, 0.25/12 (about 0.0208) otherwise.
        /// </summary>
        private double _textToElementOffset => _is3dView ? 1 / 12d * 0.5 : 1 / 12d * 0.25d;

        /// <summary>
        /// The getter filters the base list and returns a new list on every read, so adding to the
        /// returned list does not change the stored elements; assign the whole list instead.
        /// </summary>
        public new List<BIMProElement_Revit> Elements
        {
            get => base.Elements.OfType<BIMProElement_Revit>().ToList();
            // Stored in the base as the base element type so the base class can read it.
            set => base.Elements = value.OfType<Elements.BIMProElement>().ToList();
        }

        /// <summary>
        /// Built on first read of OverallDimensionBox and reused afterwards, so the box reflects
        /// the assembly set present at that first read.
        /// </summary>
        readonly Lazy<DimensionBox_Assembly> _overallDimensionBoxLoader;
        DimensionBox_Assembly OverallDimensionBox => _overallDimensionBoxLoader.Value;
        /// <summary>
        /// Exactly one element list holding the overall box's element when a box exists, otherwise
        /// an empty list.
        /// </summary>
        List<BIMProElement_Revit> OverallBBoxes => OverallDimensionBox != null
            ? new List<BIMProElement_Revit>() { OverallDimensionBox?.DimensionBox_BPElement }
            : new List<BIMProElement_Revit>();
        /// <summary>
        /// Maps each rolling-offset box element to its box; getRollingOffsetSets fills it and the
        /// RollingOffsets builder factory looks boxes up here by the first element of its set.
        /// </summary>
        Dictionary<BIMProElement_Revit, DimensionBox_RollingOffset> RollingOffsetBBoxes { get; set; } = new Dictionary<BIMProElement_Revit, DimensionBox_RollingOffset>();

        /// <summary>
        /// Replaced by initializeBuilders on each build; convertToDatumDimensions reads it to find
        /// the hanger builder.
        /// </summary>
        private List<IDimensionBuilder> _builders { get; set; }


        private Document _doc { get; set; }

        public new List<IDimensionRule> Rules
        {
            get => base.Rules;
            set => base.Rules = value;
        }

        /// <summary>
        /// The getter reads the private list filled by BuildDefinitions and the convert and overlap
        /// steps; the setter writes to the base property.
        /// </summary>
        public new IEnumerable<DimensionDefinition_Revit> DimensionDefinitions
        {
            get => _dimensionDefinitions.OfType<DimensionDefinition_Revit>();
            set => base.DimensionDefinitions = value.OfType<DimensionDefinition>();
        }

        internal new BIMProElementPool ElementPool
        {
            get => base.ElementPool as BIMProElementPool;
            set => base.ElementPool = value;
        }

        /// <summary>
        /// Builds a new read-only table on every read, mapping each supported rule kind to a
        /// selection function and a builder factory. The factory lambdas read SketchableView,
        /// ElementPool and OverallDimensionBox when they run, not when the table is built, so the
        /// view must be set first. OverallRuns reuses the straight builder with a different
        /// selection.
        /// </summary>
        internal new ReadOnlyDictionary<BradeLiaDimensions, BuildCriteria> SupportedBuildCases
        {
            get => new ReadOnlyDictionary<BradeLiaDimensions, BuildCriteria>(new Dictionary<BradeLiaDimensions, BuildCriteria>()
            {
                {
                    BradeLiaDimensions.Hangers,
                    new BuildCriteria()
                    {
                        Name = BradeLiaDimensions.Hangers,
                        GetSelection = getHangerSets,
                        GetBuilder = (IEnumerable<BIMProElement_Revit> e, IDimensionRule rule) => new DimensionBuilder_Hanger_Revit(e, rule, SketchableView, ElementPool)
                    }
                },
                {
                    BradeLiaDimensions.OLets,
                    new BuildCriteria()
                {
                    Name = BradeLiaDimensions.OLets,
                    GetSelection = getOletSets,
                    GetBuilder = (IEnumerable<BIMProElement_Revit> e, IDimensionRule rule) => new DimensionBuilder_OLet_Revit(e, (rule as DimensionRule_OLets), SketchableView, ElementPool)
                    }
                },
                {
                    BradeLiaDimensions.Taps,
                    new BuildCriteria()
                    {
                        Name = BradeLiaDimensions.Taps,
                        GetSelection = getTapSets,
                        GetBuilder = (IEnumerable<BIMProElement_Revit> e, IDimensionRule rule) => new DimensionBuilder_RectangularDuctTap_Revit(e, rule, SketchableView, ElementPool)
                    }
                },
                {
                    BradeLiaDimensions.Offsets,
                    new BuildCriteria()
                    {
                        Name = BradeLiaDimensions.Offsets,
                        GetSelection = getOffsetSets,
                        GetBuilder = (IEnumerable<BIMProElement_Revit> e, IDimensionRule rule) => new DimensionBuilder_Offset_Revit(e, rule, SketchableView, ElementPool)
                    }
                },
                {
                    BradeLiaDimensions.Straights,
                    new BuildCriteria()
                    {
                        Name = BradeLiaDimensions.Straights,
                        GetSelection = getStraightSets,
                        GetBuilder = (IEnumerable<BIMProElement_Revit> e, IDimensionRule rule) => new DimensionBuilder_Straight_Revit(e, rule, SketchableView, ElementPool)
                    }
                },
                {
                    BradeLiaDimensions.OverallEdgeToEdge,
                    new BuildCriteria()
                    {
                        Name = BradeLiaDimensions.OverallEdgeToEdge,
                        GetSelection = getOverallSets,
                        GetBuilder = (IEnumerable<BIMProElement_Revit> e, IDimensionRule rule) => new DimensionBuilder_Overall_Revit(e, rule, SketchableView, OverallDimensionBox, ElementPool)
                    }
                },
                {
                    BradeLiaDimensions.OverallRuns,
                    new BuildCriteria()
                    {
                        Name = BradeLiaDimensions.OverallRuns,
                        GetSelection = getStraightRunsSets,
                        GetBuilder = (IEnumerable<BIMProElement_Revit> e, IDimensionRule rule) => new DimensionBuilder_Straight_Revit(e, rule, SketchableView, ElementPool),
                    }
                },
                {
                    BradeLiaDimensions.RollingOffsets,
                    new BuildCriteria()
                    {
                        Name = BradeLiaDimensions.RollingOffsets,
                        GetSelection = getRollingOffsetSets,
                        GetBuilder = (IEnumerable<BIMProElement_Revit> e, IDimensionRule rule) => e.Any() ?
                            new DimensionBuilder_RollingOffset_Revit(e, RollingOffsetBBoxes[e.FirstOrDefault()], rule, SketchableView, OverallDimensionBox, ElementPool) : null
                    }
                }
            });
        }
        #endregion

        /// <summary>
        /// Sets up rules, document and pool through the other constructor, then sets the elements,
        /// references and assembly set.
        /// </summary>
        public DimensionBuild_Director_Revit(IEnumerable<BIMProElement_Revit> elements, IEnumerable<IDimensionRule> rules, 
            Document doc, BIMProElementPool elementPool,
            bool placeReferencePointFamily = true, bool useExistingReferencePointFamilies = true) : this(rules, doc, elementPool)
        {
            setElements(elements, placeReferencePointFamily, useExistingReferencePointFamilies);
        }

        /// <summary>
        /// Leaves the elements unset; setElements has to run before any build that touches the
        /// assembly set or the overall box.
        /// </summary>
        public DimensionBuild_Director_Revit(IEnumerable<IDimensionRule> rules, Document doc, BIMProElementPool elementPool) : base(rules, elementPool)
        {
            _doc = doc;
            ElementPool = elementPool;
            // An incoming List is kept as the same instance rather than copied, so later changes
            // the caller makes to that list show up in Rules.
            Rules = rules is List<IDimensionRule> ? rules as List<IDimensionRule>: rules.ToList();
            _overallDimensionBoxLoader = new Lazy<DimensionBox_Assembly>(getOverallDimensionBox);
        }

        /// <summary>
        /// Stores the elements, prepares their dimensionable references through the pool, then
        /// records the assembly of the first element that belongs to one.
        /// </summary>
        void setElements(IEnumerable<BIMProElement_Revit> elements, bool placeReferencePointFamily, bool useExistingReferencePointFamilies)
        {
            Elements = elements.ToList();

            Elements.SetDimensionableReferences(ElementPool, placeReferencePointFamily, useExistingReferencePointFamilies);

            // Skips elements whose Revit element is null or whose assembly id is invalid; only the
            // first match is used, so a mix of assemblies is reduced to one.
            var assemblyId = Elements.FirstOrDefault(x => x.Element?.AssemblyInstanceId is ElementId id && id != ElementId.InvalidElementId)?.Element.AssemblyInstanceId;
            _assemblySet = new AssemblyElementSet(assemblyId == null ? null : _doc.GetElement(assemblyId), Elements);
        }

        #region dimension Placement

        /// <summary>
        /// Null until PlaceDimensions has run; holds the dimensions from the latest call.
        /// </summary>
        public List<Autodesk.Revit.DB.Dimension> PlacedDimensions { get; private set; }

        /// <summary>
        /// Runs the full definition build for the view, then creates Revit dimensions from the
        /// result in the document.
        /// </summary>
        public List<Autodesk.Revit.DB.Dimension> PlaceDimensions(SketchableView_Revit sketchableView)
        {
            var definitions = BuildDefinitions(sketchableView);

            PlacedDimensions = DimensionHelpers.CreateDimensionsByView(definitions, sketchableView, _doc);
            return PlacedDimensions;
        }

        /// <summary>
        /// Sets the view, rebuilds builders, collects and deduplicates their definitions,
        /// optionally converts hanger dimensions to datum chains, then adjusts text line offsets.
        /// The order matters: builders need the view, and offsets are adjusted last so converted
        /// definitions are included.
        /// </summary>
        public IEnumerable<DimensionDefinition_Revit> BuildDefinitions(SketchableView_Revit view)
        {
            // Must precede initializeBuilders because the builder factories and each builder's
            // BuildDefinition read this view.
            SketchableView = view;
            initializeBuilders();

            // Only builders valid in this view contribute; GroupBy with the comparer keeps the
            // first definition of each equal group, so when two builders yield the same dimension
            // the earlier builder's copy wins.
            _dimensionDefinitions = _builders.Where(x => x.isValidInView).SelectMany(x => x.DimensionDefinitions)
                .GroupBy(x => x, new DimensionDefinition_Comparer(null)).Select(x => x.Key)
                .ToList()
                .OfType<DimensionDefinition_Revit>().ToList();

            // Datum conversion only happens when at least one hanger builder was created, and it
            // uses the first hanger rule in Rules.
            if (_builders.Any(x => x is DimensionBuilder_Hanger_Revit))
            {
                var hangerRule = Rules.OfType<DimensionRule_Hangers>().FirstOrDefault();

                // Collects the form types whose references act as datums: bearer hangers, clevis
                // hangers or both, per the rule flags.
                var _datumFormTypes = new HashSet<FormType>();
                if (hangerRule.UseBearerHangersAsDatums)
                    _datumFormTypes.Add(FormType.HangerBearer);
                if (hangerRule.UseClevisHangersAsDatums)
                    _datumFormTypes.Add(FormType.Hanger);

                // With no datum types selected the definitions stay as built.
                if (_datumFormTypes.Count > 0)
                    _dimensionDefinitions = convertToDatumDimensions(x => _datumFormTypes.Contains(x));
            }

            setTextlineOffsetDistance();

            return DimensionDefinitions;
        }

        /// <summary>
        /// For each selected rule with a supported kind, asks its selection for element sets and
        /// makes one builder per set, building its definitions right away. A failing set is logged
        /// and skipped so the remaining sets and rules still build.
        /// </summary>
        void initializeBuilders()
        {
            _builders = new List<IDimensionBuilder>();

            foreach (var b in Rules.Where(x => x.IsSelected))
            {
                if (SupportedBuildCases.TryGetValue(b.BradeLiaDimension, out var builderData))
                {
                    foreach (var sets in builderData.GetSelection(b))
                    {
                        try
                        {
                            // Selections return base elements; only the Revit elements go to the
                            // factory.
                            var builder = builderData.GetBuilder(sets.OfType<BIMProElement_Revit>(), b);

                            // The RollingOffsets factory returns null for an empty set; such sets
                            // get no builder.
                            if (builder == null)
                                continue;

                            builder.BuildDefinition(SketchableView);
                            _builders.Add(builder);
                        }
                        catch (Exception e)
                        {
                            Log.Instance.Error(e, $"IDimensionBuilder failed to initialize {builderData.Name}");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Colinear stacking runs before crossing separation, so the crossing step sees the already
        /// shifted text lines.
        /// </summary>
        void setTextlineOffsetDistance()
        {
            textLineOffset_AdjustForColinearOverlaps();
            textLineOffset_AdjustForCrossingOverlaps();
        }

        #endregion

        #region get Builder  selections

        /// <summary>
        /// Returns null when the assembly set cannot be boxed, which makes OverallBBoxes empty.
        /// </summary>
        DimensionBox_Assembly getOverallDimensionBox()
        {
            var box = new DimensionBox_Assembly(_assemblySet, ElementPool);

            return box.IsValidToBox ? box : null;
        }

        /// <summary>
        /// Returns no sets unless there is at least one hanger and one straight. Hosted and
        /// unhosted groupings are merged so each straight ends up in one set with all hangers on
        /// it.
        /// </summary>
        IEnumerable<IEnumerable<BIMProElement_Revit>> getHangerSets(IDimensionRule rule)
        {
            var hangerSets = new List<List< BIMProElement_Revit>>();

            var hangers = Elements.Where(p => p.IsHanger).ToList();
            if (hangers.Count == 0) return hangerSets;

            var straights = Elements.Where(p => p.IsStraight).ToList();
            if (straights.Count == 0) return hangerSets;

            var hostedHangers = GroupByHangersHosted(straights, hangers);
            var unhostedHangers = GroupByHangersUnhosted(straights, hangers);
            hangerSets = MergeHangerSets(hostedHangers, unhostedHangers);

            return hangerSets;
        }

        /// <summary>
        /// Pairs each straight with the olets attached to its connectors, then pairs the remaining
        /// disconnected olets with the nearest suitable straight. Each connected set lists the
        /// olets first and the straight last.
        /// </summary>
        IEnumerable<IEnumerable<BIMProElement_Revit>> getOletSets(IDimensionRule rule)
        {
            var oletSets = new List<List<BIMProElement_Revit>>();
            var straights = Elements.Where(p => p.IsStraight).ToList();
            if (straights.Count == 0) return oletSets;

            var olets = Elements.Where(p => p.IsOLet).ToList();
            if (olets.Count == 0) return oletSets;

            foreach (var _straight in straights)
            {
                var elementOletSet = new List<BIMProElement_Revit>();

                // For each connector, the first connected olet whose X axis is not parallel to the
                // straight's X axis is taken; the break stops the search at that connector.
                foreach (var connector in _straight.Element.GetConnectorsSortedById(true))
                {
                    foreach (Connector _otherConnector in connector.AllRefs)
                    {
                        var _olet = Elements.FirstOrDefault(p =>
                            p.IsOLet &&
                            !p.Basis.X.IsParallelTo(_straight.Basis.X) &&
                            p.Element.Id == _otherConnector.Owner.Id);

                        if (_olet != null)
                        {
                            elementOletSet.Add(_olet);
                            break;
                        }
                    }
                }

                if (elementOletSet.Count > 0)
                {
                    elementOletSet.Add(_straight);
                    oletSets.Add(elementOletSet);
                }
            }

            // Holds both olets and straights already placed in a set, so Except leaves only olets
            // that found no connected straight.
            var fittedOlets = oletSets.SelectMany(x => x.Select(y => y));
            // The helper decides which leftover olets count as disconnected; the IsOLet filter
            // keeps taps out of this list.
            var disconnectedOlets = ObroLix.HELPERS.Selections.GetDisconnectedOLetOrTaps(olets.Except(fittedOlets)).Where(x => x.IsOLet);

            oletSets.AddRange(groupDisconnectedOletsWithStraight(straights, disconnectedOlets));

            return oletSets;
        }

        /// <summary>
        /// Pairs each tap or angled tap with a straight it connects to, then pairs the disconnected
        /// taps with the nearest suitable straight. Connected sets are [tap, straight].
        /// </summary>
        IEnumerable<IEnumerable<BIMProElement_Revit>> getTapSets(IDimensionRule rule)
        {
            var tapSets = new List<List<BIMProElement_Revit>>();
            var straights = Elements.Where(p => p.IsStraight).ToList();
            if (straights.Count == 0) return tapSets;

            var taps = Elements.Where(p => p.IsTap || p.IsAngledTap).ToList();
            if (taps == null || taps.Count == 0) return tapSets;

            foreach (var _tap in taps)
            {
                foreach (var connector in _tap.Element.GetConnectorsSortedById(true))
                {
                    foreach (Connector _otherConnector in connector.AllRefs)
                    {
                        // Accepts a connected straight only when its connector with the matching
                        // id points in a direction not parallel to the tap's X axis, so an inline
                        // end-to-end connection does not count as a tap.
                        var _straight = straights.FirstOrDefault(straight => straight.Element.Id == _otherConnector.Owner.Id &&
                              straight.ConnectorDatas_Revit.Any(conn => conn.Id == _otherConnector.Id &&
                                  !_tap.Basis.X.IsParallelTo(conn.Direction.AsVector3())));

                        if (_straight != null)
                        {
                            tapSets.Add(new List<BIMProElement_Revit> { _tap, _straight });
                            // Stops at the first match for this connector; a tap with several
                            // qualifying connectors can still produce several sets.
                            break;
                        }
                    }
                }
            }

            var fittedTaps = tapSets.SelectMany(x => x.Select(y => y));
            // Only IsTap elements pass the filter, so angled taps with no connected straight are
            // not grouped here.
            var disconnectedTaps = ObroLix.HELPERS.Selections.GetDisconnectedOLetOrTaps(taps.Except(fittedTaps)).Where(x => x.IsTap);

            tapSets.AddRange(groupDisconnectedOletsWithStraight(straights, disconnectedTaps));

            return tapSets;
        }

        /// <summary>
        /// Returns the straight unless the element is a tap on a rectangular or oval straight; then
        /// it returns the straight only if the tap's primary connector point projects within 1.8 of
        /// one of the straight's planar faces and inside that face's UV bounds, otherwise null.
        /// </summary>
        internal static BIMProElement_Revit ClosestStraightOnFaceTap(BIMProElement_Revit _oletOrTap, BIMProElement_Revit straight)
        {
            BIMProElement_Revit _straightElements = null;
            if (_oletOrTap.IsTap || _oletOrTap.IsAngledTap)
            {
                // The profile is compared by its enum name text, using the straight's first
                // connector only.
                if ((straight.ConnectorDatas.First().Shape == ConnectorProfileType.Rectangular.ToString()) || (straight.ConnectorDatas.First().Shape == ConnectorProfileType.Oval.ToString()))
                {
                    var taps_ConnectorData = _oletOrTap.ConnectorDatas.Where(x => x.IsPrimary).First();

                    var surfaces = GeometryUtils_4_4_2_2.GetPlanarFaces(straight.Element);

                    foreach (var item in surfaces)
                    {
                        try
                        {
                            // A face that throws during projection is logged and skipped; the
                            // remaining faces are still tried.
                            item.GetSurface().Project(taps_ConnectorData.VectorCoordinate.AsXYZ(), out UV uv, out double distance);
                            if (distance <= 1.8)
                            {
                                var f = item.GetSurface();

                                BoundingBoxUV bb = null;
                                                bb = f.GetBoundingBoxUV();

                                if (bb != null)
                                {
                                    // Values are rounded to 5 places before comparing, so a point
                                    // just past an edge still counts: U = 1.0000004 against Max.U
                                    // = 1.0 both round to 1.00000 and pass.
                                    if (Math.Round(uv.U, 5) >= Math.Round(bb.Min.U, 5) &&
                                        Math.Round(uv.U, 5) <= Math.Round(bb.Max.U, 5) &&
                                        Math.Round(uv.V, 5) >= Math.Round(bb.Min.V, 5) &&
                                        Math.Round(uv.V, 5) <= Math.Round(bb.Max.V, 5))
                                    {
                                        _straightElements = straight;
                                        break;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            BradeLia.Logging.Log.Instance.Error(ex);
                        }
                    }
                }
                else
                    _straightElements = straight;

            }
            else
                _straightElements = straight;

            return _straightElements;
        }

        /// <summary>
        /// For each disconnected olet or tap, tries straights from nearest to farthest by the
        /// distance of its primary connector's origin to the straight's location line. The first
        /// straight that passes ClosestStraightOnFaceTap and is not parallel to the element ends
        /// the search. Sets are [straight, element].
        /// </summary>
        static List<List<BIMProElement_Revit>>
            groupDisconnectedOletsWithStraight(List<BIMProElement_Revit> _straightElements, IEnumerable<BIMProElement_Revit> _disconnectedTaps)
        {
            var setList = new List<List<BIMProElement_Revit>>();

            foreach (var _oletOrTap in _disconnectedTaps)
            {
                var conn = _oletOrTap.Element.GetConnectorsSortedById(true)
                    .FirstOrDefault(p => p.GetMEPConnectorInfo().IsPrimary);

                var distances = new List<double>();

                foreach (var _straight in _straightElements)
                {
                    // Expects every straight to have a line as its location curve.
                    var crv = (_straight.Element.Location as LocationCurve).Curve as Line;
                    distances.Add(crv.Distance(conn.Origin));
                }

                // Pairs each distance with its index and sorts by distance: distances [2.0, 0.5,
                // 1.2] give indices 1, 2, 0, which is the order the loop below tries.
                var sortedIndices = distances.Select((p, idx)=> new KeyValuePair<double, int>(p, idx)).OrderBy(p=>p.Key).ToList();

                var straight = (BIMProElement_Revit)null;

                for (var i = 0; i < _straightElements.Count; i++)
                {
                    straight = _straightElements[sortedIndices[i].Value];
                    straight = ClosestStraightOnFaceTap(_oletOrTap, straight);

                    // When no straight passes, the loop runs through all candidates and the
                    // variable keeps the result of the last one tried.
                    if (straight != null && !straight.Basis.X.IsParallelTo(_oletOrTap.Basis.X))
                        break;
                }

                if (straight != null && _oletOrTap != null)
                {
                    setList.Add(new List<BIMProElement_Revit> { straight, _oletOrTap });
                }
            }
            return setList;
        }

        /// <summary>
        /// Each rolling-offset box becomes its own one-element set holding the box element; the box
        /// itself is registered in RollingOffsetBBoxes so the builder factory can recover it. Boxes
        /// without an element are dropped, and a repeated key overwrites the earlier entry.
        /// </summary>
        IEnumerable<IEnumerable<BIMProElement_Revit>> getRollingOffsetSets(IDimensionRule rule)
        {
            var boxes = getRollingOffsetSetBoxes_StraightSets(rule)
                .Where(x => x.DimensionBox_BPElement != null)
                .ToList();

            boxes.ForEach(x => RollingOffsetBBoxes[x.DimensionBox_BPElement] = x);

            return boxes.Select(x => new List<BIMProElement_Revit> { x.DimensionBox_BPElement });
        }

        /// <summary>
        /// Returns no boxes unless the rule is a rolling-offset rule.
        /// </summary>
        IEnumerable<DimensionBox_RollingOffset> getRollingOffsetSetBoxes_StraightSets(IDimensionRule rule)
        {
            var sets = new List<DimensionBox_RollingOffset>();

            var parentRule = rule as DimensionRule_RollingOffsets;
            if (parentRule == null) return sets;

            // Project coordinates use the world X, Y and Z axes; any other setting uses the
            // assembly basis.
            var basis = parentRule.CoodinateSystem == CoodinateSystems.ProjectCoordinates ?
                new VectorBasis_Revit(XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ) :
                parentRule.CoodinateSystem == CoodinateSystems.LongestStraight ?
                _assemblySet.Basis : _assemblySet.Basis;

            // Keeps straight sets whose first straight is not parallel, within 1 degree, to any
            // basis vector, so only runs skewed to the basis yield boxes; a set with no straight
            // is kept. Every element of a kept set becomes one box.
            sets.AddRange(getStraightSets(rule)
                .Where(x => !basis.BasisVectors.Any(y => x.FirstOrDefault(z => z.IsStraight)?.Basis.X.AsXYZ().IsParallelTo(y.AsXYZ(), new Angle("1 deg")[AngleUnits.Radians])??false))
                .SelectMany(x => x.Select(dim => new DimensionBox_RollingOffset(basis, dim as BIMProElement_Revit, ElementPool)))
                .OfType<DimensionBox_RollingOffset>().ToList()
                .Select(i => i));

            // Duplicates are removed by whatever equality DimensionBox_RollingOffset defines.
            return sets.Distinct();
        }

        /// <summary>
        /// Makes one box per straight in Elements whose X axis is not within 1 degree of any
        /// assembly basis vector, always using the assembly basis.
        /// </summary>
        IEnumerable<DimensionBox_RollingOffset> getRollingOffsetSetBoxes_Straights()
        {
            var sets = new List<DimensionBox_RollingOffset>();

            sets.AddRange(Elements
                .Where(x => x.IsStraight
                    && !_assemblySet.Basis.BasisVectors.Any(y => y.IsParallelTo(x.Basis.X, new Angle("1 deg")[AngleUnits.Radians])))
                .Select(x => new DimensionBox_RollingOffset(_assemblySet.Basis, x, ElementPool)));

            return sets;
        }

        /// <summary>
        /// Always returns exactly one set: the overall box element, or an empty list when no box
        /// could be made.
        /// </summary>
        IEnumerable<IEnumerable<BIMProElement_Revit>> getOverallSets(IDimensionRule rule)
        {
            var sets = new List<IEnumerable<BIMProElement_Revit>>();

            sets.AddRange(new List<IEnumerable<BIMProElement_Revit>> { OverallBBoxes });

            return sets;
        }

        #endregion //get Builder  selections

        #region group hangers

        /// <summary>
        /// Pairs each fabrication-part hanger with the straight its hosted info names as host, when
        /// that straight is in the list. Hangers that are not fabrication parts, or have no or an
        /// invalid host, are skipped.
        /// </summary>
        List<List<BIMProElement_Revit>> GroupByHangersHosted(List<BIMProElement_Revit> straights, List<BIMProElement_Revit> hangers)
        {
            var hangerSetList = new List<List<BIMProElement_Revit>>();

            // ToDictionary throws on a repeated element id, so each straight must appear once.
            var dictionary_fab = straights.ToDictionary(p => p.Element.Id, p => p);

            foreach (var hanger in hangers)
            {
                if (hanger.Element is FabricationPart _element)
                {
                    var hostedInfo = _element.GetHostedInfo();
                    if (hostedInfo == null) continue;

                    if (hostedInfo.HostId == null || hostedInfo.HostId == ElementId.InvalidElementId)
                        continue;
                    if (!dictionary_fab.ContainsKey(hostedInfo.HostId))
                        continue;

                    var hostStraight = dictionary_fab[hostedInfo.HostId];
                    hangerSetList.Add(new List<BIMProElement_Revit> { hanger, hostStraight });
                }
            }
            return hangerSetList;
        }

        /// <summary>
        /// Handles fabrication-part hangers whose host is missing, invalid or outside the straight
        /// list, and collects the straights the bearer helper reports for them. Hangers with null
        /// hosted info are skipped.
        /// </summary>
        List<List<BIMProElement_Revit>> GroupByHangersUnhosted(List<BIMProElement_Revit> straights, List<BIMProElement_Revit> hangers)
        {
            var hangerSetList = new List<List<BIMProElement_Revit>>();
            var dictionary_fab = straights.ToDictionary(p => p.Element.Id, p => p);

            foreach (var hanger in hangers)
            {
                if (hanger.Element is FabricationPart _element)
                {
                    var hostedInfo = _element.GetHostedInfo();

                    if (hostedInfo != null)
                    {
                        if (hostedInfo.HostId == null || hostedInfo.HostId == ElementId.InvalidElementId ||
                            !dictionary_fab.ContainsKey(hostedInfo.HostId))
                        {

                            var hostPipingSet = new List<BIMProElement_Revit> { hanger };

                            foreach (var other in HangerHelpers.GetBearerHangerStraights(_element, straights.Select(p => p.Element)))
                            {
                                if (dictionary_fab.ContainsKey(other.Id))
                                {
                                    var hostPiping = dictionary_fab[other.Id];
                                    hostPipingSet.Add(hostPiping);
                                }
                            }

                            // A count of 1 means only the hanger itself, so hangers that found no
                            // straight produce no set.
                            if (hostPipingSet.Count != 1)
                                hangerSetList.Add(hostPipingSet);
                        }
                    }
                }
            }
            return hangerSetList;
        }

        /// <summary>
        /// Inverts hanger-to-straight sets into one set per straight with all its hangers. Example:
        /// [H1,S1], [H2,S1] and [H3,S1,S2] give [H1,H2,H3,S1] and [H3,S2]. The first hanger of each
        /// input set is taken as the hanger, and every other member is treated as a straight.
        /// </summary>
        List<List<BIMProElement_Revit>> MergeHangerSets(
            List<List<BIMProElement_Revit>> hostedHangerSets,
            List<List<BIMProElement_Revit>> unhostedHangerSets)
        {
            var dict = new Dictionary<BIMProElement_Revit, List<BIMProElement_Revit>>();

            foreach (var _hangerSet in hostedHangerSets)
            {
                var hanger = _hangerSet.FirstOrDefault(p => p.IsHanger);
                if (hanger == null) continue;

                foreach (var otherPiping in _hangerSet)
                {
                    if (otherPiping == hanger) continue;
                    if (dict.ContainsKey(otherPiping))
                        dict[otherPiping].Add(hanger);
                    else
                        dict.Add(otherPiping, new List<BIMProElement_Revit> { hanger });
                }
            }

            foreach (var _hangerSet in unhostedHangerSets)
            {
                var hanger = _hangerSet.FirstOrDefault(p => p.IsHanger);
                if (hanger == null) continue;

                foreach (var otherPiping in _hangerSet)
                {
                    if (otherPiping == hanger) continue;
                    if (dict.ContainsKey(otherPiping))
                        dict[otherPiping].Add(hanger);
                    else
                        dict.Add(otherPiping, new List<BIMProElement_Revit> { hanger });
                }
            }

            // Each output set lists the hangers first and the straight last.
            var msetList = new List<List<BIMProElement_Revit>>();
            foreach (var x in dict)
            {
                    msetList.Add(x.Value.Concat(new List<BIMProElement_Revit> { x.Key }).ToList());
            }
            return msetList;
        }
        #endregion //group hangers

        #region get text line distance

        /// <summary>
        /// Adds the reference element size to the scaled text-to-element distance, text size and
        /// text offset, then pads by 25%. Example: size 0.5, offset 1/48, scale 48, text size plus
        /// offset scaling to 0.5 gives (0.5 + 1 + 0.5) × 1.25 = 2.5.
        /// </summary>
        private double? GetTextToElementDistance(DimensionDefinition_Revit definition, double textToElementDistance,
                        int scale, Dimensions.Common.Interfaces.IMSUITE_DimensionType dimensionType)
        {
            var elementSize = getReferenceElementSize(definition);

            double? distance = elementSize + textToElementDistance * scale;
            if (distance == null) return 0;
            distance += dimensionType.TextSize * scale;
            distance += dimensionType.TextOffset * scale;

            distance = distance * 1.25;

            return distance;
        }

        /// <summary>
        /// For an overall dimension, returns the box extent along the offset direction; otherwise
        /// returns half the largest cross-section of the two references. Two round references of
        /// 0.5 and 0.333 give 0.25.
        /// </summary>
        double getReferenceElementSize(DimensionDefinition_Revit definition)
        {
            if (definition.Builder is DimensionBuilder_Overall_Revit _builder)
            {
                var box = _builder.DimensionBox;
                // The direction from the box insertion point to the left reference is snapped with
                // GetNearestParallelDirection against the current offset direction.
                var dir = _builder.DimensionBox.InsertionPoint.AsXYZ().DirectionTo(definition.LeftReference.Coord)
                    .GetNearestParallelDirection(definition.TextLineOffsetDirection);

                // This changes the definition itself, so reading the size also replaces its offset
                // direction.
                definition.TextLineOffsetDirection = dir;

                // Returns 0 when the snapped direction matches none of the six signed box axes.
                if(!dir.IsAlmostEqualTo(box.VectorBasis.X.AsXYZ()))
                    if(!dir.IsAlmostEqualTo(box.VectorBasis.Y.AsXYZ()))
                        if(!dir.IsAlmostEqualTo(box.VectorBasis.Z.AsXYZ()))
                            if(!dir.IsAlmostEqualTo(box.VectorBasis.X.Negate().AsXYZ()))
                                if(!dir.IsAlmostEqualTo(box.VectorBasis.Y.Negate().AsXYZ()))
                                    if(!dir.IsAlmostEqualTo(box.VectorBasis.Z.Negate().AsXYZ()))
                                        return 0;

                // Positive axes give the box's forward extents, and the negated axes below give
                // the opposite-side extents.
                if (dir.IsAlmostEqualTo(box.VectorBasis.X.AsXYZ())) return box.LengthX;
                if (dir.IsAlmostEqualTo(box.VectorBasis.Y.AsXYZ())) return box.LengthY;
                if (dir.IsAlmostEqualTo(box.VectorBasis.Z.AsXYZ())) return box.LengthZ;

                if (dir.IsAlmostEqualTo(box.VectorBasis.X.Negate().AsXYZ())) return box.LengthX_Negate;
                if (dir.IsAlmostEqualTo(box.VectorBasis.Y.Negate().AsXYZ())) return box.LengthY_Negate;
                if (dir.IsAlmostEqualTo(box.VectorBasis.Z.Negate().AsXYZ())) return box.LengthZ_Negate;
            }


            // Only the left reference's shape is checked; when it is round both diameters are
            // used, otherwise both references' widths and heights.
            if (definition.LeftReference.Shape == ConnectorProfileType.Round)
                return Math.Max(definition.LeftReference.Diameter, definition.RightReference.Diameter) / 2;
            else
                return Math.Max(
                    Math.Max(definition.LeftReference.Width, definition.LeftReference.Height),
                    Math.Max(definition.RightReference.Width, definition.RightReference.Height)) / 2;
        }

#endregion //get text line distance

#region sort textline so adjacent duplicate dimension labels do not overlap

/// <summary>
/// Groups definitions whose text-line spans GroupingLine treats as parallel, adjacent and colinear,
/// and shifts them apart along their offset direction. In each group the shortest stays put and
/// each next longer one moves one more step. With (text size + text offset) × _scale = 0.5, a step
/// is 2.25, so three members move 0, 2.25 and 4.5.
/// </summary>
void textLineOffset_AdjustForColinearOverlaps()
{
    // The outer descending sort only fixes the order before grouping; inside each group the
    // definitions are re-sorted shortest first, which decides who stays in place.
    var groupedElements = _dimensionDefinitions.OrderByDescending(x => x.Length).Select(x => (x, new GroupingLine(x.LeftReference.Coord.ProjectOnto(x.TextLine).AsVector3(), x.RightReference.Coord.ProjectOnto(x.TextLine).AsVector3(),
        true, GroupingLine.Check.Parallel | GroupingLine.Check.Adjacent | GroupingLine.Check.Colinear))).GroupBy(x => x.Item2).ToDictionary(x => x.Key, x => x.OrderBy(y => y.Item1.Length).ToList());
    // Always equals the member's index within its group because it is reset after each group.
    int count = 0;
    foreach (var groupedKey in groupedElements)
    {
        for (int i = 0; i < groupedKey.Value.Count; i ++)
        {
            var definition = groupedKey.Value[i].Item1;
            if (i != 0)
            {
                count = count + 1;
            }

            // Each definition's own dimension type sets its step size, so mixed types in one group
            // step by different amounts.
            BIMPro_DimensionType dt = definition.GetDimensionType(_doc);
            double dtWidth = dt.TextSize * _scale + dt.TextOffset * _scale;
            var moveDist = 4.5 * dtWidth;
            XYZ transform = count * moveDist * definition.TextLineOffsetDirection;

            // The text line is replaced by an unbound line with the same direction through the
            // shifted origin.
            definition.TextLine = Line.CreateUnbound(definition.TextLine.Origin + transform, definition.TextLine.Direction);
        }
        count = 0;
    }
}

/// <summary>
/// Finds definitions whose dimension lines cross, reduces them to distinct crossing groups, and
/// moves the first definition of each group up by twice the spacing needed next to its chosen
/// partner. Only definitions with a non-zero offset direction start a group.
/// </summary>
void textLineOffset_AdjustForCrossingOverlaps()
{
    var crossingTextLines = new Dictionary<DimensionDefinition_Revit, List<DimensionDefinition_Revit>>();
    foreach (var definition in DimensionDefinitions)
    {
        if (!definition.TextLineOffsetDirection.IsAlmostEqualTo(XYZ.Zero))
            foreach (var otherDefinition in DimensionDefinitions)
            {
                // A definition is skipped when compared with itself; a crossing pair is recorded
                // under both definitions, once from each side.
                if (!definition.Equals(otherDefinition) && definition.IntersectsDimLine(otherDefinition))
                {
                    if (crossingTextLines.ContainsKey(definition))
                        crossingTextLines[definition].Add(otherDefinition);
                    else
                        crossingTextLines.Add(definition, new List<DimensionDefinition_Revit> { otherDefinition });
                }
            }
    }

    // Definitions that cross the most others come first, so their groups are formed before smaller
    // ones.
    var orderedDict = crossingTextLines.OrderByDescending(p=>p.Value.Count).ToList();
    var setList = new List<List<DimensionDefinition_Revit>>();

    foreach (var pair in orderedDict)
    {
        var newSet = new List<DimensionDefinition_Revit>();
        newSet.Add(pair.Key);
        newSet.AddRange(pair.Value);

        if (setList.Count == 0)                         //add first item
            setList.Add(newSet);
        else
        {
            // A new group is kept unless every existing group already holds all its members. With
            // [[A,B,C]] kept, [B,A] is dropped and [D,A] is added because D is missing.
            var uniqueSet = false;
            foreach (var _otherSet in setList)  //test for uniqueness
            {
                uniqueSet = newSet.Any(p => !_otherSet.Contains(p));
                if (uniqueSet) break;
            }
                
            if (uniqueSet)
                setList.Add(newSet);
        }
    }

    foreach (var set in setList)
    {
        var firstDefinition = set.First();
        DimensionDefinition_Revit secondDefinition = null;

        // With one crossing partner that partner is used; with more, the longest one other than
        // the first is used.
        if (set.Count == 2)
            secondDefinition = set.Last();
        else
        {
            var filteredSet = set.Except(new List<DimensionDefinition_Revit> { firstDefinition });
            secondDefinition = filteredSet.OrderByDescending(p => p.Length).First();
        }

        // The distance comes from the partner definition, using the first definition's dimension
        // type.
        var distance =
            secondDefinition.GetTextToElementDistance(_textToElementOffset,
                 _scale, set.FirstOrDefault()?.GetDimensionType(_doc)
                );

        if (distance != null)
        {
            // Moves the first definition's dimension along its view up direction by twice the
            // computed distance; the partner stays where it is.
            firstDefinition.Dimension.Location.Move(firstDefinition.ViewUpDirection.Multiply(distance.Value * 2));
        }
    }
}

        #endregion //overlaps

        #region convert

/// <summary>
/// Rebuilds hanger-area dimensions as chains measured from datum references. Non-convertible
/// definitions are kept; each datum gets a dimension to the next datum plus left and right
/// dimensions to nearby non-datum references. Returns the current list unchanged when no reference
/// is a datum.
/// </summary>
private List<DimensionDefinition_Revit> convertToDatumDimensions(
            Func<FormType, bool> conversionPredicate, Func<System.Numerics.Vector3, System.Numerics.Vector3, bool> datumDirection = null)
{
           
    // By default two directions count as the same datum direction when they are parallel.
    datumDirection = datumDirection?? ((x, y) => x.IsParallelTo(y));

    var _returnedDimensions = new List<DimensionDefinition_Revit>();

    var _datumDirections = new List<System.Numerics.Vector3>();
    // Datum references are taken from all definitions, ordered by signed distance from the view
    // origin along each element's own X axis, so the chain runs left to right.
    var datumPoints = _dimensionDefinitions
    .SelectMany(x=>x.LeftToRightReferences.Where(y => conversionPredicate(y.Element.FormType)))
    .OrderBy(x => (x.Element.Center as CoordinateModel_Revit).DistanceToSigned(SketchableView.Origin, x.Element.Basis.X.AsXYZ()))
    .Distinct().ToList();

    if (datumPoints.Count == 0)
        return _dimensionDefinitions;

    // Collects one representative per distinct datum direction; only the first is used to pick
    // convertible dimensions.
    foreach (var _ref in datumPoints)
    {
        if (!_datumDirections.Any(x => datumDirection(x, _ref.Element.Basis.X)))
            _datumDirections.Add(_ref.Element.Basis.X);
    }

    // Only two-reference dimensions along the first datum direction, and not from the overall
    // builder, are replaced.
    var convertibleDimensions = _dimensionDefinitions
                                    .Where(x => datumDirection(x.TextLine.Direction.AsVector3(), _datumDirections.First()) && x.LeftToRightReferences.Count == 2
                                    && !(x.Builder is DimensionBuilder_Overall_Revit));

    // Collects the references from convertible dimensions whose dimensioned element is not a
    // datum; these become the neighbours measured to each datum.
    var _refsBeingConverted = convertibleDimensions
                .Where(x => x.DimensionedElement != null && !conversionPredicate(x.DimensionedElement.FormType))
                .SelectMany(x => x.LeftToRightReferences)
                .Distinct();

    var nonConvertableDimensions = _dimensionDefinitions.Except(convertibleDimensions).ToList();

    // Only the non-convertible dimensions are carried over here. The chained dimensions are
    // added below.
    _returnedDimensions.AddRange(nonConvertableDimensions);

    // Builds one dimension from a datum reference to suitable neighbours along the given direction
    // and adds it to the result. Nothing is added unless at least one neighbour survives the
    // filters.
    void createDimensionFromNeighbors(DimensionableReference_Revit hangerRef, IEnumerable<DimensionableReference_Revit> refs, XYZ direction)
    {
        var _set = new List<DimensionableReference_Revit> { hangerRef.Clone() };

        // In 3D views the plane passes through the datum and is normal to its element's Z axis;
        // otherwise the view plane is used.
        var _plane = _is3dView ? PlaneExtensions.CreateByNormalAndOrigin_Safe(hangerRef.Element.Basis.Z.AsXYZ(), hangerRef.Coord, false) : SketchableView.Plane;
        var _origin = hangerRef.Coord.ProjectOnto(_plane);

        // Neighbours within 1/384 of the datum along the direction are ignored, which drops the
        // datum itself and coincident references.
        foreach (var _ref in refs.Where(x => x.Coord.ProjectOnto(_plane).DistanceTo(hangerRef.Coord, direction) > 1 / 12d * 0.03125))
        {
            // Straights are skipped when DimToFittingInsteadOfStriaght reports the dimension
            // should go to a fitting instead.
            if (_ref.Element.IsStraight && _ref.DimToFittingInsteadOfStriaght(refs, ElementPool))
            {
                continue;
            }
            
            // A neighbour is added only if no member sits at the same distance from the origin and
            // none shares its geometry object type; the datum counts too, so each type appears at
            // most once.
            if (!_set.Any(x => x.Coord.IsSameDistanceTo(_origin, _ref.Coord, direction)) && !_set.Any(x => x.GeometryObjectType == _ref.GeometryObjectType))
                _set.Add(_ref.Clone());
        }   

        // With exactly two references and no planar face among them, the straight's reference, or
        // failing that one lying on a face, is moved to its nearest plane or line along the
        // direction.
        if (_set.Count == 2) //unhanged between two adjacent elements
        {
            if (!_set.Any(x => x.GeometryObjectType.Equals(Dimensions.Common.Constants.GeometryObjectTypes.PlanarFace, StringComparison.InvariantCultureIgnoreCase)))
            {
                var _ref = _set.FirstOrDefault(x => x.Element.IsStraight) ??
                           _set.FirstOrDefault(x => GeometryUtils_4_4_2_2.GetFaceByCoord(x.Element.Element, x.Coord) != null);

                _ref?.UpdateRefToClosestPlaneOrLine(_ref.Element, direction);
            }
        }

        if(_set.Count > 1)
        {
            // The new definition uses the datum's element, an unbound text line through the
            // projected datum, and the hanger builder as its builder.
            var def = new DimensionDefinition_Revit(hangerRef.Element, _set, SketchableView)
            {  
                Plane = _plane,
                Basis = new VectorBasis_Revit(direction, null),
                TextLine = Line.CreateUnbound(_origin, direction),
                Builder = _builders.FirstOrDefault(x => x is DimensionBuilder_Hanger_Revit)
            };

            // The text offset runs along the plane axis that is not parallel, within 1 degree, to
            // the text line.
            def.TextLineOffsetDirection = def.Plane.XVec.IsParallelTo(def.TextLine.Direction, Angle.ConvertFromDegreesToRadians(1)) ?
                def.Plane.YVec :
                def.Plane.XVec;
            // The offset is flipped when every candidate is a hanger, including when there are no
            // candidates, so hanger-to-hanger chains sit on the other side.
            def.TextLineOffsetDirection = refs.Any(x => !x.Element.IsHanger) ? def.TextLineOffsetDirection : def.TextLineOffsetDirection.Negate();

            _returnedDimensions.Add(def);
        }
    }

    // For each datum: a dimension to the next datum, then one to the non-datum references on each
    // side within half the gap to the neighbouring datums.
    for (var i = 0; i < datumPoints.Count; i ++)
    {
        var _ref = datumPoints[i];
        var _prevRef = i > 0 ? datumPoints[i - 1] : null;
        var _nextRef = i + 1 < datumPoints.Count ? datumPoints[i + 1] : null;

        var _rightDirection = _ref.Element.Basis.X.AsXYZ();
        // Gaps are measured along the datum element's X axis and are 0 at the ends of the chain.
        var _prevDistance = _prevRef == null ? 0 : _ref.Coord.DistanceTo(_prevRef.Coord, _rightDirection);
        var _nextDistance = _nextRef == null ? 0 : _ref.Coord.DistanceTo(_nextRef.Coord, _rightDirection);

        if (_nextRef != null)
        {
            var _set = new List<DimensionableReference_Revit>() { _ref.Clone(), _nextRef.Clone() };
            createDimensionFromNeighbors(_ref, _set, _rightDirection);
        }

        // Left neighbours have a negative signed distance; with a previous datum they must also
        // lie within half that gap. Datums at 4, 10 and 18 give the one at 10 a left window from 7
        // up to 10 and a right window from 10 up to 14.
        var intersectingLeftRefs = _prevRef == null ?
                        _refsBeingConverted.Where(x => x.Coord.DistanceTo_Signed(_ref.Coord, _rightDirection) < 0) :
                        _refsBeingConverted.Where(x => x.Coord.DistanceTo_Signed(_ref.Coord, _rightDirection) < 0 &&
                            x.Coord.DistanceTo_Signed(_ref.Coord, _rightDirection) >= -_prevDistance / 2d);

        // Left neighbours are measured along the right direction and right neighbours along its
        // negation.
        createDimensionFromNeighbors(_ref, intersectingLeftRefs, _rightDirection);

        var intersectingRightRefs = _nextRef == null ?
            _refsBeingConverted.Where(x => x.Coord.DistanceTo_Signed(_ref.Coord, _rightDirection) > 0) :
            _refsBeingConverted.Where(x => x.Coord.DistanceTo_Signed(_ref.Coord, _rightDirection) > 0 &&
                x.Coord.DistanceTo_Signed(_ref.Coord, _rightDirection) < _nextDistance / 2d);

        createDimensionFromNeighbors(_ref, intersectingRightRefs, _rightDirection.Negate());               
    }

    return _returnedDimensions;
}
        #endregion //convert

        /// <summary>
        /// Pairs one rule kind with the function that selects its element sets and the factory that
        /// turns one set and the rule into a builder.
        /// </summary>
        internal class BuildCriteria
        {
            public BradeLiaDimensions Name { get; set; }

            /// <summary>
            /// Returns base elements; initializeBuilders keeps only the Revit elements before
            /// calling GetBuilder.
            /// </summary>
            public virtual Func<IDimensionRule, IEnumerable<IEnumerable<Elements.BIMProElement>>> GetSelection { get; set; }

            public virtual Func<IEnumerable<BIMProElement_Revit>, IDimensionRule, IDimensionBuilder> GetBuilder { get; set; }
        }
    }
}
