/*
 * Object to be angularly annotated, seen only through its sequence of connector data.
 */
using BradeLia.Geometry;
using System.Collections.Generic;

namespace Dimensions.Common.Interfaces
{
    internal interface IAngularAnnotation_Object
    {
        #region Properties

        IEnumerable<ConnectorData> ConnectorDatas { get; }

        #endregion
    }
}
