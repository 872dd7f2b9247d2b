/*
 * Reads and writes hanger data kept as JSON in Revit parameters: hanger settings (cached per
 * document by UniqueId), rod points, and the lists of hangers aligned to each element named in
 * MepIds. SetHangerProperties is the main write path. It reads the old settings before updating
 * the cache, rebuilds the rod-point list from the field points, and diffs old and new MepIds to
 * call AddDirectAlignmentStatus or RemoveDirectAlignmentStatus. Those two load an element's
 * aligned model, change its hanger list and save it, on the element itself or in a map on the link
 * instance.
 */
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;

using DirectShapeControl.Model;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Static;
using DirectShapeControl.Utils.Cache;

using BradeLia.Revit.PropertyData;

using Newtonsoft.Json;

namespace DirectShapeControl.Utils
{
    /// <summary>
    /// Stores hanger settings, rod point JSON and hanger-to-MEP alignment links. Alignment links
    /// for linked GalriNix live on the RevitLinkInstance, because elements in linked models can't be
    /// edited.
    /// </summary>
    internal static class HangerParametersUtils
    {
        /// <summary>
        /// The old settings must be read before the cache update, because GetHangerProperties reads
        /// that same cache and the MepIds diff below compares against them.
        /// </summary>
        internal static void SetHangerProperties(this DirectShape hanger, HangerSettings settings)
        {
            var oldProperties = hanger.GetHangerProperties();
            HangerSettingsCache.Instance(hanger.Document).UpdateHangerSettings(hanger.UniqueId, settings);
            // Rod points are rewritten only when field points are given and every one is valid.
            // Otherwise the stored point JSON stays as it was.
            if (settings.FieldPoints != null)
            {
                if (settings.FieldPoints.All(p => p.IsValid))
                {
                    var pointsData = hanger.GetRodsPointData();
                    var updated = new List<PointData>();
                    foreach (var fieldPoint in settings.FieldPoints)
                    {
                        var fieldHardware = string.Empty;
                        // The field point's Id is used as an index into the rods or trapeze wires.
                        // An index outside the list leaves the description empty.
                        if (settings is IHasRods fpModel)
                        {
                            var rod = fpModel.RodsData.ElementAtOrDefault(fieldPoint.Id);
                            if (rod != null)
                            {
                                fieldHardware = rod.GetRodTopHardwareDescription();
                            }
                        }
                        else if (settings is IWireBased)
                        {
                            if (settings is IWireBased wb)
                            {
                                var wire = wb.TrapezeWireModels.ElementAtOrDefault(fieldPoint.Id);
                                if (wire != null)
                                {
                                    fieldHardware = wire.GetRodTopHardwareDescription();
                                }
                            }

                        }

                        // Inactive field points never reach updated. Because updated replaces the
                        // whole stored list, their stored points are dropped on save.
                        if (!fieldPoint.IsActive) continue;
                        // A stored point with the same Id is changed in place and kept. Otherwise
                        // a new one is built from the hardware text and the settings' system
                        // abbreviation.
                        var point = pointsData.FirstOrDefault(p => p.Id == fieldPoint.Id);
                        if (point != null)
                        {
                            point.Point = fieldPoint.IsValid ? fieldPoint.Point : System.Numerics.Vector3.Zero;
                            point.Description = fieldHardware;
                        }
                        else
                        {
                            point = fieldPoint.ToPointData(fieldHardware, settings.SystemAbbreviation);
                        }

                        if (point != null)
                        {
                            updated.Add(point);
                        }
                    }

                    // When no field point is active, nothing is written and the old points remain.
                    if(updated.Any())
                        hanger.SetRodsPointData(updated);
                }
            }

            // When the old settings have no MepIds, nothing is linked or unlinked, even if the new
            // settings list some. Example: old {A, B} and new {B, C} call
            // RemoveDirectAlignmentStatus for A and AddDirectAlignmentStatus for C.
            if (oldProperties.MepIds != null)
            {
                // Unlinks GalriNix dropped from the settings and links newly added ones. GalriNix kept in
                // both lists are left as they are.
                var toRemove = oldProperties.MepIds.Where(mepId => !settings.MepIds.Contains(mepId));
                var documentInfo = HangerUtils.GetDocumentInfo(hanger, settings);
                foreach (var id in toRemove)
                {
                    RemoveDirectAlignmentStatus(hanger, id, documentInfo);
                }

                var toAdd = settings.MepIds.Where(mepId => !oldProperties.MepIds.Contains(mepId));
                foreach (var id in toAdd)
                {
                    AddDirectAlignmentStatus(hanger, id, documentInfo);
                }
            }
        }

        /// <summary>
        /// Stores the whole list as one JSON string, replacing earlier points. If the hanger lacks
        /// the parameter, the call does nothing.
        /// </summary>
        internal static void SetRodsPointData(this DirectShape hanger, List<PointData> pointsData)
        {
            var parameter = DirectShapeParameters.HangerSettingsParameters.GetHangerParameter(hanger, PropDefs.BIMPro.m_hanger_points.PropertyName);
            parameter?.Set(JsonConvert.SerializeObject(pointsData));
        }
        
        /// <summary>
        /// Returns an empty list when the parameter is missing or empty.
        /// </summary>
        internal static List<PointData> GetRodsPointData(this DirectShape hanger)
        {
            var json = DirectShapeParameters.HangerSettingsParameters.GetHangerParameter(hanger, PropDefs.BIMPro.m_hanger_points.PropertyName)?.AsString();
            
            return !string.IsNullOrEmpty(json) 
                ? JsonConvert.DeserializeObject<List<PointData>>(json) 
                : new List<PointData>();
        }


        /// <summary>
        /// Checks the cache first, by UniqueId. On a miss, it parses the stored settings JSON,
        /// refreshing rod diameters for rod-based settings, or falls back to default trapeze
        /// settings. The cache then receives settings.Clone(), not the instance returned to the
        /// caller.
        /// </summary>
        internal static HangerSettings GetHangerProperties(this DirectShape hanger)
        {
            var cache = HangerSettingsCache.Instance(hanger.Document);
            var cachedSettings = cache.GetHangerSettings(hanger.UniqueId);
            if (cachedSettings != null)
            {
                return cachedSettings;
            }

            var json = PropDefs.BIMPro.directShapeProperties.RetrieveProperty(hanger)?.AsString() ?? string.Empty;
            HangerSettings settings;
            if (!string.IsNullOrEmpty(json))
            {
                settings = HangerSettings.ParseJson(json);
                if (settings is IHasRods model)
                {
                    model.RefreshRodsDiameters();
                }
            }
            else
            {
                settings = TrapezeHangerSettings.GetDefault();
            }
            cache.AddHangerSettings(hanger.UniqueId, settings.Clone());
            return settings;
        }

        /// <summary>
        /// A host element is read from its own parameter. A linked element is looked up by UniqueId
        /// in the map on the link instance. Both paths fall back to AlignedModel.GetDefault(). A
        /// linked model is read from a freshly deserialized map, so changes to it persist only when
        /// the map is written back.
        /// </summary>
        internal static AlignedModel GetAlignedProperties(this Element element, HangerDocumentInfo documentInfo)
        {
            if (!documentInfo.IsLinked)
            {
                var param = element.LookupParameter(Constants.Names.ALIGNED_ELEMENTS_PROPERTIES);

                if (param != null)
                {
                    var json = param.AsString();
                    if (!string.IsNullOrEmpty(json))
                    {
                        return JsonConvert.DeserializeObject<AlignedModel>(json);
                    }
                }
                return AlignedModel.GetDefault();
            }
            var linkedModel = GetLinkedAlignedProperties(documentInfo.LinkInstance);
            if (linkedModel.AlignedModels.ContainsKey(element.UniqueId))
            {
                return linkedModel.AlignedModels[element.UniqueId];
            }
            return AlignedModel.GetDefault();
        }

        /// <summary>
        /// Throws ArgumentException when the element has no alignment parameter. For an unlinked
        /// element without it, the add and remove methods below therefore throw.
        /// </summary>
        internal static void SetAlignedProperties(this Element element, AlignedModel properties)
        {
            var param = element.LookupParameter(Constants.Names.ALIGNED_ELEMENTS_PROPERTIES);
            if (param == null)
            {
                throw new System.ArgumentException("Element is not alignable for hanger");
            }
            param.Set(JsonConvert.SerializeObject(properties));
        }

        /// <summary>
        /// Deserializes the link instance's map from element UniqueId to aligned model. Returns a
        /// default map when the property is missing or empty.
        /// </summary>
        internal static LinkedAlignedModel GetLinkedAlignedProperties(this RevitLinkInstance element)
        {
            var param = PropDefs.BIMPro.m_hanger_linked_alignment_properties.RetrieveProperty(element);
            if (param != null)
            {
                var json = param.AsString();
                if (!string.IsNullOrEmpty(json))
                {
                    return JsonConvert.DeserializeObject<LinkedAlignedModel>(json);
                }
            }
            return LinkedAlignedModel.GetDefault();
        }

        /// <summary>
        /// Adds the hanger's UniqueId to the element's aligned list at most once, then saves. Does
        /// nothing when aligned doesn't resolve in documentInfo.MepDocument.
        /// </summary>
        internal static void AddDirectAlignmentStatus(DirectShape hanger, string aligned, HangerDocumentInfo documentInfo)
        {
            var element = Galrinix.Revit.MepUtils.GetMep(documentInfo.MepDocument, aligned);
            if (element is null)
            {
                return;
            }

            var alignedProperties = element.GetAlignedProperties(documentInfo);
            if (!alignedProperties.AlignedDirectShapesUniqueId.Contains(hanger.UniqueId))
            {
                alignedProperties.AlignedDirectShapesUniqueId.Add(hanger.UniqueId);
            }

            // For linked GalriNix, the whole link-level map is read, changed and written back, so
            // every linked element's entry is serialized again.
            if (documentInfo.IsLinked)
            {
                var linkedProperties = documentInfo.LinkInstance.GetLinkedAlignedProperties();
                if (!linkedProperties.AlignedModels.ContainsKey(element.UniqueId))
                {
                    linkedProperties.AlignedModels.Add(element.UniqueId, alignedProperties);
                }
                else
                {
                    linkedProperties.AlignedModels[element.UniqueId] = alignedProperties;
                }
                documentInfo.LinkInstance.SetLinkedAlignedProperties(linkedProperties);
            }
            else
            {
                element.SetAlignedProperties(alignedProperties);
            }
        }
        
        /// <summary>
        /// Mirrors AddDirectAlignmentStatus: it removes the hanger's UniqueId and saves the model
        /// whether or not the id was present. For a linked element with no map entry, this adds an
        /// entry built from the default model.
        /// </summary>
        internal static void RemoveDirectAlignmentStatus(DirectShape hanger, string aligned, HangerDocumentInfo documentInfo)
        {
            var element = Galrinix.Revit.MepUtils.GetMep(documentInfo.MepDocument, aligned);
            if (element is null)
            {
                return;
            }

            var alignedProperties = element.GetAlignedProperties(documentInfo);
            if (alignedProperties.AlignedDirectShapesUniqueId.Contains(hanger.UniqueId))
            {
                alignedProperties.AlignedDirectShapesUniqueId.Remove(hanger.UniqueId);
            }

            if (documentInfo.IsLinked)
            {
                var linkedProperties = documentInfo.LinkInstance.GetLinkedAlignedProperties();
                if (!linkedProperties.AlignedModels.ContainsKey(element.UniqueId))
                {
                    linkedProperties.AlignedModels.Add(element.UniqueId, alignedProperties);
                }
                else
                {
                    linkedProperties.AlignedModels[element.UniqueId] = alignedProperties;
                }
                documentInfo.LinkInstance.SetLinkedAlignedProperties(linkedProperties);
            }
            else
            {
                element.SetAlignedProperties(alignedProperties);
            }
        }

        /// <summary>
        /// Replaces the link instance's whole map JSON. Throws ArgumentException if the link
        /// instance lacks the property.
        /// </summary>
        internal static void SetLinkedAlignedProperties(this RevitLinkInstance element, LinkedAlignedModel properties)
        {
            var param = PropDefs.BIMPro.m_hanger_linked_alignment_properties.RetrieveProperty(element);
            if (param == null)
            {
                throw new System.ArgumentException("Element is not alignable for hanger");
            }
            param.Set(JsonConvert.SerializeObject(properties));
        }
    }
}
