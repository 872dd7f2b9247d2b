/*
 * Wraps a Revit element as a straight run. The constructor sets its identity fields at once and
 * builds one ConnectorData per connector, sorted by id, through an MEP element pool. Form type,
 * vector basis, length and connector list are computed lazily on first access. Length reads the
 * connector list, so the first read of Length also builds the connectors. When no pool is given, a
 * new one is made for the element's document.
 */
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Elements;
using BradeLia.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using static BradeLia.Revit.Traversal.Selections;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Revit.ElementData
{
    internal class Straight_Revit : IStraight, ITraversable_Revit
    {
        #region position and vectorBasis
        private Lazy<Length> _length;
        private Lazy<IVectorBasis> _vectorBasis;
        private Lazy<FormType> _formType;

        public Length Length => _length.Value;
        public IVectorBasis VectorBasis => _vectorBasis.Value;
        public FormType FormType => _formType.Value;
        public List<IConnector> Connectors => _connectors.Value;
        public Element Element { get; }

        #endregion

        #region connectors
        private Lazy<List<IConnector>> _connectors;
        #endregion

        #region other properties
        public string Id { get; set; }
        public string UniqueId { get; set; }
        public string AssemblyInstanceId { get; set; }

        public string CategoryName { get; set; }

        public List<ConnectorData> ConnectorDatas { get; set; }

        #endregion

        #region constructors
        public Straight_Revit(Element element, MEPElementPool mepPool = null)
        {
            {
                // A pool made here is private to this instance, so elements reached through its
                // connectors are not shared with other straights.
                if (mepPool == null) mepPool = new MEPElementPool(element.Document);

                // Id and UniqueId are both set to the element's UniqueId.
                Id = UniqueId = element.UniqueId;

                Element = element;

                CategoryName = element.GetCategoryName();

                _formType = new Lazy<FormType>(() => element.GetFormType());

                _vectorBasis = new Lazy<IVectorBasis>(() => this.GetRevitVectorBasis(element));

                // Refers to _connectors, which is assigned further down; this is safe only because
                // the lambda runs on first access, after construction has finished.
                _length = new Lazy<Length>(() => element.GetStraightLength(_connectors.Value));

                List<Connector> conns = element.GetConnectorsSortedById();
                // Passes this while still inside the constructor: Element, Id and CategoryName are
                // set by now, but ConnectorDatas and _connectors are not.
                List<ConnectorData_Revit> connDatas = conns.Select(x => ConnectorData_Revit.Create(mepPool, this, x)).ToList();

                List<ConnectorData> cds = new List<ConnectorData>();
                foreach (ConnectorData_Revit connData in connDatas)
                {
                    cds.Add(connData);
                }

                // Exposes the same ConnectorData_Revit objects, upcast to ConnectorData.
                ConnectorDatas = connDatas.Select(x => (ConnectorData)x).ToList();

                // The lazy connector list is built from the same connector data objects stored in
                // ConnectorDatas.
                _connectors = new Lazy<List<IConnector>>(() => element.GetConnectors(connDatas));
            }
        }
        #endregion

    }
}
