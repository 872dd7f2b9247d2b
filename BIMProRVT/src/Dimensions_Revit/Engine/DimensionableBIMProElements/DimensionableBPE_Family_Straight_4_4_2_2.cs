/*
 * Yields up to two dimension references for a straight family instance, one at each of the two
 * connectors nearest an ordering point. The ordering point is the origin of the first sorted
 * connector that is not a curve connector, and connectors with an invalid profile are skipped.
 * Each chosen connector is turned into a reference by the helper, which resolves its reference
 * point and copies its origin, shape and size.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using ObroLix.HELPERS;

namespace Dimensions_Revit.Engine.DimensionableBIMProElements
{
    internal class DimensionableBPE_Family_Straight_4_4_2_2 : IDimensionableBIMProElement_4_4_2_2
    {
        public FamilyInstance Straight { get; set; }

        internal DimensionableBPE_Family_Straight_4_4_2_2(BIMProElement_Revit bimProElement, Dictionary<string, FamilyInstance>? existingReferencePoints, bool addReferencePointsIfNeeded)
            : base(bimProElement, existingReferencePoints, addReferencePointsIfNeeded)
        {
            Straight = bimProElement.Element as FamilyInstance;
        }

        public override List<DimensionableReference_4_4_2_2> GetDimensionReferences()
        {
            // No connectors means no references, so the ordering search is skipped entirely.
            if (SortedConnectors.Count == 0) { return new List<DimensionableReference_4_4_2_2>(); }


            var retVal = new List<DimensionableReference_4_4_2_2>();

            // When this connector also has a valid profile it sits at distance 0, so no other
            // connector can be strictly nearer and it becomes or ties for referenceA.
            var parentPointForOrdering = SortedConnectors.FirstOrDefault(p => p.ConnectorType != ConnectorType.Curve)?.Origin;
            Connector referenceA = null;
            Connector referenceB = null;
            foreach (var connector in SortedConnectors)
            {
                // Connectors with an invalid profile never become a reference and do not affect
                // the ordering.
                if (connector.Shape == ConnectorProfileType.Invalid) { continue; }

                if (referenceA == null)
                    referenceA = connector;
                else
                {
                    // Keeps referenceA as the connector nearest the ordering point. Example:
                    // distances 0 then 3 set A to the first and B to the second; with 3 then 0
                    // they swap. With more than two connectors, B is the nearest of those farther
                    // than A.
                    if (referenceA.Origin.DistanceTo(parentPointForOrdering) <= connector.Origin.DistanceTo(parentPointForOrdering))
                    {
                        if (referenceB == null || connector.Origin.DistanceTo(parentPointForOrdering) < referenceB.Origin.DistanceTo(parentPointForOrdering))
                            referenceB = connector;
                    }
                    else
                    {
                        // The previous nearest drops to second place, which keeps referenceB the
                        // second-nearest of all connectors seen so far.
                        referenceB = referenceA;
                        referenceA = connector;
                    }
                }
            }


            //Add the reference points
            if (referenceA != null)
                retVal.Add(getDimensionableReferenceByConnector(Straight, referenceA, ExistingReferencePoints));

            // The list follows distance order: the nearest connector's reference comes first and
            // the second-nearest comes after it.
            if (referenceB != null)
                retVal.Add(getDimensionableReferenceByConnector(Straight, referenceB, ExistingReferencePoints));

            return retVal;
        }

        /// <summary>
        /// Builds one reference from a connector: the reference point is resolved by connector id
        /// at its origin, then the coordinate, profile shape and size are copied from that
        /// connector.
        /// </summary>
        private DimensionableReference_4_4_2_2 getDimensionableReferenceByConnector(FamilyInstance straight, Connector connector, Dictionary<string, FamilyInstance>? existingReferencePoints)
        {
            var referencePoint = GetReferencePoint(existingReferencePoints, BIMProElement, connector.Id, connector.Origin);

            var rVal = new DimensionableReference_4_4_2_2() { DimensionableBPE_Builder = nameof(DimensionableBPE_Family_Straight_4_4_2_2) };
            rVal.ReferencePoint = referencePoint;
            rVal.Coord = connector.Origin;
            rVal.Shape = connector.Shape;
            SetReferenceWidthHeightOrDiameterByShape(rVal, connector);
            return rVal;
        }
    }
}
