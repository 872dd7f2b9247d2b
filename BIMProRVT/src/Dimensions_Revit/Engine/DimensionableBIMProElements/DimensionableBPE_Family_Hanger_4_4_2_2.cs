/*
 * Produces at most one dimension reference for a hanger family, anchored at its primary connector
 * or, when none is marked primary, at the first sorted connector. With no connectors the list
 * comes back empty. Otherwise the reference takes the connector's origin, shape and size, plus a
 * reference point resolved by connector id.
 */
using Autodesk.Revit.DB;
using BradeLia.Geometry;
using System.Collections.Generic;
using System.Linq;
using ObroLix.HELPERS;

namespace Dimensions_Revit.Engine.DimensionableBIMProElements
{
    internal class DimensionableBPE_Family_Hanger_4_4_2_2 : IDimensionableBIMProElement_4_4_2_2
    {
        public FamilyInstance Hanger { get; set; }
        internal DimensionableBPE_Family_Hanger_4_4_2_2(BIMProElement_Revit bimProElement, Dictionary<string, FamilyInstance>? existingReferencePoints)
            : base(bimProElement, existingReferencePoints, false)
        {
            Hanger = bimProElement.Element as FamilyInstance;
        }

        public override List<DimensionableReference_4_4_2_2> GetDimensionReferences()
        {
            List<DimensionableReference_4_4_2_2> retVal = new List<DimensionableReference_4_4_2_2>();
            // The null-conditional checks let connectors without MEP connector info fall through
            // to the first-connector fallback instead of failing the primary test.
            Connector refPointConn = SortedConnectors.FirstOrDefault(connector => connector?.GetMEPConnectorInfo()?.IsPrimary == true) ?? SortedConnectors.FirstOrDefault();
            if (refPointConn == null)
                return retVal;
            
            // The reference point is keyed by the chosen connector's id and placed at its origin.
            var referencePoint = GetReferencePoint(ExistingReferencePoints, BIMProElement, refPointConn.Id, refPointConn.Origin);

            var ret = new DimensionableReference_4_4_2_2() { DimensionableBPE_Builder = nameof(DimensionableBPE_Family_Hanger_4_4_2_2) };
            
            //Set reference point (Handles generating as well)
            ret.ReferencePoint = referencePoint;
            ret.Coord = refPointConn.Origin;
            ret.Shape = refPointConn.Shape;
            SetReferenceWidthHeightOrDiameterByShape(ret, refPointConn);
            if (ret != null)
                retVal.Add(ret);

            return retVal;
        }
    }
}
