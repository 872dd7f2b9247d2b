/*
 * Turns a Revit pipe, pipe fitting or fabrication pipe part into a connectable record for the MEP
 * system graph. The constructor picks one of three readers by element kind. Each reader resolves
 * parameter names through an optional system mapping and classifies the part as straight, cap,
 * cross, elbow, junction, transition, tap or union, mostly from which parameters exist and how
 * many end connectors the part has. It then stores the values in ParameterDict under canonical
 * names. The geometry properties such as Width, Length and TradeSize read those values back and
 * return 0 when a key is absent. Connection points are cached on first use, and the cap branches
 * rely on that cache already being filled, while UpdateConnections links this object to other
 * connectables through Revit connector references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using ObroLix.Hangers;
using BradeLia.Logging;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using SydeNor.MepSystems.Model;
using MelleVik.Common;
using MelleVik.MepSystems;
using Point = SydeNor.MepSystems.Geometry.Point;

namespace MelleVik.MepSystems
{
    /// <summary>
    /// Pipe-specific connectable whose classification lives in FittingType and whose read values
    /// live in ParameterDict, both filled by the constructor; no member shown here writes
    /// ParameterDict after construction.
    /// </summary>
    public class PipeConnectable : ConnectableBase
    {
        /// <summary>
        /// Canonical field names. A mapping may redirect which element parameter or fabrication
        /// dimension is read for a field, but the value is stored under these names, so the
        /// properties below find it whichever mapping was used.
        /// </summary>
        private const string AngleParameterName = "Angle";
        private const string Angle1ParameterName = "Angle 1";
        private const string Angle2ParameterName = "Angle 2";
        private const string CenterRadiusParameterName = "Center Radius";
        /// <summary>
        /// Lazily built cache of end-connector origins, filled by GetConnectionPoints. The cap
        /// branches append a duplicate of the single point to it, so it can hold more entries than
        /// the element has connectors.
        /// </summary>
        private List<Point> connectionPointList;
        private const string InnerRadiusParameterName = "Inner Radius";
        private const string LengthParameterName = "Length";
        public const string NominalDiameterParameterName = "Nominal Diameter";
        public const string NominalDiameter1ParameterName = "Nominal Diameter 1";
        public const string NominalDiameter2ParameterName = "Nominal Diameter 2";
        public const string NominalDiameter3ParameterName = "Nominal Diameter 3";
        public const string NominalDiameter4ParameterName = "Nominal Diameter 4";
        /// <summary>
        /// These four are static fields, not constants, but they serve the same three roles as the
        /// constants above: mapping field names, default parameter names and dictionary keys.
        /// </summary>
        public static string OutsideDiameterParameterName = "Outside Diameter";
        public static string OutsideDiameter1ParameterName = "Outside Diameter 1";
        public static string OutsideDiameter2ParameterName = "Outside Diameter 2";
        public static string TapDiameter1ParameterName = "Tap Diameter #1";

        /// <summary>
        /// All optional arguments may be null. Without a collection the object is not registered
        /// and no attachments are calculated, and without a mapping manager the default parameter
        /// names are read.
        /// </summary>
        public PipeConnectable(Element element, SystemGraphCollection systemGraphCollection = null, ISystemMappingManager systemMappingManager = null, IProjectSettings projectSettings = null)
        {
            // Defaults are set first, so a null element still yields an object with empty strings,
            // an empty ParameterDict and FittingType.Unknown.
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
                // Returning here skips reading, material lookup, registration and the Attachments
                // assignment below.
                return;
            }

            Description = element.Name;
            UniqueId = element.UniqueId;

            // At most one reader runs, chosen by element kind. An element matching none keeps
            // FittingType.Unknown but still goes through the material and registration steps.
            if (element is Pipe)
            {
                ReadPipe(element, systemMappingManager);
            }
            else if (element.Category != null && element.Category.Id.GetValue_Integer() == (int)BuiltInCategory.OST_PipeFitting && element is FamilyInstance)
            {
                // The FamilyInstance test matters because ReadPipeFitting casts the element to
                // FamilyInstance to read its family name.
                ReadPipeFitting(element, systemMappingManager);
            }
            else if (element is FabricationPart)
            {
                ReadFabricationPart(element, systemMappingManager);
            }

            // The material specification is added for any non-null element, whatever its kind or
            // classification, but only when the parameter holds a non-empty string.
            Parameter materialParameter = ParameterHelper.LookupParameter(element, ParameterName.MaterialSpecification, true);
            if (materialParameter != null && materialParameter.HasValue && !string.IsNullOrEmpty(materialParameter.AsString()))
            {
                ParameterDict.Add(ParameterName.MaterialSpecification, materialParameter.AsString());
            }

            Attachments = new List<IAttachment>();
            if (systemGraphCollection != null)
            {
                // Registration is keyed by UniqueId. When that id is already present, the existing
                // entry is kept and this instance is not stored. Registration comes before
                // CalculateAttachments, so the collection already holds this object during that
                // call.
                if (!systemGraphCollection.ConnectableDict.ContainsKey(UniqueId))
                {
                    systemGraphCollection.ConnectableDict.Add(UniqueId, this);
                }
                Attachments = CalculateAttachments(element, systemGraphCollection, systemMappingManager, projectSettings);
            }
        }

        /// <summary>
        /// Reads a straight Revit pipe. It becomes Straight only when the nominal diameter, length
        /// and outside diameter parameters are all found. Otherwise it stays Unknown and only the
        /// offset, if present, is stored.
        /// </summary>
        private void ReadPipe(Element element, ISystemMappingManager systemMappingManager)
        {
            // For pipes, FamilyName is just the element name, with no family prefix.
            FamilyName = Description;
            string nominalDiameterName = NominalDiameterParameterName;
            string lengthName = LengthParameterName;
            string outsideDiameterName = OutsideDiameterParameterName;

            if (systemMappingManager != null)
            {
                SystemMapping systemMapping = systemMappingManager.GetSystemMappingForElement(element);
                if (systemMapping != null)
                {
                    // Each mapping whose Field matches a canonical name replaces the parameter
                    // name to read. Fields not listed here are ignored, and when two mappings
                    // share a field the later one wins.
                    foreach (ParameterMapping mapping in systemMapping.ParameterMappings)
                    {
                        if (mapping.Field.Equals(NominalDiameterParameterName))
                        {
                            nominalDiameterName = mapping.Parameter;
                        }
                        else if (mapping.Field.Equals(LengthParameterName))
                        {
                            lengthName = mapping.Parameter;
                        }
                        else if (mapping.Field.Equals(OutsideDiameterParameterName))
                        {
                            outsideDiameterName = mapping.Parameter;
                        }
                    }
                }
            }

            // Offset is stored only for Revit pipes and only when the parameter exists; the Offset
            // property returns 0 otherwise.
            Parameter offsetParameter = ParameterHelper.LookupParameter(element, "Offset", false);
            if (offsetParameter != null)
            {
                ParameterDict.Add("Offset", offsetParameter.AsDouble());
            }

            Parameter nominalDiameter = ParameterHelper.LookupParameter(element, nominalDiameterName, false);
            Parameter length = ParameterHelper.LookupParameter(element, lengthName, false);
            Parameter outsideDiameter = ParameterHelper.LookupParameter(element, outsideDiameterName, false);

            if (nominalDiameter != null && length != null && outsideDiameter != null)
            {
                ParameterDict.Add(NominalDiameterParameterName, nominalDiameter.AsDouble());
                double lengthValue = length.AsDouble();
                // A length of exactly zero is replaced by the centreline length derived from
                // connection points; any nonzero value, however small, is kept.
                if (lengthValue.Equals(0d))
                {
                    lengthValue = CalculateCenterlineLengthUsingConnectionPoints();
                }
                ParameterDict.Add(LengthParameterName, lengthValue);
                ParameterDict.Add(OutsideDiameterParameterName, outsideDiameter.AsDouble());
                FittingType = FittingType.Straight;
            }
            else
            {
                Log.Instance.Debug(element.Id.ToString() + ": Unknown pipe straight part type.");
            }

            // Insulation keys go only to classified parts, so an Unknown part has no thickness
            // entry and WrapThickness returns 0.
            if (FittingType != FittingType.Unknown)
            {
                AddInsulationParameters(element);
            }
        }

        /// <summary>
        /// Reads a pipe fitting family instance. After names are resolved, the branches are tried
        /// in order and the first whose parameters and end-connector count match sets the type.
        /// Order therefore decides two-connector fittings: elbow first, then transition, then tap,
        /// then union.
        /// </summary>
        private void ReadPipeFitting(Element element, ISystemMappingManager systemMappingManager)
        {
            // FamilyName combines family and type name; the tap test below searches this whole
            // combined string.
            FamilyName = (element as FamilyInstance).Symbol.Family.Name + " : " + Description;
            string angleName = AngleParameterName;
            string angle1Name = Angle1ParameterName;
            string angle2Name = Angle2ParameterName;
            string centerRadiusName = CenterRadiusParameterName;
            string nominalDiameterName = NominalDiameterParameterName;
            string nominalDiameter1Name = NominalDiameter1ParameterName;
            string nominalDiameter2Name = NominalDiameter2ParameterName;
            string nominalDiameter3Name = NominalDiameter3ParameterName;
            string nominalDiameter4Name = NominalDiameter4ParameterName;
            string outsideDiameterName = OutsideDiameterParameterName;
            string outsideDiameter1Name = OutsideDiameter1ParameterName;
            string outsideDiameter2Name = OutsideDiameter2ParameterName;

            if (systemMappingManager != null)
            {
                SystemMapping systemMapping = systemMappingManager.GetSystemMappingForElement(element);
                if (systemMapping != null)
                {
                    // Same override rule as in ReadPipe, covering angle, radius and numbered
                    // diameter fields. No Length mapping is consulted here, because fitting
                    // lengths are computed rather than read.
                    foreach (ParameterMapping mapping in systemMapping.ParameterMappings)
                    {
                        if (mapping.Field.Equals(AngleParameterName))
                        {
                            angleName = mapping.Parameter;
                        }
                        else if (mapping.Field.Equals(Angle1ParameterName))
                        {
                            angle1Name = mapping.Parameter;
                        }
                        else if (mapping.Field.Equals(Angle2ParameterName))
                        {
                            angle2Name = mapping.Parameter;
                        }
                        else if (mapping.Field.Equals(CenterRadiusParameterName))
                        {
                            centerRadiusName = mapping.Parameter;
                        }
                        else if (mapping.Field.Equals(NominalDiameterParameterName))
                        {
                            nominalDiameterName = mapping.Parameter;
                        }
                        else if (mapping.Field.Equals(NominalDiameter1ParameterName))
                        {
                            nominalDiameter1Name = mapping.Parameter;
                        }
                        else if (mapping.Field.Equals(NominalDiameter2ParameterName))
                        {
                            nominalDiameter2Name = mapping.Parameter;
                        }
                        else if (mapping.Field.Equals(NominalDiameter3ParameterName))
                        {
                            nominalDiameter3Name = mapping.Parameter;
                        }
                        else if (mapping.Field.Equals(NominalDiameter4ParameterName))
                        {
                            nominalDiameter4Name = mapping.Parameter;
                        }
                        else if (mapping.Field.Equals(OutsideDiameterParameterName))
                        {
                            outsideDiameterName = mapping.Parameter;
                        }
                        else if (mapping.Field.Equals(OutsideDiameter1ParameterName))
                        {
                            outsideDiameter1Name = mapping.Parameter;
                        }
                        else if (mapping.Field.Equals(OutsideDiameter2ParameterName))
                        {
                            outsideDiameter2Name = mapping.Parameter;
                        }
                    }
                }
            }

            Parameter angle = ParameterHelper.LookupParameter(element, angleName, false);
            Parameter angle1 = ParameterHelper.LookupParameter(element, angle1Name, false);
            Parameter angle2 = ParameterHelper.LookupParameter(element, angle2Name, false);
            Parameter centerRadius = ParameterHelper.LookupParameter(element, centerRadiusName, false);
            Parameter nominalDiameter = ParameterHelper.LookupParameter(element, nominalDiameterName, false);
            Parameter nominalDiameter1 = ParameterHelper.LookupParameter(element, nominalDiameter1Name, false);
            Parameter nominalDiameter2 = ParameterHelper.LookupParameter(element, nominalDiameter2Name, false);
            Parameter nominalDiameter3 = ParameterHelper.LookupParameter(element, nominalDiameter3Name, false);
            Parameter nominalDiameter4 = ParameterHelper.LookupParameter(element, nominalDiameter4Name, false);
            Parameter outsideDiameter = ParameterHelper.LookupParameter(element, outsideDiameterName, false);
            Parameter outsideDiameter1 = ParameterHelper.LookupParameter(element, outsideDiameter1Name, false);
            Parameter outsideDiameter2 = ParameterHelper.LookupParameter(element, outsideDiameter2Name, false);
            // This call also fills the connectionPointList cache, which the cap branch indexes
            // directly.
            int connectionCount = GetConnectionPoints().Count;

            // One end connector means a cap. The single point is appended again after the length
            // is computed, so later callers of GetConnectionPoints see two points, both at the
            // cap's connector.
            if (nominalDiameter != null && outsideDiameter != null && connectionCount == 1)
            {
                ParameterDict.Add(LengthParameterName, CalculateCenterlineLengthUsingConnectionPoints());
                ParameterDict.Add(NominalDiameterParameterName, nominalDiameter.AsDouble());
                ParameterDict.Add(OutsideDiameterParameterName, outsideDiameter.AsDouble());
                FittingType = FittingType.Cap;
                connectionPointList.Add(connectionPointList[0]);
            }
            else if (angle1 != null && angle2 != null && nominalDiameter1 != null && nominalDiameter2 != null && nominalDiameter3 != null && nominalDiameter4 != null && outsideDiameter != null && connectionCount == 4)
            {
                // Four end connectors with both angles and all four nominal diameters make a
                // cross. The single Outside Diameter is required and stored, so Width reads it
                // directly.
                ParameterDict.Add(Angle1ParameterName, angle1.AsDouble());
                ParameterDict.Add(Angle2ParameterName, angle2.AsDouble());
                ParameterDict.Add(LengthParameterName, CalculateCenterlineLengthUsingConnectionPoints());
                ParameterDict.Add(NominalDiameter1ParameterName, nominalDiameter1.AsDouble());
                ParameterDict.Add(NominalDiameter2ParameterName, nominalDiameter2.AsDouble());
                ParameterDict.Add(NominalDiameter3ParameterName, nominalDiameter3.AsDouble());
                ParameterDict.Add(NominalDiameter4ParameterName, nominalDiameter4.AsDouble());
                ParameterDict.Add(OutsideDiameterParameterName, outsideDiameter.AsDouble());
                FittingType = FittingType.Cross;
            }
            else if (angle != null && centerRadius != null && nominalDiameter1 != null && nominalDiameter2 != null && outsideDiameter != null && connectionCount == 2)
            {
                // Elbow length is the arc length angle × radius, in Revit's internal radians and
                // feet. For example, a 90° bend (1.5708) with a 0.5 ft centre radius gives about
                // 0.785 ft. If either value is 0, the product is 0 and the connection-point length
                // is used instead.
                double angleValue = angle.AsDouble();
                ParameterDict.Add(AngleParameterName, angleValue);
                double radiusValue = centerRadius.AsDouble();
                ParameterDict.Add(CenterRadiusParameterName, radiusValue);
                double lengthValue = angleValue * radiusValue;
                if (lengthValue.Equals(0d))
                {
                    lengthValue = CalculateCenterlineLengthUsingConnectionPoints();
                }
                ParameterDict.Add(LengthParameterName, lengthValue);
                ParameterDict.Add(NominalDiameter1ParameterName, nominalDiameter1.AsDouble());
                ParameterDict.Add(NominalDiameter2ParameterName, nominalDiameter2.AsDouble());
                ParameterDict.Add(OutsideDiameterParameterName, outsideDiameter.AsDouble());
                FittingType = FittingType.Elbow;
            }
            else if (nominalDiameter1 != null && nominalDiameter2 != null && nominalDiameter3 != null && outsideDiameter != null && connectionCount == 3)
            {
                // A junction's angle defaults to π/2 when the parameter is missing or has no
                // value. Unlike the elbow and cross branches, the angle is not needed to classify
                // the part.
                if (angle != null && angle.HasValue)
                {
                    ParameterDict.Add(AngleParameterName, angle.AsDouble());
                }
                else
                {
                    ParameterDict.Add(AngleParameterName, Math.PI / 2d);
                }
                ParameterDict.Add(LengthParameterName, CalculateCenterlineLengthUsingConnectionPoints());
                ParameterDict.Add(NominalDiameter1ParameterName, nominalDiameter1.AsDouble());
                ParameterDict.Add(NominalDiameter2ParameterName, nominalDiameter2.AsDouble());
                ParameterDict.Add(NominalDiameter3ParameterName, nominalDiameter3.AsDouble());
                ParameterDict.Add(OutsideDiameterParameterName, outsideDiameter.AsDouble());
                FittingType = FittingType.Junction;
            }
            else if (nominalDiameter1 != null && nominalDiameter2 != null && outsideDiameter1 != null && outsideDiameter2 != null && connectionCount == 2)
            {
                // A two-connector fitting that did not match as an elbow but has two nominal and
                // two outside diameters is a transition. It stores both outside diameters and no
                // single one, so Width takes the larger.
                ParameterDict.Add(LengthParameterName, CalculateCenterlineLengthUsingConnectionPoints());
                ParameterDict.Add(NominalDiameter1ParameterName, nominalDiameter1.AsDouble());
                ParameterDict.Add(NominalDiameter2ParameterName, nominalDiameter2.AsDouble());
                ParameterDict.Add(OutsideDiameter1ParameterName, outsideDiameter1.AsDouble());
                ParameterDict.Add(OutsideDiameter2ParameterName, outsideDiameter2.AsDouble());
                FittingType = FittingType.Transition;
            }
            else if ((FamilyName.Contains("Tap") || FamilyName.Contains("olet")) && nominalDiameter != null && nominalDiameter2 != null && outsideDiameter != null && connectionCount == 2)
            {
                // Fitting taps are identified partly by name: the combined name must contain "Tap"
                // or "olet", with an ordinal, case-sensitive match. Nominal Diameter 2 must exist
                // to match, but only the unnumbered diameter is stored.
                ParameterDict.Add(LengthParameterName, CalculateCenterlineLengthUsingConnectionPoints());
                ParameterDict.Add(NominalDiameterParameterName, nominalDiameter.AsDouble());
                ParameterDict.Add(OutsideDiameterParameterName, outsideDiameter.AsDouble());
                FittingType = FittingType.Tap;
                IsTap = true;
            }
            else if (nominalDiameter != null && outsideDiameter != null && connectionCount == 2)
            {
                // Union is the last two-connector case and needs only one nominal and one outside
                // diameter.
                ParameterDict.Add(LengthParameterName, CalculateCenterlineLengthUsingConnectionPoints());
                ParameterDict.Add(NominalDiameterParameterName, nominalDiameter.AsDouble());
                ParameterDict.Add(OutsideDiameterParameterName, outsideDiameter.AsDouble());
                FittingType = FittingType.Union;
            }
            else
            {
                // An unmatched fitting keeps FittingType.Unknown and receives no dimension or
                // insulation entries.
                Log.Instance.Debug(element.Id.ToString() + ": Unknown pipe fitting part type.");
            }

            if (FittingType != FittingType.Unknown)
            {
                AddInsulationParameters(element);
            }
        }

        /// <summary>
        /// Reads a fabrication part from its fabrication dimensions instead of Revit parameters. No
        /// outside diameter is read from the part; every classified branch stores the hanger width
        /// computed below in its place. FamilyName is not set here and stays empty.
        /// </summary>
        private void ReadFabricationPart(Element element, ISystemMappingManager systemMappingManager)
        {
            string angleParameterName = AngleParameterName;
            string angle1ParameterName = Angle1ParameterName;
            string angle2ParameterName = Angle2ParameterName;
            string centerRadiusParameterName = CenterRadiusParameterName;
            string innerRadiusParameterName = InnerRadiusParameterName;
            string lengthParameterName = LengthParameterName;
            string nominalDiameterParameterName = NominalDiameterParameterName;
            string nominalDiameter1ParameterName = NominalDiameter1ParameterName;
            string nominalDiameter2ParameterName = NominalDiameter2ParameterName;
            string nominalDiameter3ParameterName = NominalDiameter3ParameterName;
            string nominalDiameter4ParameterName = NominalDiameter4ParameterName;
            string tapDiameter1ParameterName = TapDiameter1ParameterName;
            // The width is computed for this element alone, at the origin of its first connector
            // by sorted id; a part with no connectors passes a null origin.
            double hangerWidth = HangerHelpers.CalculateHangerWidth(new List<Element> { element }, Connectors.GetConnectorsSortedById(element, true).FirstOrDefault()?.Origin, false);

            if (systemMappingManager != null)
            {
                SystemMapping systemMapping = systemMappingManager.GetSystemMappingForElement(element);
                if (systemMapping != null)
                {
                    foreach (ParameterMapping mapping in systemMapping.ParameterMappings)
                    {
                        if (mapping.Field.Equals(AngleParameterName))
                        {
                            angleParameterName = mapping.Parameter;
                        }
                        else if (mapping.Field.Equals(Angle1ParameterName))
                        {
                            angle1ParameterName = mapping.Parameter;
                        }
                        else if (mapping.Field.Equals(Angle2ParameterName))
                        {
                            angle2ParameterName = mapping.Parameter;
                        }
                        else if (mapping.Field.Equals(CenterRadiusParameterName))
                        {
                            centerRadiusParameterName = mapping.Parameter;
                        }
                        else if (mapping.Field.Equals(InnerRadiusParameterName))
                        {
                            innerRadiusParameterName = mapping.Parameter;
                        }
                        else if (mapping.Field.Equals(LengthParameterName))
                        {
                            lengthParameterName = mapping.Parameter;
                        }
                        else if (mapping.Field.Equals(NominalDiameterParameterName))
                        {
                            nominalDiameterParameterName = mapping.Parameter;
                        }
                        else if (mapping.Field.Equals(NominalDiameter1ParameterName))
                        {
                            nominalDiameter1ParameterName = mapping.Parameter;
                        }
                        else if (mapping.Field.Equals(NominalDiameter2ParameterName))
                        {
                            nominalDiameter2ParameterName = mapping.Parameter;
                        }
                        else if (mapping.Field.Equals(NominalDiameter3ParameterName))
                        {
                            nominalDiameter3ParameterName = mapping.Parameter;
                        }
                        else if (mapping.Field.Equals(NominalDiameter4ParameterName))
                        {
                            nominalDiameter4ParameterName = mapping.Parameter;
                        }
                        else if (mapping.Field.Equals(TapDiameter1ParameterName))
                        {
                            tapDiameter1ParameterName = mapping.Parameter;
                        }
                    }
                }
            }

            FabricationPart fabricationPart = element as FabricationPart;
            // Dimensions are matched by exact, case-sensitive name, and the first definition with
            // that name is used. Missing ones stay null and simply fail the branch conditions
            // below.
            IList<FabricationDimensionDefinition> dimensions = fabricationPart.GetDimensions();
            FabricationDimensionDefinition angle = dimensions.FirstOrDefault(d => d.Name.Equals(angleParameterName));
            FabricationDimensionDefinition angle1 = dimensions.FirstOrDefault(d => d.Name.Equals(angle1ParameterName));
            FabricationDimensionDefinition angle2 = dimensions.FirstOrDefault(d => d.Name.Equals(angle2ParameterName));
            FabricationDimensionDefinition centerRadius = dimensions.FirstOrDefault(d => d.Name.Equals(centerRadiusParameterName));
            FabricationDimensionDefinition innerRadius = dimensions.FirstOrDefault(d => d.Name.Equals(innerRadiusParameterName));
            FabricationDimensionDefinition nominalDiameter = dimensions.FirstOrDefault(d => d.Name.Equals(nominalDiameterParameterName));
            FabricationDimensionDefinition nominalDiameter1 = dimensions.FirstOrDefault(d => d.Name.Equals(nominalDiameter1ParameterName));
            FabricationDimensionDefinition nominalDiameter2 = dimensions.FirstOrDefault(d => d.Name.Equals(nominalDiameter2ParameterName));
            FabricationDimensionDefinition nominalDiameter3 = dimensions.FirstOrDefault(d => d.Name.Equals(nominalDiameter3ParameterName));
            FabricationDimensionDefinition nominalDiameter4 = dimensions.FirstOrDefault(d => d.Name.Equals(nominalDiameter4ParameterName));
            FabricationDimensionDefinition length = dimensions.FirstOrDefault(d => d.Name.Equals(lengthParameterName));
            FabricationDimensionDefinition tapDiameter1 = dimensions.FirstOrDefault(d => d.Name.Equals(tapDiameter1ParameterName));
            // As in the fitting reader, this fills the cache that the cap branch indexes.
            int connectionCount = GetConnectionPoints().Count;

            // A fabrication cap needs only a nominal diameter, less than the fitting reader
            // requires; its single point is duplicated in the cache the same way.
            if (nominalDiameter != null && connectionCount == 1)
            {
                ParameterDict.Add(LengthParameterName, CalculateCenterlineLengthUsingConnectionPoints());
                ParameterDict.Add(NominalDiameterParameterName, fabricationPart.GetDimensionValue(nominalDiameter));
                ParameterDict.Add(OutsideDiameterParameterName, hangerWidth);
                FittingType = FittingType.Cap;
                connectionPointList.Add(connectionPointList[0]);
            }
            else if (angle1 != null && angle2 != null && nominalDiameter1 != null && nominalDiameter2 != null && nominalDiameter3 != null && nominalDiameter4 != null && connectionCount == 4)
            {
                ParameterDict.Add(Angle1ParameterName, fabricationPart.GetDimensionValue(angle1));
                ParameterDict.Add(Angle2ParameterName, fabricationPart.GetDimensionValue(angle2));
                ParameterDict.Add(LengthParameterName, CalculateCenterlineLengthUsingConnectionPoints());
                ParameterDict.Add(NominalDiameter1ParameterName, fabricationPart.GetDimensionValue(nominalDiameter1));
                ParameterDict.Add(NominalDiameter2ParameterName, fabricationPart.GetDimensionValue(nominalDiameter2));
                ParameterDict.Add(NominalDiameter3ParameterName, fabricationPart.GetDimensionValue(nominalDiameter3));
                ParameterDict.Add(NominalDiameter4ParameterName, fabricationPart.GetDimensionValue(nominalDiameter4));
                ParameterDict.Add(OutsideDiameterParameterName, hangerWidth);
                FittingType = FittingType.Cross;
            }
            else if ((centerRadius != null || innerRadius != null) && nominalDiameter1 != null && nominalDiameter2 != null && angle != null && connectionCount == 2)
            {
                // Fabrication elbows accept either a centre radius or an inner radius; the centre
                // radius is used when both exist.
                double angleValue = fabricationPart.GetDimensionValue(angle);
                ParameterDict.Add(AngleParameterName, angleValue);
                double nominalDiameter1Value = fabricationPart.GetDimensionValue(nominalDiameter1);
                ParameterDict.Add(NominalDiameter1ParameterName, nominalDiameter1Value);
                // Left at 0 only if neither radius exists, which the branch condition excludes.
                double radiusValue = 0d;
                if (centerRadius != null)
                {
                    radiusValue = fabricationPart.GetDimensionValue(centerRadius);
                }
                else if (innerRadius != null)
                {
                    // An inner radius becomes a centre radius by adding half of Nominal Diameter
                    // 1. For example, an inner radius of 0.25 ft with a 0.1 ft diameter gives 0.30
                    // ft, which then feeds the angle × radius length.
                    radiusValue = fabricationPart.GetDimensionValue(innerRadius) + nominalDiameter1Value / 2d;
                }
                ParameterDict.Add(CenterRadiusParameterName, radiusValue);
                double lengthValue = angleValue * radiusValue;
                if (lengthValue.Equals(0d))
                {
                    lengthValue = CalculateCenterlineLengthUsingConnectionPoints();
                }
                ParameterDict.Add(LengthParameterName, lengthValue);
                ParameterDict.Add(NominalDiameter2ParameterName, fabricationPart.GetDimensionValue(nominalDiameter2));
                ParameterDict.Add(OutsideDiameterParameterName, hangerWidth);
                FittingType = FittingType.Elbow;
            }
            else if (angle != null && nominalDiameter1 != null && nominalDiameter2 != null && nominalDiameter3 != null && connectionCount == 3)
            {
                // Here the angle dimension is required to classify a junction, and no π/2 default
                // applies.
                ParameterDict.Add(AngleParameterName, fabricationPart.GetDimensionValue(angle));
                ParameterDict.Add(LengthParameterName, CalculateCenterlineLengthUsingConnectionPoints());
                ParameterDict.Add(NominalDiameter1ParameterName, fabricationPart.GetDimensionValue(nominalDiameter1));
                ParameterDict.Add(NominalDiameter2ParameterName, fabricationPart.GetDimensionValue(nominalDiameter2));
                ParameterDict.Add(NominalDiameter3ParameterName, fabricationPart.GetDimensionValue(nominalDiameter3));
                ParameterDict.Add(OutsideDiameterParameterName, hangerWidth);
                FittingType = FittingType.Junction;
            }
            else if (nominalDiameter != null && length != null && connectionCount == 2 && fabricationPart.IsAStraight())
            {
                // Straight also needs IsAStraight(), so a two-connector part that fails it falls
                // through to transition, tap or union. A zero length falls back to the
                // connection-point length, as for Revit pipes.
                double lengthValue = fabricationPart.GetDimensionValue(length);
                if (lengthValue.Equals(0d))
                {
                    lengthValue = CalculateCenterlineLengthUsingConnectionPoints();
                }
                ParameterDict.Add(LengthParameterName, lengthValue);
                ParameterDict.Add(NominalDiameterParameterName, fabricationPart.GetDimensionValue(nominalDiameter));
                ParameterDict.Add(OutsideDiameterParameterName, hangerWidth);
                FittingType = FittingType.Straight;
            }
            else if (nominalDiameter1 != null && nominalDiameter2 != null && connectionCount == 2)
            {
                ParameterDict.Add(LengthParameterName, CalculateCenterlineLengthUsingConnectionPoints());
                ParameterDict.Add(NominalDiameter1ParameterName, fabricationPart.GetDimensionValue(nominalDiameter1));
                ParameterDict.Add(NominalDiameter2ParameterName, fabricationPart.GetDimensionValue(nominalDiameter2));
                // Both outside diameters get the same hanger width, so Width returns that width
                // either way.
                ParameterDict.Add(OutsideDiameter1ParameterName, hangerWidth);
                ParameterDict.Add(OutsideDiameter2ParameterName, hangerWidth);
                FittingType = FittingType.Transition;
            }
            else if (nominalDiameter != null && tapDiameter1 != null && connectionCount == 2)
            {
                // Fabrication taps are recognised by a tap diameter dimension, not by name. IsTap
                // is set as in the fitting reader.
                ParameterDict.Add(LengthParameterName, CalculateCenterlineLengthUsingConnectionPoints());
                ParameterDict.Add(NominalDiameterParameterName, fabricationPart.GetDimensionValue(nominalDiameter));
                ParameterDict.Add(OutsideDiameterParameterName, hangerWidth);
                FittingType = FittingType.Tap;
                IsTap = true;
            }
            else if (nominalDiameter != null && connectionCount == 2)
            {
                // Union is the last two-connector case, needing only a nominal diameter.
                ParameterDict.Add(LengthParameterName, CalculateCenterlineLengthUsingConnectionPoints());
                ParameterDict.Add(NominalDiameterParameterName, fabricationPart.GetDimensionValue(nominalDiameter));
                ParameterDict.Add(OutsideDiameterParameterName, hangerWidth);
                FittingType = FittingType.Union;
            }
            else
            {
                Log.Instance.Debug(element.Id.ToString() + ": Unknown fabrication pipe part type.");
            }

            if (FittingType != FittingType.Unknown)
            {
                // Weight is recorded only for classified fabrication parts; Revit pipes and
                // fittings never get this key.
                ParameterDict.Add(ParameterName.Weight, fabricationPart.Weight);
                AddInsulationParameters(element);
            }
        }

        /// <summary>
        /// Adds exactly two keys, using DuctConnectable's names, so WrapThickness reads the same
        /// key. The description prefers the specification parameter, formatted with AsValueString.
        /// A specification that exists but has no value still wins and yields an empty string, and
        /// the type parameter is then not consulted. Because Dictionary.Add throws on duplicate
        /// keys, this may run only once per object, as each reader does.
        /// </summary>
        private void AddInsulationParameters(Element element)
        {
            Parameter specification = ParameterHelper.LookupParameter(element, DuctConnectable.InsulationSpecificationParameterName, false);
            Parameter insulationType = ParameterHelper.LookupParameter(element, DuctConnectable.InsulationTypeParameterName, false);
            Parameter thickness = ParameterHelper.LookupParameter(element, DuctConnectable.InsulationThicknessParameterName, false);

            if (specification != null)
            {
                if (specification.HasValue)
                {
                    ParameterDict.Add(DuctConnectable.InsulationTypeParameterName, specification.AsValueString());
                }
                else
                {
                    ParameterDict.Add(DuctConnectable.InsulationTypeParameterName, string.Empty);
                }
            }
            else if (insulationType != null)
            {
                if (insulationType.HasValue)
                {
                    // The insulation type is used only when no specification parameter exists, and
                    // its text gets an "Insulation: " prefix.
                    ParameterDict.Add(DuctConnectable.InsulationTypeParameterName, "Insulation: " + insulationType.AsString());
                }
                else
                {
                    ParameterDict.Add(DuctConnectable.InsulationTypeParameterName, string.Empty);
                }
            }
            else
            {
                ParameterDict.Add(DuctConnectable.InsulationTypeParameterName, string.Empty);
            }

            // Thickness defaults to 0 when the parameter is missing, so uninsulated parts report
            // no wrap.
            if (thickness != null)
            {
                ParameterDict.Add(DuctConnectable.InsulationThicknessParameterName, thickness.AsDouble());
                return;
            }
            ParameterDict.Add(DuctConnectable.InsulationThicknessParameterName, 0d);
        }

        /// <summary>
        /// Builds the list once, from End connectors only; curve-type connectors, which
        /// UpdateConnections treats as taps, are excluded. The cached list itself is returned, so
        /// changes such as the cap duplication persist. A null connector manager caches an empty
        /// list, whose count of 0 matches no reader branch.
        /// </summary>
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
                        if (connector.ConnectorType == ConnectorType.End)
                        {
                            connectionPointList.Add(new Point(connector.Origin.X, connector.Origin.Y, connector.Origin.Z));
                        }
                    }
                }
            }
            return connectionPointList;
        }

        /// <summary>
        /// Tries the three element kinds the constructor reads; a family instance without an MEP
        /// model, or any other element, gives null.
        /// </summary>
        internal override ConnectorManager GetConnectorManager()
        {
            ConnectorManager connectorManager = null;
            Pipe pipe = Element as Pipe;
            if (pipe != null)
            {
                connectorManager = pipe.ConnectorManager;
            }
            else
            {
                FamilyInstance familyInstance = Element as FamilyInstance;
                if (familyInstance != null && familyInstance.MEPModel != null)
                {
                    connectorManager = familyInstance.MEPModel.ConnectorManager;
                }
                else
                {
                    FabricationPart fabricationPart = Element as FabricationPart;
                    if (fabricationPart != null)
                    {
                        connectorManager = fabricationPart.ConnectorManager;
                    }
                }
            }
            return connectorManager;
        }

        public override string GetSectionType()
        {
            return "Circular Pipe";
        }

        /// <summary>
        /// Only elbows and junctions store this key, and a junction's value may be the π/2 default.
        /// Crosses store Angle 1 and Angle 2, which this property does not read, so they report 0.
        /// </summary>
        public override double BendAngle
        {
            get
            {
                if (ParameterDict.ContainsKey(AngleParameterName))
                {
                    return (double)ParameterDict[AngleParameterName];
                }
                return 0d;
            }
        }

        /// <summary>
        /// Centre radius is stored only for elbows, including the value derived from an inner
        /// radius for fabrication elbows.
        /// </summary>
        public override double BendRadius
        {
            get
            {
                if (ParameterDict.ContainsKey(CenterRadiusParameterName))
                {
                    return (double)ParameterDict[CenterRadiusParameterName];
                }
                return 0d;
            }
        }

        /// <summary>
        /// A circular section is as tall as it is wide.
        /// </summary>
        public override double Height
        {
            get { return Width; }
        }

        /// <summary>
        /// Every classified part stores a length; Unknown parts report 0.
        /// </summary>
        public override double Length
        {
            get
            {
                if (ParameterDict.ContainsKey(LengthParameterName))
                {
                    return (double)ParameterDict[LengthParameterName];
                }
                return 0d;
            }
        }

        public override SystemType SystemType
        {
            get { return SystemType.Pipe; }
        }

        /// <summary>
        /// Falls back to Nominal Diameter 1 for parts that store only numbered diameters: elbows,
        /// junctions, crosses and transitions.
        /// </summary>
        public override double TradeSize
        {
            get
            {
                if (ParameterDict.ContainsKey(NominalDiameterParameterName))
                {
                    return (double)ParameterDict[NominalDiameterParameterName];
                }
                if (ParameterDict.ContainsKey(NominalDiameter1ParameterName))
                {
                    return (double)ParameterDict[NominalDiameter1ParameterName];
                }
                return 0d;
            }
        }

        /// <summary>
        /// Only Revit pipes with an Offset parameter store this key.
        /// </summary>
        public override double Offset
        {
            get
            {
                if (ParameterDict.ContainsKey("Offset"))
                {
                    return (double)ParameterDict["Offset"];
                }
                return 0d;
            }
        }

        /// <summary>
        /// Adds one Connection for each reference from a connected connector to another registered
        /// connectable. References back to this element, owners missing from the dictionary and
        /// owners mapped to null are skipped.
        /// </summary>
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
                    if (ownerId == Element.UniqueId || !connectables.ContainsKey(ownerId))
                    {
                        continue;
                    }

                    ConnectableBase other = connectables[ownerId];
                    if (other == null)
                    {
                        continue;
                    }

                    Connection connection = new Connection();
                    connection.Connectable1 = this;
                    connection.Connectable2 = other;
                    // A curve-type connector marks a tap connection; any other type counts as an
                    // end connection.
                    connection.ConnectionType = connector.ConnectorType == ConnectorType.Curve ? ConnectionType.Tap : ConnectionType.End;
                    // The point is the midpoint of the two connector origins. For example, (0,0,0)
                    // and (0.02,0,0) give (0.01,0,0).
                    connection.Point = new Point((connector.Origin.X + reference.Origin.X) / 2d, (connector.Origin.Y + reference.Origin.Y) / 2d, (connector.Origin.Z + reference.Origin.Z) / 2d);
                    Connections.Add(connection);

                    // Reconciles with the connection the other object already holds back to this
                    // one: if either side is Tap, both become Tap. Only the first such reverse
                    // connection is checked. If the other object has none yet, the type set above
                    // stands.
                    foreach (Connection otherConnection in other.Connections)
                    {
                        if (otherConnection.Connectable2 != null && otherConnection.Connectable2.UniqueId == UniqueId)
                        {
                            if (otherConnection.ConnectionType == ConnectionType.Tap)
                            {
                                connection.ConnectionType = ConnectionType.Tap;
                            }
                            else if (connection.ConnectionType == ConnectionType.Tap)
                            {
                                otherConnection.ConnectionType = ConnectionType.Tap;
                            }
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A single outside diameter is used when present; otherwise the larger of two. For
        /// example, Outside Diameter 1 = 0.2 and Outside Diameter 2 = 0.3 give 0.3.
        /// </summary>
        public override double Width
        {
            get
            {
                if (ParameterDict.ContainsKey(OutsideDiameterParameterName))
                {
                    return (double)ParameterDict[OutsideDiameterParameterName];
                }
                if (ParameterDict.ContainsKey(OutsideDiameter1ParameterName) && ParameterDict.ContainsKey(OutsideDiameter2ParameterName))
                {
                    double outsideDiameter1 = (double)ParameterDict[OutsideDiameter1ParameterName];
                    double outsideDiameter2 = (double)ParameterDict[OutsideDiameter2ParameterName];
                    return outsideDiameter2 > outsideDiameter1 ? outsideDiameter2 : outsideDiameter1;
                }
                return 0d;
            }
        }

        /// <summary>
        /// Reads the thickness key that AddInsulationParameters writes for every classified part.
        /// </summary>
        public override double WrapThickness
        {
            get
            {
                if (ParameterDict.ContainsKey(DuctConnectable.InsulationThicknessParameterName))
                {
                    return (double)ParameterDict[DuctConnectable.InsulationThicknessParameterName];
                }
                return 0d;
            }
        }
    }
}
