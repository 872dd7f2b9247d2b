/*
 * Builds the groups of elements that dimension rules measure together, as lists drawn from
 * Elements, which derived directors fill through the protected setter. getStraightSets walks the
 * connector graph from each straight, trims couplings, joints and concentric reducers from both
 * ends of each found chain, orders the rest by distance, and merges it with earlier groups.
 * getStraightRunsSets groups non-hanger elements by collinear line, splits them at multi-direction
 * fittings and caches the result in a field. Offsets get one set each. Olets and taps are paired
 * with a straight through connector links, and taps with no curve link are matched to the nearest
 * non-parallel straight line.
 */
using Dimensions.DimensionRules;
using Elements;
using BradeLia.Common;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Vectors;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dimensions.Engine
{
    internal abstract class IDimensionBuild_Director
    {
        /// <summary>
        /// Cache for getStraightRunsSets. It is filled on the first call and nothing in this class
        /// resets it, so later calls return that first result whatever rule is passed.
        /// </summary>
        private List<List<BIMProElement>> straightRunSets;

        public ViewFrames.SketchableView SketchableView { get; set; }

        public List<BIMProElement> Elements { get; private protected set; } = new List<BIMProElement>();

        public List<IDimensionRule> Rules { get; set; } = new List<IDimensionRule>();
        public IEnumerable<DimensionDefinition> DimensionDefinitions { get; set; } = new List<DimensionDefinition>();

        internal Creation.ObjectPool<ITraversable> ElementPool { get; set; }
        /// <summary>
        /// Both properties read through SketchableView on every access, so it must be set before
        /// either is used.
        /// </summary>
        internal bool _is3dView => SketchableView.Is3DView;
        internal int _scale => SketchableView.ViewScale;

        // Constructor
        public IDimensionBuild_Director(IEnumerable<IDimensionRule> rules, Creation.ObjectPool<ITraversable> elementPool)
        {
            ElementPool = elementPool;
            // A List argument is kept as the same instance, so later changes the caller makes to
            // it show up in Rules. Any other sequence is copied once.
            Rules = rules is List<IDimensionRule> list ? list : rules.ToList();

        }


        #region Get Element Sets
        /// <summary>
        /// Method to get all the straight sets of elements that that can dimensioned together. This method is to be used as the default implementation across directors
        /// </summary>
        /// <param name="rule"></param>
        /// <returns></returns>
        internal IEnumerable<IEnumerable<BIMProElement>> getStraightSets(IDimensionRule rule)
        {
            // Initialize a list of sub-lists to store set of elements.
            List<List<BIMProElement>> setList = new List<List<BIMProElement>>();
            // Get the set of element used for iterations
            HashSet<FormType> _iterationTypes = FormTypes.StraightFormTypes;
            // Get a complete list of straights to iterate and Get out if there are no elements to dimension or straights
            List<BIMProElement> _straightElements = Elements.Where(p => _iterationTypes.Contains(p.FormType)).ToList();
            // With no straight-form elements there is nothing to start a traversal from, so an
            // empty set list is returned.
            if (_straightElements.Count == 0) { return setList; }

            // This set stays empty, so the traversal gets no stop form types from this method.
            HashSet<FormType> _stopFormTypes = new HashSet<FormType>();

            // These form types are passed to the traversal as the included set: eccentric reducers
            // plus every accessory, cap, flange and multi-direction type.
            HashSet<FormType> _includedFormTypes = new HashSet<FormType>()
            {
                FormType.ReducerEccentric,
            };
            _includedFormTypes.UnionWith(FormTypes.AccessoryFormTypes);
            _includedFormTypes.UnionWith(FormTypes.CapFormTypes);
            _includedFormTypes.UnionWith(FormTypes.FlangeFormTypes);
            _includedFormTypes.UnionWith(FormTypes.MultiDirectionFormTypes);

            // Hangers, hanger bearers, offsets and every olet or tap type are handed to the
            // traversal as skipped types.
            HashSet<FormType> _skippedFormTypes = new HashSet<FormType>
            {
                FormType.Hanger,
                FormType.HangerBearer,
                FormType.Offset,
            };
            _skippedFormTypes.UnionWith(FormTypes.OLetOrTapFormTypes);

            // The joint set also includes FormType.None alongside joints, couplings and concentric
            // reducers.
            HashSet<FormType> _jointFormTypes = new HashSet<FormType>{
                FormType.None,
            };
            _jointFormTypes.UnionWith(FormTypes.JointFormTypes);
            _jointFormTypes.UnionWith(FormTypes.CouplingFormTypes);
            _jointFormTypes.UnionWith(FormTypes.ReducerConcentricFormTypes);

            // Used only here to strip couplings, joints and concentric reducers from the start and
            // end of each chain. Unlike the joint set above, it leaves out FormType.None.
            HashSet<FormType> _setStopFormTypes = new HashSet<FormType>();
            _setStopFormTypes.UnionWith(FormTypes.CouplingFormTypes);
            _setStopFormTypes.UnionWith(FormTypes.JointFormTypes);
            _setStopFormTypes.UnionWith(FormTypes.ReducerConcentricFormTypes);

            // List to store the id of all elements that have been included in the list
            HashSet<string> _includedElementIds = new HashSet<string>();


            // The included-id set is only updated through the by-ref traversal call below. A
            // straight already taken into an earlier chain is skipped before any of its connectors
            // are walked.
            foreach (BIMProElement _straight in _straightElements)
            {
                //skip this element if already included in a set
                if (_includedElementIds.Contains(_straight.Id)) { continue; }

                // Get the connectors id to use as a starting point for iterations
                List<ConnectorData> _connectors = _straight.ConnectorDatas.ToList();
                // A straight with no connectors gives no starting point, so it adds nothing.
                if (_connectors.Count == 0) { continue; }

                // Now iterate over each starting connector to find the set of connected elements
                foreach (ConnectorData _connector in _connectors)
                {
                    // The traversal runs once per connector of the straight, over every element.
                    // Null entries are dropped from each value list. The keys must be unique, or
                    // ToDictionary throws.
                    Dictionary<string, List<BIMProElement>> _setDictionary = BradeLia.Traversal.Traversal
                        .TraverseToDepth
                        (
                            Elements.OfType<BIMProElement>().ToList(),
                            _connector,
                            ref _includedElementIds,
                            _includedFormTypes,
                            _stopFormTypes,
                            _skippedFormTypes,
                            _jointFormTypes

                        ).ToDictionary(p => p.Key, p => p.Value.Select(q => q).Where(q => q != null).ToList());

                    // Skip if there is no result
                    if (_setDictionary.Count < 1) { continue; }

                    // Flattens all dictionary values into one chain in enumeration order.
                    List<BIMProElement> _allBIMProElementsList = new List<BIMProElement>();

                    foreach (KeyValuePair<string, List<BIMProElement>> _set in _setDictionary)
                    {
                        _allBIMProElementsList.AddRange(_set.Value);
                    }

                    // Distinct keeps each element at its first position, so the traversal order
                    // survives.
                    _allBIMProElementsList = _allBIMProElementsList.Distinct().ToList();

                    if (_allBIMProElementsList.Count < 1) { continue; }

                    // Iterate over the element
                    List<BIMProElement> _startingList = new List<BIMProElement>();

                    // Collects the leading run of stop-type elements. Example: for [Coupling, S1,
                    // S2, Joint, Coupling], the first Coupling is taken and the loop stops at S1.
                    foreach (BIMProElement p in _allBIMProElementsList)
                    {
                        //collect the leading joints for removal and stop at the first element that is not a joint
                        if (!_setStopFormTypes.Contains(p.FormType)) { break; }

                        _startingList.Add(p);
                    }

                    // Reversing lets the same loop collect the trailing run. In the example this
                    // adds the last Coupling and the Joint.
                    _allBIMProElementsList.Reverse();

                    foreach (BIMProElement p in _allBIMProElementsList)
                    {
                        if (!_setStopFormTypes.Contains(p.FormType)) { break; }

                        _startingList.Add(p);
                    }

                    // Restores the original order before removal and sorting.
                    _allBIMProElementsList.Reverse();

                    // Remove deletes one matching occurrence per call. If every element is a stop
                    // type, each one was collected twice, so the second Remove finds nothing and
                    // the list ends up empty, which the check below skips.
                    foreach (BIMProElement p in _startingList) { _allBIMProElementsList.Remove(p); }

                    // Sorting needs at least two elements. Distances are measured from the last
                    // connector of the first remaining element to each element's center. Example:
                    // centers at 4, 1 and 7 units from that point give the order 1, 4, 7.
                    if (_allBIMProElementsList.Count > 1)
                    {
                        BIMProElement _firstElement = _allBIMProElementsList.First();
                        ConnectorData _startConnector = _firstElement.ConnectorDatas.LastOrDefault();
                        _allBIMProElementsList = _allBIMProElementsList
                            .OrderBy(p => ScalarFunctions.DistanceTo(p.Center.AsVector3().Value, _startConnector.VectorCoordinate))
                            .ToList();
                    }

                    if (_allBIMProElementsList.Count == 0) { continue; }

                    // Now, check also if any of the elements in that dictionary exists as part of an already iterated set
                    if (setList.Count == 0)
                    {
                        // The first chain found has nothing to compare against, so it is stored as
                        // is.
                        setList.Add(_allBIMProElementsList);
                        continue;
                    }

                    List<BIMProElement> _possibleNotionalSetToRemove = null;
                    List<BIMProElement> _possibleCompleteSetToAdd = null;

                    // The first matching existing set decides the outcome. If the new chain equals
                    // an existing set or is contained in one, it is marked so that it is not
                    // added. If it contains an existing set, that set is marked for removal and
                    // the new chain goes on to the add step.
                    foreach (List<BIMProElement> _setListItem in setList)
                    {
                        if (isEquivalentTo(_setListItem, _allBIMProElementsList))
                        {
                            _possibleCompleteSetToAdd = _allBIMProElementsList;
                            break;
                        }

                        if (containsSet(_setListItem, _allBIMProElementsList))
                        {
                            _possibleCompleteSetToAdd = _allBIMProElementsList;
                            break;
                        }

                        if (containsSet(_allBIMProElementsList, _setListItem))
                        {
                            _possibleNotionalSetToRemove = _setListItem;
                            break;
                        }
                    }

                    //remove the improper set
                    if (_possibleNotionalSetToRemove != null)
                    {
                        // Drops the smaller set, which the new chain fully covers.
                        setList.Remove(_possibleNotionalSetToRemove);
                    }

                    //add the correct one
                    if (_possibleCompleteSetToAdd == null)
                    {
                        // The new chain is not a duplicate or subset here. If some set already
                        // holds this straight, the last such set takes in the chain's other
                        // elements, skipping the straight itself and members it already has.
                        // Otherwise the chain becomes a new set.
                        List<BIMProElement> _hasStraightThisId = setList.LastOrDefault(p => p.Any(q => q.Id == _straight.Id));
                        //if we didnt add any complete set as above, enhance an existing one but skip stright elements already  taken account of
                        if (_hasStraightThisId != null)
                        {
                            foreach (BIMProElement p in _allBIMProElementsList)
                            {
                                if (p.Id != _straight.Id && !_hasStraightThisId.Contains(p)) { _hasStraightThisId.Add(p); }
                            }

                            continue;
                        }

                        setList.Add(_allBIMProElementsList);

                    }
                }
            }

            // Each inner list is a distinct chain. Sets can still share elements when they were
            // merged or added without containment.
            return setList;
        }

        /// <summary>
        /// Get a pipeline between two points. this is to be used when an additional dimension is needed for in straight sets depending on the rule.
        /// </summary>
        /// <param name="rule">Current Running rule</param>
        /// <returns>a list of elements that directly trace the path between the two points.</returns>
        internal IEnumerable<IEnumerable<BIMProElement>> getStraightRunsSets(IDimensionRule rule)
        {
            // Returns the cached runs when they exist, ignoring the rule argument.
            if (straightRunSets != null)
            {
                return straightRunSets;
            }

            // The cast yields null for any other rule type. In that case both split flags default
            // to true and no superset groups are added.
            DimensionRule_OverallRun _rule = rule as DimensionRule_OverallRun;

            // The tolerance is handed to the collinear grouping below.
            GroupingLineOptions overalloptions = new GroupingLineOptions()
            {
                ColinearTolerance = 0.0026041667f
            };

            bool _includeFittingToFitting = _rule?.IncludeFittingToFitting ?? true;
            bool _breakAtTeesAndWyes = _rule?.BreakAtTeesAndWyes ?? true;

            // Non-hanger elements are grouped by shared collinear line and then split at
            // multi-direction fittings according to the two flags. Each entry pairs a grouping
            // line with the straights of one run.
            List<(GroupingLine groupingLine, List<BIMProElement> straights)> overallRuns =
                Elements
                .Where(x => !x.IsHanger)
                .GroupByCollinearLine(ElementPool, false, overalloptions)
                .SplitAtMultiDirections(_includeFittingToFitting, _breakAtTeesAndWyes);

            straightRunSets = overallRuns
                .Select(x => x.straights)
                .ToList();

            // Runs whose grouping lines compare equal and occur more than once are combined into
            // one extra set, appended after the single runs. Example: runs [A, B] and [C] on the
            // same line add [A, B, C].
            if (_rule != null && _rule.IncludeSuperSet)
            {

                IEnumerable<List<BIMProElement>> _supersetGroups = overallRuns
                .GroupBy(x => x.groupingLine)
                .Where(x => x.Count() > 1)
                .Select(x => x.SelectMany(y => y.straights).ToList());


                straightRunSets.AddRange(_supersetGroups);
            }


            return straightRunSets;
        }

        // Getting sets of offsets to dimension together
        internal IEnumerable<IEnumerable<BIMProElement>> getOffsetSets(IDimensionRule rule)
        {
            // Each offset element forms its own one-element set. The rule argument is not used.
            List<List<BIMProElement>> _offsetSets = new List<List<BIMProElement>>();

            List<BIMProElement> _offsetElements = Elements.Where(p => p.IsOffset).ToList();
            if (_offsetElements.Count == 0) { return _offsetSets; }

            _offsetElements.ForEach(x => _offsetSets.Add(new List<BIMProElement> { x }));

            return _offsetSets;
        }

        // Getting sets of olets to dimension together
        internal virtual IEnumerable<IEnumerable<BIMProElement>> getOletSets(IDimensionRule rule)
        {
            List<List<BIMProElement>> _oletSets = new List<List<BIMProElement>>();

            // Both straights and olets must exist, or an empty list is returned.
            List<BIMProElement> _straightElements = Elements.Where(p => p.IsStraight).ToList();
            if (_straightElements.Count == 0) { return _oletSets; }

            List<BIMProElement> _oLetElements = Elements.Where(p => p.IsOLet).ToList();
            if (_oLetElements.Count == 0) { return _oletSets; }

            foreach (BIMProElement _straight in _straightElements)
            {
                List<BIMProElement> _strSet = new List<BIMProElement>();

                // Iterate through the straight element's available connectors
                foreach (ConnectorData _connector in _straight.ConnectorDatas)
                {
                    // The arguments are passed with the olet in the straight slot and the straight
                    // in the tap slot. A match means this straight's connector is linked to the
                    // olet, and the olet's linked connector is not parallel to the straight's
                    // basis X.
                    BIMProElement _thisOLets = _oLetElements.FirstOrDefault(p => p.IsOLet && isConnectedToStraight(p, _connector, _straight));

                    // Only the first linked olet per straight is kept, so each set holds at most
                    // one olet.
                    if (_thisOLets != null) { _strSet.Add(_thisOLets); break; }
                }

                if (_strSet.Count > 0)
                {
                    // The straight is appended after its olet, giving [olet, straight].
                    _strSet.Add(_straight);
                    _oletSets.Add(_strSet);
                }
            }

            return _oletSets;
        }
        // Getting sets of taps to dimension together
        internal virtual IEnumerable<IEnumerable<BIMProElement>> getTapSets(IDimensionRule rule)
        {
            List<List<BIMProElement>> _tapSets = new List<List<BIMProElement>>();

            List<BIMProElement> _straitElements = Elements.Where(p => p.IsStraight).ToList();
            if (_straitElements.Count == 0) { return _tapSets; }

            List<BIMProElement> _lateralTapElements = Elements.Where(p => (p.IsTap || p.IsAngledTap)).ToList();
            if (_lateralTapElements.Count == 0) { return _tapSets; }

            foreach (BIMProElement _tapElements in _lateralTapElements)
            {
                // Iterate through the tap element's available connectors
                foreach (ConnectorData _connector in _tapElements.ConnectorDatas)
                {
                    // A tap pairs with the first straight whose linked connector is not parallel
                    // to the tap's basis X. After a match, the tap's remaining connectors are not
                    // checked.
                    BIMProElement _notionalStraight = _straitElements.FirstOrDefault(p => isConnectedToStraight(p, _connector, _tapElements));
                    if (_notionalStraight == null) { continue; }

                    _tapSets.Add(new List<BIMProElement>() { _tapElements, _notionalStraight });
                    break;
                }
            }

            // Collects every element already used in a pair, so those elements can be excluded
            // below.
            IEnumerable<BIMProElement> _pairedElements = _tapSets.SelectMany(x => x.Select(y => y));


            // Unpaired taps and angled taps are kept only if they have no curve-type link, and
            // then only if IsTap holds.
            IEnumerable<BIMProElement> _unmatchedLateralTaps = GetDisconnectedOLetOrTaps(_lateralTapElements.Except(_pairedElements)).Where(x => x.IsTap);

            // These extra pairs are ordered [straight, tap], the reverse of the pairs above.
            _tapSets.AddRange(groupDisconnectedOletsWithStraight(_straitElements, _unmatchedLateralTaps));




            return _tapSets;
        }
        #endregion


        #region Element Validators
        /// <summary>
        /// Compares the two lists by element id only, ignoring order. The counts must match and
        /// every id in other must appear in thisList.
        /// </summary>
        private bool isEquivalentTo(List<BIMProElement> thisList, List<BIMProElement> other)
        {
            if (thisList == null || other == null) { return false; }

            if (thisList.Count != other.Count) { return false; }

            HashSet<string> otherHashSet = new HashSet<string>(thisList.Select(p => p.Id));

            foreach (BIMProElement item in other)
            {
                if (!otherHashSet.Contains(item.Id)) { return false; }
            }
            return true;
        }

        /// <summary>
        /// True when every id in otherSet also appears in thisSet. An empty otherSet always gives
        /// true.
        /// </summary>
        private bool containsSet(List<BIMProElement> thisSet, List<BIMProElement> otherSet)
        {
            HashSet<string> thisHashSetIds = new HashSet<string>(thisSet.Select(p => p.Id));

            var otherHashSetIds = new HashSet<string>(otherSet.Select(p => p.Id));
            foreach (string item in otherHashSetIds)
            {
                if (!thisHashSetIds.Contains(item)) { return false; }
            }
            return true;
        }

        /// <summary>
        /// The connector must be linked to a connector owned by the element whose id equals
        /// straight.Id. Also, straight must have a connector with that linked connector's id whose
        /// direction is not parallel to tap.Basis.X.
        /// </summary>
        private bool isConnectedToStraight(BIMProElement straight, ConnectorData connector, BIMProElement tap)
        {
            if (string.IsNullOrWhiteSpace(connector.ConnectedConnector?.Owner?.Id))
            {
                return false;
            }

            bool _isConnectedNotionalStraight = straight.Id == connector.ConnectedConnector?.Owner?.Id;

            if (!_isConnectedNotionalStraight) { return false; }

            // Without a basis or a connector list, no parallel test can be made, so the pair is
            // rejected.
            if (tap.Basis == null || straight.ConnectorDatas == null)
            {
                return false;
            }

            bool _isParallelWithClosestConnector = straight.ConnectorDatas.Any(conn =>

            conn.Id == connector.ConnectedConnector.Id
                && !tap.Basis.X.IsParallelTo(conn.VectorDirection)
            );

            // Both flags are already true when this line is reached.
            return _isConnectedNotionalStraight & _isParallelWithClosestConnector;
        }
        #endregion

        #region Helpers

        /// <summary>
        /// An olet or tap counts as disconnected when none of its connectors is linked, including
        /// when it has no connectors at all. It also counts as disconnected when its linked
        /// connectors are all of a type other than Curve.
        /// </summary>
        internal static List<BIMProElement> GetDisconnectedOLetOrTaps(IEnumerable<BIMProElement> bimproElements)
        {
            List<BIMProElement> _disconnectedElements = new List<BIMProElement>();

            foreach (BIMProElement _OLetOrTap in bimproElements.Where(p => p.IsOLetOrTap))
            {
                IEnumerable<ConnectorData> _connectors = _OLetOrTap.ConnectorDatas;

                // If there is no connector with a connected connector like in the case of a notional pipe
                if (_connectors.All(p => p.ConnectedConnector == null))
                {
                    _disconnectedElements.Add(_OLetOrTap);
                }
                else if (_connectors.Where(p => p.ConnectedConnector != null).All(p => p.ConnectedConnector.RevitConnectorType != RevitConnectorType.Curve))
                {
                    _disconnectedElements.Add(_OLetOrTap);
                }
            }
            return _disconnectedElements;
        }

        /// <summary>
        /// Each tap is paired with a straight chosen by the perpendicular distance from the tap's
        /// primary connector to the infinite line through each straight's first connector.
        /// </summary>
        private static List<List<BIMProElement>> groupDisconnectedOletsWithStraight(List<BIMProElement> _straightElements, IEnumerable<BIMProElement> _disconnectedTaps)
        {
            List<List<BIMProElement>> connectedElements = new List<List<BIMProElement>>();
            foreach (BIMProElement _tap in _disconnectedTaps)
            {
                ConnectorData _connector = _tap.ConnectorDatas.FirstOrDefault(p => p.IsPrimary);

                List<double> _distances = new List<double>();
                // Create a notional straight for the lateral tap
                InfiniteLine _notionalStraight = null;

                foreach (BIMProElement _straight in _straightElements)
                {
                    _notionalStraight = new InfiniteLine(_straight.ConnectorDatas.FirstOrDefault().VectorCoordinate, _straight.ConnectorDatas.FirstOrDefault().VectorDirection);
                    // The distance is measured between the connector point and its projection onto
                    // the straight's line.
                    _distances.Add(ScalarFunctions.DistanceTo(_notionalStraight.Project(_connector.VectorCoordinate), _connector.VectorCoordinate));
                }

                // Pairs each distance with its straight's index and sorts ascending, so the
                // nearest line comes first.
                List<KeyValuePair<double, int>> _pairs = _distances.Select((p, idx) => new KeyValuePair<double, int>(p, idx)).OrderBy(p => p.Key).ToList();
                BIMProElement _closestNotionalStraight = null;
                // Takes the nearest straight whose basis X is not parallel to the tap's. Example:
                // with distances [3, 1, 2] and straight 1 parallel, index 1 is passed over and
                // straight 2 is chosen. If every straight is parallel, the farthest one remains.
                for (int i = 0; i < _straightElements.Count; i++)
                {
                    _closestNotionalStraight = _straightElements[_pairs[i].Value];
                    if (!_closestNotionalStraight.Basis.X.IsParallelTo(_tap.Basis.X)) { break; }
                }
                connectedElements.Add(new List<BIMProElement>() { _closestNotionalStraight, _tap });
            }

            return connectedElements;
        }
        #endregion
    }
}
