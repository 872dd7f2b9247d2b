/*
 * Acts as the maintenance controller for one Revit document. Each update step runs its work
 * through WrapInTransaction, logs any exception and reports success as a bool. The constructor
 * resolves the project-information parameter that records the family update version and keeps the
 * required minimum; FamiliesUpToDate compares the two. After a successful family replacement, that
 * parameter is stamped with the running assembly's version. IsUpdateAvaliable inspects the ITM
 * fabrication parts and records the outcome in ITMCheckboxState.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Updaters;
using BradeLia.Common.Enumerations;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.Application;
using BradeLia.Revit.PropertyData;
using static BradeLia.Revit.PropertyData.PropDefs;
using BradeLia.Revit.SharedParameters;
using BradeLia.Revit.Utilities;
using BradeLia.XMLSettings;
using EvteRex.Utilities.ModelMaintenance;
using Revit_Core.Utilities;
using System;
using System.Linq;
using System.Reflection;


namespace Revit_Core.ModelMaintenance
{
    public class ModelMaintenance_Revit : IModelMaintenanceController
    {
        internal Document Doc;
        /// <summary>
        /// May be null when the document has no project information or the parameter could not be
        /// loaded; the stamping and up-to-date checks handle null.
        /// </summary>
        public Parameter ModelVersionParam_Family { get; set; }
        /// <summary>
        /// Minimum family version the model must reach; it is only compared against the stored
        /// value, never written to it.
        /// </summary>
        public BRADELIA_Version Version { get; set; }

        /// <summary>
        /// Prefix of the transaction name used when stamping the version parameter.
        /// </summary>
        public const string UpdatingVersionParamKeyword = "#Version Updates#";

        internal ModelMaintenance_Revit(Document doc, BRADELIA_Version version)
        {
            Doc = doc;
            // May add the parameter to the project when it is not found, so constructing the
            // controller can change the document.
            ModelVersionParam_Family = ModelMaintenanceUtils.GetVersionParam(doc, m_model_update_version_family_ParamDef);
            Version = version;
        }

        /// <summary>
        /// Writes the executing assembly's version string, not Version, to the parameter. It
        /// returns early on a null parameter or when the stored string already matches, so no
        /// transaction is opened in those cases.
        /// </summary>
        private void setModelUpdateVersionToCurrent(Parameter parameter)
        {
            if (parameter == null)
                return;

            var version = Assembly.GetExecutingAssembly()?.GetName()?.Version?.ToString() ?? "0.0.0.0";
            if (version.Equals(parameter.AsString()))
                return;

            Doc.WrapInTransaction(() =>
            {
                parameter.Set(version);
            },
                $"{UpdatingVersionParamKeyword} - Updating {parameter.Definition.Name} to {version}"
            );
        }

        /// <summary>
        /// Loads the shared parameters and clears unused ones in a single transaction; any
        /// exception is logged and reported as false.
        /// </summary>
        public bool ParametersUpdateIsSuccessful()
        {
            try
            {
                Doc.WrapInTransaction(updateParameters, $"Updating {RevitRunTime.BradeLiaApp.Product.Name} Parameters");
            }
            catch (Exception e)
            {
                Log.Instance.Error(e, $"Failed to update parameters");
                return false;
            }
            return true;
        }

        private void updateParameters()
        {
            BradeLia_SharedParamManager.Instance.LoadParameters(Doc);
            DocUtils.ClearUnusedParameters(Doc);
        }

        /// <summary>
        /// The family replacement and the version stamp run in two separate transactions. The stamp
        /// is only reached when the replacement does not throw, and a failure in either returns
        /// false.
        /// </summary>
        public bool FamiliesUpdateIsSuccessful()
        {
            try
            {
                Doc.WrapInTransaction(() =>
                {
                    DocUtils.ReplaceWithNewFamilies(Doc);
                }, $"Updating {RevitRunTime.BradeLiaApp.Product.Name} Families");
                setModelUpdateVersionToCurrent(ModelVersionParam_Family);
            }
            catch (Exception e)
            {
                Log.Instance.Error(e, $"Failed to update families");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each clean-up step below follows the same pattern: one labelled transaction around a
        /// DocUtils call, with any exception logged and turned into false.
        /// </summary>
        public bool WeightParamCleanupIsSuccessful()
        {
            try
            {
                Doc.WrapInTransaction(() =>
                {
                    DocUtils.WeightParameterCleanup(Doc);
                }, $"Executing {RevitRunTime.BradeLiaApp.Product.Name} Weight Parameter Clean Up");
            }
            catch (Exception e)
            {
                Log.Instance.Error(e, $"Failed to execute Weight parameter clean up");
                return false;
            }
            return true;
        }

        public bool FPFormTypeParamCleanupIsSuccessful()
        {
            try
            {
                Doc.WrapInTransaction(() =>
                {
                    DocUtils.FPFormTypeRenameCleanup(Doc);
                }, $"Executing {RevitRunTime.BradeLiaApp.Product.Name} FpFormType Parameter Clean Up");
            }
            catch (Exception e)
            {
                Log.Instance.Error(e, $"Failed to execute FpFormType parameter clean up");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Unlike the other steps, this transaction label does not include the product name.
        /// </summary>
        public bool MarkParamCleanupIsSuccessful()
        {
            try
            {
                Doc.WrapInTransaction(() =>
                {
                    DocUtils.PushMarkToFPTagNumber(Doc);
                }, $"Executing Mark to FPTagNumber Clean Up");
            }
            catch (Exception e)
            {
                Log.Instance.Error(e, $"Failed to execute Mark to FPTagNumber clean up");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Definition of the version parameter, used both to look it up by name and to load it when
        /// it is missing.
        /// </summary>
        private static ModelMaintenanceParamDef_Family m_model_update_version_family_ParamDef { get; } = new ModelMaintenanceParamDef_Family();

        public bool FamiliesUpToDate() => ModelMaintenanceUtils.FamiliesUpToDate(Doc, ModelVersionParam_Family, m_model_update_version_family_ParamDef, Version);

        public bool ParametersUpToDate() => ModelMaintenanceUtils.ParametersUpToDate(Doc);

        /// <summary>
        /// Gathers the ITM parts before opening the transaction, then shows a confirmation dialog
        /// and returns true. Exceptions are not caught here, so a failure propagates to the caller
        /// instead of returning false.
        /// </summary>
        public bool UpdateSharedParameters()
        {
            var fabParts = FabPartUtils.GetITMParts(Doc);

            Doc.WrapInTransaction(() =>
            {
                SharedParametersFabricationUpdater.UpdateParameters(Doc, fabParts);
            }, "Update Length, Weight, Part Material Thickness & Gauge Material Thickness Values");

            Autodesk.Revit.UI.TaskDialog.Show("Update Shared Parameters", "Length, Weight, Dimensions, Part Material Thickness & Gauge Material Thickness values update is successful");

            return true;
        }

        /// <summary>
        /// Set as a side effect of reading IsUpdateAvaliable, so it is only meaningful after that
        /// getter has run.
        /// </summary>
        public UpdateITMCheckboxState ITMCheckboxState { get; set; }

        public bool IsUpdateAvaliable
        {
            get
            {
                var fabParts = FabPartUtils.GetITMParts(Doc);

                if (fabParts == null || !fabParts.Any())
                {
                    ITMCheckboxState = UpdateITMCheckboxState.FabPartsNotFound;
                    return false;
                }

                // Only the first part is inspected, so a missing parameter on any other part does
                // not affect the result.
                var checkIfPartMaterialGaugeSharedParameterExists = PropDefs.BIMPro.m_part_material_gauge.GetProperty(fabParts.First());
                var checkIfPartMaterialThickness = PropDefs.BIMPro.m_part_material_thickness.GetProperty(fabParts.First());
                var checkIfDimensionExists = PropDefs.BIMPro.m_ITM_dimensions.GetProperty(fabParts.First());
                var checkIfLengthExists = PropDefs.BIMPro.m_length.GetProperty(fabParts.First());
                var checkIfWeightExist = PropDefs.BIMPro.m_weight.GetProperty(fabParts.First());

                // All five properties must resolve for the state to become Active; a single
                // missing one yields ParameterNotFound.
                if (checkIfDimensionExists.Property == null ||
                    checkIfLengthExists.Property == null ||
                    checkIfWeightExist.Property == null ||
                    checkIfPartMaterialGaugeSharedParameterExists.Property == null ||
                    checkIfPartMaterialThickness.Property == null)
                {
                    ITMCheckboxState = UpdateITMCheckboxState.ParameterNotFound;
                    return false;
                }

                ITMCheckboxState = UpdateITMCheckboxState.Active;
                return true;
            }
        }
    }

    /// <summary>
    /// Describes the version parameter as an instance parameter in the Project group under PG_DATA;
    /// the utilities bind it to the Project Information category.
    /// </summary>
    public class ModelMaintenanceParamDef_Family : ISharedParameterDefinition
    {
        public string ParameterName { get; } = $"m_model_update_version_family";
        public string ParameterGroup { get; } = BradeLiaSharedParamGroup.Project.GetDescription();
        public bool IsInstance { get; } = true;
        public BuiltInParameterGroup RevitParameterGroup { get; } = BuiltInParameterGroup.PG_DATA;
    }
}
