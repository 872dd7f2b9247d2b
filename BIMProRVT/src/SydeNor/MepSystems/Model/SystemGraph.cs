/*
 * Models a connected system as a tree of SystemNode objects rooted at SystemNode. Each node holds
 * an anchor connectable and anchor point, an ordered list of single connections, and child nodes
 * that link back through ParentNode. Read-only methods walk the tree depth-first to list
 * parent-to-child line segments, to collect connectables either in a SortedSet or in a first-seen
 * list deduplicated by UniqueId, and to render indented text. Prune changes the tree in place so
 * that only the branch leading to a chosen connectable remains, ending in a Termination node.
 * LastConnectable, TotalLength and TotalBendAngle look only at the root node and its own
 * connections, never at descendants.
 */
using SydeNor.MepSystems.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SydeNor.MepSystems.Model
{
    /// <summary>
    /// summary text of SystemGraph
    /// </summary>
    [Serializable()]
    public class SystemGraph
    {
        /// <summary>
        /// Property SystemNode
        /// </summary>
        public SystemNode SystemNode
        {
            // Most methods treat a null root as an empty graph. The connectable collectors,
            // GetAllConnectableUniqueIds and GetAllConnectables, and Prune dereference it, so they
            // need it set.
            get;
            set;
        }

        /// <summary>
        /// Method GetAllSystemLines description
        /// </summary>
        /// <returns>List<LineSegment></returns>
        public List<LineSegment> GetAllSystemLines()
        {
            List<LineSegment> systemLines = new List<LineSegment>();
            GetNestedLines(SystemNode, systemLines);
            return systemLines;
        }

        /// <summary>
        /// Method GetNestedLines description
        /// </summary>
        /// <param name="parentNode">SystemNode</param>
        /// <param name="systemLines">List<LineSegment></param>
        private void GetNestedLines(SystemNode parentNode, List<LineSegment> systemLines)
        {
            if (parentNode != null)
            {
                foreach (SystemNode childNode in parentNode.ChildNodes)
                {
                    // Adds one segment per parent-child edge, from the parent's anchor point to
                    // the child's, in depth-first pre-order. Connections inside a node add no
                    // segments, so a root without children gives an empty list. Example: a root
                    // with children A and B, where A has child C, gives root–A, A–C, root–B.
                    systemLines.Add(new LineSegment(parentNode.AnchorPoint, childNode.AnchorPoint));
                    GetNestedLines(childNode, systemLines);
                }
            }
        }

        /// <summary>
        /// Method GetFirstConnectableUniqueId description
        /// </summary>
        /// <returns>string</returns>
        public string GetFirstConnectableUniqueId()
        {
            if (SystemNode != null && SystemNode.AnchorConnectable != null)
            {
                return SystemNode.AnchorConnectable.UniqueId;
            }

            // Returned when the root or its anchor is missing.
            return string.Empty;
		}

        /// <summary>
        /// Method GetAllConnectableUniqueIds description
        /// </summary>
        /// <returns>List<string></returns>
        public List<string> GetAllConnectableUniqueIds()
        {
            List<string> uniqueIds = new List<string>();
            // The SortedSet drops duplicates and orders the items by the IConnectable comparison
            // rather than by UniqueId, so the items must be comparable.
            SortedSet<IConnectable> connectables = new SortedSet<IConnectable>();
            GetNestedConnectables(SystemNode, connectables);
            foreach (IConnectable connectable in connectables)
            {
                uniqueIds.Add(connectable.UniqueId);
            }

            return uniqueIds;
        }

        /// <summary>
        /// Method GetAllConnectables description
        /// </summary>
        /// <returns>ICollection<IConnectable></returns>
        public ICollection<IConnectable> GetAllConnectables()
        {
            SortedSet<IConnectable> connectables = new SortedSet<IConnectable>();
            GetNestedConnectables(SystemNode, connectables);
            return connectables;
        }

        /// <summary>
        /// Method GetAllConnectablesInOrder description
        /// </summary>
        /// <returns>List<IConnectable></returns>
        public List<IConnectable> GetAllConnectablesInOrder()
        {
            List<IConnectable> connectables = new List<IConnectable>();
            GetNestedConnectablesInOrder(SystemNode, connectables);

            return connectables;
        }

        /// <summary>
        /// Method GetNestedConnectables description
        /// </summary>
        /// <param name="parentNode">SystemNode</param>
        /// <param name="connectables">SortedSet<IConnectable></param>
        private void GetNestedConnectables(SystemNode parentNode, SortedSet<IConnectable> connectables)
        {
            // Adds Connectable1 and any non-null Connectable2 of each connection, then each
            // child's anchor before recursing into that child. The anchor of the node passed in is
            // never added here, so the root anchor appears only if a connection or child also
            // holds it.
            foreach (Connection connection in parentNode.SingleConnections)
            {
                connectables.Add(connection.Connectable1);

                if (connection.Connectable2 != null)
                {
                    connectables.Add(connection.Connectable2);
                }
            }

            foreach (SystemNode childNode in parentNode.ChildNodes)
            {
                connectables.Add(childNode.AnchorConnectable);
                GetNestedConnectables(childNode, connectables);
            }
        }

        /// <summary>
        /// Method GetNestedConnectablesInOrder description
        /// </summary>
        /// <param name="parentNode">SystemNode</param>
        /// <param name="connectables">List<IConnectable></param>
        private void GetNestedConnectablesInOrder(SystemNode parentNode, List<IConnectable> connectables)
        {
            foreach (Connection connection in parentNode.SingleConnections)
            {
                // Deduplicates by UniqueId with a linear scan, which keeps first-seen order but
                // costs one pass over the list per candidate. Distinct objects sharing an id
                // therefore collapse to the first one seen.
                if (!connectables.Any(c => c.UniqueId == connection.Connectable1.UniqueId))
                {
                    connectables.Add(connection.Connectable1);
                }

                // Connectable2 is considered whether or not Connectable1 was already listed.
                if (connection.Connectable2 != null &&
                    !connectables.Any(c => c.UniqueId == connection.Connectable2.UniqueId))
                {
                    connectables.Add(connection.Connectable2);
                }
            }

            // Each child's anchor is listed just before that child's own subtree, so one branch is
            // fully listed before the next sibling begins.
            foreach (SystemNode node in parentNode.ChildNodes)
            {
                if (!connectables.Any(c => c.UniqueId == node.AnchorConnectable.UniqueId))
                {
                    connectables.Add(node.AnchorConnectable);
                }

                GetNestedConnectablesInOrder(node, connectables);
            }
        }

        /// <summary>
        /// Method Prune description
        /// </summary>
        /// <param name="endConnectable">IConnectable</param>
        /// <returns>bool</returns>
        public bool Prune(IConnectable endConnectable)
        {
            // Returns false and leaves the tree unchanged when no node anchors endConnectable or
            // lists it in a connection. Otherwise the tree is cut down to the path from the root
            // to the matching node, and returns true.
            SystemNode foundNode = FindNodeWithAnchorConnectable(SystemNode, endConnectable);
            if (foundNode != null)
            {
                // Runs first so that, up to the root, each ancestor keeps only the child on the
                // path to foundNode.
                PruneSiblingsFromParentGraph(foundNode);

                // If foundNode matched by its anchor and none of its connections holds
                // endConnectable, this stays -1 and the connection list is left whole.
                int indexToLimitTo = -1;
                for (int i = 0; i < foundNode.SingleConnections.Count; i++)
                {
                    if ((foundNode.SingleConnections[i].Connectable1 != null &&
                        foundNode.SingleConnections[i].Connectable1.UniqueId == endConnectable.UniqueId) ||
                        (foundNode.SingleConnections[i].Connectable2 != null &&
                        foundNode.SingleConnections[i].Connectable2.UniqueId == endConnectable.UniqueId))
                    {
                        indexToLimitTo = i;
                        break;
                    }
                }

                // With the match at index 0 only the first connection remains, and with no match
                // (-1) nothing is trimmed. Example: 5 connections, match at 2, so indices 4 and 3 are
                // removed and 3 remain.
                if (indexToLimitTo >= 0)
                {
                    for (int i = foundNode.SingleConnections.Count - 1; i > indexToLimitTo; i--)
                    {
                        foundNode.SingleConnections.RemoveAt(i);
                    }
                }

                // Everything below foundNode is discarded and replaced by one Termination child
                // anchored at endConnectable at its first connection point. GetConnectionPoints
                // must yield at least one point, because First throws on an empty sequence.
                foundNode.ChildNodes.Clear();
                foundNode.ChildNodes.Add(new SystemNode
                {
                    AnchorConnectable = endConnectable,
                    AnchorPoint = endConnectable.GetConnectionPoints().First(),
                    NodeType = NodeType.Termination,
                    ParentNode = foundNode,
                });

                return true;
            }

            return false;
        }

        /// <summary>
        /// Method FindNodeWithAnchorConnectable description
        /// </summary>
        /// <param name="parentNode">SystemNode</param>
        /// <param name="connectable">IConnectable</param>
        /// <returns>SystemNode</returns>
        public SystemNode FindNodeWithAnchorConnectable(SystemNode parentNode, IConnectable connectable)
        {
            // Searches depth-first in pre-order. A node matches by its own anchor or by either
            // side of any of its connections, and the first match is returned. An id held by both
            // a parent's connection and a child's anchor therefore resolves to the parent. Returns
            // null when nothing matches, and parentNode and connectable must be non-null.
            if (parentNode.AnchorConnectable != null && parentNode.AnchorConnectable.UniqueId == connectable.UniqueId)
            {
                return parentNode;
            }

            foreach (Connection connection in parentNode.SingleConnections)
            {
                if (connection.Connectable1 != null &&
                        connection.Connectable1.UniqueId == connectable.UniqueId)
                {
                    return parentNode;
                }
                else if (connection.Connectable2 != null &&
                    connection.Connectable2.UniqueId == connectable.UniqueId)
                {
                    return parentNode;
                }
            }

            foreach (SystemNode childNode in parentNode.ChildNodes)
            {
                SystemNode found = FindNodeWithAnchorConnectable(childNode, connectable);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }

        /// <summary>
        /// Method LastConnectable description
        /// </summary>
        /// <returns>IConnectable</returns>
        public IConnectable LastConnectable()
        {
            IConnectable connectable = null;
            if (SystemNode != null)
            {
                // Gives the Connectable2 of the root's last connection, which may be null, or the
                // root anchor when there are no connections. Child nodes are not examined.
                connectable = SystemNode.AnchorConnectable;
                if (SystemNode.SingleConnections != null &&
                    SystemNode.SingleConnections.Count > 0)
                {
                    connectable = SystemNode.SingleConnections[SystemNode.SingleConnections.Count - 1].Connectable2;
                }
            }

            return connectable;
        }

        /// <summary>
        /// Property TotalLength
        /// </summary>
        public double TotalLength
        {
            get
            {
                // Sums the lengths of the root anchor and the Connectable2 side of each root
                // connection, counting only IConduit items. Connectable1 sides and child nodes are
                // skipped. Example: an anchor conduit of 10, with connections whose Connectable2
                // are conduits of 5 and 3 and one non-conduit, gives 18.
                double totalLength = 0;

                IConnectable connectable = null;
                if (SystemNode != null)
                {
                    connectable = SystemNode.AnchorConnectable;
                    if (connectable is IConduit)
                    {
                        totalLength += (connectable as IConduit).Length;
                    }

                    if (SystemNode.SingleConnections != null)
                    {
                        foreach (Connection connection in SystemNode.SingleConnections)
                        {
                            connectable = connection.Connectable2;
                            if(connectable is IConduit)
                            {
                                totalLength += (connectable as IConduit).Length;
                            }
                        }
                    }
                }

                return totalLength;
            }
        }

        /// <summary>
        /// Property TotalBendAngle
        /// </summary>
        public double TotalBendAngle
        {
            get
            {
                // Uses the same walk and inclusion rules as TotalLength but adds BendAngle
                // instead. A null root gives 0.
                double totalAngle = 0;
                IConnectable connectable = null;
                if (SystemNode != null)
                {
                    connectable = SystemNode.AnchorConnectable;
                    if (connectable is IConduit)
                    {
                        totalAngle += (connectable as IConduit).BendAngle;
                    }

                    if (SystemNode.SingleConnections != null)
                    {
                        foreach (Connection connection in SystemNode.SingleConnections)
                        {
                            connectable = connection.Connectable2;
                            if (connectable is IConduit)
                            {
                                totalAngle += (connectable as IConduit).BendAngle;
                            }
                        }
                    }
                }
                return totalAngle;
            }
        }

        /// <summary>
        /// Method PruneSiblingsFromParentGraph description
        /// </summary>
        /// <param name="childNode">SystemNode</param>
        private void PruneSiblingsFromParentGraph(SystemNode childNode)
        {
            // At each level, the parent drops every child whose anchor id differs from the current
            // node's. It iterates backwards so RemoveAt does not shift entries not yet checked.
            // Children with a null anchor are kept, and the node passed in needs a non-null
            // anchor.
            if (childNode != null && childNode.ParentNode != null)
            {
                for (int i = childNode.ParentNode.ChildNodes.Count - 1; i >= 0; i--)
                {
                    if (childNode.ParentNode.ChildNodes[i].AnchorConnectable != null &&
                        childNode.ParentNode.ChildNodes[i].AnchorConnectable.UniqueId != childNode.AnchorConnectable.UniqueId)
                    {
                        childNode.ParentNode.ChildNodes.RemoveAt(i);
                    }
                }

                // Climbs one level and stops at the root, whose ParentNode is null.
                PruneSiblingsFromParentGraph(childNode.ParentNode);
            }
        }

        /// <summary>
        /// Method OutputText description
        /// </summary>
        /// <returns>string</returns>
        public string OutputText()
        {
            if (SystemNode == null)
            {
                return "";
            }

            var stringBuilder = new System.Text.StringBuilder();
            RecursiveOutputText(stringBuilder, SystemNode, 0);
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Method RecursiveOutputText description
        /// </summary>
        /// <param name="stringBuilder">System.Text.StringBuilder</param>
        /// <param name="node">SystemNode</param>
        /// <param name="indentLevel">int</param>
        private void RecursiveOutputText(System.Text.StringBuilder stringBuilder, SystemNode node, int indentLevel)
        {
            // A node prints at its depth in tabs, then its connections one tab deeper, then its
            // children recursively. Example: the root at 0 tabs, its connections and child nodes
            // at 1 tab, and a child's connections at 2 tabs.
            stringBuilder.Append(new string('\t', indentLevel)).Append(node).AppendLine();
            foreach (Connection connection in node.SingleConnections)
            {
                stringBuilder.Append(new string('\t', indentLevel + 1)).Append(connection).AppendLine();
            }
            foreach (SystemNode childNode in node.ChildNodes)
            {
                RecursiveOutputText(stringBuilder, childNode, indentLevel + 1);
            }
        }

        /// <summary>
        /// Method OutputTextShort description
        /// </summary>
        /// <returns>string</returns>
        public string OutputTextShort()
        {
            // Gives text only when the root anchor is an IConduit. Coordinates use two decimals in
            // the current culture, and the text begins with a newline.
            if (SystemNode == null ||
                SystemNode.AnchorConnectable == null ||
                !(SystemNode.AnchorConnectable is IConduit))
            {
                return "";
            }

            return "\nSYSTEM:  " +
                    "Location=" + SystemNode.AnchorPoint.X.ToString("F2") + ", " + SystemNode.AnchorPoint.Y.ToString("F2") + ", " + SystemNode.AnchorPoint.Z.ToString("F2") +
                    "  Type=" + SystemNode.AnchorConnectable.Description +
                    "  " + (SystemNode.AnchorConnectable as IConduit).RunDescription;
        }
    }
}
