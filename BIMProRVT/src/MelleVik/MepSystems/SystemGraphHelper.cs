using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Logging;
using BradeLia.Revit.ElementDistillation;
using SydeNor.MepSystems.Geometry;
using SydeNor.MepSystems.Model;
using SydeNor.MepSystems.Services;
using MelleVik.Common;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace MelleVik.MepSystems {
    /// <summary>
    /// Collects connectable MEP parts from a document, turns them into connectables keyed by unique
    /// id and groups connected ones into ordered system graphs with start and end points set on
    /// each part.
    /// </summary>
    public class SystemGraphHelper {
        #region Class Member Variables

        /// <summary>
        /// These filters are shared by every call and used only to test whether an element belongs
        /// to a part list; the boolean arguments are passed to their constructors as they stand.
        /// </summary>
        static CableTrayFilter cableTrayFilter = new CableTrayFilter(true, true);
        static ConduitFilter conduitFilter = new ConduitFilter(true, true, false);
        static DuctFilter ductFilter = new DuctFilter(true, true);
        static PipeFilter pipeFilter = new PipeFilter(true, true);

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Constructs system graphs from MEP parts in the given Revit document.
        /// </summary>
        /// <param name="document">
        /// Revit document to construct graphs from.
        /// </param>
        /// <param name="changedPartIds">
        /// If only changed parts are to be gathered, this should be a list of part ids such as
        /// cable tray element ids or conduit fitting family instance ids.
        /// </param>
        /// <returns>
        /// Collection of system graphs.
        /// </returns>
        public static List<SystemGraph> GetSystemGraphs(Document document,
            SystemGraphConfiguration configuration, List<ElementId> changedPartIds = null,
            SystemGraphCollection systemGraphCollection = null, ISystemMappingManager systemMappingManager = null,
            IProjectSettings projectSettings = null) {

            List<SystemGraph> systemGraphList = new List<SystemGraph>();

            try {

                // Each list stays empty unless its factory is configured, so the empty check
                // further down covers every branch.
                List<Element> allCableTrays = new List<Element>();
                List<Element> allConduits = new List<Element>();
                List<Element> allDucts = new List<Element>();
                List<Element> allPipes = new List<Element>();
                List<Element> allFlexPipes = new List<Element>();

                if (changedPartIds != null) {
                    // When the wireworks conduit factory is configured, the partial build is
                    // delegated to its conduit helper and the other part lists stay empty.
                    if (configuration.WireWorksConduitConnectableFactory != null) {
                        List<Element> conduitList;
                        List<Element> conduitFittingList;
                        List<Element> flexConduitList;
                        List<Element> flexFittingList;

                        configuration.WireWorksConduitConnectableFactory.ConduitHelper.GetAllConduitsFittingsAndRunsFor(
                            document, changedPartIds, out conduitList, out conduitFittingList, out flexConduitList, out flexFittingList);

                        // Conduits and conduit fittings always go in; flex fittings are added only
                        // when the factory includes flex pipe, and flex conduits are never added
                        // here.
                        allFlexPipes.AddRange(conduitList);
                        allFlexPipes.AddRange(conduitFittingList);
                        if (configuration.WireWorksConduitConnectableFactory.IncludeFlexPipe) {
                            allFlexPipes.AddRange(flexFittingList);
                        }
                    }
                    else {
                        // Without the wireworks factory, each changed part is sorted into its list
                        // and its connections are traversed to pull in neighbouring parts.
                        foreach (var changedPartId in changedPartIds) {
                            Element element = document.GetElement(changedPartId);
                            // Ids of deleted elements can still arrive here, so missing or invalid
                            // elements are skipped.
                            if (element == null || !element.IsValidObject)
                                continue;

                            // An assembly carries no connectors of its own, so its members are
                            // sorted and traversed one by one instead.
                            if (element is AssemblyInstance) {
                                AssemblyInstance ai = element as AssemblyInstance;
                                foreach (var memberId in ai.GetMemberIds()) {
                                    Element memberElement = document.GetElement(memberId);
                                    if (memberElement != null && memberElement.IsValidObject) {
                                        AddToPartLists(memberElement, configuration, ref allCableTrays,
                                             ref allConduits, ref allDucts, ref allPipes);

                                    }
                                }
                            }
                            else {
                                AddToPartLists(element, configuration, ref allCableTrays, ref allConduits, ref allDucts, ref allPipes);
                            }
                        }
                    }
                }
                else {
                    // Full build: every part of each configured kind is gathered from the whole
                    // document.
                    if (configuration.CableTrayConnectableFactory != null) {
                        allCableTrays = document.GetElements(typeof(CableTray)).ToList();
                        allCableTrays.AddRange(
                            document.GetElements(BuiltInCategory.OST_CableTrayFitting, typeof(FamilyInstance))
                            .ToList());
                    }

                    if (configuration.ConduitConnectableFactory != null) {
                        allConduits = document.GetElements(typeof(Conduit)).ToList();
                        allConduits.AddRange(
                            document.GetElements(BuiltInCategory.OST_ConduitFitting, typeof(FamilyInstance))
                            .ToList());
                    }

                    if (configuration.DuctConnectableFactory != null) {
                        allDucts = document.GetElements(typeof(Duct)).ToList();
                        allDucts.AddRange(
                            document.GetElements(BuiltInCategory.OST_DuctFitting, typeof(FamilyInstance))
                            .ToList());

                        // Fabrication parts are split by domain, so HVAC ones feed the duct
                        // factory and piping ones the pipe factory.
                        allDucts.AddRange(document.GetElements(typeof(FabricationPart)).Cast<FabricationPart>().Where(p => p.DomainType.Equals(ConnectorDomainType.Hvac)).ToList());
                    }

                    if (configuration.PipeConnectableFactory != null) {
                        allPipes = document.GetElements(typeof(Pipe)).ToList();
                        allPipes.AddRange(
                            document.GetElements(BuiltInCategory.OST_PipeFitting, typeof(FamilyInstance))
                            .ToList());

                        allPipes.AddRange(document.GetElements(typeof(FabricationPart)).Cast<FabricationPart>().Where(p => p.DomainType.Equals(ConnectorDomainType.Piping)).ToList());
                    }

                    if (configuration.WireWorksConduitConnectableFactory != null) {
                        // This collects the same conduits and conduit fittings as the conduit
                        // branch, but into a separate list for the wireworks factory.
                        allFlexPipes = document.GetElements(typeof(Conduit)).ToList();
                        allFlexPipes.AddRange(
                            document.GetElements(
                            BuiltInCategory.OST_ConduitFitting, typeof(FamilyInstance))
                            .ToList());

                        if (configuration.WireWorksConduitConnectableFactory.IncludeFlexPipe) {
                            allFlexPipes.AddRange(
                                document.GetElements(
                                BuiltInCategory.OST_FlexPipeCurves, typeof(FlexPipe))
                                .ToList());
                        }
                    }
                }

                // Returns early with an empty list when nothing was gathered, so no factory or
                // graph builder runs.
                if (allCableTrays.Count == 0 && allConduits.Count == 0 && allDucts.Count == 0 && allPipes.Count == 0 && allFlexPipes.Count == 0) {
                    // nothing to do, so let's get out of here
                    return systemGraphList;
                }

                // Keyed by unique id, so a part produced by more than one factory keeps only the
                // connectable created last, in the order cable tray, conduit, duct, pipe,
                // wireworks.
                Dictionary<string, ConnectableBase> connectablePartsWithUniqueIdDictionary = new Dictionary<string, ConnectableBase>();

                // cable trays setup
                if (configuration.CableTrayConnectableFactory != null) {
                    foreach (var conn in configuration.CableTrayConnectableFactory.CreateConnectables(allCableTrays, systemGraphCollection, systemMappingManager, projectSettings))
                    {
                        connectablePartsWithUniqueIdDictionary[conn.UniqueId] = conn;
                    }
                }

                // conduit setup
                if (configuration.ConduitConnectableFactory != null) {
                    foreach (var conn in configuration.ConduitConnectableFactory.CreateConnectables(allConduits, systemGraphCollection, systemMappingManager, projectSettings))
                    {
                        connectablePartsWithUniqueIdDictionary[conn.UniqueId] = conn;
                    }
                }

                // ducts setup
                if (configuration.DuctConnectableFactory != null) {
                    foreach (var conn in configuration.DuctConnectableFactory.CreateConnectables(allDucts, systemGraphCollection, systemMappingManager, projectSettings))
                    {
                        connectablePartsWithUniqueIdDictionary[conn.UniqueId] = conn;
                    }
                }

                // pipes setup
                if (configuration.PipeConnectableFactory != null) {
                    foreach (var conn in configuration.PipeConnectableFactory.CreateConnectables(allPipes, systemGraphCollection, systemMappingManager, projectSettings))
                    {
                        connectablePartsWithUniqueIdDictionary[conn.UniqueId] = conn;
                    }
                }

                // wireworks conduit things
                if (configuration.WireWorksConduitConnectableFactory != null) {
                    foreach (var conn in configuration.WireWorksConduitConnectableFactory.CreateConnectables(allFlexPipes)) {
                        connectablePartsWithUniqueIdDictionary[conn.UniqueId] = conn;
                    }
                }

                var connectableConstituents = new List<IConnectable>();

                // Connections are cleared and rebuilt against this dictionary only, so
                // connectables reused from an earlier build cannot keep links to parts outside
                // this build.
                foreach (var connectablePart in connectablePartsWithUniqueIdDictionary.Values) {
                    connectablePart.Connections.Clear();
                    connectablePart.UpdateConnections(connectablePartsWithUniqueIdDictionary);
                    connectableConstituents.Add(connectablePart);
                }

                //Build a collection of graphs representing a collection of connected nodes
                SystemGraphBuilder builder = new SystemGraphBuilder();
                systemGraphList = builder.BuildGraphsFromItems(connectableConstituents);

                //Order each graph and find the root most connection point
                foreach (SystemGraph graph in systemGraphList) {
                    List<ConnectableBase> connectablesInOrder = new List<ConnectableBase>();

                    foreach (ConnectableBase connectable in graph.GetAllConnectablesInOrder()) {
                        connectablesInOrder.Add(connectable);
                    }

                    //Iterate through each connectable in the order to identify the connection points in the graph
                    for (int i = 0; i < connectablesInOrder.Count; i++) {
                        FindStartAndEndConnectionPoints(connectablesInOrder, i);
                    }
                }
            }
            catch (Exception ex) {
                Log.Instance.Error(ex);
                Log.Instance.Error(ex,
                    "There was a problem constructing systems from connectable parts.");
                systemGraphList = new List<SystemGraph>();
            }

            return systemGraphList;

        }

        /// <summary>
        /// Connector's IsConnected property can throw an exception on a Connector that is not connected and in this case just return false.
        /// </summary>
        public static bool IsConnectorConnected(Connector connector) {
            var result = false;

            try {
                result = connector.IsConnected;
            }
            catch {

                result = false;
            }

            return result;
        }
        #endregion


        #region Private Static Methods

        /// <summary>
        /// Determines the start and end connection points for the Connectable located at the given connectableIndex.
        /// </summary>
        /// <param name="connectableList">
        /// List of Connectables that we want to find the start and end connection points of.
        /// Previous and next Connectables are also used to determine the orientation of the Connectable in question.
        /// </param>
        /// <param name="connectableIndex">
        /// Current Connectable that will be worked on and have its start and end connection points updated.
        /// </param>
        static void FindStartAndEndConnectionPoints(List<ConnectableBase> connectableList, int connectableIndex) {
            // A part with a single connection point starts and ends at that point and is not
            // oriented further.
            List<XYZ> connectionPointList =
                connectableList[connectableIndex].GetConnectionPoints().ToPointList();

            connectableList[connectableIndex].ConnectionStartPoint = connectionPointList[0];
            connectableList[connectableIndex].ConnectionEndPoint = connectionPointList[connectionPointList.Count > 1 ? 1 : 0];
            if (connectionPointList.Count < 2)
                return;

            //If not the first item in the list, check previous part
            if (connectableIndex > 0) {
                if (connectableList[connectableIndex - 1].GetConnectionPoints().ToPointList().Where(p => p.DistanceTo(connectionPointList[1]) < 0.001).Any()) {
                    connectableList[connectableIndex].ConnectionStartPoint = connectionPointList[1];
                    connectableList[connectableIndex].ConnectionEndPoint = connectionPointList[0];
                }
            }
            //else found first element in list
            else {
                //If not the last item in the list, check next part
                if (connectableIndex < connectableList.Count - 1) {
                    //Check if any connection points to next item
                    if (connectableList[connectableIndex + 1].GetConnectionPoints().ToPointList().Where(p => p.DistanceTo(connectionPointList[0]) < 0.001).Any()) {
                        connectableList[connectableIndex].ConnectionStartPoint = connectionPointList[1];
                        connectableList[connectableIndex].ConnectionEndPoint = connectionPointList[0];
                    }
                }
            }
        }

        /// <summary>
        /// Adds the given Revit element to the part list that matches its type that is defined in Configuration, which returns the Connectable Configuration that is to be used.
        /// </summary>
        /// <param name="element">
        /// Revit element to be sorted into the part lists that will be used to build the Connectable factories.
        /// </param>
        /// <param name="configuration">
        /// System graph configuration defines which types of connectable parts will be created.
        /// </param>
        /// <param name="cableTrayPartList">
        /// List of cable tray parts that can be added to.
        /// </param>
        /// <param name="conduitPartList">
        /// List of conduit parts that can be added to.
        /// </param>
        /// <param name="ductPartList">
        /// List of duct parts that can be added to.
        /// </param>
        /// <param name="pipePartList">
        /// List of pipe parts that can be added to.
        /// </param>
        static void AddToPartLists(Element element, SystemGraphConfiguration configuration,
            ref List<Element> cableTrayPartList, ref List<Element> conduitPartList,
            ref List<Element> ductPartList, ref List<Element> pipePartList) {

            bool found = false;
            bool alreadyAdded = false;

            // A part already in its list has been traversed before unless it is a junction, so
            // only a junction already in its list is walked again.
            if (configuration.CableTrayConnectableFactory != null && cableTrayFilter.AllowElement(element)) {
                found = true;

                //If we know it is a valid cable tray or fitting, then we will determine whether it has already been added to the list, if it hasn't, the part will be outputted to the list to be added to the graphing factories list
                if (!cableTrayPartList.Any(e => e.Id == element.Id)) {
                    cableTrayPartList.Add(element);
                }
                else {
                    alreadyAdded = true;
                }
            }

            if (!found && configuration.ConduitConnectableFactory != null && conduitFilter.AllowElement(element)) {
                found = true;

                //If we know it is a valid conduit or fitting, then we will determine whether it has already been added to the list, if it hasn't, the part will be outputted to the list to be added to the graphing factories list
                if (!conduitPartList.Any(e => e.Id == element.Id)) {
                    conduitPartList.Add(element);
                }
                else {
                    alreadyAdded = true;
                }
            }

            if (!found && configuration.DuctConnectableFactory != null && ductFilter.AllowElement(element)) {
                found = true;

                //If we know it is a valid duct or fitting, then we will determine whether it has already been added to the list, if it hasn't, the part will be outputted to the list to be added to the graphing factories list
                if (!ductPartList.Any(e => e.Id == element.Id)) {
                    ductPartList.Add(element);
                }
                else {
                    alreadyAdded = true;
                }

            }

            if (!found && configuration.PipeConnectableFactory != null && pipeFilter.AllowElement(element)) {
                found = true;

                //If we know it is a valid pipe or fitting, then we will determine whether it has already been added to the list, if it hasn't, the part will be outputted to the list to be added to the graphing factories list
                if (!pipePartList.Any(e => e.Id == element.Id)) {
                    pipePartList.Add(element);
                }
                else {
                    alreadyAdded = true;
                }
            }

            // Elements that no configured factory accepts are neither added nor traversed.
            if (!found)
                return;

            // Each element kind exposes its connector manager differently, so the manager is
            // looked up by type; fittings without an MEP model get none and are not traversed.
            ConnectorManager connectorManager = null;

            CableTray cableTray = element as CableTray;
            if (cableTray != null) {
                connectorManager = cableTray.ConnectorManager;
            }
            else {

                Conduit conduit = element as Conduit;
                if (conduit != null) {
                    connectorManager = conduit.ConnectorManager;
                }
                else {

                    Duct duct = element as Duct;
                    if (duct != null) {
                        connectorManager = duct.ConnectorManager;
                    }
                    else {

                        Pipe pipe = element as Pipe;
                        if (pipe != null) {
                            connectorManager = pipe.ConnectorManager;
                        }
                        else {

                            FamilyInstance fi = element as FamilyInstance;
                            if (fi != null && fi.MEPModel != null) {
                                connectorManager = fi.MEPModel.ConnectorManager;
                            }
                            else {

                                FabricationPart fp = element as FabricationPart;
                                if (fp != null) {
                                    connectorManager = fp.ConnectorManager;
                                }
                            }
                        }
                    }
                }
            }

            if (connectorManager != null) {
                // Starts a new processed set for each changed part, so runs shared by several
                // changed parts are walked again, although no part is added twice.
                List<string> connectorsProcessed = new List<string>();
                // Sorted connectors give a fixed traversal order, and with it a fixed order of
                // parts in the lists.
                var sortedConnectors = Connectors.GetConnectorsSortedById(connectorManager, true);
                if (alreadyAdded && sortedConnectors.Count(c => c.ConnectorType.Equals(ConnectorType.End)) <= 2)
                    return;
                foreach (var connector in sortedConnectors) {
                    TraverseConnectionAndAddToPartLists(element, connector, configuration,
                        ref cableTrayPartList, ref conduitPartList, ref ductPartList, ref pipePartList,
                        ref connectorsProcessed, false);
                }
            }
        }

        /// <summary>
        /// Recursive function that will determine the closest connection of the given connector and add it to the appropriate part list depending on whether it is supported and defined within the configuration. This is used when peforming a partial build, as we need to traverse from our changed item to its closest connection.
        /// </summary>
        /// <param name="master">
        /// Current Revit element being worked on and evaluated for appropriate connecto connections.
        /// </param>
        /// <param name="connector">
        /// Connector of the master element to traversed to its connected element.
        /// </param>
        /// <param name="configuration">
        /// System graph factory configuration to determine which parts are supported.
        /// </param>
        /// <param name="cableTrayPartList">
        /// List of cable tray parts that can be added to.
        /// </param>
        /// <param name="conduitPartList">
        /// List of conduit parts that can be added to.
        /// </param>
        /// <param name="ductPartList">
        /// List of duct parts that can be added to.
        /// </param>
        /// <param name="pipePartList">
        /// List of pipe parts that can be added to.
        /// </param>
        /// <param name="connectorsProcessed">
        /// List of connectors that have already been processed.
        /// </param>
        /// <param name="traverseJunctions">
        /// Whether to traverse through parts with more than two end connectors.
        /// </param>
        static void TraverseConnectionAndAddToPartLists(Element master, Connector connector, SystemGraphConfiguration configuration, ref List<Element> cableTrayPartList,
            ref List<Element> conduitPartList, ref List<Element> ductPartList, ref List<Element> pipePartList, ref List<string> connectorsProcessed, bool traverseJunctions) {

            // Logical and other connector kinds are not physical joins, so they are not followed.
            if (!connector.ConnectorType.Equals(ConnectorType.End) && !connector.ConnectorType.Equals(ConnectorType.Curve))
                return;

            // Connector ids repeat across elements, so the owner id is put in front to make the
            // visited key unique.
            string connectorCheck = connector.Owner.Id.ToString() + "_";
            connectorCheck += connector.Id.ToString();

            if (IsConnectorConnected(connector)) {
                if (!connectorsProcessed.Contains(connectorCheck)) {
                    connectorsProcessed.Add(connectorCheck);

                    // A connector owned by the master only leads onward through its AllRefs below;
                    // only a different owner is added and expanded.
                    if (connector.Owner.Id != master.Id) {

                        bool found = false;

                        if (configuration.CableTrayConnectableFactory != null && cableTrayFilter.AllowElement(connector.Owner)) {
                            found = true;

                            //If we know it is a valid cable tray or fitting, then we will determine whether it has already been added to the list, if it hasn't, the part will be outputted to the list to be added to the graphing factories list
                            if (!cableTrayPartList.Any(e => e.Id == connector.Owner.Id)) {
                                cableTrayPartList.Add(connector.Owner);
                            }
                        }

                        if (!found && configuration.ConduitConnectableFactory != null && conduitFilter.AllowElement(connector.Owner)) {
                            found = true;

                            //If we know it is a valid conduit or fitting, then we will determine whether it has already been added to the list, if it hasn't, the part will be outputted to the list to be added to the graphing factories list
                            if (!conduitPartList.Any(e => e.Id == connector.Owner.Id)) {
                                conduitPartList.Add(connector.Owner);
                            }
                        }

                        if (!found && configuration.DuctConnectableFactory != null && ductFilter.AllowElement(connector.Owner)) {
                            found = true;

                            //If we know it is a valid duct or fitting, then we will determine whether it has already been added to the list, if it hasn't, the part will be outputted to the list to be added to the graphing factories list
                            if (!ductPartList.Any(e => e.Id == connector.Owner.Id)) {
                                ductPartList.Add(connector.Owner);
                            }
                        }

                        if (!found && configuration.PipeConnectableFactory != null && pipeFilter.AllowElement(connector.Owner)) {
                            found = true;

                            //If we know it is a valid pipe or fitting, then we will determine whether it has already been added to the list, if it hasn't, the part will be outputted to the list to be added to the graphing factories list
                            if (!pipePartList.Any(e => e.Id == connector.Owner.Id)) {
                                pipePartList.Add(connector.Owner);
                            }
                        }

                        if (!found)
                            return;

                        ConnectorManager connectorManager = null;

                        CableTray cableTray = connector.Owner as CableTray;
                        if (cableTray != null) {
                            connectorManager = cableTray.ConnectorManager;
                        }
                        else {

                            Conduit conduit = connector.Owner as Conduit;
                            if (conduit != null) {
                                connectorManager = conduit.ConnectorManager;
                            }
                            else {

                                Duct duct = connector.Owner as Duct;
                                if (duct != null) {
                                    connectorManager = duct.ConnectorManager;
                                }
                                else {

                                    Pipe pipe = connector.Owner as Pipe;
                                    if (pipe != null) {
                                        connectorManager = pipe.ConnectorManager;
                                    }
                                    else {

                                        FamilyInstance fi = connector.Owner as FamilyInstance;
                                        if (fi != null && fi.MEPModel != null) {
                                            connectorManager = fi.MEPModel.ConnectorManager;
                                        }
                                        else {

                                            FabricationPart fp = connector.Owner as FabricationPart;
                                            if (fp != null) {
                                                connectorManager = fp.ConnectorManager;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (connectorManager != null) {
                            var sortedConnectors = Connectors.GetConnectorsSortedById(connectorManager, true);
                            var wireEnds = sortedConnectors.Where(c => c.ConnectorType.Equals(ConnectorType.End));
                            //If a changed system junciton, we don't want to traverse through it
                            if (wireEnds.Count() > 2 && !traverseJunctions && connectorManager.Owner.Id != master.Id) {
                                return;
                            }

                            foreach (Connector connectorLocal in wireEnds)
                            {
                                // The neighbour becomes the new master, so its own end connectors
                                // are not added again as parts.
                                TraverseConnectionAndAddToPartLists(connectorLocal.Owner, connectorLocal,
                                    configuration, ref cableTrayPartList, ref conduitPartList, ref ductPartList,
                                    ref pipePartList, ref connectorsProcessed, traverseJunctions);
                            }
                        }
                    }

                    // Visits every connector joined to this one; the processed key stops the walk
                    // from going back and forth between the two sides of a joint.
                    foreach (Connector connectorAllRef in connector.AllRefs) {
                        TraverseConnectionAndAddToPartLists(master, connectorAllRef, configuration,
                            ref cableTrayPartList, ref conduitPartList, ref ductPartList, ref pipePartList,
                            ref connectorsProcessed, traverseJunctions);
                    }
                }
            }

        }
        #endregion
    }
}
