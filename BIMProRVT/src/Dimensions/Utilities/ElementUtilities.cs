/*
 * Gives an elbow a direction by adding the vectors from its first and last connectors to its first
 * dimension reference and normalizing the sum; any other form type gets the zero vector.
 */
using Dimensions_Revit;
using Elements;
using BradeLia.Common.Enumerations;
using BradeLia.Common.Interfaces;
using BradeLia.Geometry;
using BradeLia.Revit.VectorMath;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace Dimensions.Utilities
{
    internal static class ElementUtilities
    {
        private static Vector3 getElbowDirection(FormType formType, IEnumerable<DimensionableReference_4_4_2_2> dimensionableReferences, IEnumerable<ConnectorData> connectorDatas)
        {
            if (formType != FormType.Elbow) return System.Numerics.Vector3.Zero;

            var vector = dimensionableReferences.FirstOrDefault().Coord.AsVector3(9) - connectorDatas.FirstOrDefault().VectorCoordinate;
            var vector2 = dimensionableReferences.FirstOrDefault().Coord.AsVector3(9) - connectorDatas.LastOrDefault().VectorCoordinate;

            //Get the average of dir of both ends
            var direction = Vector3.Add(vector, vector2);
            return Vector3.Normalize(direction);
        }
        /// <summary>
        /// Needs at least one dimension reference and one connector on an elbow.
        /// </summary>
        public static Vector3 GetElbowDirection(this BIMProElement _elbow)
        {
            return getElbowDirection(_elbow.FormType, _elbow.DimensionableReferences, _elbow.ConnectorDatas);
        }

        private static Vector3 getElbowDirection(FormType formType, IEnumerable<IDimensionableReference> dimensionableReferences, IEnumerable<ConnectorData> connectorDatas)
        {
            if (formType != FormType.Elbow) return System.Numerics.Vector3.Zero;

            // Example: reference at (1,1,0), connectors at (0,0,0) and (2,0,0): (1,1,0) plus
            // (-1,1,0) is (0,2,0), normalized to (0,1,0), pointing from the connectors toward the
            // reference.
            var vector = dimensionableReferences.FirstOrDefault().Coord - connectorDatas.FirstOrDefault().VectorCoordinate;
            var vector2 = dimensionableReferences.FirstOrDefault().Coord - connectorDatas.LastOrDefault().VectorCoordinate;

            //Get the average of dir of both ends
            var direction = Vector3.Add(vector, vector2);
            // When the reference sits at the connectors' midpoint the sum is zero and Normalize
            // yields NaN components.
            return Vector3.Normalize(direction);
        }
    }
}
