/*
 * Turns a chosen hanger type into a placer and uses it to create fabrication hangers at given
 * insertion points along a run. The factory dispatches on the runtime type of the selection, and
 * each placer takes a run plus its points and returns the hangers it created. For a fabrication
 * service button, each point is matched to the closest non-olet connector of the run's straights.
 * That connector's owner becomes the host, and the distance along the run is clamped so the hanger
 * stays inside the host's length. Failures at one point are logged and skipped, so the result can
 * be shorter than the point list.
 */
using Autodesk.Revit.DB;
using BradeLia.Maths.Units;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Families;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;

namespace HangerWorksPro_Revit.HangerPlacement
{
    internal class HangerPlacerFactory
    {
        public Document Doc { get; }

        internal HangerPlacerFactory(Document doc)
        {
            Doc = doc;
        }

        /// <summary>
        /// Picks the placer by the runtime type of the selection: service buttons give fabrication
        /// hangers and content objects give family hangers; any other object, null included, yields
        /// null, so callers must check before placing.
        /// </summary>
        internal virtual HangerPlacer_Base GetHangerPlacementFactory(object hangerType)
        {
            if (hangerType is FabricationServiceButton button)
                return new HangerPlacer_FabHanger(button, Doc);

            if (hangerType is RevitContent_Base content)
                return new HangerPlacer_FamilyHanger(content, Doc);

            return null;
        }
    }

    internal abstract class HangerPlacer_Base
    {
        protected Document doc;
        internal abstract List<IPlacedHanger> PlaceHangers(HangerWorksPro.RunSplitting.IHangerRun run, List<XYZ> points);

        /// <summary>
        /// Unpacks a run-and-points tuple and forwards to the abstract overload, so producers of
        /// such pairs can pass them straight through.
        /// </summary>
        internal List<IPlacedHanger> PlaceHangers((HangerWorksPro.RunSplitting.IHangerRun run, List<XYZ> insertionPoints) runAndInsertionPoints)
        {
            return PlaceHangers(runAndInsertionPoints.run, runAndInsertionPoints.insertionPoints);
        }
    }

    internal class HangerPlacer_FabHanger : HangerPlacer_Base
    {
        private FabricationServiceButton button;

        internal HangerPlacer_FabHanger(FabricationServiceButton _button, Document _doc)
        {
            button = _button;
            doc = _doc;
        }

        internal override List<IPlacedHanger> PlaceHangers(HangerWorksPro.RunSplitting.IHangerRun run, List<XYZ> points)
        {
            // This query is deferred, so each point's ToList below looks the run's straights up in
            // the document again.
            var straights = run.Straights.Select(x => doc.GetElement(x.Id));
            var result = new List<IPlacedHanger>();
            foreach (var point in points)
            {
                // Errors are caught per point, so one bad point is logged and skipped while the
                // rest of the run is still placed; a null button leaves the result empty.
                try
                {
                    if (button != null)
                    {
                        var hanger = createHanger_ElementHosted(point, run, straights.ToList());
                        if (hanger == null)
                            continue;
                        // The requested point is stored, not the clamped host position, so it can
                        // differ from where the hanger actually sits.
                        var part = new PlacedHanger_FabPart(hanger, point);
                        result.Add(part);
                    }
                }
                catch (Exception ex)
                {
                    BradeLia.Logging.Log.Instance.Error(ex);
                }
            }
            return result;
        }

        private FabricationPart createHanger_ElementHosted(XYZ point, HangerWorksPro.RunSplitting.IHangerRun run, List<Element> striaghts)
        {
            if (striaghts.Count == 0)
                return null;
            var closestConnector = striaghts.GetClosestConnector_NonOLets(point);
            if (closestConnector == null)
                return null;

            var hostElement = closestConnector.Owner;
            // Measured with the run's direction from the host's connector, since the hanger is
            // positioned by its offset from that connector.
            var distanceFromConnectorToPoint = closestConnector.Origin.DistanceTo(point, run.Direction.AsXYZ());
            var correctedDistance = getCorrectedDistance(distanceFromConnectorToPoint, hostElement, run);

            return FabricationPart.CreateHanger(doc, button, hostElement.Id, closestConnector, correctedDistance, false);
        }

        private double getMinimumOffSetForHost(Element host)
        {
            // Parts of this one category need a 1 inch clearance from the host ends; every other
            // host gets 1/32 inch, which is 1/384 ft.
            if (host is FabricationPart part && part.Category.Id.GetValue_Integer() == -2008193)
                return new Length("1\"")[LengthUnits.DecimalFeet];

            return new Length("1/32\"")[LengthUnits.DecimalFeet];
        }

        /// <summary>
        /// Requires a host with at least two connectors; otherwise First throws, and PlaceHangers
        /// logs that point and skips it.
        /// </summary>
        private double getCorrectedDistance(double distanceFromConnectorToPoint, Element host, HangerWorksPro.RunSplitting.IHangerRun run)
        {
            var connectors = host.GetConnectorsSortedById(true);
            var hostLength = connectors.First().Origin.DistanceTo(connectors.Skip(1).First().Origin);
            // Host length is floored to a multiple of 1/384 ft (1/32 inch) and caps the distance.
            // For example, a 10 ft host with a 12 ft distance gives 10. The clamp then pulls that
            // to 10 - 1/12 ≈ 9.917 ft with a 1 inch offset. A distance of 0.001 ft is raised to
            // 1/384 ≈ 0.0026 ft.
            var tmpResult = Math.Min(Math.Floor(hostLength / (1d / 384)) * (1d / 384), distanceFromConnectorToPoint);
            var minOff = getMinimumOffSetForHost(host);
            if (tmpResult < minOff)
                tmpResult = minOff;
            else if (tmpResult > hostLength - minOff)
                tmpResult = hostLength - minOff;

            return tmpResult;
        }

        /// <summary>
        /// Creates a level-hosted hanger with no rod kit, moves its origin onto the point, then
        /// spins it about a vertical axis through the point. The rotation angle is the unsigned
        /// angle between its facing and the requested direction.
        /// </summary>
        private FabricationPart createHanger_LevelHosted(XYZ point, XYZ direction, Level level)
        {
            var hanger = FabricationPart.CreateHanger(doc, button, 0, level.Id);
            hanger.HangerRodKit = 0;
            var axis = Line.CreateUnbound(point, XYZ.BasisZ);
            var angle = getFacingOrientation(hanger).AngleTo(direction);

            var moveVector = point - hanger.Origin;

            hanger.Location.Move(moveVector);
            hanger.Location.Rotate(axis, angle);
            return hanger;
        }

        internal XYZ getFacingOrientation(FabricationPart part)
        {
            var connectors = new List<Connector>();
            foreach (Connector connector in part.ConnectorManager.Connectors)
            {
                connectors.Add(connector);
            }

            // Facing is taken as the first connector whose Z axis lies horizontal within a 1/384
            // tolerance; null is returned when no connector qualifies.
            return connectors.Select(x => x.CoordinateSystem.BasisZ).FirstOrDefault(x => XyzExtensions.IsOrthogonalTo(x, XYZ.BasisZ, 1d / 384));
        }
    }

    internal class PlacedHanger_FabPart : IPlacedHanger
    {
        public Element Hanger { get; }
        public XYZ HangerPosition { get; }

        public PlacedHanger_FabPart(Element hanger, XYZ hangerPosition)
        {
            Hanger = hanger;
            HangerPosition = hangerPosition;
        }
    }
}
