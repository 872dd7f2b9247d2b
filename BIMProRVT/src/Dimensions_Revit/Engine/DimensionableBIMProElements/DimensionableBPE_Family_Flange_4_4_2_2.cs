/*
 * Builds the single dimension reference for a flange fitting, placed at the connector on the
 * flange face. It first walks the element graph from each connector to find the side that reaches
 * a straight element soonest, then takes the coordinate of a different connector. If that fails,
 * it uses the connector farthest from the smallest planar face matched to a connector, and as a
 * last resort the first connector. The chosen coordinate is snapped to the nearest Revit
 * connector, whose id, origin, shape and size fill the reference.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Views;
using BradeLia;
using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using BradeLia.Traversal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace Dimensions_Revit.Engine.DimensionableBIMProElements
{
    internal class DimensionableBPE_Family_Flange_4_4_2_2 : IDimensionableBIMProElement_4_4_2_2
    {
        public FamilyInstance Flange { get; set; }

        /// <summary>
        /// Kept from the constructor and passed to getSortedConnectorDatas at the start of
        /// GetDimensionReferences.
        /// </summary>
        BIMProElementPool _elementPool;
        internal DimensionableBPE_Family_Flange_4_4_2_2(BIMProElement_Revit bimProElement, Dictionary<string, FamilyInstance>? existingReferencePoints, bool addReferencePointsIfNeeded, BIMProElementPool elementPool)
            : base(bimProElement, existingReferencePoints, addReferencePointsIfNeeded)
        {
            _elementPool = elementPool;
            Flange = bimProElement.Element as FamilyInstance;
        }

        public override List<DimensionableReference_4_4_2_2> GetDimensionReferences()
        {
            var retVal = new List<DimensionableReference_4_4_2_2>();

            #region Get vector to flange face normal
            // Cut-off on traversal position, starting equal to the depth passed to
            // TraverseToDepth. It shrinks each time a straight element is found, so a later
            // connector wins only by reaching a straight element at a strictly smaller position,
            // and ties go to the earlier connector. Example: the first connector finds a straight
            // at position 3, so the second must find one at position 0 to 2.
            var maxGeneration = 5;

            ConnectorData? _connectorWithClosestPipe = null;

            var connectorDatas = getSortedConnectorDatas(_elementPool);

            foreach (var connectorData in connectorDatas)
            {
                var traversedConnectorDatas = connectorData.TraverseToDepth(5);
                var ids = traversedConnectorDatas.Select(p => p.Id).ToList();
                foreach (var traversedItem in traversedConnectorDatas)
                {
                    //Ensure is not a parent connector
                    if (traversedConnectorDatas.IndexOf(traversedItem) >= maxGeneration) { break; }

                    var straightBIMProElementOrDefault = traversedItem as BIMProElement_Revit;
                    if (straightBIMProElementOrDefault.IsStraight)
                    {
                        // Position of the first traversed entry with this id, which becomes the
                        // new cut-off checked by the break above.
                        maxGeneration = ids.IndexOf(traversedItem.Id);
                        _connectorWithClosestPipe = connectorData;
                        break;
                    }
                }
            }

            Vector3? vecToFlangeFace = null;

            if (_connectorWithClosestPipe != null)
            {
                // The flange face is taken from the first connector whose id differs from the one
                // that reached a straight element first, that is, the side away from the pipe.
                var matchingConnector = connectorDatas.FirstOrDefault(p => p.Id != _connectorWithClosestPipe.Id);
                if (matchingConnector != null)
                    vecToFlangeFace = matchingConnector.VectorCoordinate;
            }

            if (!vecToFlangeFace.HasValue)
            {
                /* Simplest way to go about this is to find the smallest parallel face
                 * to our connectors (assuming it exists), then getting the connector vector coordinate
                 * that is most offset from said face... IE the vector point that is the furthest from this face, 
                 * aka our flange face vector.
                 */
                PlanarFace? parralelFace = null;
                var parralelFaces = GeometryUtils_4_4_2_2.GetPlanarFaces(Flange).OfType<PlanarFace>().ToList();

                //Find parallel faces
                foreach (var connectorData in connectorDatas)
                {
                    // Each connector picks a matching face from the planar faces, and the smallest
                    // face by area across all connectors is kept.
                    var currentParallelFace = GeometryUtils_4_4_2_2.GetFaceByCoord(parralelFaces, connectorData.VectorCoordinate.AsXYZ());
                    if (parralelFace == null)
                        parralelFace = currentParallelFace;
                    else if (currentParallelFace.Area < parralelFace.Area)
                        parralelFace = currentParallelFace;
                }

                //ProjectOnto each
                if (parralelFace != null)
                {
                    var _smallestFacePlane = PlaneExtensions.CreateByNormalAndOrigin_Safe(parralelFace.FaceNormal, parralelFace.Origin, false);

                    // The coordinate with the greatest distance to its own projection on the
                    // smallest face's plane is the connector farthest from that face. On equal
                    // distances, the earlier connector in sequence order is kept.
                    vecToFlangeFace = connectorDatas
                    .Select(p => p.VectorCoordinate)
                    .OrderByDescending((p) =>
                    {
                        return p.AsXYZ().DistanceTo(ViewUtils_4_4_2_2.ProjectOnto(_smallestFacePlane, p.AsXYZ()));
                    })
                    .FirstOrDefault();
                }
            }


            if (!vecToFlangeFace.HasValue)
            {
                //Default to simple coord of the first connector
                vecToFlangeFace = connectorDatas.FirstOrDefault()?.VectorCoordinate;
            }


            #endregion

            // Without any coordinate there is nothing to anchor a reference to, so the list is
            // returned empty.
            if (vecToFlangeFace.HasValue == false) { return retVal; }

            // Snaps the chosen coordinate to the nearest Revit connector. Only ConnectorData_Revit
            // entries take part.
            var closestConnector = ElementUtils_4_4_2_2.GetClosestConnector(vecToFlangeFace.Value.AsXYZ(), connectorDatas.OfType<ConnectorData_Revit>().Select(p => p.Connector).ToList());
            // The reference point is resolved by this connector's id and placed at its origin.
            var referencePoint = GetReferencePoint(ExistingReferencePoints, BIMProElement, closestConnector.Id, closestConnector.Origin);



            var ret = new DimensionableReference_4_4_2_2() { DimensionableBPE_Builder = nameof(DimensionableBPE_Family_Flange_4_4_2_2) };

            //Set reference point (Handles generating as well)
            ret.ReferencePoint = referencePoint;
            ret.Coord = closestConnector.Origin;
            ret.Shape = closestConnector.Shape;
            // Fills width and height or diameter from the same connector according to its profile.
            SetReferenceWidthHeightOrDiameterByShape(ret, closestConnector);


            if (ret != null)
                retVal.Add(ret);

            return retVal;
        }
    }
}
