/*
 * Yields up to two dimension references for an MEP curve, picked from its non-curve connectors.
 * The ordering point is the first such connector's origin, so that connector becomes referenceA at
 * distance 0 and the others compete for referenceB. Each pick is converted by the helper, which
 * resolves the reference point by connector id and copies the origin, shape and size.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using ObroLix.HELPERS;

namespace Dimensions_Revit.Engine.DimensionableBIMProElements
{
    internal class DimensionableBPE_MEPCurve_Straight_4_4_2_2 : IDimensionableBIMProElement_4_4_2_2
    {
        public MEPCurve Straight { get; set; }
        internal DimensionableBPE_MEPCurve_Straight_4_4_2_2(BIMProElement_Revit bimProElement, Dictionary<string, FamilyInstance>? existingReferencePoints, bool addReferencePointsIfNeeded)
            : base(bimProElement, existingReferencePoints, addReferencePointsIfNeeded)
        {
            Straight = bimProElement.Element as MEPCurve;
        }

        public override List<DimensionableReference_4_4_2_2> GetDimensionReferences()
        {
            var retVal = new List<DimensionableReference_4_4_2_2>();

            //Get flow direction (Use the curve as a starting point for ordering connectors)
            var parentPointForOrdering = SortedConnectors?.FirstOrDefault(conn => conn.ConnectorType != ConnectorType.Curve)?.Origin;



            Connector referenceA = null;
            Connector referenceB = null;
            // Curve-type connectors are excluded both from the ordering point and from the
            // candidates.
            foreach (var connector in SortedConnectors.Where(conn => conn.ConnectorType != ConnectorType.Curve))
            {
                if (referenceA == null)
                    referenceA = connector;
                else
                {
                    // referenceB is replaced by every connector not nearer than referenceA, so
                    // with more than two candidates it ends as the last one in sorted order. With
                    // distances 0 then 5, referenceA is the first connector and referenceB the
                    // second.
                    if (referenceA.Origin.DistanceTo(parentPointForOrdering) <= connector.Origin.DistanceTo(parentPointForOrdering))
                        referenceB = connector;
                    else
                    {
                        // A nearer connector takes first place, and the old referenceA moves to
                        // referenceB.
                        referenceB = referenceA;
                        referenceA = connector;
                    }
                }
            }



            if (referenceA != null)
                retVal.Add(getDimensionableReferenceByConnector(Straight, referenceA, ExistingReferencePoints));

            if (referenceB != null)
                retVal.Add(getDimensionableReferenceByConnector(Straight, referenceB, ExistingReferencePoints));

            return retVal;
        }

        private DimensionableReference_4_4_2_2 getDimensionableReferenceByConnector(MEPCurve straight, Connector connector, Dictionary<string, FamilyInstance>? existingReferencePoints)
        {
            var referencePoint = GetReferencePoint(existingReferencePoints, BIMProElement, connector.Id, connector.Origin);

            var ret = new DimensionableReference_4_4_2_2() { DimensionableBPE_Builder = nameof(DimensionableBPE_MEPCurve_Straight_4_4_2_2) };

            ret.ReferencePoint = referencePoint;
            ret.Coord = connector.Origin;
            ret.Shape = connector.Shape;
            SetReferenceWidthHeightOrDiameterByShape(ret, connector);
            return ret;
        }
    }
}
