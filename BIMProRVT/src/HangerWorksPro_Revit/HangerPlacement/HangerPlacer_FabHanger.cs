/*
 * Places fabrication hangers hosted on the straights of a run. For each point, PlaceHangers finds
 * the closest non-olet connector among the straights. It measures the distance from that connector
 * to the point with the run direction, clamps the distance to stay inside the owning part, and
 * creates a hanger hosted on that part at that distance. A missing button, straight or connector
 * skips the point, and exceptions are logged per point. A separate level-hosted path creates a
 * rodless hanger, moves it to a point and turns it toward a given direction.
 */
using Autodesk.Revit.DB;
using HangerWorksPro.RunSplitting;
using BradeLia.Elements;
using BradeLia.Logging;
using BradeLia.Maths.Units;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace HangerWorksPro_Revit.HangerPlacement
{
    internal class HangerPlacer_FabHanger : HangerPlacer_Base
    {
        private FabricationServiceButton button;

        internal HangerPlacer_FabHanger(FabricationServiceButton _button, Document _doc)
        {
            button = _button;
            doc = _doc;
        }

        internal override List<IPlacedHanger> PlaceHangers(IHangerRun run, List<XYZ> points)
        {
            // Deferred query; straights.ToList re-reads the elements from the document at each
            // point.
            IEnumerable<Element> straights = run.Straights.Select(x => doc.GetElement(x.Id));

            #region for placing

            List<IPlacedHanger> placedHangers = new List<IPlacedHanger>();

            foreach (var point in points)
            {
                try
                {
                    // With no button, every point is skipped and the result is empty.
                    if (button == null)
                    {
                        continue;
                    }
                    FabricationPart hanger = createHanger_ElementHosted(point, run, straights.ToList());
                    if (hanger == null)
                    {
                        continue;
                    }
                    PlacedHanger_FabPart placedHanger = new PlacedHanger_FabPart(hanger, point);
                    placedHangers.Add(placedHanger);
                }
                catch (Exception e)
                {
                    Log.Instance.Error(e);
                }
            }

            #endregion for placing

            return placedHangers;
        }

        private FabricationPart createHanger_ElementHosted(XYZ point, IHangerRun run, List<Element> striaghts)
        {
            if (striaghts.Count == 0)
            {
                return null;
            }
            Connector connector = striaghts.GetClosestConnector_NonOLets(point);

            if (connector == null)
            {
                return null;
            }
            Element host = connector.Owner;
            var distToPoint = connector.Origin.DistanceTo(point, run.Direction.AsXYZ());
            var inbetweenDist = getCorrectedDistance(distToPoint, host, run);
            return FabricationPart.CreateHanger(doc, button, host.Id, connector, inbetweenDist, false);
        }

        /// <summary>
        /// Returns 1/32 inch in decimal feet (about 0.0026) for non-fabrication hosts and for
        /// fabrication parts outside the single category id tested, and 1 inch (about 0.0833) for
        /// parts in that category.
        /// </summary>
        private double getMinimumOffSetForHost(Element host)
        {
            var part = host as FabricationPart;
            // for round duct hosting use a fixed length
            if (part == null || part.Category.Id.GetValue_Integer() != -2008193)
            {
                return new Length("1/32\"")[LengthUnits.DecimalFeet];
            }
            return new Length("1\"")[LengthUnits.DecimalFeet];
        }

        private double getCorrectedDistance(double distanceFromConnectorToPoint, Element host, IHangerRun run)
        {
            var hostConnector = host.GetConnectorsSortedById(true);
            // The host length is the distance between its first two connectors in id order. A host
            // with fewer than two connectors throws here, and PlaceHangers catches and logs the
            // error.
            double lengthOfHost = hostConnector.First().Origin.DistanceTo(hostConnector.Skip(1).First().Origin);
            // Rounds the host length down to a whole multiple of 1/384 and keeps whichever is
            // smaller, that or the requested distance. For example, a length of 2.5 and a distance
            // of 3.0 give 2.5.
            var inbetweenDist = Math.Min(Math.Floor(lengthOfHost / (1.0 / 384)) * (1.0 / 384), distanceFromConnectorToPoint);
            // Guard against too close placement

            var minimumOffSetForHost = getMinimumOffSetForHost(host);
            // Clamps the distance into [min, length - min]. With length 2.0 and min about 0.0026,
            // a distance of 0.001 becomes 0.0026 and 1.999 becomes about 1.9974. If the host is
            // shorter than twice the minimum, the lower bound wins because it is checked first.
            if (inbetweenDist < minimumOffSetForHost)
            {
                inbetweenDist = minimumOffSetForHost;
            }
            else if (inbetweenDist > lengthOfHost - minimumOffSetForHost)
            {
                inbetweenDist = lengthOfHost - minimumOffSetForHost;
            }

            return inbetweenDist;
        }

        private FabricationPart createHanger_LevelHosted(XYZ point, XYZ direction, Level level)
        {
            // The hanger is created on the level first and then moved to the point, so its initial
            // origin is wherever the creation call puts it.
            FabricationPart hanger = FabricationPart.CreateHanger(doc, button, 0, level.Id);
            // Don't need rods. They will just be in the way at table level.
            hanger.HangerRodKit = 0;
            Line line = Line.CreateUnbound(point, XYZ.BasisZ);
            var facing = getFacingOrientation(hanger);
            // XYZ.AngleTo gives an unsigned angle in radians, from 0 to π.
            var angle = facing.AngleTo(direction);
            XYZ vecToMove = point - hanger.Origin;
            // The move comes before the rotation, and the rotation axis is a vertical line through
            // point, so the turn leaves the hanger at point.
            hanger.Location.Move(vecToMove);
            hanger.Location.Rotate(line, angle);
            return hanger;
        }

        /// <summary>
        /// Returns the Z axis of the first connector whose axis is orthogonal to world Z, or null
        /// if no connector's axis is.
        /// </summary>
        internal XYZ getFacingOrientation(FabricationPart part)
        {
            // The connector set is copied into a list so that LINQ can query it.
            var connectors = new List<Connector>();
            foreach (Connector c in part.ConnectorManager.Connectors)
            {
                connectors.Add(c);
            }
            return connectors.Select(x => x.CoordinateSystem.BasisZ).FirstOrDefault(x => x.IsOrthogonalTo(XYZ.BasisZ));
        }
    }
}
