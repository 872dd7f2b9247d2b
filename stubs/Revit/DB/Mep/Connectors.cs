// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ConnectorDomainType { Hvac, Piping }

    public enum ConnectorProfileType { Invalid = -1, Round, Rectangular, Oval }

    public enum ConnectorType { Undefined = 0, End, Curve, Physical, Logical, Reference, BlankEnd, MasterSurface, Invalid }

    public enum Domain { DomainUndefined = 0, DomainPiping, DomainElectrical }

    public enum FlowDirectionType { In }

    /// <summary>A connector of an element; keeps what is set on it and the connectors joined to it.</summary>
    public class Connector
    {
        internal Connector(ConnectorManager connectorManager, int id)
        {
            ConnectorManager = connectorManager;
            Id = id;
        }

        public ConnectorManager ConnectorManager { get; }

        public Element Owner => ConnectorManager?.Owner;

        public int Id { get; }

        public bool IsValidObject => Owner?.IsValidObject ?? true;

        public XYZ Origin { get; set; }

        public Transform CoordinateSystem { get; set; }

        public ConnectorType ConnectorType { get; set; } = ConnectorType.End;

        public ConnectorProfileType Shape { get; set; } = ConnectorProfileType.Round;

        public Domain Domain { get; set; }

        public FlowDirectionType Direction { get; set; }

        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// Radius reads back whatever was set, whatever the Shape; Revit throws when the connector
        /// is not Round, and Width and Height throw for a round one.
        /// </summary>
        public double Radius { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        internal MEPConnectorInfo MEPConnectorInfo { get; set; }

        internal FabricationConnectorInfo FabricationConnectorInfo { get; set; }

        /// <summary>The connectors joined to this one.</summary>
        public ConnectorSet AllRefs { get; } = new ConnectorSet();

        public bool IsConnected => AllRefs.Size > 0;

        public bool IsConnectedTo(Connector connector) => AllRefs.Contains(connector);

        public void ConnectTo(Connector connector)
        {
            AllRefs.Insert(connector);
            connector.AllRefs.Insert(this);
        }

        public void DisconnectFrom(Connector connector)
        {
            AllRefs.Erase(connector);
            connector.AllRefs.Erase(this);
        }

        public MEPConnectorInfo GetMEPConnectorInfo() => MEPConnectorInfo;

        public FabricationConnectorInfo GetFabricationConnectorInfo() => FabricationConnectorInfo;
    }

    public class MEPConnectorInfo
    {
        public bool IsPrimary { get; set; }

        public bool IsSecondary { get; set; }
    }

    public class ConnectorSet : IEnumerable
    {
        private readonly List<Connector> items = new List<Connector>();

        public int Size => items.Count;

        internal bool Contains(Connector connector) => items.Contains(connector);

        internal void Insert(Connector connector)
        {
            if (!items.Contains(connector))
                items.Add(connector);
        }

        internal void Erase(Connector connector) => items.Remove(connector);

        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>Holds the connectors of its owner.</summary>
    public class ConnectorManager
    {
        internal ConnectorManager(Element owner)
        {
            Owner = owner;
        }

        public Element Owner { get; }

        public ConnectorSet Connectors { get; } = new ConnectorSet();

        public ConnectorSet UnusedConnectors
        {
            get
            {
                var unused = new ConnectorSet();
                foreach (Connector connector in Connectors)
                    if (!connector.IsConnected)
                        unused.Insert(connector);
                return unused;
            }
        }

        public Connector Lookup(int index) => Connectors.Cast<Connector>().FirstOrDefault(c => c.Id == index);
    }
}
