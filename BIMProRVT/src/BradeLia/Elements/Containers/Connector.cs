using Newtonsoft.Json;
using System;
using System.Linq;
using System.Numerics;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using System.Runtime.CompilerServices;
using BradeLia.Common.Enumerations;

namespace BradeLia.Elements.Containers
{
    /// <summary>
    /// Represents a connection point on an MEP element. Implements <see cref="IConnector"/>.
    /// Provides properties that describe the connector origin, direction, connection metadata and physical dimensions.
    /// </summary>
    [Serializable]
    public class Connector : IConnector
    {
        #region PROPERTIES

        /// <summary>
        /// Unique identifier for the connector within the element.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Coordinates (X, Y, Z) of the connector origin expressed as a <see cref="Vector3"/>.
        /// </summary>
        public Vector3 Origin { get; set; }

        /// <summary>
        /// Direction is the opposite of the one in Revit. "Out" is in "In" here.
        /// </summary>
        public Vector3 Direction { get; set; }

        /// <summary>
        /// True when the connector is connected.
        /// </summary>
        public bool IsConnected { get; set; }

        /// <summary>
        /// The Id of the element connected to this connector.
        /// </summary>
        public string ConnectedId { get; set; }

        /// <summary>
        /// Id of the element that owns this connector, if available.
        /// </summary>
        public string OwnerId { get; set; }

        /// <summary>
        /// If this connector represents a rectangular face, its Height.
        /// </summary>
        public Length Height { get; set; }

        /// <summary>
        /// If this connector represents a rectangular face, its Width.
        /// </summary>
        public Length Width { get; set; }

        /// <summary>
        /// If this connector represents a rectangular face with one side or both 0, its EffectiveDiameter.
        /// </summary>
        public Length EffectiveDiameter { get; set; }

        /// <summary>
        /// Describes the shape of the connector.
        /// </summary>
        public ConnectorShape ConnectorShape { get; set; }

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the Connector class.
        /// </summary>
        public Connector() { }

        /// <summary>
        /// Copy constructor that creates a new <see cref="Connector"/> populated from an existing <see cref="IConnector"/> instance.
        /// </summary>
        /// <param name="connector">The source connector to copy from.</param>
        public Connector(IConnector connector)
        {
            // Field by field copy; Origin and Direction are Vector3 value types, so they are
            // copied.
            Id = connector.Id;
            Origin = connector.Origin;
            Direction = connector.Direction;
            IsConnected = connector.IsConnected;
            ConnectedId = connector.ConnectedId;
            OwnerId = connector.OwnerId;

            // Length values are assigned by reference, so the copy shares the source's Length
            // objects.
            Height = connector.Height;
            Width = connector.Width;
            EffectiveDiameter = connector.EffectiveDiameter;
            ConnectorShape = connector.ConnectorShape;
        }

        #endregion


    }


}
