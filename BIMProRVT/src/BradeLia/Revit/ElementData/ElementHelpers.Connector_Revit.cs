/*
 * Wraps one Revit connector and its prepared data as an IConnector. The constructor reads every
 * value once into get-only properties, so later reads return those values. Only RevitConnector
 * keeps a reference to the live Revit object.
 */
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Elements;
using BradeLia.Maths.Units;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using System.Numerics;

namespace BradeLia.Revit.ElementData
{
    internal class Connector_Revit : IConnector
    {
        public int Id { get; }
        public Vector3 Origin { get; }
        public Vector3 Direction { get; }
        public bool IsConnected { get; }
        public string ConnectedId { get; }
        public string OwnerId { get; }
        public ConnectorShape ConnectorShape { get; }
        public Length Height { get; }
        public Length Width { get; }
        public Length EffectiveDiameter { get; }
        internal Connector RevitConnector { get; }

        internal Connector_Revit(ConnectorData_Revit condata)
        {
            this.RevitConnector = condata.Connector;
            this.Id = condata.Id;
            // Origin falls back to Vector3.Zero when ConnectorHasOriginAndSize rejects the
            // connector, so Zero can mean a real origin at the model origin or no origin at all.
            this.Origin = RevitConnector.ConnectorHasOriginAndSize() ? condata.Connector.Origin.AsVector3() : Vector3.Zero;
            // Direction is taken from the prepared data, not from the Revit connector itself.
            this.Direction = condata.Direction.AsVector3();
            this.IsConnected = condata.Connector.IsConnected;
            // Null when the data has no connected element.
            this.ConnectedId = condata.ConnectedElement?.UniqueId;
            this.OwnerId = condata.OwnerUniqueId;
            this.ConnectorShape = RevitConnector.GetConnectorShape();
            (Length width, Length height, Length diameter) = RevitConnector.GetConnectorSizes();
            this.Height = height;
            this.Width = width;
            this.EffectiveDiameter = diameter;
        }
    }
}
