/*
 * Wraps a Revit MEP element (an MEPCurve, a FabricationPart or a FamilyInstance with an MEPModel)
 * and derives from it centerline geometry, connector-based lengths, service and insulation names,
 * and hanger attachment links. Derived classes supply the dimensions, the FittingType and the
 * connector manager. GetCenterLineCurves reads the end connectors from that manager and, based on
 * FittingType, hands them to the straight, bend or branch builder. Each builder orients its output
 * using ConnectionStartPoint. ProjectToCenterlinePlane and GetPercentageOfCenterLineLengthAtPoint
 * rebuild the curves on each call, so they always reflect the element's current connectors.
 * Attachments and Connections are mutable lists shared by reference with callers, and attachment
 * removal can also unlink this object from HangerAttachment instances by UniqueId.
 */
using Kryptec.Linq;
using SydeNor.MepSystems.Geometry;
using SydeNor.MepSystems.Model;
using MelleVik.MepSystems;
using MelleVik.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BradeLia.Common.Enumerations;
using BradeLia.Logging;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.ElementDistillation;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using XYZ = Autodesk.Revit.DB.XYZ;
using ObroLix.Hangers;

namespace MelleVik.MepSystems
{
    /// <summary>
    /// Ordering among connectables comes only from UniqueId, so sorting a collection of them sorts
    /// by their Revit unique id strings.
    /// </summary>
    public abstract class ConnectableBase : IConnectable, IComparable<IConnectable>
    {
        /// <summary>
        /// Gets the BendAngle property.
        /// </summary>
        public abstract double BendAngle { get; }

        /// <summary>
        /// Gets the BendRadius property.
        /// </summary>
        public abstract double BendRadius { get; }

        /// <summary>
        /// Gets the Height property.
        /// </summary>
        public abstract double Height { get; }

        /// <summary>
        /// Gets the Length property.
        /// </summary>
        public abstract double Length { get; }

        /// <summary>
        /// Gets the SystemType property.
        /// </summary>
        public abstract SystemType SystemType { get; }

        /// <summary>
        /// Gets the TradeSize property.
        /// </summary>
        public abstract double TradeSize { get; }

        /// <summary>
        /// Gets the Offset property.
        /// </summary>
        public abstract double Offset { get; }

        /// <summary>
        /// Gets the Width property.
        /// </summary>
        public abstract double Width { get; }

        /// <summary>
        /// Gets the WrapThickness property.
        /// </summary>
        public abstract double WrapThickness { get; }

        /// <summary>
        /// Holds hangers and other attachments; the remove and add methods below mutate this list
        /// in place, so any caller holding the reference sees the change.
        /// </summary>
        public List<IAttachment> Attachments { get; protected set; }
        /// <summary>
        /// A new ElementLocation is built from Element on every read, so repeated reads reflect the
        /// element's current position rather than a snapshot.
        /// </summary>
        public ElementLocation CurrentLocation => new ElementLocation(Element);
        /// <summary>
        /// Paired with ConnectionStartPoint; the start point is what the curve builders compare
        /// connector distances against to decide output direction.
        /// </summary>
        public XYZ ConnectionEndPoint { get; set; }
        /// <summary>
        /// When set, the centerline builders emit curves beginning at whichever end connector lies
        /// nearer this point; when null, connector order from the manager is kept.
        /// </summary>
        public XYZ ConnectionStartPoint { get; set; }
        /// <summary>
        /// Returns the backing list itself, not a copy, so additions by callers or by
        /// UpdateConnections are visible through IsConnected.
        /// </summary>
        public List<Connection> Connections => connectionList;
        private readonly List<Connection> connectionList = new List<Connection>();
        public string Description { get; protected set; }
        public SystemGraphCollection DictCollection { get; protected set; }
        public Element Element { get; protected set; }
        public string FamilyName { get; protected set; }
        public FittingType FittingType { get; protected set; }
        /// <summary>
        /// Fixed false for every connectable built on this base.
        /// </summary>
        public bool IsHanger => false;
        public bool IsTap { get; protected set; }
        public Dictionary<string, object> ParameterDict { get; protected set; }
        public string UniqueId { get; protected set; }

        public abstract void UpdateConnections(Dictionary<string, ConnectableBase> connectables);

        public int CompareTo(IConnectable other)
        {
            // Uses string.CompareTo, which compares with the current culture rather than
            // ordinally.
            return UniqueId.CompareTo(other.UniqueId);
        }

        public abstract string GetSectionType();

        /// <summary>
        /// Supplies the connectors that GetCenterLineCurves reads; returning null makes that method
        /// yield an empty list.
        /// </summary>
        internal abstract ConnectorManager GetConnectorManager();

        public abstract List<SydeNor.MepSystems.Geometry.Point> GetConnectionPoints();

        /// <summary>
        /// Builds the centerline from End connectors only, taken in id order, and returns an empty
        /// list when the manager is null, the connector count does not fit the fitting type, or the
        /// fitting type is not handled below.
        /// </summary>
        public List<Curve> GetCenterLineCurves()
        {
            List<Curve> curves = new List<Curve>();
            ConnectorManager manager = GetConnectorManager();
            if (manager != null)
            {
                List<Connector> endConnectors = new List<Connector>();
                // Id ordering fixes which end is endConnectors[0], which is the default start of
                // the emitted curve when no ConnectionStartPoint is set.
                IEnumerable<Connector> connectors = manager.GetConnectorsSortedById(true);
                foreach (Connector connector in connectors)
                {
                    if (connector.ConnectorType == ConnectorType.End)
                    {
                        endConnectors.Add(connector);
                    }
                }

                switch (FittingType)
                {
                    case FittingType.Straight:
                    case FittingType.Transition:
                    case FittingType.Union:
                        // Both origins must exist and be farther apart than Tolerance.Length, so a
                        // degenerate straight part contributes no curve.
                        if (endConnectors.Count == 2 && endConnectors[0].Origin != null && endConnectors[1].Origin != null && endConnectors[0].Origin.DistanceTo(endConnectors[1].Origin) > Tolerance.Length)
                        {
                            // If the start point is nearer the second connector, the line is
                            // reversed; for example, connectors at x=0 and x=10 with the start
                            // point at x=9 give a line from 10 to 0.
                            if (ConnectionStartPoint != null && endConnectors[0].Origin.DistanceTo(ConnectionStartPoint) > endConnectors[1].Origin.DistanceTo(ConnectionStartPoint))
                            {
                                AddLineToCurvesIfValid(endConnectors[1].Origin, endConnectors[0].Origin, curves);
                            }
                            else
                            {
                                AddLineToCurvesIfValid(endConnectors[0].Origin, endConnectors[1].Origin, curves);
                            }
                        }
                        break;
                    case FittingType.Bend:
                    case FittingType.Elbow:
                    case FittingType.HorizontalBend:
                        // Bends need exactly two ends; the arc math is delegated and may still
                        // return fewer curves if the connector axes do not meet.
                        if (endConnectors.Count == 2)
                        {
                            curves.AddRange(CalculateBendCenterlineCurves(endConnectors[0], endConnectors[1], BendRadius, BendAngle));
                        }
                        break;
                    case FittingType.Tee:
                    case FittingType.Cross:
                        // Tees and crosses accept three or four ends and get one segment per
                        // connector to the shared crossing point.
                        if (endConnectors.Count == 3 || endConnectors.Count == 4)
                        {
                            curves.AddRange(CalculateCenterlineCurvesForBranchConnectors(endConnectors));
                        }
                        break;
                }
            }
            return curves;
        }

        public Extents GetExtents()
        {
            Extents extents = new Extents();
            // Passing null asks Revit for the model bounding box rather than a view-specific one.
            BoundingBoxXYZ bb = Element.get_BoundingBox(null);
            extents.Minimum = new SydeNor.MepSystems.Geometry.Point(bb.Min.X, bb.Min.Y, bb.Min.Z);
            extents.Maximum = new SydeNor.MepSystems.Geometry.Point(bb.Max.X, bb.Max.Y, bb.Max.Z);
            return extents;
        }

        /// <summary>
        /// Returns the location along this Connectable's polyline of the provided point, as a percentage of its total length.
        /// </summary>
        /// <param name="point">The point to calculate the percentage of.</param>
        public double GetPercentageOfCenterLineLengthAtPoint(XYZ point)
        {
            double currentLength = 0;
            // Projection first pulls an off-axis point (for example, a hanger location below a
            // pipe) into the plane of the centerline so the distance test below can succeed.
            point = ProjectToCenterlinePlane(point);
            bool found = false;

            var lines = GetCenterLineCurves();
            var totalLength = lines.Sum(x => x.Length); 
            foreach (var line in lines)
            {
                var result = line.Project(point);
                
                if (result.Distance < 0.001)
                {
                    found = true;
                    // Converts the projection's raw parameter into a length along this curve; for
                    // a line whose raw parameter runs 0 to 10 and a projection at 4, this adds
                    // 10*4/10 = 4.
                    double length = line.Length * result.Parameter / line.ComputeRawParameter(1);
                    currentLength += length;
                    break;
                }

                currentLength += line.Length;
            }

            if (found)
            {
                // Worked case: curves of length 10 and 6 with the point 4 along the second give
                // (10 + 4) / 16 = 0.875.
                return currentLength / totalLength;
            }

            return 0;
        }

        /// <summary>
        /// True only when the lowest outer point of this element, as reported by HangerHelpers at
        /// the attachment's location, sits strictly above the attachment's Z; no outer points gives
        /// false.
        /// </summary>
        public bool CalculateIsAboveHangerAttachment(HangerAttachment hangerAttachment, bool isInsulationEnabled)
        {
            var outerPoints = HangerHelpers.GetOuterPoints(new List<Element> { Element }, hangerAttachment.Location, OuterPointsCalcOption.Height, isInsulationEnabled);
            var bottomZ = outerPoints.OrderBy(p => p.Z).FirstOrDefault()?.Z;
            return bottomZ.HasValue && bottomZ != null && bottomZ.Value > hangerAttachment.Location.Z;
        }

        /// <summary>
        /// Returns an empty string for elements that are neither fabrication parts nor MEP curves,
        /// or when no insulation or lining is found.
        /// </summary>
        internal string getInsulationName()
        {
            Document _doc = Element.Document;
            string insString = string.Empty;
            if (Element is FabricationPart part)
            {
                FabricationConfiguration cfg = FabricationConfiguration.GetFabricationConfiguration(_doc);
                string spec = cfg.GetInsulationSpecificationGroup(part.InsulationSpecification);
                string group = cfg.GetInsulationSpecificationName(part.InsulationSpecification);
                // The result is the specification group, a colon and a space, then the
                // specification name, both looked up from the document's fabrication
                // configuration.
                insString = spec + ": " + group;
            }
            else if (Element is MEPCurve elem)
            {

                // Checks dependent elements in a fixed precedence: pipe insulation first, then
                // duct insulation, then duct lining, keeping the first one found.
                Element insulation = elem.GetDependentElements(new ElementClassFilter(typeof(PipeInsulation))).Select(p => _doc.GetElement(p)).FirstOrDefault() ??
                                     elem.GetDependentElements(new ElementClassFilter(typeof(DuctInsulation))).Select(p => _doc.GetElement(p)).FirstOrDefault() ??
                                     elem.GetDependentElements(new ElementClassFilter(typeof(DuctLining))).Select(p => _doc.GetElement(p)).FirstOrDefault();
                if (insulation != null)
                {
                    // Insulation gets the "Insulation: " prefix and lining gets "Lining: ",
                    // followed by the element name.
                    insString = insulation is PipeInsulation || insulation is DuctInsulation ? "Insulation: " + insulation.Name : insulation is DuctLining ? "Lining: " + insulation.Name : string.Empty;
                }
            }
            return insString;
        }

        /// <summary>
        /// Only this object's own Connections list is scanned, and a connection matches in either
        /// orientation of Connectable1 and Connectable2.
        /// </summary>
        public bool IsConnected(IConnectable value)
        {
            foreach (Connection connect in Connections)
            {
                if (connect.Connectable1 == this && connect.Connectable2 == value ||
                    connect.Connectable1 == value && connect.Connectable2 == this)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Resolves a service name in priority order: the fabrication service of a fabrication
        /// part, then the System Type parameter of any element, then "Electrical" for conduits and
        /// conduit-fitting family instances, else an empty string (also for a null element).
        /// </summary>
        public static string  GetServiceNameOfElement(Element element)
        {
            if (element != null)
            {
                Parameter parameter;
                //If Element is a Fabrication Part -- use this as it usually is the most accurate depiction of the service
                if (element is FabricationPart part)
                {
                    parameter = ParameterHelper.LookupParameter(element, "Fabrication Service", false);
                    if (parameter != null)
                    {
                        // AsValueString returns the parameter's display string, so a fabrication
                        // part with a Fabrication Service parameter never falls through to System
                        // Type.
                        return parameter.AsValueString();
                    }
                }

                //Find System Type
                parameter = ParameterHelper.LookupParameter(element, "System Type", false);
                if (parameter != null)
                {
                    return parameter.AsValueString();
                }

                // Ultimately, If Element is a Conduit or a Conduit Fitting return Electrical
                if (element is Conduit || 
                    (element is FamilyInstance && element.Category.Id.Equals(new ElementId(BuiltInCategory.OST_ConduitFitting))))
                {
                    return "Electrical";
                }
            }
            return string.Empty;
        }

        public string GetServiceName()
        {
            return GetServiceNameOfElement(Element);
        }


        /// <summary>
        /// Only pipes and conduits are tested, and each of the three strings is tested in turn for
        /// a case-insensitive "fire" substring; for example, a System Type of "Wet Fire Sprinkler"
        /// makes this true.
        /// </summary>
        public bool IsFireProtectionSystem()
        {
            bool result = false;
            if (Element != null)
            {
                if (SystemType == SystemType.Conduit ||
                    SystemType == SystemType.Pipe)
                {
                    var service = GetServiceName();
                    // Service Type and System Type are read by the name of the element they
                    // reference; a missing parameter leaves the out value empty and that test is
                    // skipped.
                    ParameterHelper.LookupParameterValueAsElementIdName(Element, "Service Type", false,
                        out var serviceType);
                    ParameterHelper.LookupParameterValueAsElementIdName(Element, "System Type", false,
                        out var systemType);

                    if (!string.IsNullOrEmpty(service) && service.ToLower().Contains("fire"))
                    {
                        result = true;
                    }
                    else if (!string.IsNullOrEmpty(serviceType) && serviceType.ToLower().Contains("fire"))
                    {
                        result = true;
                    }
                    else if (!string.IsNullOrEmpty(systemType) && systemType.ToLower().Contains("fire"))
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Chooses a plane from the current centerline: the arc's own plane for a single arc, a
        /// plane through a single non-vertical line, or, for several curves, the plane through the
        /// first start point that contains the first curve and the far end of the second. Vertical
        /// lines and empty curve lists return the point unchanged.
        /// </summary>
        public XYZ ProjectToCenterlinePlane(XYZ point)
        {
            //Assume that a point is "projected" onto a plane when perpendicular dropped onto the plane
            
            List<Curve> centerLineCurves = GetCenterLineCurves();
            if (centerLineCurves.Count == 1)
            {
                // All planes below pass through the centerline's first point, so the projected
                // point shares the centerline's position along the plane normal.
                XYZ startPt = centerLineCurves[0].GetEndPoint(0);
                
                //If the conduit is an arc, project onto plane whose normal is the circle normal
                Arc arc = centerLineCurves[0] as Arc;
                if (arc != null)
                {
                    Plane planeOfArc = Plane.CreateByNormalAndOrigin(arc.Normal, startPt);
                    return OrthoProjectOntoPlane(planeOfArc, point);
                }

                //Assume that a line with any arbitrary direction located in the XY plane
                //A plane through the start point of the conduit with the direction of the conduit, and the vertical direction, will indicate the plane on which to project the point. 
                XYZ dir = (centerLineCurves[0].GetEndPoint(1) - centerLineCurves[0].GetEndPoint(0)).Normalize();
                // Lines within this tolerance of straight up or down are skipped, since crossing a
                // vertical direction with BasisZ would give a zero vector to normalize.
                if (!dir.IsAlmostEqualTo(XYZ.BasisZ, 0.0026041666666666665) && !dir.IsAlmostEqualTo(XYZ.BasisZ.Negate(), 0.0026041666666666665))
                {
                    XYZ perpDir = dir.CrossProduct(XYZ.BasisZ).Normalize();
                    // The basis is the line direction plus the horizontal direction perpendicular
                    // to it, so for a level line the plane is horizontal and projection replaces
                    // the point's Z with the line's Z.
                    Plane centerLinePlane = Plane.CreateByOriginAndBasis(startPt, dir, perpDir);
                    return OrthoProjectOntoPlane(centerLinePlane, point);
                }
            }
            else if (centerLineCurves.Count > 1)
            {
                //Use the first start point, the first dir and create a plane on the two dirs, crossed
                XYZ startPt = centerLineCurves[0].GetEndPoint(0);
                XYZ dir1 = (centerLineCurves[0].GetEndPoint(1) - startPt).Normalize();

                // Only the first direction's alignment with up is tested here, unlike the
                // single-line branch, which tests both up and down.
                if (!dir1.IsAlmostEqualTo(XYZ.BasisZ, 0.0026041666666666665))
                {
                    XYZ dir2 = (centerLineCurves[1].GetEndPoint(1) - startPt).Normalize();
                    // When the second curve ends where the first ends, its far end is its start
                    // point instead; without this swap dir2 would equal dir1 and the cross product
                    // would vanish.
                    if (centerLineCurves[1].GetEndPoint(1).IsAlmostEqualTo(centerLineCurves[0].GetEndPoint(1)))
                    {
                        dir2 = (centerLineCurves[1].GetEndPoint(0) - startPt).Normalize();
                    }

                    Plane centerLinePlane = Plane.CreateByNormalAndOrigin(dir1.CrossProduct(dir2).Normalize(), startPt);
                    return OrthoProjectOntoPlane(centerLinePlane, point);
                }
            }
            return point;
        }
        
        /// <summary>
        /// If radius, angle, and both connector start and end points are valid, attempt to create a curve for this bend
        /// Otherwise, if valid, simply creates a straight line to start from.
        /// </summary>
        /// <param name="connector1">First end connector.</param>
        /// <param name="connector2">Second end connector.</param>
        /// <param name="bendRadius">Radius of bend.</param>
        /// <param name="bendAngle">Bend angle</param>
        /// <returns>Enumerable of all new curves that were successfully created.</returns>
        private IEnumerable<Curve> CalculateBendCenterlineCurves(Connector connector1, Connector connector2, double bendRadius, double bendAngle)
        {
            List<Curve> curves = new List<Curve>();
            // Angles outside [0, π) are rejected and produce no curves at all, not a straight
            // fallback.
            if (connector1 != null && connector2 != null && bendAngle >= 0 && bendAngle < Math.PI)
            {
                // get intersection of two connector lines connecting the invert on each connector with the direction they point 

                Line line1 = Line.CreateUnbound(connector1.Origin, -connector1.CoordinateSystem.BasisZ);
                Line line2 = Line.CreateUnbound(connector2.Origin, -connector2.CoordinateSystem.BasisZ);
                IntersectionResultArray results = null;
                SetComparisonResult result = line1.Intersect(line2, out results);
                if (result == SetComparisonResult.Overlap)
                {
                    IntersectionResult intResult = GetFirstIntersectionResult(results);
                    if (intResult != null)
                    {
                        // Same orientation rule as the straight case: output starts at connector2
                        // when the start point is nearer it.
                        bool isReversed = ConnectionStartPoint != null && connector1.Origin.DistanceTo(ConnectionStartPoint) > connector2.Origin.DistanceTo(ConnectionStartPoint);
                        XYZ flowChangePt = intResult.XYZPoint;

                        if (bendRadius > 0)
                        {
                            // halfAngle is half the bend angle; the guard above already keeps
                            // bendAngle below π.
                            double halfAngle = (bendAngle > Math.PI ? Math.PI - bendAngle : bendAngle) / 2;
                            // a is the tangent length from the corner to where the arc starts on
                            // each leg; for radius 2 and angle π/2, a = 2 * tan(π/4) = 2.
                            double a = bendRadius * Math.Abs(Math.Tan(halfAngle));
                            XYZ arcStartPt = flowChangePt + a * connector1.CoordinateSystem.BasisZ;
                            XYZ arcEndPt = flowChangePt + a * connector2.CoordinateSystem.BasisZ;
                            // Unit direction from the corner toward the midpoint between the two
                            // tangent points, which is where the arc bulges.
                            XYZ bisectPt = ((arcStartPt + arcEndPt) / 2 - flowChangePt).Normalize();
                            // c is the gap from the corner to the arc along that bisector; for
                            // radius 2 and angle π/2, c = 2 / cos(π/4) - 2 ≈ 0.83.
                            double c = bendRadius / Math.Abs(Math.Cos(halfAngle)) - bendRadius;
                            XYZ arcMidPt = flowChangePt + c * bisectPt;
                            // Emits leg, arc, leg in flow order; each add may silently skip a
                            // degenerate piece, so the result can hold fewer than three curves.
                            if (!isReversed) // if start start did not move the inserted conduit start to the closest point to the fitting, assume that input to output flow is from start of line to end of line
                            {
                                AddLineToCurvesIfValid(connector1.Origin, arcStartPt, curves);

                                AddArcToCurvesIfValid(arcStartPt, arcEndPt, arcMidPt, curves);

                                AddLineToCurvesIfValid(arcEndPt, connector2.Origin, curves);
                            }
                            else
                            {
                                AddLineToCurvesIfValid(connector2.Origin, arcEndPt, curves);

                                AddArcToCurvesIfValid(arcEndPt, arcStartPt, arcMidPt, curves);

                                AddLineToCurvesIfValid(arcStartPt, connector1.Origin, curves);

                            }
                        }
                        else
                        {
                            // A zero or negative radius is treated as a sharp corner: two straight
                            // legs meeting at the intersection point.
                            if (!isReversed)
                            {
                                AddLineToCurvesIfValid(connector1.Origin, flowChangePt, curves);
                                AddLineToCurvesIfValid(flowChangePt, connector2.Origin, curves);
                            }
                            else
                            {
                                AddLineToCurvesIfValid(connector2.Origin, flowChangePt, curves);
                                AddLineToCurvesIfValid(flowChangePt, connector1.Origin, curves);
                            }
                        }
                    }
                }
            }
            return curves;
        }

        /// <summary>
        /// Adds a curve to the list of curves if it is found to be geometrically valid.
        /// </summary>
        /// <param name="startPt">Where the new curve starts.</param>
        /// <param name="endPt">Where the new curve ends.</param>
        /// <param name="curves"></param>
        private void AddLineToCurvesIfValid(XYZ startPt, XYZ endPt, List<Curve> curves)
        {
            // Nothing is added when the helper returns null, so callers never see null entries in
            // the list.
            Line line = GeometryHelper.CreateLineBounded(startPt, endPt, true);
            if (line != null)
            {
                curves.Add(line);
            }
        }

        /// <summary>
        /// Adds a curve to the list of curves if it is found to be geometrically valid.
        /// </summary>
        /// <param name="startPt">Where the new curve starts.</param>
        /// <param name="endPt">Where the new curve ends.</param>
        /// <param name="ptOnArc">A point on the new arc.</param>
        private void AddArcToCurvesIfValid(XYZ startPt, XYZ endPt, XYZ ptOnArc, List<Curve> curves)
        {
            try
            {
                // The arc is attempted only when the path through the midpoint is longer than
                // Tolerance.Length, which filters out collapsed arcs.
                if ((startPt.DistanceTo(ptOnArc) + ptOnArc.DistanceTo(endPt)) > Tolerance.Length)
                {
                    // Arc.Create can throw for collinear or coincident points; the catch below
                    // logs it and leaves the list without the arc, so the bend still returns its
                    // straight legs.
                    Arc arc = Arc.Create(startPt, endPt, ptOnArc);
                    curves.Add(arc);
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Adds a line to the list of lines if it is found to be geometrically valid.
        /// </summary>
        /// <param name="startPt">Where the new line starts.</param>
        /// <param name="endPt">Where the new line ends.</param>
        private void AddLineToLinesIfValid(XYZ startPt, XYZ endPt, List<Line> lines)
        {
            // Same rule as AddLineToCurvesIfValid, but collects into a List<Line> for the branch
            // duplicate check.
            Line line = GeometryHelper.CreateLineBounded(startPt, endPt, true);
            if (line != null)
            {
                lines.Add(line);
            }
        }

        /// <summary>
        /// Creates all encompassing unbound lines for every combination of input connectors which can produce a valid line.
        /// </summary>
        /// <param name="endConnectors">3 or more end connectors.</param>
        /// <returns>Collection of lines, if valid.</returns>
        private IEnumerable<Curve> CalculateCenterlineCurvesForBranchConnectors(List<Connector> endConnectors)
        {
            List<Curve> curves = new List<Curve>();
            foreach (Connector connector1 in endConnectors)
            {
                foreach (Connector connector2 in endConnectors)
                {
                    Line line1 = Line.CreateUnbound(connector1.Origin, -connector1.CoordinateSystem.BasisZ);
                    Line line2 = Line.CreateUnbound(connector2.Origin, -connector2.CoordinateSystem.BasisZ);
                    IntersectionResultArray results = null;
                    SetComparisonResult result = line1.Intersect(line2, out results);
                    if (result == SetComparisonResult.Overlap)
                    {
                        IntersectionResult intResult = GetFirstIntersectionResult(results);
                        if (intResult != null)
                        {
                            XYZ intPt = intResult.XYZPoint;
                            List<Line> tempLines = new List<Line>();
                            AddLineToLinesIfValid(connector1.Origin, intPt, tempLines);
                            AddLineToLinesIfValid(connector2.Origin, intPt, tempLines);

                            // All segments run from a connector origin to a crossing point, so
                            // comparing start to start and end to end is enough to drop the copies
                            // that pair (B, A) would add after pair (A, B).
                            foreach (Line tempLine in tempLines)
                            {
                                bool isValid = true;

                                foreach (Curve curve in curves)
                                {
                                    if (tempLine.GetEndPoint(0).IsAlmostEqualTo(curve.GetEndPoint(0)) && tempLine.GetEndPoint(1).IsAlmostEqualTo(curve.GetEndPoint(1)))
                                    {
                                        isValid = false;
                                        break;
                                    }
                                }

                                if (isValid)
                                {
                                    curves.Add(tempLine);
                                }
                            }
                        }
                    }
                }
            }
            return curves;
        }

        /// <summary>
        /// Returns the first entry, or null for an empty array.
        /// </summary>
        private IntersectionResult GetFirstIntersectionResult(IntersectionResultArray resultArray)
        {
            foreach (var result in resultArray)
            {
                return (IntersectionResult)result;
            }
            return null;
        }

        private XYZ OrthoProjectOntoPlane(Plane plane, XYZ point)
        {
            // Removes the point's component along the unit normal; for a plane z = 0 with normal
            // (0,0,1), point (1,2,5) becomes (1,2,0).
            return point - plane.Normal.DotProduct(point - plane.Origin) * plane.Normal;
        }

        /// <summary>
        /// Calculates all distances between ALL connectors.
        /// </summary>
        /// <remarks>
        /// Strongly suggest not to use this function for anything but data collection as it can be extremely time intensive.
        /// </remarks>
        protected double CalculateCenterlineLengthUsingConnectionPoints()
        {
            // Unlike GetCenterLineCurves, this finds its own connector manager from the element
            // kind and counts Curve connectors as well as End ones; a missing manager gives 0.
            double length = 0;
            ConnectorManager conMan = null;
            if (Element is MEPCurve element)
            {
                conMan = element.ConnectorManager;
            }
            else if (Element is FamilyInstance familyInstance && familyInstance.MEPModel != null)
            {
                conMan = familyInstance.MEPModel.ConnectorManager;
            }
            else if (Element is FabricationPart)
            {
                conMan = ((FabricationPart)Element).ConnectorManager;
            }

            if (conMan != null)
            {
                List<SydeNor.MepSystems.Geometry.Point> connectorPoints = new List<SydeNor.MepSystems.Geometry.Point>();
                IEnumerable<Connector> connectors = conMan.GetConnectorsSortedById(true);
                foreach (Connector connector in connectors)
                {
                    if (connector.ConnectorType == ConnectorType.End ||
                        connector.ConnectorType == ConnectorType.Curve)
                    {
                        connectorPoints.Add(new SydeNor.MepSystems.Geometry.Point(connector.Origin.X, connector.Origin.Y, connector.Origin.Z));
                    }
                }

                switch (connectorPoints.Count)
                {
                    // A single connector has no span to measure, so a fixed value is used for
                    // cable trays and ducts and the trade size for conduits and pipes; other
                    // system types stay 0.
                    case 1:
                        switch (SystemType)
                        {
                            case SystemType.CableTray:
                                length = 0.25;
                                break;
                            case SystemType.Conduit:
                                length = TradeSize;
                                break;
                            case SystemType.Duct:
                                length = 0.25;
                                break;
                            case SystemType.Pipe:
                                length = TradeSize;
                                break;
                            default:
                                break;
                        }

                        break;
                    case 2:
                        // Straight distance between the two connectors; for (0,0,0) and (3,4,0)
                        // this is 5.
                        length = (connectorPoints[1] - connectorPoints[0]).Length;
                        break;
                    case 3:
                        // Treats point 0 or point 1 as the hub, sums its distances to the other
                        // two and keeps the smaller sum; point 2 is never tried as the hub. For
                        // points (0,0,0), (6,0,0), (0,3,0): 6 + 3 = 9 versus 6 + 6.71, so 9.
                        double minDist1 = (connectorPoints[1] - connectorPoints[0]).Length + (connectorPoints[2] - connectorPoints[0]).Length;
                        double minDist2 = (connectorPoints[0] - connectorPoints[1]).Length + (connectorPoints[2] - connectorPoints[1]).Length;
                        if (minDist1 < minDist2)
                        {
                            length = minDist1;
                        }
                        else
                        {
                            length = minDist2;
                        }

                        break;
                    case 4:
                        // Splits the four points into the three possible pairings and sums each
                        // pairing's two distances.
                        double minDist4 = (connectorPoints[1] - connectorPoints[0]).Length + (connectorPoints[3] - connectorPoints[2]).Length;
                        double minDist5 = (connectorPoints[2] - connectorPoints[0]).Length + (connectorPoints[3] - connectorPoints[1]).Length;
                        double minDist6 = (connectorPoints[3] - connectorPoints[0]).Length + (connectorPoints[2] - connectorPoints[1]).Length;
                        // Keeps the strictly largest sum; on any tie the third pairing's sum is
                        // used.
                        if (minDist4 > minDist5 && minDist4 > minDist6)
                        {
                            length = minDist4;
                        }
                        else if (minDist5 > minDist4 && minDist5 > minDist6)
                        {
                            length = minDist5;
                        }
                        else
                        {
                            length = minDist6;
                        }

                        break;
                    // Zero connectors or more than four give 0.
                    default:
                        length = 0;
                        break;
                }
            }

            return length;
        }

        /// <summary>
        /// When requested, each attachment is told to drop this connectable's UniqueId before the
        /// local list is emptied; every entry is cast to HangerAttachment in the loop.
        /// </summary>
        public void RemoveAllAttachments(bool isRemoveConnectableFromAttachments)
        {
            if (isRemoveConnectableFromAttachments)
            {
                foreach (HangerAttachment attachment in Attachments)
                {
                    attachment.RemoveConnectable(UniqueId, false);
                }
            }
            Attachments.Clear();
        }

        public void RemoveAttachment(string attachmentUniqueId, bool isRemoveConnectableFromAttachment)
        {
            // Only the first attachment with a matching UniqueId is removed; an unknown id leaves
            // everything unchanged.
            var attachment = Attachments.Where(a => a.UniqueId == attachmentUniqueId).FirstOrDefault();
            if (attachment != null)
            {
                // Attachments that are not HangerAttachment are removed from this list without
                // being notified.
                if (isRemoveConnectableFromAttachment && attachment is HangerAttachment)
                {
                    (attachment as HangerAttachment).RemoveConnectable(UniqueId, false);
                }
                Attachments.Remove(attachment);
            }
        }

        public void AddAttachment(IAttachment attachment)
        {
            // No duplicate check is made, so adding the same attachment twice stores it twice.
            Attachments.Add(attachment);
        }

        protected List<IAttachment> CalculateAttachments(Element element, SystemGraphCollection systemGraphCollection, ISystemMappingManager systemMappingManager, IProjectSettings projectSettings)
        {
            var attachments =  new List<IAttachment>();
            return attachments;
        }
        public override string ToString()
        {
            // Reading the abstract dimension properties here runs the derived overrides, and
            // Element is read with ?. so an unset element prints an empty id.
            return $"name: {GetType().FullName}; " +
                $"Element Element = {Element?.Id.ToString()}; string UniqueId = {UniqueId}; List<IAttachment> Attachments = ; ElementLocation CurrentLocation = ; XYZ ConnectionEndPoint = {ConnectionEndPoint}; XYZ ConnectionStartPoint = {ConnectionStartPoint}; List<Connection> Connections = {Connections.GetDebugString(", ")}; string Description = {Description}; SystemGraphCollection DictCollection = ; string FamilyName = {FamilyName}; FittingType FittingType = {FittingType.ToString()}; bool IsHanger = {IsHanger.ToString()}; bool IsTap = {IsTap.ToString()}; double BendAngle = {BendAngle.ToString()}; double BendRadius = {BendRadius.ToString()}; double Height = {Height.ToString()}; double Length = {Length.ToString()}; SystemType SystemType = {SystemType.ToString()}; double TradeSize = {TradeSize.ToString()}; double Offset = {Offset.ToString()}; double Width = {Width.ToString()}; double WrapThickness = {WrapThickness.ToString()}; Dictionary<string, object> ParameterDict = {ParameterDict.GetDebugString(", ")}";
        }
    }
}
