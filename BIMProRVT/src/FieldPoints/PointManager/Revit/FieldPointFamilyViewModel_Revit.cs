/*
 * Wraps one Revit family instance that represents a field point and mirrors its shared parameters
 * into view-model properties. Construction or UpdatePoint reads the parameters, takes the point's
 * origin from the instance transform, and resolves the host element that owns the point. The
 * Change methods write user edits back to the matching parameter and then update the cached
 * property. IsNewVersion chooses between two parameter sets throughout, so VersionType must be set
 * before any read or write. Type names found on each point's family are merged into a static cache
 * keyed by category, which every instance shares.
 */
using ObroLix.FieldPoints.PointManager.ViewModels;
using BradeLia.Data;
using BradeLia.Logging;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.PropertyData;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Creation;
using BradeLia.Revit.Data;
using BradeLia.Revit.Utilities;

namespace FieldPoints.PointManager.Revit
{
    /// <summary>
    /// The wrapped element is PointInstance. Each public edit writes to the instance first and then
    /// to the property, so the two stay in step when the parameter exists.
    /// </summary>
    public class FieldPointFamilyViewModel_Revit : FieldPointViewModel_Revit
    {
        /// <summary>
        /// Shared by all instances in the process. It maps each point category to the type names
        /// seen so far on point families of that category, and it only grows.
        /// </summary>
        private static IDictionary<FieldPointCategory, IList<string>> _newPointTypes;

        public FamilyInstance PointInstance { get; private set; }

        public override Element RevitElement => PointInstance;

        public override FieldPointInstanceType InstanceType => FieldPointInstanceType.Family;
        
        /// <summary>
        /// Records the instance, its category, its version and its point category, but reads no
        /// parameters. The other constructors chain here so that IsNewVersion is already correct
        /// when they read.
        /// </summary>
        public FieldPointFamilyViewModel_Revit(Document document,
                                               FamilyInstance pointInstance,
                                               FieldPointVersionType versionType = FieldPointVersionType.New,
                                               FieldPointCategory category = FieldPointCategory.Traditional) : base(document)
        {
            PointInstance = pointInstance;
            // A missing category or id gives -1, which is then cast to BuiltInCategory. For
            // example, an instance with a null Category gets (BuiltInCategory)(-1).
            RevitElementCategory = (BuiltInCategory)(pointInstance?.Category?.Id?.GetValue_Integer()).GetValueOrDefault(-1);
            VersionType = versionType;
            Category = category;
        }

        /// <summary>
        /// After chaining to the basic constructor, this hands every read to UpdatePoint.
        /// UpdatePoint assigns the instance, category and version again, with the same values.
        /// </summary>
        public FieldPointFamilyViewModel_Revit(Document document,
                                               FamilyInstance pointInstance,
                                               PointManagerCoordinateSystem coordinateSystem,
                                               int precision,
                                               LengthUnits units,
                                               FieldPointVersionType versionType = FieldPointVersionType.New,
                                               FieldPointCategory category = FieldPointCategory.Traditional) : this(document, pointInstance, versionType, category)
        {
            UpdatePoint(document, pointInstance, coordinateSystem, precision, units, versionType, category);
        }

        /// <summary>
        /// Reads a point nested inside parentInstance. It differs from UpdatePoint in three ways:
        /// the owner falls back to the parent, the host comes from the parent's type, and Nested is
        /// always true.
        /// </summary>
        public FieldPointFamilyViewModel_Revit(Document document,
                                               FamilyInstance pointInstance,
                                               FamilyInstance parentInstance,
                                               PointManagerCoordinateSystem coordinateSystem,
                                               int precision,
                                               LengthUnits units,
                                               FieldPointVersionType versionType = FieldPointVersionType.New,
                                               FieldPointCategory category = FieldPointCategory.Traditional) : this(document, pointInstance, versionType, category)
        {
            try
            {
                // This must come before UpdateCoordinates and UpdateDrillParameters, because both
                // copy _units onto the lengths they build.
                _units = units;

                // The transform origin is in Revit internal feet. A null transform gives the
                // origin (0, 0, 0), and each coordinate passes through roundNearZero so that tiny
                // float residue reads as exactly 0.
                var transform = pointInstance.GetTransform();
                InitialCoordinates = transform == null ? XYZ.Zero : new XYZ(roundNearZero(transform.Origin.X), roundNearZero(transform.Origin.Y), roundNearZero(transform.Origin.Z));


                // The new-version and old-version points store the same values under different
                // shared-parameter GUIDs. A missing parameter yields null rather than an
                // exception.
                string idString = IsNewVersion ? pointInstance.get_Parameter(PropDefs.BIMPro.m_point_id_new.Guid)?.AsString() : pointInstance.get_Parameter(PropDefs.BIMPro.m_point_id.Guid)?.AsString(); ;
                string pointDescription = IsNewVersion ? pointInstance.get_Parameter(PropDefs.BIMPro.m_point_description_new.Guid)?.AsString() : pointInstance.get_Parameter(PropDefs.BIMPro.m_point_description.Guid)?.AsString();
                string pointName = IsNewVersion ? pointInstance.get_Parameter(PropDefs.BIMPro.m_point_name_new.Guid)?.AsString() : pointInstance.get_Parameter(PropDefs.BIMPro.m_name.Guid)?.AsString();
                string pointStatus = IsNewVersion ? pointInstance.get_Parameter(PropDefs.BIMPro.m_point_status_new.Guid)?.AsString() : pointInstance.get_Parameter(PropDefs.BIMPro.m_point_status.Guid)?.AsString();
                // For a new-version point, the type is the name of its family type, or "None" when
                // it has no symbol. For an old-version point, the text parameter is parsed as
                // FieldPointType and shown as its description. Text that cannot be parsed falls
                // back to the enum's default value.
                string pointType = IsNewVersion ? pointInstance.Symbol?.Name ?? "None" : EnumExtensions.GetDescription((pointInstance.get_Parameter(PropDefs.BIMPro.m_point_type.Guid)?.AsString()).GetEnum<FieldPointType>().GetValueOrDefault());
                string ownerId = IsNewVersion ? pointInstance.get_Parameter(PropDefs.BIMPro.m_owner_id_new.Guid)?.AsString() : ParameterExtensions.GetPotentiallyDepricatedFamilyParameter(KeyDefs.BIMPro.FpOwnerId, pointInstance)?.AsString();
                string exportedDate = pointInstance.get_Parameter(PropDefs.BIMPro.m_point_exportdate.Guid)?.AsString();
                string pointLayer = pointInstance.get_Parameter(PropDefs.BIMPro.m_point_layer.Guid)?.AsString();
                string customParam1 = pointInstance.get_Parameter(PropDefs.BIMPro.m_point_custom_pointparameter_1.Guid)?.AsString();
                string customParam2 = pointInstance.get_Parameter(PropDefs.BIMPro.m_point_custom_pointparameter_2.Guid)?.AsString();
                string customParam3 = pointInstance.get_Parameter(PropDefs.BIMPro.m_point_custom_pointparameter_3.Guid)?.AsString();

                // When the point itself names no owner, the parent's UniqueId becomes the owner.
                if (string.IsNullOrEmpty(ownerId))
                {
                    ownerId = parentInstance.UniqueId.ToString();
                }

                // This converts the InitialCoordinates just set above, so it must run after them.
                UpdateCoordinates(coordinateSystem, precision);

                UpdateDrillParameters();

                UniqueId = PointInstance.UniqueId;
                int idParameter;
                // IdParameter keeps its previous value when the text is null or not an integer,
                // for example "12A".
                if (int.TryParse(idString, out idParameter))
                {
                    IdParameter = idParameter;
                }
                // Double quotes are stripped, so a stored value of 2" Sleeve shows as 2 Sleeve. A
                // null value stays null.
                Description = pointDescription?.Replace("\"", string.Empty);
                Name = pointName?.Replace("\"", string.Empty);
                Type = pointType;
                OwnerId = ownerId;
                Nested = true;
                ExportedDate = exportedDate;
                Layer = pointLayer;
                CustomParameter1 = customParam1;
                CustomParameter2 = customParam2;
                CustomParameter3 = customParam3;

                // Host becomes the family name, then " - " and the type name. For example, family
                // "Clevis Hanger" with type "Std" gives "Clevis Hanger - Std".
                if (parentInstance.Symbol != null)
                {
                    if (!string.IsNullOrEmpty(parentInstance.Symbol?.Family?.Name))
                    {
                        Host = parentInstance.Symbol.Family.Name;
                    }
                    if (!string.IsNullOrEmpty(parentInstance.Symbol?.Name))
                    {
                        Host += " - " + parentInstance.Symbol.Name;
                    }
                }
                // Any host containing "Hanger" in any letter case is grouped under "ITM Hangers".
                // Every other host uses the base grouping rule.
                if (!string.IsNullOrWhiteSpace(Host) && Host.Contains("Hanger", StringComparison.OrdinalIgnoreCase))
                {
                    GroupProperty = "ITM Hangers";
                }
                else
                {
                    GroupProperty = GetGroupPropertyValue();
                }

                // The stored text is matched back to a status by its description. ChangeStatus
                // writes the same form.
                Status = GetPointStatus(pointStatus);
                // This must run after Category is set, because the merged type names are filed
                // under Category.
                getPointTypes(document);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex, $"Failed to read Field Point parameters");
            }
        }

        /// <summary>
        /// Re-reads every property from pointInstance. It can be called again on an existing view
        /// model to refresh it after the model changes. Any exception is logged rather than thrown,
        /// which can leave properties partly updated.
        /// </summary>
        public void UpdatePoint(Document document,
                                FamilyInstance pointInstance,
                                PointManagerCoordinateSystem coordinateSystem,
                                int precision,
                                LengthUnits units,
                                FieldPointVersionType versionType = FieldPointVersionType.New,
                                FieldPointCategory category = FieldPointCategory.Traditional)
        {
            try
            {
                _units = units;

                PointInstance = pointInstance;

                RevitElementCategory = (BuiltInCategory)(pointInstance?.Category?.Id?.GetValue_Integer()).GetValueOrDefault(-1);
                VersionType = versionType;
                Category = category;

                // This is the same origin rule as the nested constructor: null gives (0, 0, 0),
                // and near-zero values are snapped to 0.
                var transform = PointInstance.GetTransform();
                InitialCoordinates = transform == null ? XYZ.Zero : new XYZ(roundNearZero(transform.Origin.X), roundNearZero(transform.Origin.Y), roundNearZero(transform.Origin.Z));


                string idString = IsNewVersion ? PointInstance.get_Parameter(PropDefs.BIMPro.m_point_id_new.Guid)?.AsString() : PointInstance.get_Parameter(PropDefs.BIMPro.m_point_id.Guid)?.AsString();
                string pointDescription = IsNewVersion ? PointInstance.get_Parameter(PropDefs.BIMPro.m_point_description_new.Guid)?.AsString() : PointInstance.get_Parameter(PropDefs.BIMPro.m_point_description.Guid)?.AsString();
                string pointName = IsNewVersion ? PointInstance.get_Parameter(PropDefs.BIMPro.m_point_name_new.Guid)?.AsString() : PointInstance.get_Parameter(PropDefs.BIMPro.m_name.Guid)?.AsString();
                string pointStatus = IsNewVersion ? PointInstance.get_Parameter(PropDefs.BIMPro.m_point_status_new.Guid)?.AsString() : PointInstance.get_Parameter(PropDefs.BIMPro.m_point_status.Guid)?.AsString();
                string pointType = IsNewVersion ? PointInstance.Symbol?.Name ?? "None" : EnumExtensions.GetDescription((PointInstance.get_Parameter(PropDefs.BIMPro.m_point_type.Guid)?.AsString()).GetEnum<FieldPointType>().GetValueOrDefault());
                string ownerId = IsNewVersion ? PointInstance.get_Parameter(PropDefs.BIMPro.m_owner_id_new.Guid)?.AsString() : ParameterExtensions.GetPotentiallyDepricatedFamilyParameter(KeyDefs.BIMPro.FpOwnerId, PointInstance)?.AsString();
                string exportedDate = PointInstance.get_Parameter(PropDefs.BIMPro.m_point_exportdate.Guid)?.AsString();
                string pointLayer = PointInstance.get_Parameter(PropDefs.BIMPro.m_point_layer.Guid)?.AsString();
                string customParam1 = PointInstance.get_Parameter(PropDefs.BIMPro.m_point_custom_pointparameter_1.Guid)?.AsString();
                string customParam2 = PointInstance.get_Parameter(PropDefs.BIMPro.m_point_custom_pointparameter_2.Guid)?.AsString();
                string customParam3 = PointInstance.get_Parameter(PropDefs.BIMPro.m_point_custom_pointparameter_3.Guid)?.AsString();

                // InitialCoordinates and _units are both assigned above, and this call needs both.
                UpdateCoordinates(coordinateSystem, precision);

                UpdateDrillParameters();

                UniqueId = PointInstance.UniqueId;
                int idParameter;
                if (int.TryParse(idString, out idParameter))
                {
                    IdParameter = idParameter;
                }
                Description = pointDescription?.Replace("\"", string.Empty);
                Name = pointName?.Replace("\"", string.Empty);
                Type = pointType;
                ExportedDate = exportedDate;
                Layer = pointLayer;
                CustomParameter1 = customParam1;
                CustomParameter2 = customParam2;
                CustomParameter3 = customParam3;
                OwnerId = ownerId;
                // OwnerId may hold either form of element reference. A numeric string is used as
                // an ElementId value, and anything else is treated as a UniqueId. For example,
                // "348211" goes through ElementIdUtils.New, while a UniqueId string goes to
                // GetElement(string).
                if (!string.IsNullOrEmpty(OwnerId))
                {
                    Element owner = null;
                    int ownerIdInt;
                    if (int.TryParse(OwnerId, out ownerIdInt))
                    {
                        owner = Document.GetElement(ElementIdUtils.New(ownerIdInt));
                    }
                    else
                    {
                        owner = Document.GetElement(OwnerId);
                    }
                    // A family-instance owner supplies "Family - Type" as the host. An owner that
                    // is a fabrication part supplies its fabrication family name. Any other owner,
                    // or none, leaves Host as it was.
                    var ownerInstance = owner as FamilyInstance;
                    if (ownerInstance != null)
                    {
                        if (ownerInstance.Symbol != null)
                        {
                            if (!string.IsNullOrEmpty(ownerInstance.Symbol?.Family?.Name))
                            {
                                Host = ownerInstance.Symbol.Family.Name;
                            }
                            if (!string.IsNullOrEmpty(ownerInstance.Symbol?.Name))
                            {
                                Host += " - " + ownerInstance.Symbol.Name;
                            }
                        }
                    }
                    else
                    {
                        var fabricationPart = owner as FabricationPart;
                        if (fabricationPart != null)
                        {
                            Host = fabricationPart.GetFabPartFamilyName();
                        }
                    }
                }
                // A point counts as nested exactly when a host name was found, unlike the nested
                // constructor, which forces true.
                Nested = !string.IsNullOrWhiteSpace(Host);
                if (!string.IsNullOrWhiteSpace(Host) && Host.Contains("Hanger", StringComparison.OrdinalIgnoreCase))
                {
                    GroupProperty = "ITM Hangers";
                }
                else
                {
                    GroupProperty = GetGroupPropertyValue();
                }

                Status = GetPointStatus(pointStatus);
                getPointTypes(document);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex, $"Failed to read Field Point parameters");
            }
        }

        /// <summary>
        /// A blank name is ignored entirely. Otherwise the cached Name changes even if the instance
        /// lacks the name parameter.
        /// </summary>
        public override void ChangeName(string newName)
        {
            if (!string.IsNullOrWhiteSpace(newName))
            {
                var nameParam = IsNewVersion ? PointInstance.get_Parameter(PropDefs.BIMPro.m_point_name_new.Guid) : PointInstance.get_Parameter(PropDefs.BIMPro.m_name.Guid);

                if (nameParam != null)
                {
                    nameParam.SetParameterValue(newName);
                }

                Name = newName;
            }
        }

        /// <summary>
        /// Unlike ChangeName, this accepts null or empty text and writes it through.
        /// </summary>
        public override void ChangeDescription(string newDescription)
        {
            var descriptionParam = IsNewVersion ? PointInstance.get_Parameter(PropDefs.BIMPro.m_point_description_new.Guid) : PointInstance.get_Parameter(PropDefs.BIMPro.m_point_description.Guid);

            if (descriptionParam != null)
            {
                descriptionParam.SetParameterValue(newDescription);
            }

            Description = newDescription;
        }

        /// <summary>
        /// Blank names and "None" in any letter case are rejected. "None" is the placeholder shown
        /// for a point without a type.
        /// </summary>
        public override void ChangeType(string newType)
        {
            if (!string.IsNullOrWhiteSpace(newType) && !string.Equals(newType, "None", StringComparison.OrdinalIgnoreCase))
            {
                if (IsNewVersion)
                {
                    if (PointInstance.Symbol != null)
                    {
                        // For new-version points, a name that matches another type of the family
                        // switches this point to that type. Any other name renames the family type
                        // itself, so every instance of that type is affected and not just this point.
                        var existingSymbolId = PointInstance.Symbol.Family.GetFamilySymbolIds().FirstOrDefault(id => Document.GetElement(id)?.Name == newType);
                        // A null id means no type of this family has that name. In that case the
                        // current type is renamed instead.
                        if (existingSymbolId != null)
                        {
                            // When the name already matches the current type, nothing in the model
                            // changes.
                            if (!existingSymbolId.Equals(PointInstance.Symbol.Id))
                            {
                                PointInstance.ChangeTypeId(existingSymbolId);
                            }
                        }
                        else
                        {
                            PointInstance.Symbol.Name = newType;
                        }
                        // Robotics points take drill size from their type, so a type switch or
                        // rename must refresh DrillDiameter and DrillDepth.
                        if (Category == FieldPointCategory.BrateRioRobotics)
                        {
                            UpdateDrillParameters();
                        }
                    }
                }
                else
                {
                    // Old-version points keep their type as a plain text parameter. Changing it
                    // does not touch the family type.
                    var typeParam = PointInstance.get_Parameter(PropDefs.BIMPro.m_point_type.Guid);

                    if (typeParam != null)
                    {
                        typeParam.SetParameterValue(newType);
                    }
                }

                Type = newType;
            }
        }

        /// <summary>
        /// The description text is written, not the enum name. GetPointStatus maps that text back
        /// when the point is read again.
        /// </summary>
        public override void ChangeStatus(FieldPointStatus newStatus)
        {
            var statusParam = IsNewVersion ? PointInstance.get_Parameter(PropDefs.BIMPro.m_point_status_new.Guid) : PointInstance.get_Parameter(PropDefs.BIMPro.m_point_status.Guid);

            if (statusParam != null)
            {
                statusParam.SetParameterValue(newStatus.GetDescription());
            }

            Status = newStatus;
        }

        /// <summary>
        /// The exported date, layer and custom parameters share one GUID in both versions, so these
        /// setters ignore IsNewVersion.
        /// </summary>
        public override void ChangeExportedDate(string newExportedDate)
        {
            var exportedDateParam = PointInstance.get_Parameter(PropDefs.BIMPro.m_point_exportdate.Guid);

            if (exportedDateParam != null)
            {
                exportedDateParam.SetParameterValue(newExportedDate);
            }

            ExportedDate = newExportedDate;
        }

        public override void ChangeLayer(string newLayer)
        {
            var layerParam = PointInstance.get_Parameter(PropDefs.BIMPro.m_point_layer.Guid);

            if (layerParam != null)
            {
                layerParam.SetParameterValue(newLayer);
            }

            Layer = newLayer;
        }

        /// <summary>
        /// Each of the three custom setters writes through when the parameter exists and always
        /// updates the cached value.
        /// </summary>
        public override void ChangeCustomParam1(string newCustomParam1)
        {
            var cstParam1 = PointInstance.get_Parameter(PropDefs.BIMPro.m_point_custom_pointparameter_1.Guid);
            if (cstParam1 != null)
            {
                cstParam1.SetParameterValue(newCustomParam1);
            }

            CustomParameter1 = newCustomParam1;
        }

        public override void ChangeCustomParam2(string newCustomParam2)
        {
            var cstParam2 = PointInstance.get_Parameter(PropDefs.BIMPro.m_point_custom_pointparameter_2.Guid);
            if (cstParam2 != null)
            {
                cstParam2.SetParameterValue(newCustomParam2);
            }

            CustomParameter2 = newCustomParam2;
        }

        public override void ChangeCustomParam3(string newCustomParam3)
        {
            var cstParam3 = PointInstance.get_Parameter(PropDefs.BIMPro.m_point_custom_pointparameter_3.Guid);
            if (cstParam3 != null)
            {
                cstParam3.SetParameterValue(newCustomParam3);
            }

            CustomParameter3 = newCustomParam3;
        }

        /// <summary>
        /// New-version points offer the cached type names for their category once any have been
        /// collected. All other cases use the base list.
        /// </summary>
        protected override IList<string> GetAvailablePointTypes()
        {
            IList<string> types;

            if (IsNewVersion && _newPointTypes != null && _newPointTypes.TryGetValue(Category, out types))
            {
                return types;
            }

            return base.GetAvailablePointTypes();
        }

        /// <summary>
        /// Merges the type names of this point's family into the shared list for Category. Names
        /// already present are skipped, and nothing is removed. For example, a cache of [A, B] with
        /// a family of types B and C becomes [A, B, C].
        /// </summary>
        private void getPointTypes(Document document)
        {
            bool typesUpdated = false;
            if (_newPointTypes == null)
            {
                _newPointTypes = new Dictionary<FieldPointCategory, IList<string>>();
            }

            // This reads PointInstance.Symbol without a null check, so it needs a point that has a
            // type.
            var symbolIds = PointInstance.Symbol.Family.GetFamilySymbolIds();
            if (symbolIds != null && symbolIds.Any())
            {
                IList<string> typeNames;
                if (!_newPointTypes.TryGetValue(Category, out typeNames))
                {
                    typeNames = new List<string>();
                }

                foreach (var symbolId in symbolIds)
                {
                    var element = document.GetElement(symbolId);
                    if (element != null)
                    {
                        // The duplicate check compares names exactly, so "Type A" and "type a" are
                        // kept as two entries.
                        if (!typeNames.Contains(element.Name))
                        {
                            typesUpdated = true;
                            typeNames.Add(element.Name);
                        }
                    }
                }

                // Listeners are told only when at least one name was added. This avoids refreshing
                // the type list on every point read.
                if (typesUpdated)
                {
                    _newPointTypes[Category] = typeNames;
                    NotifyPropertyChanged("AvailablePointTypes");
                }
            }
        }

        /// <summary>
        /// Values smaller in magnitude than 1e-12 become 0. For example, 3e-13 gives 0 while -5e-12
        /// is returned unchanged.
        /// </summary>
        private double roundNearZero(double valueToCheck)
        {
            if (Math.Abs(valueToCheck) < 0.000000000001)
            {
                return 0;
            }
            return valueToCheck;
        }

        /// <summary>
        /// Only BrateRioRobotics points read drill size from their type. All others, or a point with
        /// no symbol, get 0. Values are read in decimal feet and then shown in the current units.
        /// </summary>
        private void UpdateDrillParameters()
        {
            double drillDiameter = 0.0;
            double drillDepth = 0.0;
            if (Category == FieldPointCategory.BrateRioRobotics)
            {
                var symbol = PointInstance.Symbol;
                if (symbol != null)
                {
                    drillDiameter = symbol.LookupParameter("m_Drill_Diameter")?.AsDouble() ?? 0.0;
                    drillDepth = symbol.LookupParameter("m_Drill_Depth")?.AsDouble() ?? 0.0;
                }
            }
            // The value is built in decimal feet, Revit's internal length unit, and then switched
            // to _units for display. _units must be assigned before this runs.
            DrillDiameter = new Length(drillDiameter, LengthUnits.DecimalFeet);
            DrillDiameter.Units = _units;

            DrillDepth = new Length(drillDepth, LengthUnits.DecimalFeet);
            DrillDepth.Units = _units;
        }
    }
}
