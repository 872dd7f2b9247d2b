/*
 * Wraps a BIMProElement so dimension references can be produced per element category, and each
 * category base below leaves GetDimensionReferences abstract. The base copies the element's
 * connectors at construction. It fills a reference's shape from a connector's shape string, then
 * its size from the connector's measurements, and can swap the stored connectors for their
 * counterparts in an element pool while keeping their order.
 */
using BradeLia.Data;
using BradeLia.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Elements;
using BradeLia.Common.Interfaces;
using BradeLia.Common.Enumerations;

namespace Dimensions.Engine.DimensionableBIMProElements
{
    abstract class IDimensionableBIMProElement
    {
        public BIMProElement BIMProElement { get; set; }

        /// <summary>
        /// Reads through to the element on every access, so it reflects the element's current
        /// references rather than a snapshot.
        /// </summary>
        public IReadOnlyCollection<IDimensionableReference> DimensionReferences { get => BIMProElement.DimensionableReferences; }

        public List<ConnectorData> SortedConnectors { get; set; }

        /// <summary>
        /// bpElement and its ConnectorDatas must be non-null; SortedConnectors starts as a new list
        /// in the element's own connector order.
        /// </summary>
        internal IDimensionableBIMProElement(BIMProElement bpElement)
        {
            BIMProElement = bpElement;

            SortedConnectors = BIMProElement.ConnectorDatas.ToList();
        }

        public abstract List<IDimensionableReference> GetDimensionReferences();
        protected void SetReferenceWidthHeightOrDiameterByShape(IDimensionableReference reference, ConnectorData connector)
        {
            // Shape must already be set, for example by parseShapeFromConnectorShape, because it
            // decides which size fields are written.
            if (reference == null) return;

            switch (reference.Shape)
            {
                case ConnectorShape.Round: reference.Diameter = connector.Diameter ?? 0; break;
                case ConnectorShape.Rectangular:
                // Rectangular and oval references take Width from the connector's Width and Height
                // from its Length; missing values become 0, and other shapes are left untouched.
                case ConnectorShape.Oval: reference.Width = connector.Width ?? 0; reference.Height = connector.Length ?? 0; break;
                default: break;
            }
        }
        private protected List<ConnectorData> getSortedConnectorDatas(Creation.ObjectPool<ITraversable> elementPool)
        {
            // Owners are fetched from the pool by UniqueId, but connectors are matched on an
            // Owner.Id-connector Id key; duplicates keep the first, and unmatched stored
            // connectors drop out, so [A-1, A-2, B-1] against pooled A-1, A-2, B-2 gives [A-1,
            // A-2].
            var sortedConnectorElements = SortedConnectors.Select(p => p.Owner.UniqueId).Distinct().Select(p => elementPool[p]).ToList();
            var pooledConnectors = sortedConnectorElements.SelectMany(p => p.ConnectorDatas)
                .GroupBy(p => p.Owner.Id + "-" + p.Id).ToDictionary(g => g.Key, g => g.First());
            return SortedConnectors.Select(p => p.Owner.Id + "-" + p.Id).Where(pooledConnectors.ContainsKey).Select(k => pooledConnectors[k]).ToList();
        }

        private protected static void parseShapeFromConnectorShape(IDimensionableReference dimensionableReference, ConnectorData connectorData)
        {
            // A null connector or shape string becomes Invalid, as does any text TryParse rejects.
            string connectorShape = (connectorData?.Shape) ?? ConnectorShape.Invalid.ToString();

            if (Enum.TryParse<ConnectorShape>(connectorShape, out var shape))
            {
                dimensionableReference.Shape = shape;
            }
            else
            {
                dimensionableReference.Shape = ConnectorShape.Invalid;
            }
        }
    }
    abstract class IDimensionableBIMProElement_Cap : IDimensionableBIMProElement
    {

        internal IDimensionableBIMProElement_Cap(BIMProElement bpElement) : base(bpElement)
        {
        }
    }
    abstract class IDimensionableBIMProElement_Fitting : IDimensionableBIMProElement
    {

        internal IDimensionableBIMProElement_Fitting(BIMProElement bpElement) : base(bpElement)
        {
        }
    }
    abstract class IDimensionableBIMProElement_Flange : IDimensionableBIMProElement
    {
        internal IDimensionableBIMProElement_Flange(BIMProElement bpElement) : base(bpElement)
        {
        }
    }
    abstract class IDimensionableBIMProElement_Hanger : IDimensionableBIMProElement
    {
        internal IDimensionableBIMProElement_Hanger(BIMProElement bpElement) : base(bpElement)
        {
        }
    }
    abstract class IDimensionableBIMProElement_Offset : IDimensionableBIMProElement
    {
        internal IDimensionableBIMProElement_Offset(BIMProElement bpElement) : base(bpElement)
        {
        }
    }
    abstract class IDimensionableBIMProElement_Straight : IDimensionableBIMProElement
    {
        internal IDimensionableBIMProElement_Straight(BIMProElement bpElement) : base(bpElement)
        {
        }
    }

    abstract class IDimensionableBIMProElement_Tap : IDimensionableBIMProElement
    {
        internal IDimensionableBIMProElement_Tap(BIMProElement bpElement) : base(bpElement)
        {
        }
    }
}
