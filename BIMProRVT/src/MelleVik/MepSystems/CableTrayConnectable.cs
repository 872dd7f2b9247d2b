/*
 * Wraps a Revit cable tray segment or cable tray fitting as a node for the system graph. The
 * constructor classifies the element and reads its size parameters, using optional per-system name
 * mappings. It stores the values under fixed keys in ParameterDict, and the dimension properties
 * read them back with 0 as the default. The constructor also registers the instance in the shared
 * SystemGraphCollection and computes attachments there. GetConnectionPoints caches the origins of
 * the end connectors. UpdateConnections links this node to other connectables through Revit
 * connector references, so the dictionary it is given must already hold every connectable it
 * should link to.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit;
using BradeLia.Revit.Extensions;
using SydeNor.MepSystems.Geometry;
using SydeNor.MepSystems.Model;
using MelleVik.Common;

namespace MelleVik.MepSystems
{
    /// <summary>
    /// Sizes read here come from Parameter.AsDouble, so lengths are in Revit internal feet and
    /// angles in radians.
    /// </summary>
    public class CableTrayConnectable : ConnectableBase
    {
        /// <summary>
        /// These names are the default Revit parameter names and also the fixed keys in
        /// ParameterDict. A mapping can change which parameter is read, but the value is always
        /// stored under these constant keys, so the properties below never see mapped names.
        /// </summary>
        public const string AngleParameterName = "Angle";
        public const string BendRadiusParameterName = "Bend Radius";
        public const string HeightParameterName = "Height";
        public const string LengthParameterName = "Length";
        public const string RungSpaceParameterName = "Rung Space";
        public const string WidthParameterName = "Width";

        #region Fields and Constructors

        /// <summary>
        /// Filled by GetConnectionPoints on its first call and never rebuilt, so later connector
        /// changes on the element do not show up in it.
        /// </summary>
        private List<SydeNor.MepSystems.Geometry.Point> connectionPointList;

        /// <summary>
        /// Every optional argument may be null. Without a mapping manager the default parameter
        /// names are read. Without a graph collection the instance is not registered and gets an
        /// empty attachment list. A null element leaves only the empty defaults set below.
        /// </summary>
        public CableTrayConnectable(Element element, SystemGraphCollection systemGraphCollection = null, ISystemMappingManager systemMappingManager = null, IProjectSettings projectSettings = null)
        {
            // Defaults come first so that a null or unrecognised element still gives an object
            // with FittingType.Unknown, empty strings and an empty ParameterDict.
            Description = string.Empty;
            DictCollection = systemGraphCollection;
            Element = element;
            FamilyName = string.Empty;
            FittingType = FittingType.Unknown;
            IsTap = false;
            ParameterDict = new Dictionary<string, object>();
            UniqueId = string.Empty;

            if (element != null)
            {
                Description = element.Name;
                UniqueId = element.UniqueId;

                // Straight segments are recognised by the CableTray class, and fittings further
                // down by category plus FamilyInstance. Any other element keeps only name, id,
                // material and attachments.
                if (element is CableTray)
                {
                    FamilyName = Description;

                    // Local copies start at the default names and are replaced by any mapped names
                    // before the parameters are looked up.
                    string widthParameterName = WidthParameterName;
                    string heightParameterName = HeightParameterName;
                    string lengthParameterName = LengthParameterName;
                    string rungSpaceParameterName = RungSpaceParameterName;

                    // The mapping is fetched per element, so different systems can read the same
                    // field from differently named parameters.
                    if (systemMappingManager != null)
                    {
                        SystemMapping systemMapping = systemMappingManager.GetSystemMappingForElement(element);
                        if (systemMapping != null)
                        {
                            // Field is compared case-sensitively against the canonical names, and
                            // fields that match none of them are ignored. If several mappings name
                            // the same field, the last one in the list wins.
                            foreach (ParameterMapping parameterMapping in systemMapping.ParameterMappings)
                            {
                                if (parameterMapping.Field.Equals(WidthParameterName))
                                {
                                    widthParameterName = parameterMapping.Parameter;
                                }
                                else if (parameterMapping.Field.Equals(HeightParameterName))
                                {
                                    heightParameterName = parameterMapping.Parameter;
                                }
                                else if (parameterMapping.Field.Equals(LengthParameterName))
                                {
                                    lengthParameterName = parameterMapping.Parameter;
                                }
                                else if (parameterMapping.Field.Equals(RungSpaceParameterName))
                                {
                                    rungSpaceParameterName = parameterMapping.Parameter;
                                }
                            }
                        }
                    }

                    // Offset is read only for straight segments, so the Offset property returns 0
                    // for every fitting.
                    Parameter offsetParameter = ParameterHelper.LookupParameter(element, "Offset", false);
                    if (offsetParameter != null)
                    {
                        ParameterDict.Add("Offset", offsetParameter.AsDouble());
                    }

                    Parameter widthParameter = ParameterHelper.LookupParameter(element, widthParameterName, false);
                    Parameter heightParameter = ParameterHelper.LookupParameter(element, heightParameterName, false);
                    Parameter lengthParameter = ParameterHelper.LookupParameter(element, lengthParameterName, false);
                    Parameter rungSpaceParameter = ParameterHelper.LookupParameter(element, rungSpaceParameterName, false);

                    // Width, height and length are all required, while rung space is optional. If
                    // any required one is missing, no size values are stored (only Offset, if it
                    // was found), FittingType stays Unknown and the element is only logged.
                    if (widthParameter != null && heightParameter != null && lengthParameter != null)
                    {
                        ParameterDict.Add(WidthParameterName, widthParameter.AsDouble());
                        ParameterDict.Add(HeightParameterName, heightParameter.AsDouble());

                        double length = lengthParameter.AsDouble();
                        // A Length parameter that is exactly 0 is replaced by
                        // CalculateCenterlineLengthUsingConnectionPoints, so the stored length is
                        // never that zero.
                        if (length.Equals(0))
                        {
                            length = CalculateCenterlineLengthUsingConnectionPoints();
                        }

                        ParameterDict.Add(LengthParameterName, length);

                        if (rungSpaceParameter != null)
                        {
                            ParameterDict.Add(RungSpaceParameterName, rungSpaceParameter.AsDouble());
                        }

                        FittingType = FittingType.Straight;
                    }
                    else
                    {
                        // This is logged at debug level only: construction carries on, and the
                        // properties report 0 for the missing sizes.
                        Log.Instance.Debug(element.Id + ": Unknown cable tray straight part type.");
                    }
                }
                else if (element.Category != null && element.Category.Id.GetValue_Integer().Equals((int)BuiltInCategory.OST_CableTrayFitting) && element is FamilyInstance)
                {
                    // Fitting names join the family and type names, so a family "Elbow" with type
                    // "Standard" gives "Elbow : Standard". The keyword checks below run on this
                    // combined text, so a keyword in either part counts.
                    FamilyName = ((FamilyInstance)element).Symbol.Family.Name + " : " + Description;

                    // Fittings use more size fields than straights: Height and Width for bends and
                    // unions, Width 1 and Width 3 for tees and crosses, and Height 1/2 with Width
                    // 1/2 for transitions.
                    string angleParameterName = AngleParameterName;
                    string bendRadiusParameterName = BendRadiusParameterName;
                    string rungSpaceParameterName = RungSpaceParameterName;
                    string heightParameterName = HeightParameterName;
                    string height1ParameterName = "Height 1";
                    string height2ParameterName = "Height 2";
                    string lengthParameterName = LengthParameterName;
                    string widthParameterName = WidthParameterName;
                    string width1ParameterName = "Width 1";
                    string width2ParameterName = "Width 2";
                    string width3ParameterName = "Width 3";

                    if (systemMappingManager != null)
                    {
                        SystemMapping systemMapping = systemMappingManager.GetSystemMappingForElement(element);
                        if (systemMapping != null)
                        {
                            // Works like the straight-segment mapping (case-sensitive, last match
                            // wins), extended to the numbered height and width fields and to angle
                            // and bend radius.
                            foreach (ParameterMapping parameterMapping in systemMapping.ParameterMappings)
                            {
                                if (parameterMapping.Field.Equals(AngleParameterName))
                                {
                                    angleParameterName = parameterMapping.Parameter;
                                }
                                else if (parameterMapping.Field.Equals(BendRadiusParameterName))
                                {
                                    bendRadiusParameterName = parameterMapping.Parameter;
                                }
                                else if (parameterMapping.Field.Equals(RungSpaceParameterName))
                                {
                                    rungSpaceParameterName = parameterMapping.Parameter;
                                }
                                else if (parameterMapping.Field.Equals(HeightParameterName))
                                {
                                    heightParameterName = parameterMapping.Parameter;
                                }
                                else if (parameterMapping.Field.Equals("Height 1"))
                                {
                                    height1ParameterName = parameterMapping.Parameter;
                                }
                                else if (parameterMapping.Field.Equals("Height 2"))
                                {
                                    height2ParameterName = parameterMapping.Parameter;
                                }
                                else if (parameterMapping.Field.Equals(LengthParameterName))
                                {
                                    lengthParameterName = parameterMapping.Parameter;
                                }
                                else if (parameterMapping.Field.Equals(WidthParameterName))
                                {
                                    widthParameterName = parameterMapping.Parameter;
                                }
                                else if (parameterMapping.Field.Equals("Width 1"))
                                {
                                    width1ParameterName = parameterMapping.Parameter;
                                }
                                else if (parameterMapping.Field.Equals("Width 2"))
                                {
                                    width2ParameterName = parameterMapping.Parameter;
                                }
                                else if (parameterMapping.Field.Equals("Width 3"))
                                {
                                    width3ParameterName = parameterMapping.Parameter;
                                }
                            }
                        }
                    }

                    // All ten parameters are looked up whatever the fitting kind. Each branch
                    // below then checks only those it needs, and the rest are discarded.
                    Parameter angleParameter = ParameterHelper.LookupParameter(element, angleParameterName, false);
                    Parameter bendRadiusParameter = ParameterHelper.LookupParameter(element, bendRadiusParameterName, false);
                    Parameter rungSpaceParameter = ParameterHelper.LookupParameter(element, rungSpaceParameterName, false);
                    Parameter heightParameter = ParameterHelper.LookupParameter(element, heightParameterName, false);
                    Parameter height1Parameter = ParameterHelper.LookupParameter(element, height1ParameterName, false);
                    Parameter height2Parameter = ParameterHelper.LookupParameter(element, height2ParameterName, false);
                    Parameter widthParameter = ParameterHelper.LookupParameter(element, widthParameterName, false);
                    Parameter width1Parameter = ParameterHelper.LookupParameter(element, width1ParameterName, false);
                    Parameter width2Parameter = ParameterHelper.LookupParameter(element, width2ParameterName, false);
                    Parameter width3Parameter = ParameterHelper.LookupParameter(element, width3ParameterName, false);

                    // The branches are tried in order and the first keyword match decides the
                    // kind. A name with Vertical, Inside and Bend is never treated as a horizontal
                    // bend, and a name with both Tee and Cross takes the Tee branch. The bend
                    // checks ignore case; the Tee, Cross, Reducer, Transition and Union checks use
                    // the default case-sensitive Contains.
                    if (FamilyName.Contains("Vertical", StringComparison.OrdinalIgnoreCase) && FamilyName.Contains("Inside", StringComparison.OrdinalIgnoreCase)
                        && (FamilyName.Contains("Bend", StringComparison.OrdinalIgnoreCase) || FamilyName.Contains("Elbow", StringComparison.OrdinalIgnoreCase)))
                    {
                        if (bendRadiusParameter != null && heightParameter != null && widthParameter != null)
                        {
                            double bendRadius = bendRadiusParameter.AsDouble();
                            ParameterDict.Add(BendRadiusParameterName, bendRadius);

                            double height = heightParameter.AsDouble();
                            ParameterDict.Add(HeightParameterName, height);
                            ParameterDict.Add(WidthParameterName, widthParameter.AsDouble());

                            // Without an Angle parameter the bend is taken as a right angle of
                            // pi/2 radians, and that assumed value is stored as the angle too.
                            double angle = Math.PI / 2;
                            if (angleParameter != null)
                            {
                                angle = angleParameter.AsDouble();
                            }

                            ParameterDict.Add(AngleParameterName, angle);

                            // Arc length along the centerline, taken half the tray height outside
                            // the bend radius. Example: angle pi/2, radius 1.0 and height 0.5 give
                            // 1.5708 × 1.25 ≈ 1.963.
                            double length = angle * (bendRadius + height / 2.0d);
                            // A zero result, for example from a zero angle or from zero radius and
                            // height, falls back to the length from the connection points.
                            if (length.Equals(0))
                            {
                                length = CalculateCenterlineLengthUsingConnectionPoints();
                            }

                            ParameterDict.Add(LengthParameterName, length);

                            if (rungSpaceParameter != null)
                            {
                                ParameterDict.Add(RungSpaceParameterName, rungSpaceParameter.AsDouble());
                            }

                            FittingType = FittingType.VerticalInsideBend;
                        }
                        else
                        {
                            Log.Instance.Debug(element.Id + ": Unknown cable tray fitting part type.");
                        }
                    }
                    else if (FamilyName.Contains("Vertical", StringComparison.OrdinalIgnoreCase) && FamilyName.Contains("Outside", StringComparison.OrdinalIgnoreCase)
                        && (FamilyName.Contains("Bend", StringComparison.OrdinalIgnoreCase) || FamilyName.Contains("Elbow", StringComparison.OrdinalIgnoreCase)))
                    {
                        // Computed in the same way as the inside bend; only the resulting
                        // FittingType differs.
                        if (bendRadiusParameter != null && heightParameter != null && widthParameter != null)
                        {
                            double bendRadius = bendRadiusParameter.AsDouble();
                            ParameterDict.Add(BendRadiusParameterName, bendRadius);

                            double height = heightParameter.AsDouble();
                            ParameterDict.Add(HeightParameterName, height);
                            ParameterDict.Add(WidthParameterName, widthParameter.AsDouble());

                            double angle = Math.PI / 2;
                            if (angleParameter != null)
                            {
                                angle = angleParameter.AsDouble();
                            }

                            ParameterDict.Add(AngleParameterName, angle);

                            double length = angle * (bendRadius + height / 2.0d);
                            if (length.Equals(0))
                            {
                                length = CalculateCenterlineLengthUsingConnectionPoints();
                            }

                            ParameterDict.Add(LengthParameterName, length);

                            if (rungSpaceParameter != null)
                            {
                                ParameterDict.Add(RungSpaceParameterName, rungSpaceParameter.AsDouble());
                            }

                            FittingType = FittingType.VerticalOutsideBend;
                        }
                        else
                        {
                            Log.Instance.Debug(element.Id + ": Unknown cable tray fitting part type.");
                        }
                    }
                    else if (FamilyName.Contains("Horizontal", StringComparison.OrdinalIgnoreCase)
                        && (FamilyName.Contains("Bend", StringComparison.OrdinalIgnoreCase) || FamilyName.Contains("Elbow", StringComparison.OrdinalIgnoreCase)))
                    {
                        if (bendRadiusParameter != null && heightParameter != null && widthParameter != null)
                        {
                            double bendRadius = bendRadiusParameter.AsDouble();
                            ParameterDict.Add(BendRadiusParameterName, bendRadius);
                            ParameterDict.Add(HeightParameterName, heightParameter.AsDouble());

                            double width = widthParameter.AsDouble();
                            ParameterDict.Add(WidthParameterName, width);

                            double angle = Math.PI / 2;
                            if (angleParameter != null)
                            {
                                angle = angleParameter.AsDouble();
                            }

                            ParameterDict.Add(AngleParameterName, angle);

                            // Horizontal bends use half the width instead of half the height,
                            // because the tray turns across its width. Example: angle pi/2, radius
                            // 1.0 and width 2.0 give 1.5708 × 2.0 ≈ 3.142.
                            double length = angle * (bendRadius + width / 2.0d);
                            if (length.Equals(0))
                            {
                                length = CalculateCenterlineLengthUsingConnectionPoints();
                            }

                            ParameterDict.Add(LengthParameterName, length);

                            if (rungSpaceParameter != null)
                            {
                                ParameterDict.Add(RungSpaceParameterName, rungSpaceParameter.AsDouble());
                            }

                            FittingType = FittingType.HorizontalBend;
                        }
                    }
                    else if (FamilyName.Contains("Tee"))
                    {
                        // Tees store Width 1 and Width 3 but no plain Width, so the Width property
                        // reports Width 1. Length always comes from the connection points here.
                        if (heightParameter != null && width1Parameter != null && width3Parameter != null)
                        {
                            ParameterDict.Add(HeightParameterName, heightParameter.AsDouble());
                            ParameterDict.Add("Width 1", width1Parameter.AsDouble());
                            ParameterDict.Add("Width 3", width3Parameter.AsDouble());
                            ParameterDict.Add(LengthParameterName, CalculateCenterlineLengthUsingConnectionPoints());

                            if (rungSpaceParameter != null)
                            {
                                ParameterDict.Add(RungSpaceParameterName, rungSpaceParameter.AsDouble());
                            }

                            FittingType = FittingType.Cross;
                        }
                        else
                        {
                            Log.Instance.Debug(element.Id + ": Unknown cable tray fitting part type.");
                        }
                    }
                    else if (FamilyName.Contains("Cross"))
                    {
                        if (heightParameter != null && width1Parameter != null && width3Parameter != null)
                        {
                            ParameterDict.Add(HeightParameterName, heightParameter.AsDouble());
                            ParameterDict.Add("Width 1", width1Parameter.AsDouble());
                            ParameterDict.Add("Width 3", width3Parameter.AsDouble());
                            ParameterDict.Add(LengthParameterName, CalculateCenterlineLengthUsingConnectionPoints());

                            if (rungSpaceParameter != null)
                            {
                                ParameterDict.Add(RungSpaceParameterName, rungSpaceParameter.AsDouble());
                            }

                            FittingType = FittingType.Cross;
                        }
                        else
                        {
                            Log.Instance.Debug(element.Id + ": Unknown cable tray fitting part type.");
                        }
                    }
                    else if (FamilyName.Contains("Reducer") || FamilyName.Contains("Transition"))
                    {
                        // Both end sizes are kept. The Height and Width properties report the
                        // first end through their Height 1 and Width 1 fallbacks.
                        if (height1Parameter != null && height2Parameter != null && width1Parameter != null && width2Parameter != null)
                        {
                            ParameterDict.Add("Height 1", height1Parameter.AsDouble());
                            ParameterDict.Add("Height 2", height2Parameter.AsDouble());
                            ParameterDict.Add("Width 1", width1Parameter.AsDouble());
                            ParameterDict.Add("Width 2", width2Parameter.AsDouble());
                            ParameterDict.Add(LengthParameterName, CalculateCenterlineLengthUsingConnectionPoints());

                            if (rungSpaceParameter != null)
                            {
                                ParameterDict.Add(RungSpaceParameterName, rungSpaceParameter.AsDouble());
                            }

                            FittingType = FittingType.Transition;
                        }
                        else
                        {
                            Log.Instance.Debug(element.Id + ": Unknown cable tray fitting part type.");
                        }
                    }
                    else if (FamilyName.Contains("Union"))
                    {
                        if (heightParameter != null && widthParameter != null)
                        {
                            ParameterDict.Add(HeightParameterName, heightParameter.AsDouble());
                            ParameterDict.Add(WidthParameterName, widthParameter.AsDouble());
                            // Unions, tees, crosses and transitions have no length formula; their
                            // length always comes from the connection points.
                            ParameterDict.Add(LengthParameterName, CalculateCenterlineLengthUsingConnectionPoints());

                            if (rungSpaceParameter != null)
                            {
                                ParameterDict.Add(RungSpaceParameterName, rungSpaceParameter.AsDouble());
                            }

                            FittingType = FittingType.Union;
                        }
                        else
                        {
                            Log.Instance.Debug(element.Id + ": Unknown cable tray fitting part type.");
                        }
                    }
                    else
                    {
                        // Names that match no keyword keep FittingType.Unknown, and only material
                        // and attachments are filled in for them.
                        Log.Instance.Debug(element.Id + ": Unknown cable tray fitting part type.");
                    }
                }

                // Material specification is read for every non-null element, of whatever kind, and
                // stored only when it is a non-empty string. It is the only string value in
                // ParameterDict, and no numeric property reads its key.
                Parameter p = ParameterHelper.LookupParameter(element, ParameterName.MaterialSpecification, true);
                if (p != null && p.HasValue && !string.IsNullOrEmpty(p.AsString()))
                {
                    ParameterDict.Add(ParameterName.MaterialSpecification, p.AsString());
                }

                // Attachments stays an empty list when no graph collection is supplied.
                Attachments = new List<IAttachment>();
                if (systemGraphCollection != null)
                {
                    // Registration is keyed by UniqueId and skipped when an entry already exists,
                    // so the first instance built for an element stays the registered one. It
                    // happens before CalculateAttachments runs, so the entry exists during that
                    // call.
                    if (!systemGraphCollection.ConnectableDict.ContainsKey(UniqueId))
                    {
                        systemGraphCollection.ConnectableDict.Add(UniqueId, this);
                    }

                    Attachments = CalculateAttachments(element, systemGraphCollection, systemMappingManager, projectSettings);
                }
            }
        }

        #endregion Fields and Constructors

        #region Methods

        /// <summary>
        /// Every call after the first returns the same cached list instance. Only End-type
        /// connectors are included, in the order given by GetConnectorsSortedById, so curve
        /// connectors along a tray are not counted. The factory uses this count to tell two-ended
        /// parts from branches. An element without a connector manager yields an empty list.
        /// </summary>
        public override List<SydeNor.MepSystems.Geometry.Point> GetConnectionPoints()
        {
            if (connectionPointList == null)
            {
                connectionPointList = new List<SydeNor.MepSystems.Geometry.Point>();

                ConnectorManager connectorManager = GetConnectorManager();
                if (connectorManager != null)
                {
                    foreach (Connector connector in BradeLia.Revit.ElementDistillation.Connectors.GetConnectorsSortedById(connectorManager, true))
                    {
                        if (connector.ConnectorType.Equals(ConnectorType.End))
                        {
                            // Only the three coordinates are kept, in the model's own Point type.
                            connectionPointList.Add(new SydeNor.MepSystems.Geometry.Point(connector.Origin.X, connector.Origin.Y, connector.Origin.Z));
                        }
                    }
                }
            }

            return connectionPointList;
        }

        /// <summary>
        /// Straight trays expose their connectors directly and fittings through their MEPModel. Any
        /// other element, or a fitting without an MEP model, gives null, which both callers treat
        /// as having no connectors.
        /// </summary>
        internal override ConnectorManager GetConnectorManager()
        {
            ConnectorManager connectorManager = null;

            CableTray cableTray = Element as CableTray;
            if (cableTray != null)
            {
                connectorManager = cableTray.ConnectorManager;
            }
            else
            {
                FamilyInstance familyInstance = Element as FamilyInstance;
                if (familyInstance != null)
                {
                    MEPModel mepModel = familyInstance.MEPModel;
                    if (mepModel != null)
                    {
                        connectorManager = mepModel.ConnectorManager;
                    }
                }
            }

            return connectorManager;
        }

        public override string GetSectionType()
        {
            return "Cable Tray";
        }

        /// <summary>
        /// References to elements missing from connectables are ignored, so every connectable that
        /// should be linked must already be in the dictionary, keyed by UniqueId. Each call appends
        /// to Connections without clearing it, so running it twice records each link twice.
        /// </summary>
        public override void UpdateConnections(Dictionary<string, ConnectableBase> connectables)
        {
            ConnectorManager connectorManager = GetConnectorManager();
            if (connectorManager != null)
            {
                foreach (Connector connector in BradeLia.Revit.ElementDistillation.Connectors.GetConnectorsSortedById(connectorManager, true))
                {
                    // Only connectors with a connected partner are followed. References back to
                    // this element itself are skipped by the UniqueId check below.
                    if (SystemGraphHelper.IsConnectorConnected(connector))
                    {
                        foreach (Connector refConnector in connector.AllRefs)
                        {
                            string refUniqueId = refConnector.Owner.UniqueId;
                            if (!refUniqueId.Equals(Element.UniqueId) && connectables.ContainsKey(refUniqueId))
                            {
                                ConnectableBase connectable = connectables[refUniqueId];
                                if (connectable != null)
                                {
                                    Connection connection = new Connection();
                                    connection.Connectable1 = this;
                                    connection.Connectable2 = connectable;
                                    // Curve-type connectors give a Curve connection; every other
                                    // connector type gives EndEnd.
                                    connection.ConnectionType = (connector.ConnectorType.Equals(ConnectorType.Curve) ? ConnectionType.Curve : ConnectionType.EndEnd);
                                    // The connection point is the midpoint of the two connector
                                    // origins. For example, origins (0,0,0) and (0,0,0.02) give
                                    // (0,0,0.01), which splits any small gap between the mating
                                    // connectors.
                                    connection.Point = new SydeNor.MepSystems.Geometry.Point((connector.Origin.X + refConnector.Origin.X) / 2, (connector.Origin.Y + refConnector.Origin.Y) / 2, (connector.Origin.Z + refConnector.Origin.Z) / 2);
                                    Connections.Add(connection);

                                    // If the partner has already recorded its own link back to
                                    // this element, a Tap marking on that link is copied onto the
                                    // new one. Only the first matching reverse link is examined.
                                    foreach (Connection otherConnection in connectable.Connections)
                                    {
                                        if (otherConnection.Connectable2 != null && otherConnection.Connectable2.UniqueId.Equals(UniqueId))
                                        {
                                            if (otherConnection.ConnectionType.Equals(ConnectionType.Tap))
                                            {
                                                connection.ConnectionType = ConnectionType.Tap;
                                            }
                                            else if (connection.ConnectionType.Equals(ConnectionType.Tap))
                                            {
                                                otherConnection.ConnectionType = ConnectionType.Tap;
                                            }

                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Read back from ParameterDict, with 0 when absent, so straights and non-bend fittings
        /// report no angle. For bends the value is in radians and is pi/2 when the element had no
        /// Angle parameter.
        /// </summary>
        public override double BendAngle
        {
            get
            {
                if (ParameterDict.ContainsKey(AngleParameterName))
                {
                    return (double)ParameterDict[AngleParameterName];
                }

                return 0;
            }
        }

        /// <summary>
        /// Stored only for the three bend kinds, so every other part reports 0.
        /// </summary>
        public override double BendRadius
        {
            get
            {
                if (ParameterDict.ContainsKey(BendRadiusParameterName))
                {
                    return (double)ParameterDict[BendRadiusParameterName];
                }

                return 0;
            }
        }

        /// <summary>
        /// Falls back to Height 1, which only transitions store, before returning 0.
        /// </summary>
        public override double Height
        {
            get
            {
                if (ParameterDict.ContainsKey(HeightParameterName))
                {
                    return (double)ParameterDict[HeightParameterName];
                }
                if (ParameterDict.ContainsKey("Height 1"))
                {
                    return (double)ParameterDict["Height 1"];
                }

                return 0;
            }
        }

        /// <summary>
        /// Present for every straight or fitting whose required parameters were found, and 0 for
        /// any element left as Unknown.
        /// </summary>
        public override double Length
        {
            get
            {
                if (ParameterDict.ContainsKey(LengthParameterName))
                {
                    return (double)ParameterDict[LengthParameterName];
                }

                return 0;
            }
        }

        /// <summary>
        /// Fixed for both segments and fittings, whatever FittingType was found.
        /// </summary>
        public override SystemType SystemType
        {
            get { return SystemType.CableTray; }
        }

        /// <summary>
        /// Constant 0 for every cable tray part.
        /// </summary>
        public override double TradeSize
        {
            get { return 0; }
        }

        /// <summary>
        /// Only straight segments store Offset, so fittings report 0.
        /// </summary>
        public override double Offset
        {
            get
            {
                if (ParameterDict.ContainsKey("Offset"))
                {
                    return (double)ParameterDict["Offset"];
                }

                return 0;
            }
        }

        /// <summary>
        /// Falls back to Width 1 for tees, crosses and transitions, which store no plain Width.
        /// </summary>
        public override double Width
        {
            get
            {
                if (ParameterDict.ContainsKey(WidthParameterName))
                {
                    return (double)ParameterDict[WidthParameterName];
                }
                if (ParameterDict.ContainsKey("Width 1"))
                {
                    return (double)ParameterDict["Width 1"];
                }

                return 0;
            }
        }

        /// <summary>
        /// Constant 0 for every cable tray part.
        /// </summary>
        public override double WrapThickness
        {
            get { return 0; }
        }

        #endregion Properties
    }
}
