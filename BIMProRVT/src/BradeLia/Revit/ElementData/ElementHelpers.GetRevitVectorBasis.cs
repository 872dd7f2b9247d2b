using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Elements;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Revit.ElementData
{
    internal static class Element_RevitExtensions
    {
        /// <summary>
        /// Returns the element as a FormType, inferring as necessary
        /// </summary>
        public static FormType GetFormType(this Element element)
        {
            RevitElementType revitElementType = ElementIdentification.GetRevitElementType(element);
            return ElementIdentification.GetFormType(element, revitElementType);
        }

        /// <summary>
        /// Prefers the connector flagged as primary. Otherwise it falls back to the lowest
        /// connector Id, or null when there are no connectors.
        /// </summary>
        public static Connector GetPrimaryConnector(this Element element)
        {
            List<Connector> connectors = element.GetConnectorsSortedById();
            Connector primaryConnector = connectors.FirstOrDefault(x => (x.GetMEPConnectorInfo()?.IsPrimary) ?? false);

            if (primaryConnector == null && connectors.Count > 0)
            {
                primaryConnector = connectors.OrderBy(p => p.Id).FirstOrDefault();
            }

            return primaryConnector;
        }

        [Obsolete("reference BIMProElement.getVectorBasis() for revit-agnostic approach")]
        public static VectorBasis_Revit GetRevitVectorBasis(this Element element)
        {
            Connector primaryConnector = element.GetPrimaryConnector();
            FormType formType = element.GetFormType();

            if (primaryConnector != null)
            {
                return new VectorBasis_Revit(
                    primaryConnector.CoordinateSystem.BasisZ,
                    ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetCenter(element, formType));
            }

            //If Element has no connectors (like pipe or conduit) then try to get the location curve
            Line locationCurveLine = element.GetLocationCurveLine();

            if (locationCurveLine != null)
            {
                return new VectorBasis_Revit(
                    locationCurveLine.Direction,
                    ObroLix.HELPERS.GeometryUtils_4_4_2_2.GetCenter(element, formType));
            }

            return null;
        }

        public static System.Collections.Generic.List<IConnector> GetConnectors(
            this Element element,
            List<ConnectorData_Revit> connectorData_Revits)
        {
            return connectorData_Revits
                .Where(x => x != null)
                .Select(x => new Connector_Revit(x) as IConnector).ToList();
        }

        /// <summary>
        /// Returns the distance between the first two connectors of the element if it is of a straight FormType.
        /// If the element is not of a straight FormType or there is any reason the length couldnt be found, returns null.
        /// </summary>
        public static BradeLia.Maths.Units.Length GetStraightLength(this Element element, List<IConnector> connectors)
        {
            if (element.GetFormType() == FormType.Straight &&
                connectors != null &&
                connectors.Count > 1)
            {
                return new BradeLia.Maths.Units.Length((connectors[0].Origin.DistanceTo(connectors[1].Origin)));
            }
            else
            {
                return null;
            }
        }
    }
}
