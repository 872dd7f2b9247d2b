/*
 * Reads and writes hanger data stored as JSON in Revit parameters and keeps the alignment records
 * of MEP elements in step with it. Hanger settings pass through a per-document
 * HangerSettingsCache, which is filled from the directShapeProperties parameter on first read. Rod
 * positions are a separate list of PointData in the m_hanger_points parameter. When
 * SetHangerProperties changes a hanger's MepIds, each affected MEP element's AlignedModel gains or
 * loses the hanger's UniqueId. For a host element that model lives in the element's own parameter.
 * For a linked element it lives in a map on the RevitLinkInstance, keyed by the element's
 * UniqueId.
 */
using DirectShapeControl.Static;
using static DirectShapeControl.Static.Constants;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Utils.Cache;
using DirectShapeControl.Model.Enums;
using DirectShapeModel.Hangers.Settings;

using Autodesk.Revit.DB;

using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Logging;

using Galrinix.Revit;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Utils
{
    internal static class HangerParametersUtils
    {
        /// <summary>
        /// The old settings must be read before the cache is updated, otherwise the MepIds
        /// comparison below would compare the new settings with themselves.
        /// </summary>
        internal static void SetHangerProperties(this DirectShape hanger, HangerSettings settings)
        {
            var oldProperties = GetHangerProperties(hanger);
            HangerSettingsCache.Instance(hanger.Document).UpdateHangerSettings(hanger.UniqueId, settings);
            if (settings.FieldPoints != null)
            {
                // Rod points are rewritten only when every field point is valid. A single invalid
                // point leaves the stored rod data untouched.
                if (settings.FieldPoints.All(p => p.IsValid))
                {
                    List<PointData> rodsData = GetRodsPointData(hanger);
                    var pointData = new List<PointData>();
                    foreach (var fieldPoint in settings.FieldPoints)
                    {
                        string rodHardwareDescription = string.Empty;
                        if (settings is IHasRods rodsSettings)
                        {
                            // The field point Id is used as an index into the rod or wire list. An
                            // index out of range yields null and leaves the description empty.
                            var rodData = rodsSettings.RodsData.ElementAtOrDefault(fieldPoint.Id);
                            if (rodData != null)
                            {
                                rodHardwareDescription = rodData.GetRodTopHardwareDescription();
                            }
                        }
                        else if (settings is IWireBased wireSettings)
                        {
                            var trapezeWireModel = wireSettings.TrapezeWireModels.ElementAtOrDefault(fieldPoint.Id);
                            if (trapezeWireModel != null)
                            {
                                rodHardwareDescription = trapezeWireModel.GetRodTopHardwareDescription();
                            }
                        }

                        // Inactive field points are left out of the stored list. For example, ids
                        // 0, 1 and 2 with 1 inactive are stored as 0 and 2.
                        if (fieldPoint.IsActive)
                        {
                            // An existing entry with the same Id is reused, so fields other than
                            // Point and Description keep their stored values.
                            var data = rodsData.FirstOrDefault(p => p.Id == fieldPoint.Id);
                            if (data != null)
                            {
                                data.Point = fieldPoint.IsValid ? fieldPoint.Point : System.Numerics.Vector3.Zero;
                                data.Description = rodHardwareDescription;
                            }
                            else
                            {
                                data = fieldPoint.ToPointData(rodHardwareDescription, settings.SystemAbbreviation);
                            }

                            if (data != null)
                            {
                                pointData.Add(data);
                            }
                        }
                    }
                    
                    // If no field point is active, the previous rod data stays in the parameter
                    // rather than being cleared.
                    if (pointData.Any())
                    {
                        SetRodsPointData(hanger, pointData);
                    }
                }
            }

            // MEP changes are diffed against the old settings. For example, old {A,B} and new
            // {B,C} remove the hanger from A and add it to C, while B is untouched.
            if (oldProperties.MepIds != null)
            {
                var removedMepIds = oldProperties.MepIds.Where(mepId => !settings.MepIds.Contains(mepId));
                // Link information comes from the new settings, so both removals and additions are
                // looked up in the document the new settings point to.
                var documentInfo = HangerUtils.GetDocumentInfo(hanger, settings);
                foreach (var removedMepId in removedMepIds)
                {
                    RemoveDirectAlignmentStatus(hanger, removedMepId, documentInfo);
                }

                var addedMepIds = settings.MepIds.Where(mepId => !oldProperties.MepIds.Contains(mepId));
                foreach (var addedMepId in addedMepIds)
                {
                    AddDirectAlignmentStatus(hanger, addedMepId, documentInfo);
                }
            }
        }
        
        /// <summary>
        /// The whole list is serialised and replaces the stored JSON. If the hanger lacks the
        /// parameter, nothing is written and no error is raised.
        /// </summary>
        internal static void SetRodsPointData(this DirectShape hanger, List<PointData> pointsData)
        {
            var paramBIMProROd = DirectShapeParameters.HangerSettingsParameters.GetHangerParameter(hanger, BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_hanger_points.PropertyName);
            paramBIMProROd?.Set(JsonConvert.SerializeObject(pointsData));
        }

        /// <summary>
        /// Returns an empty list when the parameter is missing or empty, so callers can test the
        /// list instead of null.
        /// </summary>
        internal static List<PointData> GetRodsPointData(this DirectShape hanger)
        {
            var json = DirectShapeParameters.HangerSettingsParameters.GetHangerParameter(hanger, 
                BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_hanger_points.PropertyName)?.AsString();
            if (!string.IsNullOrEmpty(json))
            {
                return JsonConvert.DeserializeObject<List<PointData>>(json);
            }
            return new List<PointData>();
        }

        /// <summary>
        /// On a cache hit the cached instance itself is returned. On a miss the settings come from
        /// the stored JSON, or trapeze defaults when there is none. A clone is then cached, so
        /// changes to the returned object do not reach the cache.
        /// </summary>
        internal static HangerSettings GetHangerProperties(this DirectShape hanger)
        {
            var cache = HangerSettingsCache.Instance(hanger.Document);
            var hangerSettings = cache.GetHangerSettings(hanger.UniqueId);
            if (hangerSettings != null)
            {
                return hangerSettings;
            }

            var json = BradeLia.Revit.PropertyData.PropDefs.BIMPro.directShapeProperties.RetrieveProperty(hanger)?.AsString() ?? string.Empty;
            if (!string.IsNullOrEmpty(json))
            {
                hangerSettings = HangerSettings.ParseJson(json);
                if (hangerSettings is IHasRods hasRods)
                {
                    // Rod diameters are refreshed once after parsing, before the settings are
                    // cached.
                    hasRods.RefreshRodsDiameters();
                }
            }
            else
            {
                hangerSettings = TrapezeHangerSettings.GetDefault();
            }

            cache.AddHangerSettings(hanger.UniqueId, hangerSettings.Clone());
            return hangerSettings;
        }

        /// <summary>
        /// A null element and a missing or empty stored value both yield a default model. For a
        /// linked document the element's own parameter is ignored and the model is looked up in the
        /// link instance's map by UniqueId.
        /// </summary>
        internal static AlignedModel GetAlignedProperties(this Element element, HangerDocumentInfo documentInfo)
        {
            if (element is null)
            {
                return AlignedModel.GetDefault();
            }

            if (!documentInfo.IsLinked)
            {
                var parameter = element.LookupParameter(Names.ALIGNED_ELEMENTS_PROPERTIES);
                if (parameter != null)
                {
                    var json = parameter.AsString();
                    if (!string.IsNullOrEmpty(json))
                    {
                        return JsonConvert.DeserializeObject<AlignedModel>(json);
                    }
                }

                return AlignedModel.GetDefault();
            }

            var model = GetLinkedAlignedProperties(documentInfo.LinkInstance);
            if (model.AlignedModels.ContainsKey(element.UniqueId))
            {
                return model.AlignedModels[element.UniqueId];
            }

            return AlignedModel.GetDefault();
        }

        /// <summary>
        /// A null element is ignored, but an element without the alignment parameter throws
        /// ArgumentException.
        /// </summary>
        internal static void SetAlignedProperties(this Element element, AlignedModel properties)
        {
            if (element is null)
                return;

            var parameter = element.LookupParameter(Names.ALIGNED_ELEMENTS_PROPERTIES);
            if (parameter is null)
            {
                throw new ArgumentException("Element is not alignable for hanger");
            }

            parameter.Set(JsonConvert.SerializeObject(properties));
        }

        /// <summary>
        /// Returns a default model when the link instance has no parameter or an empty value.
        /// </summary>
        internal static LinkedAlignedModel GetLinkedAlignedProperties(this RevitLinkInstance element)
        {
            var parameter = BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_hanger_linked_alignment_properties.RetrieveProperty(element);
            if (parameter != null)
            {
                var json = parameter.AsString();
                if (!string.IsNullOrEmpty(json))
                {
                    return JsonConvert.DeserializeObject<LinkedAlignedModel>(json);
                }
            }

            return LinkedAlignedModel.GetDefault();
        }

        /// <summary>
        /// The hanger's UniqueId is added at most once, so repeating the call changes nothing. For
        /// linked elements the whole map is read, the element's entry inserted or replaced, and the
        /// map written back.
        /// </summary>
        internal static void AddDirectAlignmentStatus(DirectShape hanger, string aligned, HangerDocumentInfo documentInfo)
        {
            var element = MepUtils.GetMep(documentInfo.MepDocument, aligned);
            if (element is null)
            {
                return;
            }

            var properties = element.GetAlignedProperties(documentInfo);

            if (!properties.AlignedDirectShapesUniqueId.Contains(hanger.UniqueId))
            {
                properties.AlignedDirectShapesUniqueId.Add(hanger.UniqueId);
            }

            if (documentInfo.IsLinked)
            {
                var linkedAlignedProperties = documentInfo.LinkInstance.GetLinkedAlignedProperties();
                if (!linkedAlignedProperties.AlignedModels.ContainsKey(element.UniqueId))
                {
                    linkedAlignedProperties.AlignedModels.Add(element.UniqueId, properties);
                }
                else
                {
                    linkedAlignedProperties.AlignedModels[element.UniqueId] = properties;
                }

                documentInfo.LinkInstance.SetLinkedAlignedProperties(linkedAlignedProperties);
            }
            else
            {
                element.SetAlignedProperties(properties);
            }
        }
        
        /// <summary>
        /// Mirrors AddDirectAlignmentStatus. The element's entry in the linked map is written even
        /// when it was absent, so a default model with an empty list can be stored.
        /// </summary>
        internal static void RemoveDirectAlignmentStatus(DirectShape hanger, string aligned, HangerDocumentInfo documentInfo)
        {
            var element = MepUtils.GetMep(documentInfo.MepDocument, aligned);
            if (element is null)
            {
                return;
            }

            var properties = element.GetAlignedProperties(documentInfo);

            if (properties.AlignedDirectShapesUniqueId.Contains(hanger.UniqueId))
            {
                properties.AlignedDirectShapesUniqueId.Remove(hanger.UniqueId);
            }

            if (documentInfo.IsLinked)
            {
                var linkedAlignedProperties = documentInfo.LinkInstance.GetLinkedAlignedProperties();
                if (!linkedAlignedProperties.AlignedModels.ContainsKey(element.UniqueId))
                {
                    linkedAlignedProperties.AlignedModels.Add(element.UniqueId, properties);
                }
                else
                {
                    linkedAlignedProperties.AlignedModels[element.UniqueId] = properties;
                }

                documentInfo.LinkInstance.SetLinkedAlignedProperties(linkedAlignedProperties);
            }
            else
            {
                element.SetAlignedProperties(properties);
            }
        }

        /// <summary>
        /// Throws ArgumentException when the link instance lacks the parameter. Otherwise the whole
        /// map is serialised over the previous value.
        /// </summary>
        internal static void SetLinkedAlignedProperties(this RevitLinkInstance element, LinkedAlignedModel properties)
        {
            var parameter = BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_hanger_linked_alignment_properties.RetrieveProperty(element);
            if (parameter is null)
            {
                throw new ArgumentException("Element is not alignable for hanger");
            }

            parameter.Set(JsonConvert.SerializeObject(properties));
        }
    }
}
