using System;
using System.Numerics;

using Newtonsoft.Json;

using BradeLia.Common.Enumerations;
using System.Collections.Generic;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;

namespace BradeLia.Elements.Containers
{
    /// <summary>
    /// Element_MEP represents a generic MEP element with basic properties and connectors.
    /// Implements the IElement_MEP interface.
    /// </summary>
    [Serializable]
    public class Element_MEP : IElement_MEP
    {
        #region PROPERTIES

        /// <summary>
        /// Basic service object containing family/type/assembly code.
        /// </summary>
        public IService Service { get; set; }

        /// <summary>
        /// Material associated with the element.
        /// </summary>
        public IMaterial Material { get; set; }

        /// <summary>
        /// Insulation object associated with the element.
        /// </summary>
        public IInsulation Insulation { get; set; }

        /// <summary>
        /// Unique identifier for the element.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Vector basis containing origin coordinate system etc.
        /// </summary>
        public IVectorBasis VectorBasis { get; set; }

        /// <summary>
        /// FormType defines the shape of the element.
        /// </summary>
        public FormType FormType { get; set; }

        /// <summary>
        /// List of IConnector containing the connector details for the element.
        /// </summary>
        public List<IConnector> Connectors { get; set; }

        #endregion

        /// <summary>
        /// Parameterless constructor for Element_MEP class.
        /// </summary>
        public Element_MEP() { }




    }
}
