/*
 * Builds the MEP model of one Revit element, along with the ITraversable record used to walk
 * connected elements. The constructor fills the traversal ids, the category name and the connector
 * data right away. Service, material, insulation, form type, connectors, vector basis and family
 * name are deferred behind Lazy fields and cached after their first read. Material, service and
 * insulation all read one ItemDataSet, fetched lazily from the MEPElementPool passed in. That pool
 * is the state shared with other elements built from it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Plumbing;
using Elements;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Elements;
using BradeLia.Geometry;
using BradeLia.Maths.Vectors;
using Creation;
using BradeLia.Revit.ElementDistillation;
using static BradeLia.Revit.Traversal.Selections;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Revit.ElementData
{
    internal class Element_MEP_Revit : IElement_MEP, ITraversable_Revit
    {
        #region Ref Properties
        public Element Element { get; }
        #endregion

        #region Accessible Properties
        internal ItemDataSet ElementData => this.elementDataIntializer.Value;
        public IService Service => this._service.Value;
        public IMaterial Material => this._material.Value;
        public IInsulation Insulation => this._insulation.Value;
        public string Id { get; }
        public IVectorBasis VectorBasis => this._vectorBasis.Value;
        public FormType FormType => this._formType.Value;
        public List<IConnector> Connectors => this._connectors.Value;

        #endregion

        #region ITraversable_Revit
        #region Needed for ITraversable
        /// <summary>
        /// Explicit interface members are kept apart from the public ones, so ITraversable.Id and
        /// the public Id can hold different values.
        /// </summary>
        string ITraversable.Id { get; set; }
        string ITraversable.UniqueId { get; set; }
        string ITraversable.AssemblyInstanceId { get; set; }
        string ITraversable.CategoryName { get; set; }

        FormType ITraversable.FormType => this.FormType;
        List<ConnectorData> ITraversable.ConnectorDatas { get; set; }
        #endregion
        #endregion

        #region Queried fields
        public string FamilyName => this._familyName.Value;
        #endregion

        #region Convenience Storage
        /// <summary>
        /// private protected lets derived classes in this assembly reach the data loader, while
        /// ElementData exposes only its value.
        /// </summary>
        private protected Lazy<ItemDataSet> elementDataIntializer;
        private Lazy<IService> _service;
        private Lazy<IMaterial> _material;
        private Lazy<IInsulation> _insulation;
        private Lazy<IVectorBasis> _vectorBasis;
        private Lazy<FormType> _formType;
        private Lazy<List<IConnector>> _connectors;
        private Lazy<string> _familyName;
        #endregion

        #region Construction and lazy initialization - These should be thought of a private
        internal Element_MEP_Revit(Element element, MEPElementPool mepElementPool = null)
        {
            // Without a supplied pool, each element gets its own new pool for its document, so
            // nothing it loads is shared with other elements.
            if (mepElementPool == null)
            {
                mepElementPool = new MEPElementPool(element.Document);
            }

            this.Element = element;
            this.elementDataIntializer = new Lazy<ItemDataSet>(() => { return mepElementPool.ElementDataPool.GetElementDataSet(element); });

            (this as ITraversable).Id = element.Id.ToString();
            // The public Id and ITraversable.UniqueId both hold the UniqueId, while
            // ITraversable.Id above holds the numeric ElementId text. The two Id members therefore
            // differ for the same element.
            this.Id = (this as ITraversable).UniqueId = element.UniqueId;

            this._material = new Lazy<IMaterial>(() => { return new Material_Revit(ElementData); });
            this._service = new Lazy<IService>(() => { return new Service_Revit(ElementData); });
            this._insulation = new Lazy<IInsulation>(() => { return new Insulation_Revit(ElementData); });
            this._formType = new Lazy<FormType>(() => { return element.GetFormType(); });

            (this as ITraversable).CategoryName = element.GetCategoryName();
            //This is the minimum techincal needed for ElementTraverser to discern and traverse cross assemblies

            List<Connector> connectors = element.GetConnectorsSortedById(false);
            // Connector data is built eagerly with this instance as owner. The same list later
            // feeds the lazy Connectors, so traversal and Connectors share one set of
            // ConnectorData_Revit objects. Null entries are dropped by OfType here and by the null
            // filter in getConnectors.
            List<ConnectorData_Revit> connectorData_Revits =
                connectors
                .Select(x => ConnectorData_Revit.Create(mepElementPool, this, x))
                .ToList();
            (this as ITraversable).ConnectorDatas = connectorData_Revits.OfType<ConnectorData>().ToList();

            this._connectors = new Lazy<List<IConnector>>(() => { return getConnectors(connectorData_Revits); });
            this._vectorBasis = new Lazy<IVectorBasis>(() => { return Element.GetRevitVectorBasis(); });
            this._familyName = new Lazy<string>(() => getFamilyName());
        }

        private List<IConnector> getConnectors(List<ConnectorData_Revit> connectorData_Revits)
        {
            return connectorData_Revits.Where(x => x != null).Select(x => new Connector_Revit(x) as IConnector).ToList();
        }

        /// <summary>
        /// Fabrication parts take the family name from their type element and yield null if that
        /// element is not an ElementType. Family instances use their symbol. Any other element
        /// gives an empty string, so null and empty mean different cases.
        /// </summary>
        private string getFamilyName()
        {
            switch (Element)
            {
                case FabricationPart fabPart:
                    {
                        return Element.Document.GetElement(fabPart.GetTypeId()) is ElementType elementType ? elementType.FamilyName : null;
                    }
                case FamilyInstance familyInstance:
                    {
                        return familyInstance.Symbol.FamilyName;
                    }
                default:
                    return string.Empty;
            }
        }
        #endregion
    }
}
