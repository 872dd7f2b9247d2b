using SydeNor.MepSystems.Geometry;
using System;
using System.Collections.Generic;

namespace SydeNor.MepSystems.Model
{
    /// <summary>
    /// summary text of SystemNode
    /// </summary>
    [Serializable()]
    public class SystemNode
    {
        /// <summary>
        /// Property AnchorPoint
        /// </summary>
        public Geometry.Point AnchorPoint
        {
            get;
            set;
        }

        /// <summary>
        /// Property AnchorConnectable
        /// </summary>
        public IConnectable AnchorConnectable
        {
            get;
            set;
        }

        /// <summary>
        /// Property IsConnectableTypeChange
        /// </summary>
        public bool IsConnectableTypeChange
        {
            get;
            set;
        }

        /// <summary>
        /// Property NodeType
        /// </summary>
        public NodeType NodeType
        {
            get;
            set;
        }

        /// <summary>
        /// Property ParentNode
        /// </summary>
        public SystemNode ParentNode
        {
            get;
            set;
        }

        /// <summary>
        /// Property ChildNodes
        /// </summary>
        public List<SystemNode> ChildNodes
        {
            get;
            private set;
        }

        /// <summary>
        /// Property SingleConnections
        /// </summary>
        public List<Connection> SingleConnections
        {
            get;
            private set;
        }

        /// <summary>
        /// Method SystemNode description
        /// </summary>
        public SystemNode()
        {
            // The lists are created here and their setters are private, so callers can rely on
            // them never being null and change their contents only.
            ChildNodes = new List<SystemNode>();
            SingleConnections = new List<Connection>();
            NodeType = NodeType.Normal;
        }

        /// <summary>
        /// Method ToString description
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            // AnchorPoint has no null check here, so a node must have its point set before it is
            // printed.
            return string.Format("'{0}' ({1:0.0000},{2:0.0000},{3:0.0000}) NodeType:{4}",
                AnchorConnectable == null ? "Null" : AnchorConnectable.Description,
                AnchorPoint.X, AnchorPoint.Y, AnchorPoint.Z, NodeType);
        }
    }
}
