/*
 * Builds one dimension reference for a tap, tied to its primary connector. The location starts at
 * the primary connector's origin and is moved onto the centerline of the first connected MEP curve
 * found through that connector's references. The shape and size come from the first sorted
 * connector. Without a primary connector the list is empty.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using ObroLix.HELPERS;

namespace Dimensions_Revit.Engine.DimensionableBIMProElements
{
    internal class DimensionableBPE_Family_Tap_4_4_2_2 : IDimensionableBIMProElement_4_4_2_2
    {
        public FamilyInstance Tap { get; set; }


        internal DimensionableBPE_Family_Tap_4_4_2_2(BIMProElement_Revit bimProElement, Dictionary<string, FamilyInstance>? existingReferencePoints, bool addReferencePointsIfNeeded)
            : base(bimProElement, existingReferencePoints, addReferencePointsIfNeeded)
        {
            Tap = bimProElement.Element as FamilyInstance;
        }


        public override List<DimensionableReference_4_4_2_2> GetDimensionReferences()
        {
            List<DimensionableReference_4_4_2_2> retVal = new List<DimensionableReference_4_4_2_2>();
            // No fallback when no primary connector exists; no reference is then produced.
            var refPointConn = SortedConnectors.FirstOrDefault(p => p.GetMEPConnectorInfo()?.IsPrimary ?? false);
            if (refPointConn == null)
                return retVal;
            // Stays at the connector origin when no connected curve element with a location curve
            // is found.
            var refPointLoc = refPointConn.Origin;

            //Parent connector "Ref" is the owner of the ref connector, making sure it is a pipe...
            foreach (Connector parentConnector in refPointConn.AllRefs)
            {
                // Only curve connectors lead to MEP curves, and the owner and location checks then
                // skip anything without a centerline.
                if (parentConnector.ConnectorType != ConnectorType.Curve) { continue; }
                var parentPipe = parentConnector.Owner as MEPCurve;
                if (parentPipe == null) { continue; }
                var pipeCenterline = parentPipe.Location as LocationCurve;
                if (pipeCenterline == null) { continue; }

                //Ref point location should be projected onto the pipe center line...
                refPointLoc = pipeCenterline.Curve.Project(refPointConn.Origin).XYZPoint;
                // Stops at the first usable curve, so only one projection is applied.
                break;
            }

            // The id stays the primary connector's, but the point is placed at the projected
            // location.
            var referencePoint = GetReferencePoint(ExistingReferencePoints, BIMProElement, refPointConn.Id, refPointLoc);

            var ret = new DimensionableReference_4_4_2_2() { DimensionableBPE_Builder = nameof(DimensionableBPE_Family_Tap_4_4_2_2) };

            //Set reference point (Handles generating as well)
            ret.ReferencePoint = referencePoint;
            ret.Coord = refPointLoc;
            // Profile and size are read from the first sorted connector rather than from the
            // primary one.
            ret.Shape = SortedConnectors.First().Shape;
            SetReferenceWidthHeightOrDiameterByShape(ret, SortedConnectors.First());
            if (ret != null)
                retVal.Add(ret);

            return retVal;
        }
    }
}
