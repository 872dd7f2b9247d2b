/*
 * Groups connected Revit elements into spool assemblies. The constructor wraps the elements,
 * builds one connectivity graph and splits it into connected groups. GetSpoolAssemblies then runs
 * repeated depth-first walks over each group, starting at open ends. A walk adds elements to a
 * builder for as long as the count, extent, material, service, size, weight and break rules hold.
 * Each walked set is removed from the stored graph. Leftover isolated nodes become single-element
 * spools, and olets and taps can be regrouped with the straight pieces they sit on. Members
 * already in an assembly are dropped before each builder is built.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.ProjectManagement;
using BradeLia;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Logging;
using BradeLia.Revit;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Traversal;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Creation;

namespace ObroLix.Spools
{
    internal class SpoolAssemblyDirector
    {
        private Document _doc;
        private BIMProElementPool _elementPool;
        private SpoolAssemblySetting _setting;
        /// <summary>
        /// Holds every selected element and its connections. It is only used as the input for the
        /// split below.
        /// </summary>
        private Graph<ITraversable> _fullBIMProElementGraph;
        /// <summary>
        /// One graph per connected group. GetSpoolAssemblies removes nodes from these graphs as it
        /// spools them, so they are reduced by each call.
        /// </summary>
        private List<Graph<ITraversable>> _splitBIMProElementGraphs;
        internal FabProObjectFactory Factory;

        public SpoolAssemblyDirector(Document doc, IEnumerable<Element> elements, 
            SpoolAssemblySetting setting, string settingsFolderPath = null)
        {
            _doc = doc;
            _elementPool = new BIMProElementPool(doc);
            _setting = setting;

            Factory = new FabProObjectFactory(doc, new Creation.FabProObjectSettings());
            // Looks each element up in the factory's pool. OfType drops entries that are null or
            // are not Revit-backed wrappers.
            var _bimproElements = elements
                .Select(p=> Factory.ElementPool[p])
                .OfType<BIMProElement_Revit>()
                .ToList();

            // Takes connectors that are not connected within the selection. Each one is matched to
            // its owning wrapper by comparing string ids, and null results from Create are
            // dropped. The connector data are created against _elementPool, not
            // Factory.ElementPool.
            var connectorDatas = ElementUtils.GetUnconnectedConnectors(_bimproElements.Select(p => p.Element).ToList())
                .Select(p => ConnectorData_Revit.Create(_elementPool, _bimproElements.FirstOrDefault(q => q.Id == p.Owner.Id.ToString()), p))
                .Where(p => p != null)
                .OfType<ConnectorData>()
                .ToList();

            _fullBIMProElementGraph = Traversal.CreateITraversableGraph(Factory.ElementPool, _bimproElements,
                connectorDatas,
                ElementId.InvalidElementId.ToString());

            // The split works from the full graph, so each resulting graph holds one group of
            // elements that are connected to each other.
            _splitBIMProElementGraphs = Traversal
                .SplitITraversableGraphByConnectivity(Factory.ElementPool, _fullBIMProElementGraph, connectorDatas, ElementId.InvalidElementId.ToString());
        }

        /// <summary>
        /// Spools come out in the order of the split graphs. A group that yields null or no spools
        /// adds nothing.
        /// </summary>
        public List<SpoolAssembly> GetSpoolAssemblies(UIDocument uiDoc)
        {
            var spools = new List<SpoolAssembly>();
            foreach (var sbg in _splitBIMProElementGraphs)
            {
                var _spools = getSpoolAssemblies(sbg, uiDoc);

                if (_spools != null && 
                    _spools.Count>0)
                {                   
                    spools.AddRange(_spools);
                }
            }

            return spools;
        }

        /// <summary>
        /// Builds the spool assemblies of a connected graph, removing elements from the graph after they have been put into a spool
        /// </summary>
        /// <param name="bimproElementGraph"></param>
        private List<SpoolAssembly> getSpoolAssemblies(Graph<ITraversable> bimproElementGraph, UIDocument uiDoc)
        {
            var spools = new List<SpoolAssembly>();
            // A null setting, a null graph or an empty graph gives an empty list.
            if (_setting == null || bimproElementGraph == null ||
                bimproElementGraph.AdjacencyList.Count == 0)
            {
                return spools;
            }

            SpoolAssemblyBuilder builder = null;

            var builders = new List<SpoolAssemblyBuilder>();

            var _oletsAndTaps = new HashSet<ITraversable>();
            // A lone element becomes a one-element spool directly, with no walk and no rule
            // checks.
            if (bimproElementGraph.AdjacencyList.Count == 1)
            {
                builder = new SpoolAssemblyBuilder(_doc);
                var item = bimproElementGraph.AdjacencyList.Keys.FirstOrDefault();
                if (builder == null ||
                    item == null)
                {
                    return new List<SpoolAssembly>();
                }

                builder.Add(item);
                builders.Add(builder);
            }
            else
            {
                // When the setting is on, olets, taps and angled taps are recorded up front. They
                // still take part in the walks, but they are later stripped from every builder and
                // regrouped with the straight they connect to.
                _oletsAndTaps = _setting.SpoolOletsAndTapsWithMain ?
                    new HashSet<ITraversable>(bimproElementGraph.AdjacencyList.Keys.
                    ToList().Where(p => Elements.FormTypes.IsOLet(p.FormType) ||
                                        Elements.FormTypes.IsTap(p.FormType) ||
                                        Elements.FormTypes.IsAngledTap(p.FormType))) :
                    new HashSet<ITraversable>();

                int count = 0;
                // Caps the walks per graph. count runs from 0 to 100 inclusive, so at most 101
                // walks happen. Any nodes still linked after that get no spool from the pass
                // below, which only takes nodes with no neighbors.
                int max = 100;

                do
                {
                    try
                    {
                        // A start must have exactly one neighbor, an open end. In a chain A-B-C,
                        // either A or C is picked, whichever the dictionary yields first. A closed
                        // loop or only isolated nodes gives no start and ends the loop.
                        var start = bimproElementGraph.AdjacencyList.Where(p => p.Value.Count == 1).Select(p => p.Key).ToList().FirstOrDefault();
                        if (start == null)
                        {
                            break;
                        }

                        builder = new SpoolAssemblyBuilder(_doc);

                        var removeMembers = DepthFirstSearch(bimproElementGraph, start,
                            _setting, builder);

                        // A start that fails the rules on its own is removed, so the next walk
                        // starts at another end.
                        if (removeMembers.Count == 0)
                        {
                            removeMembers.Add(start);
                        }

                        // The builder is kept even when it is empty. Empty builders are skipped
                        // later by the Count check.
                        builders.Add(builder);

                        // Each removed node is first dropped from its neighbors' lists and then
                        // removed as a key. This turns neighbors into new ends. For example,
                        // removing A from A-B-C leaves B with the single neighbor C, so B can
                        // start the next walk.
                        foreach (var node in removeMembers)
                        {
                            foreach (var en in bimproElementGraph.AdjacencyList[node])
                            {
                                bimproElementGraph.AdjacencyList[en]?.Remove(node);
                            }

                            bimproElementGraph.AdjacencyList.Remove(node);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is logged and count still advances, so the loop ends
                        // within the cap.
                        Log.Instance.Error(ex);
                    }

                    count++;
                }
                while (bimproElementGraph.AdjacencyList.Count > 0 &&
                       count <= max);
            }

            // Nodes left with no neighbors become one-element spools unless a break-by-id rule
            // lists their id. Nodes that still have neighbors get nothing here.
            foreach (var edge in bimproElementGraph.AdjacencyList)
            {
                if (!_setting.SpoolAssemblyBreakSettings.OfType<BreakByElementIdSetting>().Any(p => p.IdsToBreakAt.Contains(edge.Key.Id)))
                {
                    if (edge.Value.Count == 0)
                    {
                        builder = new SpoolAssemblyBuilder(_doc);
                        builder.Add(edge.Key);
                        builders.Add(builder);
                    }
                }
            }

            if (_setting.SpoolOletsAndTapsWithMain)
            {
                // The first pass strips olets and taps out of every builder before they are
                // reattached.
                foreach (var bldr in builders)
                {
                    foreach (var tbase in bldr.Members.Where(p => _oletsAndTaps.Contains(p)).ToList())
                    {
                        bldr.Remove(tbase);
                    }
                }

                // The second pass looks at each straight member's connectors of type Curve. Each
                // olet or tap whose owner is connected at one of them joins that member's builder
                // without any rule check. It is then taken out of the set, so it joins only the
                // first such builder.
                foreach (var bldr in builders)
                {
                    foreach (var member in bldr.Members.Where(p => Elements.FormTypes.IsStraight(p.FormType)).ToList())
                    {
                        var oletOrTapConnectorDatas = member.ConnectorDatas.OfType<ConnectorData_Revit>().Where(p => p.RevitConnectorType ==
                            RevitConnectorType.Curve).ToList();
                        foreach (var oletOrTap in _oletsAndTaps
                            .Where(p => oletOrTapConnectorDatas.Any(q =>
                            q.ConnectedConnector != null && q.ConnectedConnector.Owner.Equals(p))).ToList())
                        {
                            bldr.Add(oletOrTap);
                            _oletsAndTaps.Remove(oletOrTap);
                        }
                    }
                }

                // Olets and taps that are not found on any straight each become a one-element
                // spool, unless a break-by-id rule lists them.
                foreach (var disconnectedOletOrTap in _oletsAndTaps)
                {
                    if (!_setting.SpoolAssemblyBreakSettings.OfType<BreakByElementIdSetting>().Any(p => p.IdsToBreakAt.Contains(disconnectedOletOrTap.Id)))
                    {
                        builder = new SpoolAssemblyBuilder(_doc);
                        builder.Add(disconnectedOletOrTap);
                        builders.Add(builder);
                    }
                }
            }
            var specialFormTypeCategories = new HashSet<string>();

            foreach (var bldr in builders)
            {
                try
                {
                    // Removals are collected first because changing Members while enumerating it
                    // would break the loop. A member whose assembly id differs from the invalid-id
                    // string already belongs to an assembly.
                    var membersToRemove = new List<ITraversable>();
                    foreach (var member in bldr.Members)
                    {
                        if (member.AssemblyInstanceId != ElementId.InvalidElementId.ToString())
                        {
                            membersToRemove.Add(member);
                            continue;
                        }

                        if (specialFormTypeCategories.Contains(member.CategoryName))
                        {
                            membersToRemove.Add(member);
                            continue;
                        }
                    }

                    foreach (var member in membersToRemove)
                    {
                        bldr.Remove(member);
                    }

                    // A builder emptied by these removals yields no spool. An exception while
                    // building one builder is logged and the rest still build.
                    SpoolAssembly spool = null;
                    if (bldr.Count > 0)
                    {
                        spool = bldr.Build();
                    }

                    if (spool != null)
                    {
                        spools.Add(spool);
                    }
                    
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                }
            }

            return spools;
        }

        /// <summary>
        /// Walks from start with an explicit stack and adds each newly visited vertex to builder.
        /// The returned visited set matches the members left in builder, and the caller removes
        /// exactly these from the graph. A start that is not in the graph gives an empty set.
        /// </summary>
        public static HashSet<ITraversable> DepthFirstSearch(Graph<ITraversable> graph, ITraversable start, SpoolAssemblySetting setting, SpoolAssemblyBuilder builder)
        {
            HashSet<ITraversable> visited = new HashSet<ITraversable>();

            if (!(graph.AdjacencyList.ContainsKey(start)))
            {
                return visited;
            }

            Stack<ITraversable> stack = new Stack<ITraversable>();
            stack.Push(start);

            // count goes up once per first visit, including visits later undone, so a walk makes
            // at most 100 visits.
            int max = 100;
            int count = 1;
            while (stack.Count > 0 &&
                count <= max)
            {
                ITraversable vertex = stack.Pop();
                if (!(visited.Contains(vertex)))
                {
                    count++;
                    visited.Add(vertex);

                    builder.Add(vertex);

                    bool keepLastElement;
                    if (!AreRulesFollowed(setting, builder, out keepLastElement))
                    {
                        // The rejected vertex is undone and its neighbors are not pushed, so the
                        // walk stops at this boundary. It stays in the graph for a later walk. It
                        // may also be popped again from another path and re-checked against the
                        // builder as it is then. Example: with MaxCount 3 and chain A-B-C-D, D
                        // makes four members and fails, so {A,B,C} is returned and D starts the
                        // next walk.
                        visited.Remove(vertex);
                        builder.Remove(vertex);
                        continue;
                    }

                    bool keepLastElements;
                    if (!AreBreakRulesFollowed(setting, builder, out keepLastElements))
                    {
                        // A vertex kept by the rule stays in this spool; otherwise the visit and
                        // the add are undone as above. Either way its neighbors are not pushed.
                        if (!keepLastElements)
                        {
                            visited.Remove(vertex);
                            builder.Remove(vertex);
                        }
                        continue;
                    }

                    // Neighbors are pushed even if they are already on the stack. Duplicates are
                    // skipped when popped by the visited check.
                    foreach (var neighbor in graph.AdjacencyList[vertex])
                    {
                        if (!(visited.Contains(neighbor)))
                        {
                            stack.Push(neighbor);
                        }
                    }
                }
            }

            return visited;
        }

        /// <summary>
        /// Checks run in the order count, extents, material, service, size, weight, and the first
        /// failure returns false. keepLastElement is true only when every check passes.
        /// </summary>
        internal static bool AreRulesFollowed(SpoolAssemblySetting setting, SpoolAssemblyBuilder builder, out bool keepLastElement)
        {
            keepLastElement = false;

            if (!areCountRulesFollowed(setting, builder))
            {
                return false;
            }

            if (!areExtentsRulesFollowed(setting, builder))
            {
                return false;
            }

            if (!areMaterialRulesFollowed(setting, builder))
            {
                return false;
            }

            if (!areServiceRulesFollowed(setting, builder))
            {
                return false;
            }

            if (!areSizeRulesFollowed(setting, builder))
            {
                return false;
            }
            
            if (!areWeightRulesFollowed(setting, builder))
            {
                return false;
            }

            keepLastElement = true;
            return true;
        }

        /// <summary>
        /// A MaxCount of zero or less means no limit. With MaxCount 5, a builder of 5 passes and
        /// one of 6 fails.
        /// </summary>
        private static bool areCountRulesFollowed(SpoolAssemblySetting setting, SpoolAssemblyBuilder builder)
        {
            if(setting.MaxCount <= 0)
            {
                return true;
            }

            if (builder.Count <= setting.MaxCount)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each extent limit is disabled on its own when it is zero or less. The others still apply
        /// against the builder's Length, Width and Height.
        /// </summary>
        private static bool areExtentsRulesFollowed(SpoolAssemblySetting setting, SpoolAssemblyBuilder builder)
        {
            bool _lengthRule = setting.MaxLength <= 0 ? true : false;
            bool _widthRule = setting.MaxWidth <= 0 ? true : false;
            bool _heightRule = setting.MaxHeight <= 0 ? true : false;

            bool lengthRuleFollowed = _lengthRule || builder.Length <= setting.MaxLength;
            bool widthRuleFollowed = _widthRule || builder.Width <= setting.MaxWidth;
            bool heightRuleFollowed = _heightRule || builder.Height <= setting.MaxHeight;
            return lengthRuleFollowed && widthRuleFollowed && heightRuleFollowed;
        }

        /// <summary>
        /// Break settings are checked in list order, and the first one that fails decides the
        /// result and supplies its KeepLastElement. Setting types other than the three handled here
        /// count as followed. breakRuleFollowed is only ever null or false, so the result is true
        /// exactly when no setting failed.
        /// </summary>
        internal static bool AreBreakRulesFollowed(SpoolAssemblySetting setting,
            SpoolAssemblyBuilder builder, out bool keepLastElement)
        {
            keepLastElement = false;

            if(setting.SpoolAssemblyBreakSettings == null ||
                setting.SpoolAssemblyBreakSettings.Count == 0)
            {
                return true;
            }

            bool? breakRuleFollowed = null;
            foreach(var setting_ in setting.SpoolAssemblyBreakSettings)
            {
                bool isFollowed = true;
                if(setting_ is BreakByFormTypeSetting)
                {
                    isFollowed = (setting_ as BreakByFormTypeSetting).
                        IsRuleFollowed(builder.GetFormTypes());
                }
                else if (setting_ is BreakByFormTypeGroupSetting)
                {
                    isFollowed = (setting_ as BreakByFormTypeGroupSetting).
                        IsRuleFollowed(builder.GetFormTypes());
                }
                else if (setting_ is BreakByElementIdSetting)
                {
                    isFollowed = (setting_ as BreakByElementIdSetting).
                        IsRuleFollowed(builder.Members);
                }

                if (!isFollowed)
                {
                    breakRuleFollowed = false;
                    keepLastElement = setting_.KeepLastElement;
                    break;
                }
            }

            return breakRuleFollowed == null || (bool)breakRuleFollowed;
        }

        /// <summary>
        /// Every material name in the builder must be in SupportedMaterials, and a single
        /// unsupported one fails. A builder that reports no materials passes.
        /// </summary>
        private static bool areMaterialRulesFollowed(SpoolAssemblySetting setting, SpoolAssemblyBuilder builder)
        {
            if (
                setting.SupportedMaterials == null ||
                setting.SupportedMaterials.Count == 0)
            {
                return true;
            }

            var mats = builder.MaterialNames.ToList();
            bool isFollowed = true;
            foreach (var mat in mats)
            {
                if (!setting.SupportedMaterials.Contains(mat))
                {
                    isFollowed = false;
                    break;
                }
            }

            return isFollowed;
        }

        /// <summary>
        /// Works like the material check but on service names. An empty or null supported list
        /// disables it.
        /// </summary>
        private static bool areServiceRulesFollowed(SpoolAssemblySetting setting, SpoolAssemblyBuilder builder)
        {
            if (
                setting.SupportedServiceNames == null ||
                setting.SupportedServiceNames.Count == 0)
            {
                return true;
            }

            var mats = builder.ServiceNames.ToList();
            bool isFollowed = true;
            foreach (var mat in mats)
            {
                if (!setting.SupportedServiceNames.Contains(mat))
                {
                    isFollowed = false;
                    break;
                }
            }

            return isFollowed;
        }

        /// <summary>
        /// Unlike the material and service checks, this one only looks at the last member's sizes.
        /// It passes if any one of them is supported. A last member that reports no sizes fails
        /// whenever the list is non-empty.
        /// </summary>
        private static bool areSizeRulesFollowed(SpoolAssemblySetting setting, SpoolAssemblyBuilder builder)
        {
            if (
                setting.SupportedSizes == null ||
                setting.SupportedSizes.Count == 0)
            {
                return true;
            }

            var mats = builder.GetLastMemberSizes();
            bool isFollowed = false;
            foreach (var mat in mats)
            {
                if (setting.SupportedSizes.Contains(mat))
                {
                    isFollowed = true;
                    break;
                }
            }

            return isFollowed;
        }

        /// <summary>
        /// A MaxWeight of zero or less means no limit. Otherwise the builder's total Weight must
        /// not exceed it.
        /// </summary>
        private static bool areWeightRulesFollowed(SpoolAssemblySetting setting, SpoolAssemblyBuilder builder)
        {
            if (setting.MaxWeight <= 0)
            {
                return true;
            }

            if (builder.Weight <= setting.MaxWeight)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Recursively appends to traversed every owner reachable through connected connectors. On
        /// the first call (previousConnector null), only the connector matching currentConnector by
        /// owner id and connector id is followed. Deeper calls follow all of the owner's
        /// connectors. A throw while adding, such as from a null list or connector, is logged and
        /// ends this branch.
        /// </summary>
        internal static void TraverseConnectedOwners(ObjectPool<ITraversable> elementPool, ref List<ITraversable> traversed, ConnectorData currentConnector, ConnectorData previousConnector)
        {
            try
            {
                traversed.Add(currentConnector.Owner);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                return;
            }

            foreach (var connectorData in currentConnector.Owner.ConnectorDatas)
            {
                if (connectorData.ConnectedConnector != null)
                {
                    if (previousConnector != null ||
                        (
                        (connectorData.Owner.Id == currentConnector.Owner.Id) &&
                        (connectorData.Id == currentConnector.Id)
                        ))
                    {
                        if (!(connectorData.ConnectedConnector.Owner.Id == currentConnector.Owner.Id))
                        {
                            // The step does not go back to the owner it came from or loop onto the
                            // current owner. Owners already traversed are not entered again, so a
                            // looped run ends.
                            if (previousConnector == null ||
                                !(connectorData.ConnectedConnector.Owner.Id == previousConnector.Owner.Id))
                            {
                                // Owners are compared by id, and categories by CategoryName
                                // against the disallowed set. elementPool is only passed along to
                                // the deeper calls.
                                if (!Traversal.DisallowedTraversalCategoryIds.Contains(connectorData.ConnectedConnector.Owner.CategoryName) &&
                                    !traversed.Any(p => p != null && p.Id == connectorData.ConnectedConnector.Owner.Id))
                                {
                                    TraverseConnectedOwners(elementPool, ref traversed, connectorData.ConnectedConnector, currentConnector);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The constructor starts with empty lists, which disables the material, service, size and
    /// break checks. Numeric limits default to zero, which means unlimited.
    /// </summary>
    internal class SpoolAssemblySetting
    {
        /// <summary>
        /// Evaluated in list order during walks. BreakByElementIdSetting ids also keep the listed
        /// elements out of the one-element fallback spools.
        /// </summary>
        public List<ISpoolAssemblyBreakSetting> SpoolAssemblyBreakSettings { get; set; }

        /// <summary>
        /// Maximum Height for the SpoolAssembly assembly.  Use 0 for unlimited.
        /// </summary>
        public double MaxHeight { get; set; }

        /// <summary>
        /// Maximum Length for the SpoolAssembly assembly.  Use 0 for unlimited.
        /// </summary>
        public double MaxLength { get; set; }

        /// <summary>
        /// Maximum Width for the SpoolAssembly assembly.  Use 0 for unlimited.
        /// </summary>
        public double MaxWidth { get; set; }

        public List<string> SupportedMaterials { get; set; }

        public List<string> SupportedServiceNames { get; set; }

        /// <summary>
        /// Compared only against the sizes of the most recently added member.
        /// </summary>
        public List<string> SupportedSizes { get; set; }

        public bool CreateRackSpools { get; set; }

        /// <summary>
        /// The maximum allowable Weight of the SpoolAssembly.
        /// Use 0 for unlimited (Default)
        /// </summary>
        public double MaxWeight { get; set; }

        /// <summary>
        /// The maximum allowable number of elements in the SpoolAssembly.
        /// Use 0 for unlimited (Default)
        /// </summary>
        public int MaxCount { get; set; }

        /// <summary>
        /// When true, olets, taps and angled taps are pulled from walked spools and regrouped with
        /// the straight they connect to.
        /// </summary>
        public bool SpoolOletsAndTapsWithMain { get; set; }

        public SpoolAssemblySetting()
        {
            SpoolAssemblyBreakSettings = new List<ISpoolAssemblyBreakSetting>();
            
            SupportedMaterials = new List<string>();
            SupportedServiceNames = new List<string>();
            SupportedSizes = new List<string>();
        }
    }

    /// <summary>
    /// Contains a List of SpoolAssemblySetting used to construct SpoolAssembly objects
    /// </summary>
    internal class SpoolAssemblySettings
    {
        internal List<SpoolAssemblySetting> Settings { get; set; }

        public SpoolAssemblySettings()
        {
            Settings = new List<SpoolAssemblySetting>();
        }
    }
}
