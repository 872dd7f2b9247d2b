/*
 * Provides the shared checks and ribbon helpers for model maintenance. FamiliesUpToDate compares
 * the version stored on Project Information with a required minimum, and GetVersionParam finds
 * that parameter or loads it. ParametersUpToDate checks that every applicable shared parameter is
 * bound and that each hanger parameter has at most one element, with the expected GUID. GetIcon
 * combines both checks to pick a ribbon bitmap, and UpdateRibbonIcons applies that bitmap to the
 * Model Maintenance button.
 */
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Fab.Authentication;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData;
using static BradeLia.Revit.PropertyData.PropDefs;
using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;
using BradeLia.Revit.Ribbon;
using BradeLia.Revit.SharedParameters;
using BradeLia.Revit.Utilities;
using BradeLia.UI.Extensions;
using BradeLia.XMLSettings;
using Revit_Core.ModelMaintenance;
using System;
using System.Linq;

namespace Revit_Core.Utilities
{
    public static class ModelMaintenanceUtils
    {
        /// <summary>
        /// Subscribers receive whether the model ended fully updated; raising the event with no
        /// subscribers does nothing.
        /// </summary>
        public static event Action<bool> MaintenanceCompleted;

        public static void RaiseMaintenanceCompleted(bool isFullyUpdated)
        {
            MaintenanceCompleted?.Invoke(isFullyUpdated);
        }

        /// <summary>
        /// Null documents and family documents count as up to date; a missing version parameter is
        /// logged and counts as out of date.
        /// </summary>
        public static bool FamiliesUpToDate(Document Doc, Parameter ModelVersionParam_Family, ModelMaintenanceParamDef_Family m_model_update_version_family_ParamDef, BRADELIA_Version version)
        {
            if (Doc == null)
                return true;

            if (Doc.IsFamilyDocument)
                return true;

            if (ModelVersionParam_Family == null)
            {
                Log.Instance.Error($"Unable to check if model is up to date (Cannot find {m_model_update_version_family_ParamDef.ParameterName} parameter)");
                return false;
            }

            BRADELIA_Version currentModelVersion;
            string paramVersionString = ModelVersionParam_Family.AsString();
            if (string.IsNullOrEmpty(paramVersionString))
                currentModelVersion = new BRADELIA_Version(0, 0, 0, 0);
            else
                currentModelVersion = new BRADELIA_Version(paramVersionString);

            if (currentModelVersion.IsNewerThanOrEqualTo(version))
                return true;

            return false;
        }

        /// <summary>
        /// Returns null when there is no Project Information element. Otherwise it takes the first
        /// parameter with the definition's name and falls back to loading it.
        /// </summary>
        internal static Parameter GetVersionParam(Document Doc, ISharedParameterDefinition paramDef)
        {
            if (Doc?.ProjectInformation == null)
                return null;

            Parameter ModelVersionParam = Doc?.ProjectInformation?.GetParameters(paramDef?.ParameterName)?.FirstOrDefault();

            if (ModelVersionParam == null)
                ModelVersionParam = addModelVersionParam(Doc, paramDef);

            return ModelVersionParam;
        }

        private static Parameter addModelVersionParam(Document Doc, ISharedParameterDefinition paramDef)
        {
            // Binds the parameter to the Project Information category only; a null or failed load
            // result is logged and yields null.
            var loadResult = BradeLia_SharedParamManager.Instance.ParamLoader.LoadParameter(Doc, paramDef, new System.Collections.Generic.List<BuiltInCategory> { BuiltInCategory.OST_ProjectInformation }, false);
            if (loadResult == null || loadResult.LoadFailed)
            {
                Log.Instance.Error($"Failed to load {paramDef.ParameterName} to project");
                return null;
            }
            // Looks the parameter up again by name, since the load result is not used to obtain
            // it.
            return Doc.ProjectInformation.GetParameters(paramDef.ParameterName).FirstOrDefault();
        }

        /// <summary>
        /// Null and family documents are treated as up to date, matching FamiliesUpToDate.
        /// </summary>
        public static bool ParametersUpToDate(Document Doc)
        {
            if (Doc == null)
                return true;

            if (Doc.IsFamilyDocument)
                return true;

            // Reads the values of the public properties of BradeLia_SharedParamDefinitions through
            // reflection with a null target. It keeps only the shared parameter definitions that
            // are not family-only.
            var allBradeliaSharedParams = typeof(BradeLia_SharedParamDefinitions).GetProperties()
                                                                             .Select(x => x.GetValue(null))
                                                                             .OfType<BradeLia_SharedParamDefinition>()
                                                                             .Where(x => x.ParameterGroup != BradeLiaSharedParamGroup.FamilyOnly)
                                                                             .ToList();

            // This sequence is lazy: feature locks are evaluated when All runs below, and only
            // parameters whose features are enabled must be bound.
            var allalwaysAvailableBradeliaSharedparams = allBradeliaSharedParams.Where(x => BradeLiaFabRestClient.Instance.IsFeatureEnabled(x.RequiredFeatureLocks))
                                                                            .Select(x => x.ParameterName);

            BindingMap pbMap = Doc.ParameterBindings;

            // Collects the names of every definition bound in the document, regardless of the
            // categories it is bound to.
            DefinitionBindingMapIterator iter = pbMap.ForwardIterator();
            iter.Reset();

            var currentParams = new System.Collections.Generic.List<string>();
            while (iter.MoveNext())
                currentParams.Add(iter.Key.Name);

            // If no parameters qualify, All returns true. For example, a single required name
            // missing from the bindings makes result false, and the hanger checks are skipped.
            var result = allalwaysAvailableBradeliaSharedparams.All(x => currentParams.Contains(x));

            if (!result)
                return result;

            // Hanger parameters are taken from the full list, so they are checked even when their
            // feature lock is not enabled.
            var hangersBradeLiaSharedParams = allBradeliaSharedParams.Where(x => x.ParameterGroup == BradeLiaSharedParamGroup.BradeLiaHangers).ToList();
            var paramType = typeof(PropDefs.BIMPro);
            var bradeliaHangersParamNames = hangersBradeLiaSharedParams.Select(x => x.ParameterName).ToList();

            var spElements = new FilteredElementCollector(Doc).OfClass(typeof(SharedParameterElement))
                                                              .Cast<SharedParameterElement>()
                                                              .Where(p => bradeliaHangersParamNames.Contains(p.Name)).ToList();

            foreach (var param in hangersBradeLiaSharedParams)
            {
                // Only hanger names that match a non-public static SharedParameterDefinition
                // property on PropDefs.BIMPro are checked; all other hanger names are skipped.
                var propDef = paramType.GetProperty(param.ParameterName, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)?.GetValue(null) as SharedParameterDefinition;
                if (propDef != null)
                {
                    var relevantSpeParams = spElements.Where(x => x.Name.Equals(param.ParameterName)).ToList();
                    // Two shared parameter elements with the same name count as out of date.
                    if (relevantSpeParams.Count > 1)
                        return false;

                    var spElementGuid = relevantSpeParams.FirstOrDefault()?.GuidValue ?? Guid.Empty;

                    // With no element there is no GUID to compare, so the check passes; a single
                    // element whose GUID differs from the definition's fails.
                    if (spElementGuid != Guid.Empty && spElementGuid != propDef.Guid)
                        return false;
                }
            }
            return result;
        }

        /// <summary>
        /// Small icons are the same whether or not the model is up to date; only the large icon
        /// switches to the notification variant when out of date. Each call re-runs both checks and
        /// may add the version parameter to the document.
        /// </summary>
        public static System.IntPtr GetIcon(bool isLargeIcon, bool isDark, Document Doc, BRADELIA_Version version)
        {
            var versionParam = GetVersionParam(Doc, new ModelMaintenanceParamDef_Family());
            bool isUpToDate = FamiliesUpToDate(Doc, versionParam, new ModelMaintenanceParamDef_Family(), version) && ParametersUpToDate(Doc);

            if (isDark)
            {
                if (!isUpToDate)
                {
                    if (!isLargeIcon)
                        return EmbeddedResource.ModelMaintenance_16_Dark.IntPtr;
                    else
                        return EmbeddedResource.ModelMaintenanceNotification_32_Dark.IntPtr;
                }
                else
                {
                    if (!isLargeIcon)
                        return EmbeddedResource.ModelMaintenance_16_Dark.IntPtr;
                    else
                        return EmbeddedResource.ModelMaintenance_32_Dark.IntPtr;
                }
            }
            else
            {
                if (!isUpToDate)
                {
                    if (!isLargeIcon)
                        return EmbeddedResource.ModelMaintenance_16.IntPtr;
                    else
                        return EmbeddedResource.ModelMaintenanceNotification_32.IntPtr;
                }
                else
                {
                    if (!isLargeIcon)
                        return EmbeddedResource.ModelMaintenance_16.IntPtr;
                    else
                        return EmbeddedResource.ModelMaintenance_32.IntPtr;
                }
            }
        }

        public static void UpdateRibbonIcons(Document Doc, BRADELIA_Version version)
        {
            var button = RibbonUtils.GetButton("Utilities", "Model Maintenance");

            if (button == null)
                return;

            // Always requests the large icon and assigns it to both image slots, so the button
            // shows the notification state at either size.
            var isDark = Autodesk.Revit.UI.UIThemeManager.CurrentTheme == Autodesk.Revit.UI.UITheme.Dark;
            // A zero palette and an empty rectangle convert the whole bitmap with default options.
            var icon = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                                                        GetIcon(true, isDark, Doc, version),
                                                        System.IntPtr.Zero,
                                                        System.Windows.Int32Rect.Empty,
                                                        System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            button.LargeImage = icon;
            button.Image = icon;
        }
    }
}
