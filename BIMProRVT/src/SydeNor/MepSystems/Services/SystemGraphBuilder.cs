using BradeLia.Logging;
using SydeNor.MepSystems.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SydeNor.MepSystems.Services
{
    /// <summary>
    /// Groups connectables into connected systems and builds one graph per system: a root node
    /// holding the chain of connections in order and a single termination node for the last item.
    /// </summary>
    public class SystemGraphBuilder
    {
        public SystemGraphBuilder()
        {

        }

        /// <summary>
        /// Creates a system graph from the given list of <see cref="IConnectable"/> items
        /// </summary>
        /// <param name="connectables">A list of connectable items</param>
        /// <returns>A list of <see cref="SystemGraph"/> built from the given items</returns>
        public List<SystemGraph> BuildGraphsFromItems(List<IConnectable> connectables)
        {
            List<SystemGraph> graphs = new List<SystemGraph>();

            // First, gather all the "systems" in a list
            //  A system as defined herein is a list of connected IMepSystemItems
            List<List<IConnectable>> systemLists = new List<List<IConnectable>>();
            // An item already reached from an earlier item's traversal is skipped, so each
            // connected system is gathered once.
            foreach (IConnectable connectable in connectables)
            {
                bool isAlreadySystemMember = false;
                foreach (List<IConnectable> existingList in systemLists)
                {
                    if (existingList.Contains(connectable))
                    {
                        isAlreadySystemMember = true;
                        break;
                    }
                }
                if (!isAlreadySystemMember)
                {
                    // Create a new list and find all the connecte items
                    List<IConnectable> system = new List<IConnectable>();
                    systemLists.Add(system);
                    TraverseConnectionsAndAddToSystem(connectable, system);
                }
            }

            // Now recursively loop through the connections to build our graph/tree
            //  First, we'll order our item list so it includes all connectable items in a valid order
            foreach (List<IConnectable> system in systemLists)
            {
                List<IConnectable> orderedList = PutSystemListInOrder(system);

                // A system that cannot be ordered comes back empty, and its first item must have a
                // connection point for the root anchor; otherwise no graph is produced for it.
                if (orderedList.Count > 0 && orderedList[0].GetConnectionPoints().Count > 0)
                {
                    SystemGraph graph = new SystemGraph();
                    SystemNode rootNode = new SystemNode();
                    graph.SystemNode = rootNode;
                    rootNode.ParentNode = null;
                    rootNode.NodeType = NodeType.Normal;
                    rootNode.IsConnectableTypeChange = false;
                    rootNode.AnchorPoint = orderedList[0].GetConnectionPoints()[0]; // NOTE: This doesn't really relate to anything unless the first connectable has only one connection
                    rootNode.AnchorConnectable = orderedList[0];

                    // Build out the node tree for multi connectables
                    for (int connectableIndex = 1; connectableIndex < orderedList.Count; connectableIndex++)
                    {
                        bool nodeAdded = false;
                        foreach (Connection conn in orderedList[connectableIndex - 1].Connections)
                        {
                            if (conn.Connectable2 == orderedList[connectableIndex])
                            {
                                rootNode.SingleConnections.Add(conn);
                                nodeAdded = true;
                                break;
                            }
                        }
                        if (!nodeAdded)
                        {
                            break;
                        }
                    }

                    // Having added all the necessary nodes for multi connectables, we need to add a termination node for the last connectable
                    SystemNode terminationNode = new SystemNode();
                    terminationNode.ParentNode = rootNode;
                    terminationNode.NodeType = NodeType.Termination;
                    terminationNode.IsConnectableTypeChange = false;
                    double maxDistanceToConnections = 0.0;
                    MepSystems.Geometry.Point furthestPoint = new MepSystems.Geometry.Point();
                    // The termination anchor is the connection point of the last item that lies
                    // furthest from its first connection, which is the free end of a run. For
                    // example, with points at 0 and 10 and the connection at 0, the anchor is the
                    // point at 10.
                    foreach (MepSystems.Geometry.Point point in orderedList[orderedList.Count - 1].GetConnectionPoints())
                    {
                        if (orderedList[orderedList.Count - 1].Connections.Count > 0 && point.DistanceTo(orderedList[orderedList.Count-1].Connections[0].Point) > maxDistanceToConnections)
                        {
                            maxDistanceToConnections = point.DistanceTo(orderedList[orderedList.Count - 1].Connections[0].Point);
                            furthestPoint = point;
                        }
                        else if (orderedList[orderedList.Count - 1].Connections.Count == 0)
                        {
                            // we can't calculate the distance to a connection so just pick the last point in the connectable
                            furthestPoint = point;
                        }
                    }
                    terminationNode.AnchorPoint = furthestPoint;
                    terminationNode.AnchorConnectable = orderedList[orderedList.Count - 1];
                    rootNode.ChildNodes.Add(terminationNode);

                    graphs.Add(graph);
                }
            }

            return graphs;

        }

        /// <summary>
        /// Accepts an unordered system list, traverses the list of connectables, and returns an ordered list
        /// </summary>
        /// <param name="list">The unordered system list</param>
        /// <returns>An ordered list of connectables</returns>
        private List<IConnectable> PutSystemListInOrder(List<IConnectable> list)
        {
            List<IConnectable> orderedList = new List<IConnectable>();
            List<IConnectable> rootItems = new List<IConnectable>();
            List<IConnectable> terminationItems = new List<IConnectable>();
            // identify root and termination type items
            foreach (IConnectable item in list)
            {
                // Only Unspecified connections count here. An item with none is treated as a root,
                // and an item with exactly one is a run end. Items with two or more fall in
                // neither group.
                IEnumerable<Connection> root2RootConnections = item.Connections.Where(x=>x.ConnectionType == ConnectionType.Unspecified);
                if (root2RootConnections == null || root2RootConnections.Any() == false)
                {
                    rootItems.Add(item);
                }
                else if (root2RootConnections.Count() == 1)
                {
                    terminationItems.Add(item);
                }
            }

            // A lone unconnected item is its own ordered list.
            if (rootItems.Count > 0 && list.Count == 1)
            {
                orderedList.Add(rootItems[0]);
                return orderedList;
            }

            // Ordering needs exactly two run ends; branched or looped systems fall through and
            // return an empty list.
            if (terminationItems.Count == 2)
            {
                if (terminationItems[0] is IConduit && terminationItems[1] is IConduit)
                {
                    // A conduit flagged IsStart is picked as the start only when the other end is
                    // not flagged. Otherwise the lower UniqueId by ordinal-culture string
                    // comparison wins, which keeps the choice repeatable.
                    if ((terminationItems[0] as IConduit).IsStart == true && (terminationItems[1] as IConduit).IsStart == false)
                    {
                        orderedList.Add(terminationItems[0]);
                    }
                    else if ((terminationItems[1] as IConduit).IsStart == true && (terminationItems[0] as IConduit).IsStart == false)
                    {
                        orderedList.Add(terminationItems[1]);
                    }
                }
                if (orderedList.Count == 0)
                {
                    // simply use unique id to order the items
                    if (terminationItems[0].UniqueId.CompareTo(terminationItems[1].UniqueId) < 0)
                    {
                        orderedList.Add(terminationItems[0]);
                    }
                    else
                    {
                        orderedList.Add(terminationItems[1]);
                    }
                }

                // Now that we've come up with our starting point, we'll add the rest of the items
                while (orderedList.Count < list.Count)
                {
                    int orderedListCountBefore = orderedList.Count;
                    AddNextConnection(ref list, ref orderedList);
                    // If a pass adds nothing, the chain is broken, and a partial order is
                    // discarded rather than returned.
                    if (orderedList.Count == orderedListCountBefore)
                    {
                        // there was a problem, clear the list
                        orderedList.Clear();
                        break;
                    }
                }
            }

            return orderedList;
        }

        /// <summary>
        /// given a list of mixed items, loop through the connection points of the last item
        ///     and add to list the next connected item
        /// NOTE: pass in the full list of items in *completeList*
        /// </summary>
        /// <param name="completeList">The full list of mixed items</param>
        /// <param name="orderedList">The list of ordered items the next item is added to</param>
        private void AddNextConnection(ref List<IConnectable> completeList, ref List<IConnectable> orderedList)
        {
            foreach (IConnectable connectable in completeList)
            {
                if (!orderedList.Contains(connectable))
                {
                    try
                    {
                        // The start item is a run end, so only its first Unspecified connection is
                        // followed.
                        if (orderedList.Count == 1)
                        {
                            IEnumerable<Connection> connections = orderedList[0].Connections.Where(x => x.ConnectionType == ConnectionType.Unspecified);
                            if (connections != null && connections.Any() && connections.ElementAt(0).Connectable2 == connectable)
                            {
                                orderedList.Add(connectable);
                                break;
                            }
                        }
                        else
                        {
                            IEnumerable<Connection> connections = orderedList[orderedList.Count - 1].Connections.Where(x => x.ConnectionType == ConnectionType.Unspecified);

                            // Interior items must have at least two Unspecified connections;
                            // either of the first two may lead to the next unvisited item.
                            if (connections != null && connections.Count() > 1)
                            {
                                if (connections.ElementAt(0).Connectable2 == connectable ||
                                    connections.ElementAt(1).Connectable2 == connectable)
                                {
                                    orderedList.Add(connectable);
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Instance.Error(ex);
                        Log.Instance.Error(ex, "Exception in SystemGraphBuilder.AddNextConnection()");
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first collection of every item reachable through non-Tap connections, so tapped
        /// branches become separate systems. The Contains check stops cycles from recursing
        /// forever.
        /// </summary>
        private void TraverseConnectionsAndAddToSystem(IConnectable connectable, List<IConnectable> system)
        {
            if (!system.Contains(connectable))
            {
                system.Add(connectable);
                foreach (Connection connection in connectable.Connections)
                {
                    if (connection.ConnectionType != ConnectionType.Tap)
                    {
                        TraverseConnectionsAndAddToSystem(connection.Connectable1, system);
                        TraverseConnectionsAndAddToSystem(connection.Connectable2, system);
                    }
                }
            }
        }

    }
}
