/*
 * Defines the base type for a connector that belongs to an element. It stores the connector's
 * point, size list, shape and name, and from them derives a size display string, a coordinate
 * string, a cross-section area and a geometry description. The owner and the connector at the
 * other end are held as lazy values. The other end is looked up by a subclass's
 * getConnectedConnector only when ConnectedConnector is first read. Equals and GetHashCode use
 * only Id and OwnerUniqueId, while IsEquivalentTo and SizesAreEqualTo compare shape, position and
 * sizes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

using Creation;
using Elements;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using Newtonsoft.Json;

namespace BradeLia.Geometry
{
    public abstract class ConnectorData : CoordinateModel
    {
        /// <summary>
        /// Only the pool constructor sets this field; the JSON and id-based constructors leave it
        /// null, so ConnectedConnector can only be read on instances built with a pool.
        /// </summary>
        private protected Lazy<ConnectorData> _connectedConnector;
        /// <summary>
        /// Stays null under the JSON constructor, which is why Owner reads it with ?. and returns
        /// null there.
        /// </summary>
        private protected Lazy<ITraversable> _owner;

        internal string DisplayTitle { get; set; }
        [JsonIgnore] public double Area { get; set; }
        internal string Group { get; set; }
        [JsonIgnore] public string Name { get; set; }
        public RevitConnectorType RevitConnectorType { get; set; }
        [JsonIgnore] public ConnectorData ConnectedConnector => _connectedConnector.Value;
        [JsonProperty(PropertyName = "connected_connector_owner_unique_id")] public string ConnectedConnectorOwnerId { get; set; }
        [JsonIgnore, System.Xml.Serialization.XmlIgnore] public ITraversable Owner => _owner?.Value;
        /// <summary>
        /// Hides the base property only to add the JSON and XML ignore attributes; the value is
        /// still the base one built from X, Y and Z.
        /// </summary>
        [JsonIgnore, System.Xml.Serialization.XmlIgnore] public new Vector3 VectorCoordinate => base.VectorCoordinate;
        [JsonIgnore, System.Xml.Serialization.XmlIgnore] public Vector3 VectorDirection { get; set; }
        [JsonProperty(PropertyName = "sizes")] public List<double> Sizes { get; set; }
        [JsonProperty(PropertyName = "size_display")] public string SizesDisplay { get; set; }
        [JsonProperty(PropertyName = "coordinate")] public string Coordinate { get; set; }
        [JsonProperty(PropertyName = "owner_unique_id")] public string OwnerUniqueId { get; set; }
        [JsonProperty(PropertyName = "is_primary")] public bool IsPrimary { get; set; }

        private protected abstract ConnectorData getConnectedConnector(IObjectPool<ITraversable> elementPool, ITraversable owner);

        /// <summary>
        /// All four parts are compared as exact strings, so the coordinate text must match
        /// character for character, including the number formatting.
        /// </summary>
        public bool IsEquivalentTo(ConnectorData other)
        {
            return Coordinate == other.Coordinate && Shape == other.Shape && SizesDisplay == other.SizesDisplay && Name == other.Name;
        }

        public abstract void setName(object connector, object element);

        [JsonConstructor]
        public ConnectorData() { }

        public ConnectorData(IObjectPool<ITraversable> elementPool, ITraversable owner)
        {
            _owner = new Lazy<ITraversable>(() => owner);
            // The lookup is deferred, so it sees the pool as it is at first access rather than at
            // construction, and its result is cached after that.
            _connectedConnector = new Lazy<ConnectorData>(() => getConnectedConnector(elementPool, owner));
        }

        internal ConnectorData(int id, string ownerUniqueId, List<double> sizes, double x, double y, double z, string name, string shape, string domain, bool isPrimary, RevitConnectorType revitConnectorType)
        {
            Id = id;
            OwnerUniqueId = ownerUniqueId;
            Sizes = sizes;
            // For example, sizes [0.5, 0.25] give "0.5 x 0.25"; a null or empty list gives a null
            // display.
            if (Sizes == null || Sizes.Count == 0) SizesDisplay = null;
            else SizesDisplay = string.Join(" x ", Sizes);
            // The numbers are formatted with the current culture, so the same point can give
            // different strings on machines with different decimal separators.
            Coordinate = $"({x.ToString()},{y.ToString()},{z.ToString()})";
            X = x;
            Y = y;
            Z = z;
            Name = name;
            Shape = shape;
            IsPrimary = isPrimary;
            RevitConnectorType = revitConnectorType;
            // This must come after Sizes is assigned, because the area is computed from it.
            setArea();
            GeometryModel = new GeometryModel { CoordinateDescription = "Connector", Description = $"{Shape} - {domain}", GeometryType = "Coordinate" };
            IsConnector = true;
        }

        /// <summary>
        /// Same as the constructor above, but the owner is also kept as a lazy value so Owner
        /// returns it.
        /// </summary>
        internal ConnectorData(int id, BIMProElement owner, List<double> sizes, double x, double y, double z, string name, string shape, string domain, bool isPrimary, RevitConnectorType revitConnectorType)
        {
            Id = id;
            _owner = new Lazy<ITraversable>(() => owner);
            OwnerUniqueId = owner.UniqueId;
            Sizes = sizes;
            if (Sizes == null || Sizes.Count == 0) SizesDisplay = null;
            else SizesDisplay = string.Join(" x ", Sizes);
            Coordinate = $"({x.ToString()},{y.ToString()},{z.ToString()})";
            X = x;
            Y = y;
            Z = z;
            Name = name;
            Shape = shape;
            IsPrimary = isPrimary;
            RevitConnectorType = revitConnectorType;
            setArea();
            GeometryModel = new GeometryModel { CoordinateDescription = "Connector", Description = $"{Shape} - {domain}", GeometryType = "Coordinate" };
            IsConnector = true;
        }

        /// <summary>
        /// One size is treated as a diameter and gives a circle's area: [2] gives pi times 1
        /// squared, about 3.1416. Two sizes give width times height: [2, 3] gives 6. Three or more
        /// sizes leave Area as it was.
        /// </summary>
        protected internal void setArea()
        {
            if (Sizes == null || Sizes.Count == 0)
            {
                Area = 0.0;
                return;
            }

            switch (Sizes.Count)
            {
                case 1:
                    Area = Math.PI * Math.Pow(0.5 * Sizes[0], 2);
                    break;
                case 2:
                    Area = Sizes.First() * Sizes.Last();
                    break;
            }
        }

        /// <summary>
        /// Matches the two lists as collections within 1e-9, ignoring order. Lists of different
        /// length are never equal, and two empty lists are. For example, [1, 2] against [2, 1]: the
        /// first pass pairs my 1 with their index 1 and my 2 with their index 0, so every entry is
        /// matched and the result is true.
        /// </summary>
        internal bool SizesAreEqualTo(List<double> otherSizes)
        {
            const double delta = 0.000000001;

            //Connectors should be the same size in order to compare coordinates and directions. 
            bool isEquivelent = false;
            if (Sizes.Count == otherSizes.Count)
            {
                //Putting the sizes in the dictionaries lets us easily get the index of each size.
                Dictionary<int, double> mySizes = new Dictionary<int, double>();
                int index = 0;
                foreach (double size in this.Sizes)
                {
                    mySizes.Add(index, size);
                    index++;
                }

                Dictionary<int, double> otherConnectorSizes = new Dictionary<int, double>();
                index = 0;
                foreach (double size in otherSizes)
                {
                    otherConnectorSizes.Add(index, size);
                    index++;
                }

                HashSet<int> myChecked = new HashSet<int>();
                HashSet<int> otherChecked = new HashSet<int>();

                //Check same order.
                foreach (KeyValuePair<int, double> size in mySizes)
                {
                    if (!myChecked.Contains(size.Key))
                    {
                        foreach (KeyValuePair<int, double> size1 in otherConnectorSizes)
                        {
                            if (!otherChecked.Contains(size1.Key) && Math.Abs(size.Value - size1.Value) <= delta) //Boundary rounding.
                            {
                                myChecked.Add(size.Key);
                                otherChecked.Add(size1.Key);
                                break;
                            }
                        }
                    }
                }

                //Check reverse order. In case the primary size is match but they are a different order, i.e. divergent off pipe in reverse.
                foreach (KeyValuePair<int, double> otherSize in otherConnectorSizes)
                {
                    if (!otherChecked.Contains(otherSize.Key))
                    {
                        foreach (KeyValuePair<int, double> size in mySizes)
                        {
                            if (!myChecked.Contains(size.Key) && Math.Abs(size.Value - otherSize.Value) <= delta) //Boundary rounding.
                            {
                                myChecked.Add(size.Key);
                                otherChecked.Add(otherSize.Key);
                                break;
                            }
                        }
                    }
                }
                //true if all compared and equal.
                if (myChecked.Count == this.Sizes.Count && otherChecked.Count == otherSizes.Count) isEquivelent = true;
            }

            return isEquivelent;
        }
        /// <summary>
        /// Two connectors at different points or with different sizes still compare equal if Id and
        /// OwnerUniqueId match. Contains and Except in GetOrderedConnectorDatas rely on this.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is ConnectorData connector &&
                   Id == connector.Id &&
                   OwnerUniqueId == connector.OwnerUniqueId;
        }

        /// <summary>
        /// Uses the same two fields as Equals, so equal connectors hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -1231074890;
            hashCode = hashCode * -1521134295 + Id.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(OwnerUniqueId);
            return hashCode;
        }
	}
}
