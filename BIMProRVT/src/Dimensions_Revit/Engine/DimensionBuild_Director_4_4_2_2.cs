/*
 * Builds and places view dimensions for a set of MEP elements. For each selected rule that has an
 * entry in SupportedBuildCases, a selection function splits the elements into sets and a factory
 * creates one builder per set, which produces dimension definitions for the current view.
 * BuildDefinitions stores the view first, because the builder factories, datum conversion and
 * offset passes all read it. It then merges builder output, drops duplicates, can rewrite hanger
 * dimensions into chained datum dimensions, and pushes overlapping text lines apart.
 * PlaceDimensions runs that pipeline and passes the result to the dimension helper, which creates
 * the Revit dimensions.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Dimensions;
using Dimensions.Common.Enumerations;
using Dimensions.DimensionRules;
using Dimensions_Revit.Engine.DimensionBuilders;
using Elements;
using ObroLix.Hangers;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Families;
using ObroLix.HELPERS.Views;
using ObroLix.Spools;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.VectorMath;
using BradeLia.Traversal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ViewFrames_Revit;

namespace Dimensions_Revit.Engine
{
    internal partial class DimensionBuild_Director_4_4_2_2
    {
        #region Fields : Privates : Declarations
        /// <summary>
        /// Cache for getStraightRunsSets. It is filled on the first call and returned as is on
        /// every later call, whatever rule is passed.
        /// </summary>
        private List<List<BIMProElement_Revit>> straightRunSets;
        #endregion

        #region Properties : Private
        /// <summary>
        /// Built once in the constructor from the first element that belongs to an assembly. It
        /// feeds the overall dimension box and supplies the basis used to pick rolling offsets.
        /// </summary>
        private AssemblyElementSet _assemblySet { get; set; }
        /// <summary>
        /// Null until BuildDefinitions assigns it. The view-derived properties below and every
        /// builder factory read it, so they only work after that call.
        /// </summary>
        public SketchableView_4_4_2_2 SketchableView { get; private set; }
        private bool _is3dView => SketchableView.View is View3D;
        private XYZ _viewDirectionUp => SketchableView.View.UpDirection;
        private XYZ _viewDirectionRight => SketchableView.View.RightDirection;
        private XYZ _viewDirection => SketchableView.View.ViewDirection;
        private int _scale => SketchableView.View.Scale;
        /// <summary>
        /// Distance that the text distance calculation multiplies by the view scale. The choice
        /// depends only on whether the view is a View3D: 1/24 for 3D views and 1/48 for every other
        /// view.
        /// </summary>
        private double _textToElementOffset
        {
            get
            {
                double PlanScale = Convert.ToDouble(1) / Convert.ToDouble(24);
                double SectionScale = Convert.ToDouble(1) / Convert.ToDouble(48);
                if (_is3dView) return PlanScale;
                else return SectionScale;
            }
        }

        public IEnumerable<BIMProElement_Revit> Elements { get; }
        /// <summary>
        /// Defers creating the assembly box until OverallDimensionBox is first read. The
        /// constructor builds _assemblySet before this Lazy, and the value stays null when the box
        /// reports it cannot be boxed.
        /// </summary>
        private Lazy<DimensionBox_Assembly_4_4_2_2> _overallDimensionBoxLoader { get; }
        private DimensionBox_Assembly_4_4_2_2 OverallDimensionBox => _overallDimensionBoxLoader.Value;
        /// <summary>
        /// Returns a one-item list holding the box element, or an empty list when there is no box.
        /// getOverallSets therefore always yields exactly one set.
        /// </summary>
        private List<BIMProElement_Revit> OverallBBoxes
        {
            get
            {
                if (OverallDimensionBox != null)
                    return new List<BIMProElement_Revit> { OverallDimensionBox?.DimensionBox_BPElement };
                return new List<BIMProElement_Revit>();
            }
        }

        /// <summary>
        /// Replaced with a fresh list on every initializeBuilders call, so builders from an earlier
        /// view do not carry over.
        /// </summary>
        private List<IDimensionBuilder_4_4_2_2> _builders { get; set; }
        private Document _doc { get; set; }
        public List<IDimensionRule_4_4_2_2> Rules { get; }

        /// <summary>
        /// Assigned by BuildDefinitions and possibly replaced by convertToDatumDimensions. The text
        /// line offset passes then edit these definitions in place.
        /// </summary>
        private List<DimensionDefinition_4_4_2_2> _dimensionDefinitions { get; set; }

        public IEnumerable<DimensionDefinition_4_4_2_2> DimensionDefinitions
        {
            get { return _dimensionDefinitions; }
        }

        internal BIMProElementPool ElementPool { get; private set; }

        /// <summary>
        /// Pairs a dimension kind with two functions. GetSelection turns a rule into element sets,
        /// and GetBuilder turns one set plus its rule into a builder, or null to skip that set.
        /// </summary>
        internal class BuildCriteria
        {
            public BradeLiaDimensions Name { get; set; }
            public virtual Func<IDimensionRule_4_4_2_2, IEnumerable<IEnumerable<BIMProElement_Revit>>> GetSelection { get; set; }
            public virtual Func<IEnumerable<BIMProElement_Revit>, IDimensionRule_4_4_2_2, IDimensionBuilder_4_4_2_2> GetBuilder { get; set; }
        }
        /// <summary>
        /// Expression-bodied, so every read builds a new dictionary and new lambdas. The lambdas
        /// capture this and read SketchableView, _doc, ElementPool and OverallDimensionBox only
        /// when invoked. Straights and OverallRuns both use the straight builder but take different
        /// element sets.
        /// </summary>
        internal System.Collections.ObjectModel.ReadOnlyDictionary<BradeLiaDimensions, BuildCriteria> SupportedBuildCases => new System.Collections.ObjectModel.ReadOnlyDictionary<BradeLiaDimensions, BuildCriteria>(new Dictionary<BradeLiaDimensions, BuildCriteria> {
            {
                BradeLiaDimensions.Hangers, new BuildCriteria
                {
                    Name = BradeLiaDimensions.Hangers,
                    GetSelection = getHangerSets,
                    GetBuilder = (e, rule) =>
                    {
                        return new DimensionBuilder_Hanger_4_4_2_2(e, rule, SketchableView, _doc, ElementPool);
                    }
                }
            },
            {
                BradeLiaDimensions.OLets, new BuildCriteria
                {
                    Name = BradeLiaDimensions.OLets,
                    GetSelection = getOletSets,
                    GetBuilder = (e,rule) =>
                    {
                        // The rule is cast with as, so a rule that is not an OLet rule reaches the
                        // builder as null.
                        return new DimensionBuilder_OLet_4_4_2_2(e, rule as DimensionRule_OLets_4_4_2_2, SketchableView, _doc, ElementPool);
                    }
                }
            },
            {
                BradeLiaDimensions.Taps, new BuildCriteria
                {
                    Name = BradeLiaDimensions.Taps,
                    GetSelection = getTapSets,
                    GetBuilder = (e, rule) =>
                    {
                        return new DimensionBuilder_RectangularDuctTap_4_4_2_2(e, rule, SketchableView, _doc, ElementPool);
                    }
                }
            },
            {
                BradeLiaDimensions.Offsets, new BuildCriteria
                {
                    Name = BradeLiaDimensions.Offsets,
                    GetSelection = getOffsetSets,
                    GetBuilder = (e,rule) =>
                    {
                        return new DimensionBuilder_Offset_4_4_2_2(e, rule, SketchableView, _doc, ElementPool);
                    }
                }
            },
            {
                BradeLiaDimensions.Straights, new BuildCriteria
                {
                    Name = BradeLiaDimensions.Straights,
                    GetSelection = getStraightSets,
                    GetBuilder = (e,rule) =>
                    {
                        return new DimensionBuilder_Straight_4_4_2_2(e, rule, SketchableView, _doc, ElementPool);
                    }
                }
            },
            {
                BradeLiaDimensions.OverallEdgeToEdge, new BuildCriteria
                {
                    Name = BradeLiaDimensions.OverallEdgeToEdge,
                    GetSelection = getOverallSets,
                    GetBuilder = (e,rule) =>
                    {
                        return new DimensionBuilder_Overall_4_4_2_2(e, rule, SketchableView, OverallDimensionBox, _doc, ElementPool);
                    }
                }
            },
            {
                BradeLiaDimensions.OverallRuns, new BuildCriteria
                {
                    Name = BradeLiaDimensions.OverallRuns,
                    GetSelection = getStraightRunsSets,
                    GetBuilder = (e, rule) =>
                    {
                        return new DimensionBuilder_Straight_4_4_2_2(e, rule, SketchableView, _doc, ElementPool);
                    }
                }
            },
            {
                BradeLiaDimensions.RollingOffsets, new BuildCriteria
                {
                    Name = BradeLiaDimensions.RollingOffsets,
                    GetSelection = getRollingOffsetSets,
                    GetBuilder = (e, rule) =>
                    {
                        // An empty set gets no builder; initializeBuilders skips the null return.
                        if (e.Any() == false) return null;
                        // Each rolling offset set holds only the box element that
                        // getRollingOffsetSets registered a moment earlier, so that element is the
                        // key back to its box.
                        return new DimensionBuilder_RollingOffset_4_4_2_2(RollingOffsetBBoxes[e.FirstOrDefault()], rule, SketchableView, OverallDimensionBox, _doc, ElementPool);
                    }
                }
            },
        });

        /// <summary>
        /// Maps each box element to its rolling offset box. Entries are written by
        /// getRollingOffsetSets and read by the builder factory; later calls overwrite entries and
        /// nothing clears them.
        /// </summary>
        private Dictionary<BIMProElement_Revit, DimensionBox_RollingOffset_4_4_2_2> RollingOffsetBBoxes { get; set; } = new Dictionary<BIMProElement_Revit, DimensionBox_RollingOffset_4_4_2_2> { };
        public List<Dimension> PlacedDimensions { get; private set; }
        #endregion

        #region ctor
        /// <summary>
        /// Each flag is handed unchanged to SetDimensionableReferences.
        /// </summary>
        public DimensionBuild_Director_4_4_2_2(IEnumerable<BIMProElement_Revit> elements,
                                            IEnumerable<IDimensionRule_4_4_2_2> rules,
                                            Document doc, BIMProElementPool elementPool,
                                            bool placeReferencePointFamily = true, bool useExistingReferencePointFamilies = true)
        {
            // Elements is a private copy, while Rules below reuses the caller's list when one is
            // passed in, so later changes to that list show through.
            Elements = elements.ToList();

            _doc = doc;
            ElementPool = elementPool;
            Rules = rules is List<IDimensionRule_4_4_2_2> _rules ? _rules : rules.ToList();

            // Prepares the dimensionable references on the elements before any builder is created.
            // This runs on the passed enumerable, not the copied list.
            elements.SetDimensionableReferences(elementPool, placeReferencePointFamily, useExistingReferencePointFamilies);
            // Takes the assembly id of the first element whose Revit element has an assembly id
            // other than InvalidElementId. When no element qualifies the id is null, and
            // AssemblyElementSet receives a null assembly.
            ElementId _assemblyElementId = Elements.FirstOrDefault(x =>
           {
               var _eid = x.Element?.AssemblyInstanceId;
               if (_eid == null)
                   return false;
               return _eid != ElementId.InvalidElementId;
           })?.Element.AssemblyInstanceId;

            _assemblySet = new AssemblyElementSet(_assemblyElementId == null ? null : doc.GetElement(_assemblyElementId), Elements);
            // Lazy, so the assembly box is computed only if an overall or rolling offset builder,
            // or the overall selection, needs it.
            _overallDimensionBoxLoader = new Lazy<DimensionBox_Assembly_4_4_2_2>(getOverallDimensionBox);
        }

        #endregion

        #region PUBLIC API
        /// <summary>
        /// Converts the view the same way BuildDefinitions does, runs BuildDefinitions, then
        /// creates the Revit dimensions and keeps them in PlacedDimensions.
        /// </summary>
        public List<Dimension> PlaceDimensions(ISketchableView view)
        {
            // Repurpose to BIMPro 
            SketchableView_4_4_2_2 _view = view as SketchableView_4_4_2_2 ?? (view as SketchableView_Revit != null ? new SketchableView_4_4_2_2((view as SketchableView_Revit).View) : null);
            // Passing the already converted view makes the first as-cast in BuildDefinitions
            // return the same object, so no second wrapper is made.
            var _definitions = BuildDefinitions(_view);

            PlacedDimensions = DimensionHelpers_4_4_2_2.CreateDimensionsByView(_definitions, _view, _doc);
            return PlacedDimensions;
        }

        /// <summary>
        /// A SketchableView_4_4_2_2 is used directly and a SketchableView_Revit is wrapped around
        /// its Revit view. Any other view type becomes null and is stored as SketchableView.
        /// </summary>
        public IEnumerable<DimensionDefinition_4_4_2_2> BuildDefinitions(ISketchableView view)
        {
            // Repurpose to BIMPro 
            SketchableView_4_4_2_2 _view = view as SketchableView_4_4_2_2 ?? (view as SketchableView_Revit != null ? new SketchableView_4_4_2_2((view as SketchableView_Revit).View) : null);

            SketchableView = _view;

            // Must follow the assignment above, because the factories in SupportedBuildCases read
            // SketchableView when each builder is created.
            initializeBuilders();
            // Keeps only builders valid in this view and flattens their definitions. It then
            // groups them with the definition comparer, and each group's Key is the first
            // definition that formed it, so earlier builders win over later duplicates.
            _dimensionDefinitions = _builders
                                     .Where(x => x.isValidInView)//Get that apply to the open view               
                                     .SelectMany(x => x.DimensionDefinitions)
                                     .GroupBy(x => x, x => x, new DimensionDefinition_Compararer(null))//Remove duplicates
                                     .Select(x => x.Key)
                                     .ToList();

            // Datum conversion is considered only when a hanger builder exists.
            var _hangerBuilder = _builders.Any(x => x is DimensionBuilder_Hanger_4_4_2_2);
            if (_hangerBuilder)
            {
                // The first hanger rule alone decides which hanger form types act as datums.
                // Bearer and clevis flags can each add one type.
                var _rule = Rules.OfType<DimensionRule_Hangers_4_4_2_2>().FirstOrDefault();
                HashSet<FormType> _datumFormTypes = new HashSet<FormType>();
                if (_rule.UseBearerHangersAsDatums)
                    _datumFormTypes.Add(FormType.HangerBearer);

                if (_rule.UseClevisHangersAsDatums)
                    _datumFormTypes.Add(FormType.Hanger);

                // With neither flag set, the definitions stay exactly as the builders made them.
                if (_datumFormTypes.Count > 0)
                {
                    // Uses the default one-degree parallel test for datum directions.
                    _dimensionDefinitions = convertToDatumDimensions(x => _datumFormTypes.Contains(x), null);
                }
            }

            // Runs after datum conversion, so the newly made datum definitions are spaced as well.
            setTextlineOffsetDistance();

            // Returns the same list that the DimensionDefinitions property exposes.
            return DimensionDefinitions;
        }

        /// <summary>
        /// Walks the selected rules whose dimension kind has a build case; rules with no case are
        /// ignored. Each element set gets its own builder, and that builder computes its
        /// definitions for the current view before it is kept.
        /// </summary>
        private void initializeBuilders()
        {
            _builders = new List<IDimensionBuilder_4_4_2_2>();
            foreach (var rule in Rules.Where(x => x.IsSelected))
            {
                if (SupportedBuildCases.TryGetValue(rule.BradeLiaDimension, out BuildCriteria _value))
                {
                    var _sets = _value.GetSelection(rule);
                    foreach (var set in _sets)
                    {
                        try
                        {
                            // A failure in one set is logged and skipped, so the remaining sets
                            // and rules still build. A builder that throws in BuildDefinition is
                            // never added.
                            var _builder = _value.GetBuilder(set, rule);
                            if (_builder == null)
                                continue;

                            _builder.BuildDefinition(SketchableView);
                            _builders.Add(_builder);
                        }
                        catch (Exception ex)
                        {
                            BradeLia.Logging.Log.Instance.Error(ex, $"IDimensionBuilder failed to initialize {_value.Name}");
                        }
                    }
                }
            }
        }
        #endregion

        #region FUNCTIONS : Privates
        #region TextLineOffset : Common
        /// <summary>
        /// Spaces colinear text lines first, then moves dimensions that cross each other.
        /// </summary>
        private void setTextlineOffsetDistance()
        {
            //set values for overlapping dimensions
            textLineOffset_AdjustForColinearOverlaps();
            textLineOffset_AdjustForCrossingOverlaps();
        }
        #endregion
        #region TextLineOffset : ByDimension

        private void textLineOffset_SetInitialValue()
        {
            foreach (var definition in DimensionDefinitions)
            {
                if (definition.TextLineOffsetDirection.IsAlmostEqualTo(XYZ.Zero) == false)
                {
                    var _distanceFromElement = GetTextToElementDistance(definition, _textToElementOffset, _scale, definition.GetDimensionType(_doc)).GetValueOrDefault();

                    XYZ _dir = definition.TextLineOffsetDirection ?? (definition.Plane.YVec.IsParallelTo(definition.TextLine.Direction, BradeLia.Maths.Constants.OneDegree_Radians) ? definition.Plane.XVec : definition.Plane.YVec);

                    XYZ _translation = _distanceFromElement * _dir;
                    definition.TextLine = Line.CreateUnbound(definition.TextLine.Origin + _translation, definition.TextLine.Direction);
                }
            }
        }

        private double? GetTextToElementDistance(DimensionDefinition_4_4_2_2 definition, double textToElementDistance, int scale, Dimensions.Common.Interfaces.IMSUITE_DimensionType dimensionType)
        {
            double _referenceElementSize = getReferenceElementSize(definition);
            double? _textDistance = _referenceElementSize + (textToElementDistance * scale);
            if (_textDistance == null)
                return 0;

            _textDistance += dimensionType.TextSize * scale;
            _textDistance += dimensionType.TextOffset * scale;
            _textDistance *= 1.25;

            return _textDistance;
        }
        private double getReferenceElementSize(DimensionDefinition_4_4_2_2 definition)
        {
            if (definition.Builder is DimensionBuilder_Overall_4_4_2_2 _overallBuilder)
            {
                var _bbox = _overallBuilder.DimensionBox;
                var _dir = (_bbox.InsertionPoint.DirectionTo(definition.LeftReference.Coord)).GetNearestParallelDirection(definition.TextLineOffsetDirection);
                definition.TextLineOffsetDirection = _dir;

                if (_dir.IsAlmostEqualTo(_bbox.VectorBasis.X)) return _bbox.LengthX;
                if (_dir.IsAlmostEqualTo(_bbox.VectorBasis.Y)) return _bbox.LengthY;
                if (_dir.IsAlmostEqualTo(_bbox.VectorBasis.Z)) return _bbox.LengthZ;
                if (_dir.IsAlmostEqualTo(_bbox.VectorBasis.X.Negate())) return _bbox.LengthX_Negate;
                if (_dir.IsAlmostEqualTo(_bbox.VectorBasis.Y.Negate())) return _bbox.LengthY_Negate;
                if (_dir.IsAlmostEqualTo(_bbox.VectorBasis.Z.Negate())) return _bbox.LengthZ_Negate;
            }
            else if (definition.LeftReference.Shape == ConnectorProfileType.Round)
            {
                return Math.Max(definition.LeftReference.Diameter, definition.RightReference.Diameter) / 2.0;
            }
            else
            {
                return (Math.Max(Math.Max(definition.LeftReference.Width, definition.LeftReference.Height), Math.Max(definition.RightReference.Width, definition.RightReference.Height))) / 2.0;
            }
            return 0;
        }

        /// <summary>
        /// Groups definitions by a GroupingLine built from the left and right reference points
        /// projected onto the text line. Definitions whose grouping lines compare equal share a
        /// subset; those with no text line are left out.
        /// </summary>
        internal void textLineOffset_AdjustForColinearOverlaps()
        {
            //Outer List : Groups of colinear textlines (may be overlapping)
            //Inner List : Individual dimensions from the group
            Dictionary<GroupingLine, List<(DimensionDefinition_4_4_2_2, GroupingLine)>> _subsets = _dimensionDefinitions
                .OrderByDescending(x => x.Length)
                .Where(x => x.TextLine != null)
                .Select(x => (x, new GroupingLine(x.LeftReference.Coord.ProjectOnto(x.TextLine).AsVector3(9), x.RightReference.Coord.ProjectOnto(x.TextLine).AsVector3(9), true, GroupingLine.Check.Parallel | GroupingLine.Check.Adjacent | GroupingLine.Check.Colinear, null, 100)))
                .GroupBy(x => x.Item2)
                .ToDictionary(x => x.Key, x => x.OrderBy(y => y.Item1.Length).ToList());

            // Within a subset, ordered shortest first, the first definition stays put and the i-th
            // is moved i steps along its TextLineOffsetDirection. Example: TextSize 0.01,
            // TextOffset 0.005, scale 48 gives a step of 4.5 × (0.48 + 0.24) = 3.24, so the third
            // definition moves 6.48.
            foreach (var _subset in _subsets)
            {
                int _nudgeFactor = 0;

                for (int i = 0; i < _subset.Value.Count; i++)
                {
                    var _definition = _subset.Value[i].Item1;

                    if (i != 0)
                        _nudgeFactor++;

                    var _dimType = _definition.GetDimensionType(_doc);
                    // The step is scaled by each definition's own dimension type, so steps can
                    // differ within one subset.
                    double _dimOffset = 4.5 * (_dimType.TextSize * _scale + _dimType.TextOffset * _scale);
                    var _translation = _nudgeFactor * _dimOffset * _definition.TextLineOffsetDirection;
                    // A zero offset direction yields a zero translation and leaves the line in
                    // place.
                    _definition.TextLine = Line.CreateUnbound(_definition.TextLine.Origin + _translation, _definition.TextLine.Direction);
                }
            }
        }
        /// <summary>
        /// Records, for each definition with a nonzero offset direction, every other definition
        /// whose dimension line it crosses. It then forms overlap sets and moves each set's base
        /// dimension away, along the view up direction.
        /// </summary>
        internal void textLineOffset_AdjustForCrossingOverlaps()
        {
            //The first element in the text line is the element that the dimensionline crosses
            Dictionary<DimensionDefinition_4_4_2_2, List<DimensionDefinition_4_4_2_2>> _overLappingDimensions = new Dictionary<DimensionDefinition_4_4_2_2, List<DimensionDefinition_4_4_2_2>>();
            foreach (var dimDef in _dimensionDefinitions)
            {
                if (dimDef.TextLineOffsetDirection.IsAlmostEqualTo(XYZ.Zero) == false)
                    foreach (var otherDimDef in _dimensionDefinitions)
                    {
                        if (dimDef.Equals(otherDimDef) == false && dimDef.IntersectsDimLine(otherDimDef))
                        {
                            if (_overLappingDimensions.ContainsKey(dimDef))
                            {
                                _overLappingDimensions[dimDef].Add(otherDimDef);
                            }
                            else _overLappingDimensions.Add(dimDef, new List<DimensionDefinition_4_4_2_2> { otherDimDef });
                        }
                    }
            }

            //Generate Sets of dimensions that overlap each other
            List<List<DimensionDefinition_4_4_2_2>> _sets = new List<List<DimensionDefinition_4_4_2_2>> { };
            // Candidates with the most crossings are taken first, so the definition that crosses
            // most becomes the base of the earliest set.
            foreach (var pair in _overLappingDimensions.OrderByDescending(p => p.Value.Count))
            {
                List<DimensionDefinition_4_4_2_2> _newSet = new List<DimensionDefinition_4_4_2_2>();
                _newSet.Add(pair.Key);
                _newSet.AddRange(pair.Value);
                // The first candidate is always kept.
                if (_sets.Count == 0)
                {
                    _sets.Add(_newSet);
                }
                else
                {
                    bool _hasUniqueElements = false;
                    // The loop breaks at the first stored set that lacks one of the new set's
                    // members. A new set is therefore dropped only when every stored set already
                    // contains all its members.
                    foreach (var _otherSet in _sets)
                    {
                        _hasUniqueElements = _newSet.Any(p => _otherSet.Contains(p) == false);
                        if (_hasUniqueElements)
                            break;

                    }
                    if (_hasUniqueElements) _sets.Add(_newSet);
                }
            }

            //Reorder dimensions laterally that intersect the same element
            foreach (var _set in _sets)
            {
                DimensionDefinition_4_4_2_2 _firstDimension = _set.First();//Select the first definition in the set (this will be the dimension that is the base for all the others)
                DimensionDefinition_4_4_2_2 _firstStaggeredDimension = null;
                // The staggered definition is the only other member for a pair, or else the
                // longest member other than the base.
                if (_set.Count == 2)
                {
                    _firstStaggeredDimension = _set.Last();
                }
                else
                {
                    IEnumerable<DimensionDefinition_4_4_2_2> _enum = _set.Except(new List<DimensionDefinition_4_4_2_2> { _firstDimension });
                    _firstStaggeredDimension = _enum.OrderByDescending(p => p.Length).First();
                }
                var _type = _set.FirstOrDefault()?.GetDimensionType(_doc);
                // The distance comes from the staggered definition measured with the base
                // definition's dimension type. With no value, the set is left unmoved.
                var distance = _firstStaggeredDimension.GetTextToElementDistance(_textToElementOffset, _scale, _type);
                if (distance.HasValue)
                {
                    // Moves the Dimension element held by the base definition up the view by twice
                    // that distance.
                    _firstDimension.Dimension.Location.Move(_firstDimension.ViewUpDirection.Multiply(distance.Value * 2));
                }
            }
        }

        #endregion
        /// <summary>
        /// Turns two-reference dimensions along the datum direction into chains measured from each
        /// datum reference, such as hangers, and keeps every other definition unchanged.
        /// </summary>
        private List<DimensionDefinition_4_4_2_2> convertToDatumDimensions(Func<FormType, bool> conversionPredicate, Func<XYZ, XYZ, bool> datumDirection = null)
        {
            // The default direction test is parallel within one degree.
            datumDirection = datumDirection ?? new Func<XYZ, XYZ, bool>((x, y) => x.IsParallelTo(y, BradeLia.Maths.Constants.OneDegree_Radians));

            List<DimensionDefinition_4_4_2_2> _returnedDimensions = new List<DimensionDefinition_4_4_2_2> { };
            List<XYZ> _datumDirections = new List<XYZ> { };
            // Datum references are drawn from all definitions and ordered by signed distance from
            // the view origin along each element's X axis. Distinct then removes repeats, so the
            // chain runs in that order.
            List<DimensionableReference_4_4_2_2> _allRefs = _dimensionDefinitions.SelectMany(x => x.LeftToRightReferences.Where(y => conversionPredicate.Invoke(y.Element.FormType))).OrderBy(x => (x.Element.Center as CoordinateModel_Revit).DistanceToSigned(SketchableView.View.Origin, x.Element.Basis.X.AsXYZ())).Distinct().ToList();
            // With no datum references, the definitions are returned untouched.
            if (_allRefs.Count == 0) return _dimensionDefinitions;

            // Adds the X axis of the first datum reference, then any X axis not parallel to one
            // already listed. Only the first direction is used below.
            foreach (var _ref in _allRefs)
                if (_datumDirections.FirstOrDefault(x => datumDirection.Invoke(x, _ref.Element.Basis.X.AsXYZ())) == null)
                    _datumDirections.Add(_ref.Element.Basis.X.AsXYZ());

            // Candidates for replacement must have a text line parallel to the first datum
            // direction and exactly two references, and must not come from the overall builder.
            var _dims = _dimensionDefinitions.Where(x => datumDirection.Invoke(x.TextLine.Direction, _datumDirections.First())
                                                    && x.LeftToRightReferences.Count == 2
                                                    && (x.Builder is DimensionBuilder_Overall_4_4_2_2) == false)
                                                    ;
            //CONVERT DIMENSIONS
            //1) FILTER DIMENSION DEFINITIONS

            var _convertedDims = _dims.Where(x => x.DimensionedElement != null && conversionPredicate.Invoke(x.DimensionedElement.FormType) == false)
                                          .SelectMany(x => x.LeftToRightReferences).Distinct();
            //2) MAKE BRAND NEW DIMENSION DEFINITIONS

            var _notConverted = _dimensionDefinitions.Except(_dims).ToList();
            if (_notConverted != null && _notConverted.Count > 0)
                _returnedDimensions.AddRange(_notConverted);

            int _count = _allRefs.Count;
            // For each datum, one dimension spans to the next datum. Negative-side references
            // within half the gap to the previous datum are measured along X; positive-side
            // references closer than half the gap to the next are measured along reversed X.
            // Example: datums 10 and 20 apart on either side give ranges [-5, 0) and (0, 10).
            for (int i = 0; i < _count; i++)
            {
                var _ref = _allRefs[i];
                var _prev = i > 0 ? _allRefs[i - 1] : null;
                var _next = i + 1 < _count ? _allRefs[i + 1] : null;

                var _rightDirection = _ref.Element.Basis.X.AsXYZ();
                double _prevDistance = _prev == null ? 0 : _ref.Coord.DistanceTo(_prev.Coord, _rightDirection);
                double _nextDistance = _next == null ? 0 : _ref.Coord.DistanceTo(_next.Coord, _rightDirection);

                if (_next != null)
                {
                    // The datum's own point drops out inside createNewDimension because its
                    // distance is zero, leaving a datum-to-datum dimension.
                    createNewDimension(_ref, new List<DimensionableReference_4_4_2_2> { _ref.Clone(), _next.Clone() }, _rightDirection);
                }

                // The first datum has no previous gap, so every negative-side reference is
                // included. The lower bound is inclusive, at minus half the gap.
                var _rightSideRefs = _prev == null ? _convertedDims.Where(x => x.Coord.DistanceTo_Signed(_ref.Coord, _rightDirection) < 0) : _convertedDims.Where(x => x.Coord.DistanceTo_Signed(_ref.Coord, _rightDirection) < 0 && x.Coord.DistanceTo_Signed(_ref.Coord, _rightDirection) >= (-_prevDistance / 2.0));
                createNewDimension(_ref, _rightSideRefs, _rightDirection);


                // The last datum has no next gap, so every positive-side reference is included.
                // The upper bound here is exclusive.
                var _leftSideRefs = _next == null ? _convertedDims.Where(x => x.Coord.DistanceTo_Signed(_ref.Coord, _rightDirection) > 0) : _convertedDims.Where(x => x.Coord.DistanceTo_Signed(_ref.Coord, _rightDirection) > 0 && x.Coord.DistanceTo_Signed(_ref.Coord, _rightDirection) < (_nextDistance / 2.0));
                createNewDimension(_ref, _leftSideRefs, _rightDirection.Negate());

                // Builds one definition that starts at the datum reference. It then adds each
                // reference lying beyond the tolerance along the direction, skipping repeats at
                // the same distance or with the same stable reference.
                void createNewDimension(DimensionableReference_4_4_2_2 hangerRef //reference that will be attached to the first reference 
                    , IEnumerable<DimensionableReference_4_4_2_2> refs, XYZ direction)
                {
                    var _newLineDefRefs = new List<DimensionableReference_4_4_2_2> { hangerRef.Clone() };
                    // 3D views use a plane normal to the datum element's Z axis through the datum
                    // point; other views use the view plane.
                    var _plane = _is3dView ? PlaneExtensions.CreateByNormalAndOrigin_Safe(hangerRef.Element.Basis.Z.AsXYZ(), hangerRef.Coord, false) : SketchableView.Plane;
                    var _doc = hangerRef.Element.Element.Document;
                    var _origin = hangerRef.Coord.ProjectOnto(_plane);
                    foreach (var _ref in refs.Where(x => x.Coord.ProjectOnto(_plane).DistanceTo(hangerRef.Coord, direction) > GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch))
                    {
                        // Skips a straight reference when its own check reports that the fitting
                        // should be dimensioned instead.
                        if (_ref.Element.IsStraight && _ref.DimToFittingInsteadOfStriaght(refs, ElementPool)) continue;

                        // Comparing stable representations stops two references to the same Revit
                        // geometry from both landing in one dimension.
                        if (_newLineDefRefs.Any(x => x.Coord.IsSameDistanceTo(_origin, _ref.Coord, direction)) == false
                            && _newLineDefRefs.Any(x => x.Reference.ConvertToStableRepresentation(_doc) == _ref.Reference.ConvertToStableRepresentation(_doc)) == false)
                        {
                            _newLineDefRefs.Add(_ref.Clone());
                        }
                    }

                    // A two-point dimension with no face reference has its straight-side
                    // reference, or else one lying on a face, moved to the closest plane or line
                    // along the direction.
                    if (_newLineDefRefs.Count == 2
                    && _newLineDefRefs.Any(x => x.GeometryObject is PlanarFace) == false)
                    {
                        var _elementSide = _newLineDefRefs.FirstOrDefault(x => x.Element.IsStraight) ?? _newLineDefRefs.FirstOrDefault(x => GeometryUtils_4_4_2_2.GetFaceByCoord(x.Element.Element, x.Coord) != null);
                        _elementSide?.UpdateRefToClosestPlaneOrLine(_elementSide.Element, direction);
                    }
                    // A lone datum reference makes no dimension.
                    if (_newLineDefRefs.Count > 1)
                    {
                        var _overallDim = new DimensionDefinition_4_4_2_2(hangerRef.Element, _newLineDefRefs, SketchableView)
                        {
                            Plane = _plane,
                            Basis = new VectorBasis_Revit(direction, null),
                            TextLine = Line.CreateUnbound(_origin, direction),
                            Builder = _builders.FirstOrDefault(x => x is DimensionBuilder_Hanger_4_4_2_2)
                        };

                        // The text offset uses whichever plane axis is not parallel to the text
                        // line. It is reversed when every input reference is a hanger, so
                        // datum-to-datum chains sit on the opposite side.
                        var _sampleDirectionForText = _overallDim.Plane.XVec.IsParallelTo(_overallDim.TextLine.Direction, BradeLia.Maths.Constants.OneDegree_Radians) ? _overallDim.Plane.YVec : _overallDim.Plane.XVec;
                        _overallDim.TextLineOffsetDirection = refs.Any(x => x.Element.IsHanger == false) ? _sampleDirectionForText : _sampleDirectionForText.Negate();

                        _returnedDimensions.Add(_overallDim);
                    }
                }
            }
            return _returnedDimensions;
        }
        #endregion FUNCTIONS : Privates
    }

    internal partial class DimensionBuild_Director_4_4_2_2
    {
        #region GETTERS
        /// <summary>
        /// Returns null when the box reports that the assembly cannot be boxed, and overall and
        /// rolling offset builders then receive null.
        /// </summary>
        private DimensionBox_Assembly_4_4_2_2 getOverallDimensionBox()
        {
            DimensionBox_Assembly_4_4_2_2 _bbox = new DimensionBox_Assembly_4_4_2_2(_assemblySet, ElementPool);
            if (_bbox.IsValidToBox == false)
                return null;

            return _bbox;
        }

        /// <summary>
        /// Needs at least one hanger and one straight. Hosted and bearer-supported hangers are
        /// grouped separately and then merged into one set per supported straight.
        /// </summary>
        private IEnumerable<IEnumerable<BIMProElement_Revit>> getHangerSets(IDimensionRule_4_4_2_2 rule)
        {
            List<List<BIMProElement_Revit>> _sets = new List<List<BIMProElement_Revit>> { };

            var _hangers = Elements.Where(p => p.IsHanger).ToList();
            if (_hangers.Count == 0)
                return _sets;

            var _straights = Elements.Where(p => p.IsStraight).ToList();
            if (_straights.Count == 0)
                return _sets;

            var _setsH = GroupByHangersHosted(_straights, _hangers);
            var _setsNH = GroupByHangersUnhosted(_straights, _hangers);

            _sets = MergeHangerSets(_setsH, _setsNH);
            return _sets;
        }

        private IEnumerable<IEnumerable<BIMProElement_Revit>> getStraightSets(IDimensionRule_4_4_2_2 rule)
        {
            List<List<BIMProElement_Revit>> _sets = new List<List<BIMProElement_Revit>> { };
            // Only elements whose form type is in the straight form types start traversals.
            var _iterRef = FormTypes.StraightFormTypes;

            var _straights = Elements.Where(x => _iterRef.Contains(x.FormType)).ToList();

            if (_straights.Count == 0) return _sets;

            HashSet<FormType> _dependantStraightTypes = new HashSet<FormType> { };

            // Eccentric reducers, accessories, caps, flanges and multi-direction fittings form the
            // first type set passed to the traversal.
            HashSet<FormType> _stoppers = new HashSet<FormType> { FormType.ReducerEccentric };
            _stoppers.UnionWith(FormTypes.AccessoryFormTypes);
            _stoppers.UnionWith(FormTypes.CapFormTypes);
            _stoppers.UnionWith(FormTypes.FlangeFormTypes);
            _stoppers.UnionWith(FormTypes.MultiDirectionFormTypes);

            // Hangers, bearer hangers, offsets, olets and taps form the set passed to the
            // traversal as the include-in-group types.
            HashSet<FormType> _includeInGroupTypes = new HashSet<FormType> { FormType.Hanger, FormType.HangerBearer, FormType.Offset };
            _includeInGroupTypes.UnionWith(FormTypes.OLetOrTapFormTypes);

            // The skippable set takes None, joints, couplings and concentric reducers, while the
            // ignored set below takes the same types minus None.
            HashSet<FormType> _skippableTypes = new HashSet<FormType> { FormType.None };
            _skippableTypes.UnionWith(FormTypes.JointFormTypes);
            _skippableTypes.UnionWith(FormTypes.CouplingFormTypes);
            _skippableTypes.UnionWith(FormTypes.ReducerConcentricFormTypes);

            HashSet<FormType> _ignoredLookupElements = new HashSet<FormType> { };
            _ignoredLookupElements.UnionWith(FormTypes.CouplingFormTypes);
            _ignoredLookupElements.UnionWith(FormTypes.JointFormTypes);
            _ignoredLookupElements.UnionWith(FormTypes.ReducerConcentricFormTypes);

            // Passed to the traversal by ref so it can record visited ids; a straight already
            // recorded is not traversed again.
            HashSet<string> _iteratedStraights = new HashSet<string> { };

            foreach (var _straight in _straights)
            {
                if (_iteratedStraights.Contains(_straight.Id))
                    continue;

                foreach (var connector in _straight.ConnectorDatas.ToList())
                {
                    // One traversal runs per connector of the straight, so a straight can
                    // contribute a run in each direction.
                    var _results = Traversal.TraverseToDepth(Elements.OfType<BIMProElement>().ToList(), connector, ref _iteratedStraights, _stoppers, _dependantStraightTypes, _includeInGroupTypes, _skippableTypes);
                    // Keeps only Revit-backed elements from each traversal result.
                    var _dictionary = _results.ToDictionary(p => p.Key, p => p.Value.Select(q => q as BIMProElement_Revit).Where(q => q != null).ToList());

                    if (_dictionary.Count < 1)
                        continue;

                    List<BIMProElement_Revit> _hits = new List<BIMProElement_Revit>();
                    foreach (var pair in _dictionary)
                    {
                        _hits.AddRange(pair.Value);
                    }
                    // Distinct makes the front and back trims below remove each element once.
                    _hits = _hits.Distinct().ToList();

                    List<BIMProElement_Revit> _outElements;
                    if (_hits.Count < 1) continue;

                    // Trims couplings, joints and concentric reducers from both ends only.
                    // Example: [coupling, straight, joint, straight, coupling] becomes [straight,
                    // joint, straight]. If every hit is an ignored type, the list empties and is
                    // skipped.
                    _outElements = new List<BIMProElement_Revit> { };
                    foreach (var _hit in _hits)
                    {
                        if (_ignoredLookupElements.Contains(_hit.FormType) == false)
                            break;
                        _outElements.Add(_hit);
                    }

                    _hits.Reverse();
                    foreach (var _hit in _hits)
                    {
                        if (_ignoredLookupElements.Contains(_hit.FormType) == false)
                            break;
                        _outElements.Add(_hit);
                    }
                    // Restores the original order after the backward trim.
                    _hits.Reverse();

                    foreach (var _elem in _outElements)
                    {
                        _hits.Remove(_elem);
                    }
                    if (_hits.Count > 1)
                    {
                        // Sorts the run by distance from the connector that GetFurthestConnector
                        // returns for the first hit, so the set reads from one end.
                        var _startElement = _hits.First();
                        var _startConnector = ElementUtils_4_4_2_2.GetFurthestConnector(_startElement.CenterXYZ, _hits.Select(p => p.Element));
                        _hits = _hits.OrderBy(p => p.CenterXYZ.DistanceTo(_startConnector.Origin)).ToList();
                    }

                    if (_hits.Count == 0) continue;

                    // Determine if stright is already included with some other sets
                    // If included, do nothing
                    // If not already there, then add to existing sets

                    if (_sets.Count == 0) _sets.Add(_hits);
                    else
                    {
                        List<BIMProElement_Revit> _setToRemove = null;
                        List<BIMProElement_Revit> _setToUpdate = null;

                        // The first stored set that matches decides. An equivalent or containing
                        // set means the run adds nothing, and a stored set contained in the run is
                        // removed so the larger run replaces it.
                        foreach (var _storedSet in _sets)
                        {
                            if (isEquivalentTo(_storedSet, _hits))
                            {
                                _setToUpdate = _hits;
                                break;
                            }
                            if (containsSet(_storedSet, _hits))
                            {
                                _setToUpdate = _hits;
                                break;
                            }

                            if (containsSet(_hits, _storedSet))
                            {
                                _setToRemove = _storedSet;
                                break;
                            }
                        }

                        if (_setToRemove != null)
                        {
                            _sets.Remove(_setToRemove);
                        }
                        if (_setToUpdate == null)
                        {
                            // When the run was not already covered, it is merged into the last set
                            // holding the current straight, skipping that straight and members
                            // already present. Otherwise it becomes a new set.
                            var _hit = _sets.LastOrDefault(p => p.Any(q => q.Element.Id == _straight.Element.Id));

                            if (_hit != null)
                            {
                                foreach (var element in _hits)
                                {
                                    if (element.Element.Id == _straight.Element.Id || _hit.Contains(element))
                                        continue;
                                    _hit.Add(element);
                                }

                                continue;
                            }
                            _sets.Add(_hits);
                        }
                    }
                }
            }
            return _sets;
        }

        //FilterRule = OveralRun OR OverallRunWithPlumbing OR OverallRunWithoutPlumbing
        private IEnumerable<IEnumerable<BIMProElement_Revit>> getStraightRunsSets(IDimensionRule_4_4_2_2 rule)
        {
            if (straightRunSets != null) return straightRunSets;

            var _rule = rule as DimensionRule_OverallRun_4_4_2_2;
            GroupingLineOptions _options = new GroupingLineOptions { ColinearTolerance = Convert.ToSingle(GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch) };
            bool _includeFittingToFitting = _rule?.IncludeFittingToFitting ?? true;
            bool _breakAtTeesAndWyes = _rule?.BreakAtTeesAndWyes ?? true;

            //Traverse
            var _firstPartSets = Elements
                .Where(x => x.IsHanger == false)
                .GroupByCollinearLine(ElementPool, false, _options)
                .SplitAtMultiDirections(_includeFittingToFitting, _breakAtTeesAndWyes);

            // Each split result's second item is one run of elements.
            straightRunSets = _firstPartSets.Select(x => x.Item2).ToList();


            if (_rule != null && _rule.IncludeSuperSet)
            {
                // With IncludeSuperSet, runs whose first items compare equal and number more than
                // one are joined into one extra set each.
                var _superSets = _firstPartSets.GroupBy(x => x.Item1).Where(x => x.Count() > 1).Select(x => x.SelectMany(y => y.Item2).ToList());
                straightRunSets.AddRange(_superSets);
            }

            return straightRunSets;
        }

        private IEnumerable<IEnumerable<BIMProElement_Revit>> getOffsetSets(IDimensionRule_4_4_2_2 rule)
        {
            List<List<BIMProElement_Revit>> _offsetSets = new List<List<BIMProElement_Revit>> { };

            // Each offset becomes its own one-element set.
            var _allOffsets = Elements.Where(p => p.IsOffset).ToList();
            if (_allOffsets.Count == 0) return _offsetSets;
            _allOffsets.ForEach(x => _offsetSets.Add(new List<BIMProElement_Revit> { x }));
            return _offsetSets;
        }

        /// <summary>
        /// Pairs each straight with the olets whose connectors meet its own and whose X axis is not
        /// parallel to its X axis. Then olets left out are passed to the disconnected grouping.
        /// </summary>
        private IEnumerable<IEnumerable<BIMProElement_Revit>> getOletSets(IDimensionRule_4_4_2_2 rule)
        {
            List<List<BIMProElement_Revit>> _olets = new List<List<BIMProElement_Revit>> { };

            var _straights = Elements.Where(p => p.IsStraight).ToList();
            if (_straights.Count == 0) return _olets;

            var _allOLets = Elements.Where(p => p.IsOLet).ToList();
            if (_allOLets.Count == 0) return _olets;

            foreach (var _straight in _straights)
            {
                List<BIMProElement_Revit> set = new List<BIMProElement_Revit>();
                foreach (var connector in ElementUtils_4_4_2_2.GetConnectorsSortedById(_straight.Element, true))
                {
                    foreach (Connector _otherConnector in connector.AllRefs)
                    {
                        // Only the first connected olet per straight connector is taken, so one
                        // straight connector yields at most one olet.
                        var oletOrTap = Elements.FirstOrDefault(p => p.IsOLet && p.Basis.X.IsParallelTo(_straight.Basis.X, 0.0017453292519943296) == false && p.Element.Id == _otherConnector.Owner.Id);
                        if (oletOrTap != null)
                        {
                            set.Add(oletOrTap);
                            break;
                        }
                    }
                }

                if (set.Count > 0)
                {
                    // The straight goes last, after its olets, and straights with no olet produce
                    // no set.
                    set.Add(_straight);
                    _olets.Add(set);
                }
            }

            var _setMemberElementsNet = _olets.SelectMany(x => x.Select(y => y));

            var _disconnectedTaps = Selections.GetDisconnectedOLetOrTaps(_allOLets.Except(_setMemberElementsNet)).Where(x => x.IsOLet);
            _olets.AddRange(groupDisconnectedOletsWithStraight(_straights, _disconnectedTaps));

            return _olets;
        }

        /// <summary>
        /// Each connection between a tap and a non-parallel straight becomes its own two-element
        /// set, tap first. A tap meeting straights at two connectors yields two sets.
        /// </summary>
        private IEnumerable<IEnumerable<BIMProElement_Revit>> getTapSets(IDimensionRule_4_4_2_2 rule)
        {
            List<List<BIMProElement_Revit>> _taps = new List<List<BIMProElement_Revit>> { };

            var _straights = Elements.Where(p => p.IsStraight).ToList();
            if (_straights.Count == 0) return _taps;

            var _allTaps = Elements.Where(p => p.IsTap || p.IsAngledTap).ToList();
            if (_allTaps.Count == 0) return _taps;

            foreach (var _tap in _allTaps)
            {
                foreach (var connector in ElementUtils_4_4_2_2.GetConnectorsSortedById(_tap.Element, true))
                {
                    foreach (Connector _otherConnector in connector.AllRefs)
                    {
                        var oletOrTap = Elements.FirstOrDefault(p => p.IsStraight && p.Basis.X.IsParallelTo(_tap.Basis.X, 0.0017453292519943296) == false && p.Element.Id == _otherConnector.Owner.Id);
                        if (oletOrTap != null)
                        {
                            _taps.Add(new List<BIMProElement_Revit> { _tap, oletOrTap });
                            break;
                        }
                    }
                }
            }
            var _setMemberElementsNet = _taps.SelectMany(x => x.Select(y => y));

            var _disconnectedTaps = Selections.GetDisconnectedOLetOrTaps(_allTaps.Except(_setMemberElementsNet)).Where(x => x.IsTap);
            _taps.AddRange(groupDisconnectedOletsWithStraight(_straights, _disconnectedTaps));

            return _taps;
        }

        private static List<List<BIMProElement_Revit>> groupDisconnectedOletsWithStraight(List<BIMProElement_Revit> _straightElements, IEnumerable<BIMProElement_Revit> _disconnectedTaps)
        {
            List<List<BIMProElement_Revit>> _sets = new List<List<BIMProElement_Revit>> { };
            foreach (var _stranded in _disconnectedTaps)
            {
                var _connector = ElementUtils_4_4_2_2.GetConnectorsSortedById(_stranded.Element, true).FirstOrDefault(p => p.GetMEPConnectorInfo().IsPrimary);
                List<double> _distanceSet = new List<double>();
                foreach (var _straightPiece in _straightElements)
                {
                    if (_straightPiece.Element.Location is LocationCurve _lc
                        && _lc.Curve is Line _line)
                    {
                        _distanceSet.Add(_line.Distance(_connector.Origin));
                    }
                }

                var _results = _distanceSet.Select((p, idx) => new KeyValuePair<double, int>(p, idx)).OrderBy(p => p.Key).ToList();
            }

            return _sets;
        }

        /// <summary>
        /// Rolling offset boxes without an element are dropped. Each remaining box is registered
        /// under its element, and that element alone forms the set.
        /// </summary>
        private IEnumerable<IEnumerable<BIMProElement_Revit>> getRollingOffsetSets(IDimensionRule_4_4_2_2 rule)
        {
            bool _runOnStraights = true;
            var _boxes = (_runOnStraights ? getRollingOffsetSetBoxes_StraightSets(rule) : getRollingOffsetSetBoxes_Straights()).Where(x => x.DimensionBox_BPElement != null).ToList();
            _boxes.ForEach(x => RollingOffsetBBoxes[x.DimensionBox_BPElement] = x);
            return _boxes.Select(x => new List<BIMProElement_Revit> { x.DimensionBox_BPElement });

        }
        private IEnumerable<DimensionBox_RollingOffset_4_4_2_2> getRollingOffsetSetBoxes_StraightSets(IDimensionRule_4_4_2_2 rule)
        {
            List<DimensionBox_RollingOffset_4_4_2_2> _offsetRolls = new List<DimensionBox_RollingOffset_4_4_2_2> { };
            var _rule = rule as DimensionRule_RollingOffsets_4_4_2_2;
            if (_rule == null) return _offsetRolls;

            // Project coordinates use the project axes, and every other setting uses the assembly
            // basis.
            var _basis = _rule.CoodinateSystem == CoodinateSystems.ProjectCoordinates ? new VectorBasis_Revit(XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ) : _rule.CoodinateSystem == CoodinateSystems.LongestStraight ? _assemblySet.Basis : _assemblySet.Basis;
            // Keeps straight sets whose first straight is not parallel, within one degree, to any
            // basis vector. Each kept set becomes a rolling offset box in that basis.
            _offsetRolls.AddRange(getStraightSets(rule).Where(x => _basis.BasisVectors.Any(y => y.AsXYZ().IsParallelTo(x.FirstOrDefault(z => z.IsStraight)?.Basis.X.AsXYZ(), new Angle("1 deg")[AngleUnits.Radians])) == false).Select(x => new DimensionBox_RollingOffset_4_4_2_2(_basis as VectorBasis_Revit, x, ElementPool)));
            return _offsetRolls;
        }
        private IEnumerable<DimensionBox_RollingOffset_4_4_2_2> getRollingOffsetSetBoxes_Straights()
        {
            List<DimensionBox_RollingOffset_4_4_2_2> _offsetRolls = new List<DimensionBox_RollingOffset_4_4_2_2> { };
            _offsetRolls.AddRange(Elements.Where(x => x.IsStraight && _assemblySet.Basis.BasisVectors.Any(y => y.AsXYZ().IsParallelTo(x.Basis.X.AsXYZ(), new Angle("1 deg")[AngleUnits.Radians])) == false).Select(x => new DimensionBox_RollingOffset_4_4_2_2(_assemblySet.Basis as VectorBasis_Revit, x, ElementPool)));
            return _offsetRolls;
        }

        /// <summary>
        /// Always returns a single set, which is empty when there is no overall box.
        /// </summary>
        private IEnumerable<IEnumerable<BIMProElement_Revit>> getOverallSets(IDimensionRule_4_4_2_2 rule)
        {
            List<IEnumerable<BIMProElement_Revit>> _sets = new List<IEnumerable<BIMProElement_Revit>> { };
            _sets.AddRange(new List<IEnumerable<BIMProElement_Revit>> { OverallBBoxes });
            return _sets;
        }
        #endregion GETTERS

        #region HANGER GROUPING
        /// <summary>
        /// Pairs each fabrication hanger with the straight it is hosted on, when that host is in
        /// the straight list. Straights must have unique element ids, since ToDictionary throws on
        /// a repeated key.
        /// </summary>
        private List<List<BIMProElement_Revit>> GroupByHangersHosted(List<BIMProElement_Revit> straights, List<BIMProElement_Revit> hangers)
        {
            List<List<BIMProElement_Revit>> _sets = new List<List<BIMProElement_Revit>> { };
            Dictionary<ElementId, BIMProElement_Revit> _straightsById = straights.ToDictionary(p => p.Element.Id, p => p);

            foreach (var _hanger in hangers)
            {
                if (_hanger.Element is FabricationPart _part)
                {
                    var _hostedInfo = _part.GetHostedInfo();
                    if (_hostedInfo != null
                        && _hostedInfo.HostId != null
                        && _hostedInfo.HostId != ElementId.InvalidElementId
                        && _straightsById.ContainsKey(_hostedInfo.HostId))
                    {
                        _sets.Add(new List<BIMProElement_Revit> { _hanger, _straightsById[_hostedInfo.HostId] });
                    }
                }
            }
            return _sets;
        }

        /// <summary>
        /// Handles fabrication hangers with hosted info but no host among the straights. Such a
        /// hanger is grouped with the straights it bears on, and only when it bears on at least
        /// one.
        /// </summary>
        private List<List<BIMProElement_Revit>> GroupByHangersUnhosted(List<BIMProElement_Revit> straights, List<BIMProElement_Revit> hangers)
        {
            List<List<BIMProElement_Revit>> _sets = new List<List<BIMProElement_Revit>> { };
            Dictionary<ElementId, BIMProElement_Revit> _straightsById = straights.ToDictionary(p => p.Element.Id, p => p);

            foreach (var _hanger in hangers)
            {
                if (_hanger.Element is FabricationPart _part)
                {
                    var _hostedInfo = _part.GetHostedInfo();
                    if (_hostedInfo == null)
                        continue;

                    bool _isUnhosted = _hostedInfo.HostId == null
                        || _hostedInfo.HostId == ElementId.InvalidElementId
                        || _straightsById.ContainsKey(_hostedInfo.HostId) == false;
                    if (_isUnhosted == false)
                        continue;

                    List<BIMProElement_Revit> _set = new List<BIMProElement_Revit> { _hanger };
                    foreach (var _bearerStraight in HangerHelpers.GetBearerHangerStraights(_part, straights.Select(p => p.Element)))
                    {
                        if (_straightsById.ContainsKey(_bearerStraight.Id))
                            _set.Add(_straightsById[_bearerStraight.Id]);
                    }

                    if (_set.Count != 1)
                        _sets.Add(_set);
                }
            }
            return _sets;
        }

        /// <summary>
        /// Turns hanger-centred sets into straight-centred ones. Example: H1 hosted on S1 and
        /// bearer H2 on S1 and S2 give [H1, H2, S1] and [H2, S2], with hangers first and the
        /// straight last.
        /// </summary>
        private List<List<BIMProElement_Revit>> MergeHangerSets(List<List<BIMProElement_Revit>> hostedHangerSets, List<List<BIMProElement_Revit>> unhostedHangerSets)
        {
            //Collect every hanger per supported element
            Dictionary<BIMProElement_Revit, List<BIMProElement_Revit>> _hangersByElement = new Dictionary<BIMProElement_Revit, List<BIMProElement_Revit>>();
            foreach (var _set in hostedHangerSets.Concat(unhostedHangerSets))
            {
                // The first hanger in a set is its hanger, and every other member counts as a
                // supported element.
                var _hanger = _set.FirstOrDefault(p => p.IsHanger);
                if (_hanger == null)
                    continue;

                foreach (var element in _set)
                {
                    if (ReferenceEquals(element, _hanger))
                        continue;

                    if (_hangersByElement.ContainsKey(element))
                        _hangersByElement[element].Add(_hanger);
                    else
                        _hangersByElement.Add(element, new List<BIMProElement_Revit> { _hanger });
                }
            }

            List<List<BIMProElement_Revit>> _sets = new List<List<BIMProElement_Revit>> { };
            foreach (var pair in _hangersByElement)
            {
                _sets.Add(pair.Value.Concat(new List<BIMProElement_Revit> { pair.Key }).ToList());
            }
            return _sets;
        }
        #endregion

        #region LOGICALS
        /// <summary>
        /// Both lists must have equal counts, and each element id in other must appear in thisList;
        /// order does not matter. A null on either side returns false.
        /// </summary>
        private bool isEquivalentTo(List<BIMProElement_Revit> thisList, List<BIMProElement_Revit> other)
        {
            //Equivalency consists of the same elements, unordered
            if (thisList == null || other == null)
                return false;

            //Check if same count
            if (thisList.Count != other.Count)
                return false;

            //Create dictionaries of current Set and Other
            HashSet<ElementId> _thisSet = new HashSet<ElementId>(thisList.Select(p => p.Element.Id));

            foreach (var element in other)
            {
                if (_thisSet.Contains(element.Element.Id) == false)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// True when every element id in otherSet appears in thisSet, so an empty otherSet always
        /// counts as contained.
        /// </summary>
        public bool containsSet(List<BIMProElement_Revit> thisSet, List<BIMProElement_Revit> otherSet)
        {
            //Create dictionaries of Element Sets
            HashSet<ElementId> _thisSet = new HashSet<ElementId>(thisSet.Select(p => p.Element.Id));
            HashSet<ElementId> _refSet = new HashSet<ElementId>(otherSet.Select(p => p.Element.Id));

            foreach (var pair in _refSet)
            {
                if (_thisSet.Contains(pair) == false)
                    return false;
            }

            return true;
        }
        #endregion
    }
}
