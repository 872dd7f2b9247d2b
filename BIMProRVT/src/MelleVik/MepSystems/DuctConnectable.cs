/*
 * Turns one Revit duct, duct fitting or fabrication part into a node of a system graph. The
 * constructor sets empty defaults and stops there for a null element. Otherwise it copies the
 * element's double-valued size parameters and its insulation into ParameterDict, marks straights,
 * registers itself in the collection's ConnectableDict and computes attachments. The size
 * properties read back from ParameterDict, with 0 for anything missing. GetConnectionPoints caches
 * the origins of the end connectors, and UpdateConnections adds one Connection for each connected
 * reference owned by another known connectable.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using SydeNor.MepSystems.Model;
using MelleVik.Common;
using Point = SydeNor.MepSystems.Geometry.Point;

namespace MelleVik.MepSystems
{
    /// <summary>
    /// A duct, duct fitting or HVAC fabrication part in a system graph. Sizes are read from the
    /// element's parameters into ParameterDict; the insulation parameter names are shared with the
    /// other connectables.
    /// </summary>
    public class DuctConnectable : ConnectableBase
    {
        public const string InsulationSpecificationParameterName = "Insulation Specification";
        public const string InsulationTypeParameterName = "Insulation Type";
        public const string InsulationThicknessParameterName = "Insulation Thickness";
        private const string DiameterParameterName = "Diameter";
        private const string HeightParameterName = "Height";
        private const string LengthParameterName = "Length";
        private const string WidthParameterName = "Width";
        private const string AngleParameterName = "Angle";
        /// <summary>
        /// Filled on the first GetConnectionPoints call and reused afterwards; it is never cleared.
        /// </summary>
        private List<Point> connectionPointList;

        public DuctConnectable(Element element, SystemGraphCollection systemGraphCollection = null, ISystemMappingManager systemMappingManager = null, IProjectSettings projectSettings = null)
        {
            // Defaults are set before the null check, so an instance made without an element has
            // empty strings, an Unknown fitting type and an empty dictionary.
            Description = string.Empty;
            DictCollection = systemGraphCollection;
            Element = element;
            FamilyName = string.Empty;
            FittingType = FittingType.Unknown;
            IsTap = false;
            ParameterDict = new Dictionary<string, object>();
            UniqueId = string.Empty;

            if (element == null)
            {
                return;
            }

            Description = element.Name;
            UniqueId = element.UniqueId;
            FamilyName = Description;

            // Every size parameter the element has is kept; a round duct has a diameter, a
            // rectangular one a width and a height.
            foreach (string name in new[] { "Offset", DiameterParameterName, HeightParameterName, LengthParameterName, WidthParameterName, AngleParameterName })
            {
                Parameter parameter = ParameterHelper.LookupParameter(element, name, false);
                // Only double-valued parameters are stored, which lets getValue cast every size
                // entry to double; the values are in Revit's internal units.
                if (parameter != null && parameter.StorageType == StorageType.Double)
                {
                    ParameterDict.Add(name, parameter.AsDouble());
                }
            }

            // A Duct is always straight and a fabrication part only when IsAStraight says so;
            // family-instance fittings keep Unknown.
            if (element is Duct || (element as FabricationPart)?.IsAStraight() == true)
            {
                FittingType = FittingType.Straight;
            }

            // The specification parameter is preferred and the type parameter is the fallback;
            // either result is stored under the type name.
            Parameter insulationType = ParameterHelper.LookupParameter(element, InsulationSpecificationParameterName, false)
                ?? ParameterHelper.LookupParameter(element, InsulationTypeParameterName, false);
            // A parameter that exists but has no value stores an empty string; otherwise its
            // formatted value text is kept.
            ParameterDict.Add(InsulationTypeParameterName, insulationType != null && insulationType.HasValue ? insulationType.AsValueString() : string.Empty);
            Parameter thickness = ParameterHelper.LookupParameter(element, InsulationThicknessParameterName, false);
            ParameterDict.Add(InsulationThicknessParameterName, thickness != null ? thickness.AsDouble() : 0d);

            Attachments = new List<IAttachment>();
            if (systemGraphCollection != null)
            {
                // The first connectable registered for a UniqueId wins; a later one with the same
                // id is not added, but it still computes its attachments.
                if (!systemGraphCollection.ConnectableDict.ContainsKey(UniqueId))
                {
                    systemGraphCollection.ConnectableDict.Add(UniqueId, this);
                }
                Attachments = CalculateAttachments(element, systemGraphCollection, systemMappingManager, projectSettings);
            }
        }

        private double getValue(string name)
        {
            // A missing entry reads as 0, e.g. a straight duct without an Angle parameter reports
            // a BendAngle of 0.
            return ParameterDict.ContainsKey(name) ? (double)ParameterDict[name] : 0d;
        }

        public override List<Point> GetConnectionPoints()
        {
            if (connectionPointList == null)
            {
                connectionPointList = new List<Point>();
                ConnectorManager connectorManager = GetConnectorManager();
                if (connectorManager != null)
                {
                    foreach (Connector connector in Connectors.GetConnectorsSortedById(connectorManager, true))
                    {
                        // Only End connectors give points; Curve and other connector types are
                        // left out.
                        if (connector.ConnectorType == ConnectorType.End)
                        {
                            connectionPointList.Add(new Point(connector.Origin.X, connector.Origin.Y, connector.Origin.Z));
                        }
                    }
                }
            }
            return connectionPointList;
        }

        internal override ConnectorManager GetConnectorManager()
        {
            switch (Element)
            {
                case Duct duct:
                    return duct.ConnectorManager;
                case FamilyInstance familyInstance:
                    // A family instance without an MEP model gives no connector manager, and the
                    // callers then treat it as having no connectors.
                    return familyInstance.MEPModel?.ConnectorManager;
                case FabricationPart fabricationPart:
                    return fabricationPart.ConnectorManager;
            }
            return null;
        }

        public override string GetSectionType()
        {
            // Any element with a Diameter parameter counts as circular; all others, including
            // those with neither size, count as rectangular.
            return ParameterDict.ContainsKey(DiameterParameterName) ? "Circular Duct" : "Rectangular Duct";
        }

        public override double BendAngle => getValue(AngleParameterName);

        public override double BendRadius => 0d;

        /// <summary>
        /// A round duct reports its diameter as both height and width.
        /// </summary>
        public override double Height => ParameterDict.ContainsKey(DiameterParameterName) ? getValue(DiameterParameterName) : getValue(HeightParameterName);

        public override double Length => getValue(LengthParameterName);

        public override SystemType SystemType => SystemType.Duct;

        /// <summary>
        /// TradeSize follows Width, so a round duct of diameter 1.0 gives 1.0, and a rectangular
        /// one of width 2.0 and height 1.0 gives 2.0.
        /// </summary>
        public override double TradeSize => Width;

        public override double Offset => getValue("Offset");

        public override double Width => ParameterDict.ContainsKey(DiameterParameterName) ? getValue(DiameterParameterName) : getValue(WidthParameterName);

        /// <summary>
        /// The insulation thickness stored by the constructor, or 0 when the element had none.
        /// </summary>
        public override double WrapThickness => getValue(InsulationThicknessParameterName);

        public override void UpdateConnections(Dictionary<string, ConnectableBase> connectables)
        {
            ConnectorManager connectorManager = GetConnectorManager();
            if (connectorManager == null)
            {
                return;
            }

            foreach (Connector connector in Connectors.GetConnectorsSortedById(connectorManager, true))
            {
                if (!SystemGraphHelper.IsConnectorConnected(connector))
                {
                    continue;
                }

                foreach (Connector reference in connector.AllRefs)
                {
                    string ownerId = reference.Owner.UniqueId;
                    // References back to this element, owners missing from the given map and map
                    // entries that are null add no connection.
                    if (ownerId == Element.UniqueId || !connectables.ContainsKey(ownerId) || connectables[ownerId] == null)
                    {
                        continue;
                    }

                    Connection connection = new Connection();
                    connection.Connectable1 = this;
                    connection.Connectable2 = connectables[ownerId];
                    // A Curve connector on this side marks the connection as a tap; any other type
                    // marks it as an end.
                    connection.ConnectionType = connector.ConnectorType == ConnectorType.Curve ? ConnectionType.Tap : ConnectionType.End;
                    // The point is the midpoint of the two connector origins, e.g. (0, 0, 0) and
                    // (2, 4, 6) give (1, 2, 3).
                    connection.Point = new Point((connector.Origin.X + reference.Origin.X) / 2d, (connector.Origin.Y + reference.Origin.Y) / 2d, (connector.Origin.Z + reference.Origin.Z) / 2d);
                    // Connections are only appended to, so each call adds them again.
                    Connections.Add(connection);
                }
            }
        }
    }
}
