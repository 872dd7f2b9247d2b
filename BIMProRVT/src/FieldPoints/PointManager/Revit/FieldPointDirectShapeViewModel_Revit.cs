/*
 * Presents one field point that lives inside a DirectShape hanger, where the hanger's point list
 * is stored as JSON text in a parameter on that element. The constructor copies a single PointData
 * record into the inherited view-model properties. Each Change method reads the JSON list from the
 * hanger's points parameter, edits the entry whose Id equals IdParameter, writes the whole list
 * back, and then sets the in-memory property. Name and description edits also go to a per-point
 * shared parameter when the point Id is 0, 1 or 2. DeletePointData marks the point inactive in
 * both the hanger settings and the stored list, then applies the hanger settings cache. These
 * writes modify the Revit document, so callers must have a transaction open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Utils;
using DirectShapeControl.Utils.Cache;
using ObroLix.HELPERS.Creation;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;
using Newtonsoft.Json;

namespace FieldPoints.PointManager.Revit
{
    /// <summary>
    /// The point is reported as nested, owned by the hanger through its UniqueId, and its category
    /// and Type text are fixed.
    /// </summary>
    public class FieldPointDirectShapeViewModel_Revit : FieldPointViewModel_Revit
    {
        /// <summary>
        /// Parameter supplied by the creator. Only DeletePointData reads and rewrites the full list
        /// through it; the Change methods look the points parameter up on the hanger each time
        /// instead.
        /// </summary>
        private readonly Autodesk.Revit.DB.Parameter _pointsDataParameter;
        /// <summary>
        /// This is the caller's own list object, not a copy. DeletePointData clears and refills it
        /// in place, so any other holder of the same list sees the refreshed contents.
        /// </summary>
        private readonly List<PointData> _allPointsData;

        /// <summary>
        /// The Revit element instance.
        /// </summary>
        public Autodesk.Revit.DB.DirectShape HangerInstance { get; private set; }

        /// <summary>
        /// The Revit element instance.
        /// </summary>
        public override Element RevitElement => HangerInstance;

        /// <summary>
        /// Get the instance type for this point.
        /// </summary>
        public override FieldPointInstanceType InstanceType => FieldPointInstanceType.DirectShape;

        /// <summary>
        /// hangerInstance must not be null. Category lookup tolerates null, but the UniqueId reads
        /// further down dereference it directly. pointData and its Point must also be non-null.
        /// </summary>
        public FieldPointDirectShapeViewModel_Revit(
            Document document,
            Autodesk.Revit.DB.DirectShape hangerInstance,
            Autodesk.Revit.DB.Parameter pointsDataParameter,
            List<PointData> allPointsData,
            PointData pointData,
            PointManagerCoordinateSystem coordinateSystem,
            int precision,
            LengthUnits units)
            : base(document)
        {
            HangerInstance = hangerInstance;
            // The pattern match yields the category id only when the hanger, its category and the
            // id all exist; otherwise the category is INVALID.
            RevitElementCategory = HangerInstance?.Category?.Id?.GetValue_Integer() is { } id ? (BuiltInCategory)id : BuiltInCategory.INVALID;
            VersionType = FieldPointVersionType.New;
            UniqueId = PointManagerHelper.GenerateItemGuid(HangerInstance.UniqueId, pointData.Id);
            // Must be set before the drill lengths at the end of the constructor, which are built
            // in these units.
            _units = units;
            _pointsDataParameter = pointsDataParameter;
            _allPointsData = allPointsData;

            // IdParameter holds the point's Id inside the hanger's list. ChangeName,
            // ChangeDescription and DeletePointData treat -1 as "no point" and do nothing.
            IdParameter = pointData.Id;
            Name = pointData.Name;
            Description = pointData.Description;
            Type = "Hanger Point";
            Category = FieldPointCategory.DirectShape;
            OwnerId = hangerInstance.UniqueId;
            Nested = true;
            ExportedDate = pointData.ExportedDate;
            Layer = pointData.Layer;
            CustomParameter1 = pointData.CustomParameter1;
            CustomParameter2 = pointData.CustomParameter2;
            CustomParameter3 = pointData.CustomParameter3;
            // The raw stored coordinates are kept before UpdateCoordinates runs with the given
            // coordinate system and precision.
            InitialCoordinates = new XYZ(pointData.Point.X, pointData.Point.Y, pointData.Point.Z);
            UpdateCoordinates(coordinateSystem, precision);

            // Use the hangers name parameter for the host element name property.
            var hangerNameParameter = hangerInstance.get_Parameter(PropDefs.BIMPro.m_hanger_name.Guid);

            // If the hanger lacks the name parameter, Host keeps whatever value the base class
            // gave it.
            if (hangerNameParameter != null)
            {
                Host = hangerNameParameter.AsString();
            }

            // The stored status is text. GetPointStatus turns it into the enum used by the view
            // model.
            Status = GetPointStatus(pointData.Status);
            GroupProperty = GetGroupPropertyValue();
            // Drill sizes are not read from PointData; they start as zero lengths in the view
            // model's units.
            DrillDiameter = new Length(0, _units);
            DrillDepth = new Length(0, _units);
        }

        #region Overrides of FieldPointViewModel_Revit

        /// <summary>
        /// The JSON update and the named-parameter update are independent. If the stored list is
        /// empty or has no matching Id, the named parameter and Name are still updated.
        /// </summary>
        public override void ChangeName(string newName)
        {
            // With IdParameter at -1, nothing is written and Name is left unchanged.
            if (IdParameter != -1)
            {
                var pointsParameter = HangerInstance.get_Parameter(PropDefs.BIMPro.m_hanger_points.Guid);
                var data = pointsParameter?.AsString();

                if (!string.IsNullOrEmpty(data))
                {
                    // The whole list is rebuilt and written back so the other points survive. For
                    // example, with stored Ids 0, 1 and 2 and IdParameter 1, only the second
                    // entry's Name changes.
                    var pointData = JsonConvert.DeserializeObject<List<PointData>>(data);

                    if (pointData != null)
                    {
                        // If Ids repeat, only the first matching entry is edited.
                        var pointDataModel = pointData.FirstOrDefault(p => p.Id == IdParameter);

                        if (pointDataModel != null)
                        {
                            pointDataModel.Name = newName;

                            data = JsonConvert.SerializeObject(pointData);

                            if (!string.IsNullOrEmpty(data))
                            {
                                pointsParameter.SetParameterValue(data);
                            }
                        }
                    }
                }

                // Update named point on hanger, if point is associated to family parameter.
                if (_hangerPointNames.TryGetValue(IdParameter, out var v))
                {
                    // Only Ids 0 to 2 have a dedicated name parameter: Id 1 maps to
                    // m_hanger_point_2_name, while Id 3 has no entry and is skipped.
                    var hangerPointParameter = HangerInstance.get_Parameter(v.Guid);

                    // Hangers whose family lacks that parameter return null here, and the write is
                    // skipped.
                    hangerPointParameter?.SetParameterValue(newName);
                }

                // Name is set after the parameter writes, whether or not those writes happened.
                Name = newName;
            }
        }

        /// <summary>
        /// Same flow as ChangeName, applied to the description field and the per-point description
        /// parameters.
        /// </summary>
        public override void ChangeDescription(string newDescription)
        {
            if (IdParameter != -1)
            {
                var pointsParameter = HangerInstance.get_Parameter(PropDefs.BIMPro.m_hanger_points.Guid);
                var data = pointsParameter?.AsString();

                if (!string.IsNullOrEmpty(data))
                {
                    var pointData = JsonConvert.DeserializeObject<List<PointData>>(data);

                    if (pointData != null)
                    {
                        var pointDataModel = pointData.FirstOrDefault(p => p.Id == IdParameter);

                        if (pointDataModel != null)
                        {
                            pointDataModel.Description = newDescription;

                            data = JsonConvert.SerializeObject(pointData);

                            if (!string.IsNullOrEmpty(data))
                            {
                                pointsParameter.SetParameterValue(data);
                            }
                        }
                    }
                }

                // Update point on hanger, if point is associated to family parameter.
                if (_hangerPointDescriptions.TryGetValue(IdParameter, out var v))
                {
                    // Ids 0 to 2 map to the point 1 to point 3 description parameters; any other
                    // Id writes only the JSON list.
                    var hangerPointParameter = HangerInstance.get_Parameter(v.Guid);

                    hangerPointParameter?.SetParameterValue(newDescription);
                }

                Description = newDescription;
            }
        }

        /// <summary>
        /// Left empty on purpose: a hanger point keeps the fixed Type set in the constructor, and
        /// nothing is written.
        /// </summary>
        public override void ChangeType(string newType)
        {
        }

        /// <summary>
        /// This method has no -1 guard. With IdParameter at -1 the lookup matches only a stored
        /// entry whose Id is -1, and Status still changes in memory.
        /// </summary>
        public override void ChangeStatus(FieldPointStatus newStatus)
        {
            var pointsParameter = HangerInstance.get_Parameter(PropDefs.BIMPro.m_hanger_points.Guid);
            var data = pointsParameter?.AsString();

            if (!string.IsNullOrEmpty(data))
            {
                var pointData = JsonConvert.DeserializeObject<List<PointData>>(data);

                if (pointData != null)
                {
                    var pointDataModel = pointData.FirstOrDefault(p => p.Id == IdParameter);

                    if (pointDataModel != null)
                    {
                        // Status is stored as the enum's description text. This is the text the
                        // constructor later hands to GetPointStatus when the point is reloaded.
                        pointDataModel.Status = newStatus.GetDescription();

                        data = JsonConvert.SerializeObject(pointData);

                        if (!string.IsNullOrEmpty(data))
                        {
                            pointsParameter.SetParameterValue(data);
                        }
                    }
                }
            }

            // Set even when the points parameter is missing or empty, so the view model can differ
            // from what is stored.
            Status = newStatus;
        }

        /// <summary>
        /// The date is stored as the given string, with no parsing or format check.
        /// </summary>
        public override void ChangeExportedDate(string newExportedDate)
        {
            var pointsParameter = HangerInstance.get_Parameter(PropDefs.BIMPro.m_hanger_points.Guid);
            var data = pointsParameter?.AsString();

            if (!string.IsNullOrEmpty(data))
            {
                var pointData = JsonConvert.DeserializeObject<List<PointData>>(data);

                if (pointData != null)
                {
                    var pointDataModel = pointData.FirstOrDefault(p => p.Id == IdParameter);

                    if (pointDataModel != null)
                    {
                        // Only this entry's date changes; the rest of the list is serialized back
                        // unchanged.
                        pointDataModel.ExportedDate = newExportedDate;

                        data = JsonConvert.SerializeObject(pointData);

                        if (!string.IsNullOrEmpty(data))
                        {
                            pointsParameter.SetParameterValue(data);
                        }
                    }
                }
            }

            ExportedDate = newExportedDate;
        }

        /// <summary>
        /// Same read-modify-write of the JSON list as the other Change methods, applied to the
        /// layer.
        /// </summary>
        public override void ChangeLayer(string newLayer)
        {
            var pointsParameter = HangerInstance.get_Parameter(PropDefs.BIMPro.m_hanger_points.Guid);
            var data = pointsParameter?.AsString();

            if (!string.IsNullOrEmpty(data))
            {
                var pointData = JsonConvert.DeserializeObject<List<PointData>>(data);

                if (pointData != null)
                {
                    var pointDataModel = pointData.FirstOrDefault(p => p.Id == IdParameter);

                    if (pointDataModel != null)
                    {
                        pointDataModel.Layer = newLayer;

                        data = JsonConvert.SerializeObject(pointData);

                        if (!string.IsNullOrEmpty(data))
                        {
                            pointsParameter.SetParameterValue(data);
                        }
                    }
                }
            }

            // Layer changes in memory even if no stored entry matched.
            Layer = newLayer;
        }

        /// <summary>
        /// Writes CustomParameter1 into the matching JSON entry, then sets the property.
        /// </summary>
        public override void ChangeCustomParam1(string newCustomParam1)
        {
            var pointsParameter = HangerInstance.get_Parameter(PropDefs.BIMPro.m_hanger_points.Guid);
            var data = pointsParameter?.AsString();

            if (!string.IsNullOrEmpty(data))
            {
                var pointData = JsonConvert.DeserializeObject<List<PointData>>(data);

                if (pointData != null)
                {
                    var pointDataModel = pointData.FirstOrDefault(p => p.Id == IdParameter);

                    if (pointDataModel != null)
                    {
                        pointDataModel.CustomParameter1 = newCustomParam1;

                        data = JsonConvert.SerializeObject(pointData);

                        if (!string.IsNullOrEmpty(data))
                        {
                            pointsParameter.SetParameterValue(data);
                        }
                    }
                }
            }

            CustomParameter1 = newCustomParam1;
        }

        /// <summary>
        /// Same pattern as ChangeCustomParam1, for the second custom field.
        /// </summary>
        public override void ChangeCustomParam2(string newCustomParam2)
        {
            var pointsParameter = HangerInstance.get_Parameter(PropDefs.BIMPro.m_hanger_points.Guid);
            var data = pointsParameter?.AsString();

            if (!string.IsNullOrEmpty(data))
            {
                var pointData = JsonConvert.DeserializeObject<List<PointData>>(data);

                if (pointData != null)
                {
                    var pointDataModel = pointData.FirstOrDefault(p => p.Id == IdParameter);

                    if (pointDataModel != null)
                    {
                        pointDataModel.CustomParameter2 = newCustomParam2;

                        data = JsonConvert.SerializeObject(pointData);

                        if (!string.IsNullOrEmpty(data))
                        {
                            pointsParameter.SetParameterValue(data);
                        }
                    }
                }
            }

            CustomParameter2 = newCustomParam2;
        }

        /// <summary>
        /// Same pattern as ChangeCustomParam1, for the third custom field.
        /// </summary>
        public override void ChangeCustomParam3(string newCustomParam3)
        {
            var pointsParameter = HangerInstance.get_Parameter(PropDefs.BIMPro.m_hanger_points.Guid);
            var data = pointsParameter?.AsString();

            if (!string.IsNullOrEmpty(data))
            {
                var pointData = JsonConvert.DeserializeObject<List<PointData>>(data);

                if (pointData != null)
                {
                    var pointDataModel = pointData.FirstOrDefault(p => p.Id == IdParameter);

                    if (pointDataModel != null)
                    {
                        pointDataModel.CustomParameter3 = newCustomParam3;

                        data = JsonConvert.SerializeObject(pointData);

                        if (!string.IsNullOrEmpty(data))
                        {
                            pointsParameter.SetParameterValue(data);
                        }
                    }
                }
            }

            CustomParameter3 = newCustomParam3;
        }

        /// <summary>
        /// The point is never removed. It is marked inactive both in the hanger settings and in the
        /// point list stored on the hanger. Both copies are then written back.
        /// </summary>
        public void DeletePointData()
        {
            // A point with Id -1 has nothing stored to deactivate, and the cache is not applied
            // either.
            if (IdParameter != -1)
            {
                // The hanger settings hold their own FieldPoints collection, separate from the
                // JSON list in the points parameter. Both must be flagged.
                var hangerSettings = HangerParametersUtils.GetHangerProperties(HangerInstance);

                if (hangerSettings?.FieldPoints != null)
                {
                    var pointData = hangerSettings.FieldPoints.FirstOrDefault(f => f.Id == IdParameter);

                    if (pointData != null)
                    {
                        // The entry stays in the collection; only its IsActive flag changes.
                        pointData.IsActive = false;
                    }
                }

                // Like the Change methods, the list passed to the constructor is first refreshed
                // from the parameter so that later edits are kept.
                var storedData = _pointsDataParameter?.AsString();
                // An empty or missing value gives null, which leaves the list from the constructor
                // untouched.
                var storedPoints = string.IsNullOrEmpty(storedData) ? null : JsonConvert.DeserializeObject<List<PointData>>(storedData);

                if (_allPointsData != null && storedPoints != null)
                {
                    // The list is refilled rather than replaced because the field is readonly and
                    // the list object is shared with the caller.
                    _allPointsData.Clear();
                    _allPointsData.AddRange(storedPoints);
                }

                if (_allPointsData != null && _allPointsData.Any())
                {
                    var pointData = _allPointsData.FirstOrDefault(f => f.Id == IdParameter);

                    if (pointData != null)
                    {
                        pointData.IsActive = false;
                        // The list is serialized and written back only when the point was found in
                        // it.
                        _pointsDataParameter?.Set(JsonConvert.SerializeObject(_allPointsData));
                    }
                }

                // Settings are written back even if FieldPoints held no matching entry; in that
                // case they are unchanged.
                if (hangerSettings != null)
                {
                    HangerParametersUtils.SetHangerProperties(HangerInstance, hangerSettings);
                }

                // Runs after both writes so the cache for this document reflects the deactivated
                // point.
                HangerSettingsCache.Instance(Document).ApplyCache();
            }
        }

        #endregion

        /// <summary>
        /// Get hanger name information from parameter names; For retrieving on hanger directly.
        /// </summary>
        private static readonly Dictionary<int, SharedParameterDefinition> _hangerPointNames = new Dictionary<int, SharedParameterDefinition>
        {
            {0, PropDefs.BIMPro.m_hanger_point_1_name},
            {1, PropDefs.BIMPro.m_hanger_point_2_name},
            {2, PropDefs.BIMPro.m_hanger_point_3_name}
        };

        /// <summary>
        /// Get hanger description information from parameter names; For retrieving on hanger directly.
        /// </summary>
        private static readonly Dictionary<int, SharedParameterDefinition> _hangerPointDescriptions = new Dictionary<int, SharedParameterDefinition>
        {
            {0, PropDefs.BIMPro.m_hanger_point_1_description},
            {1, PropDefs.BIMPro.m_hanger_point_2_description},
            {2, PropDefs.BIMPro.m_hanger_point_3_description}
        };
    }
}
