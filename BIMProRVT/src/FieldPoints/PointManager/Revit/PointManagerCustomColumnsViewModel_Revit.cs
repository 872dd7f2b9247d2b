/*
 * Builds the extra, user-visible table columns for field points from the Revit parameters found on
 * sample point family instances. ReadAdditionalProperties samples one old-version point first and
 * one new-version point second, turning each parameter definition into a column keyed by its
 * PropertyKey. Because the old pass runs first, the new pass can find columns that both versions
 * share and mark them as applying to all versions. getParameterSource supplies each column's
 * source label, and the PropertyKey stored on each column is the identity used to find duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.UI;

using ObroLix.FieldPoints.PointManager.ViewModels;
using ObroLix.HELPERS.Families;

using BradeLia.Net.Extensions.Primitives;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData.PropertyDefinitionBuilders;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;

namespace FieldPoints.PointManager.Revit
{
    /// <summary>
    /// Represents a view model for point manager custom columns for the Revit implementation.
    /// </summary>
    /// <seealso cref="PointManagerCustomColumnsViewModel" />
    public class PointManagerCustomColumnsViewModel_Revit : PointManagerCustomColumnsViewModel
    {
        /// <summary>
        /// Supplies the document whose point instances are read for parameter definitions.
        /// </summary>
        private readonly UIDocument _uiDoc;

        /// <summary>
        /// Initializes a new instance of the <see cref="PointManagerCustomColumnsViewModel_Revit"/> class.
        /// </summary>
        public PointManagerCustomColumnsViewModel_Revit(UIDocument uiDoc)
        {
            _uiDoc = uiDoc;
        }

        /// <summary>
        /// Parameters already shown as main point properties; a parameter is dropped when its name
        /// contains any entry, ignoring case, so "fp point name alias" is dropped because it
        /// contains "FP Point Name".
        /// </summary>
        private static readonly string[] _ignoreParameterNames = new[]
        {
            "FP Point ID",
            "FP Point Name",
            "FP Owner ID",
            "FP Point Type",
            "FP Point Description",
            "m_point_id",
            "m_name",
            "m_point_name",
            "m_owner_id",
            "m_point_type",
            "m_point_description",
            "m_point_status",
        };

        /// <summary>
        /// Reads the additional properties for a set of points.
        /// </summary>
        /// <param name="fieldPoints">The field points.</param>
        public override void ReadAdditionalProperties(IEnumerable<FieldPointViewModel> fieldPoints)
        {
            // With no points nothing is sampled and Columns is left exactly as it was.
            if (fieldPoints.Any())
            {
                // One factory and one builder list serve both passes, and the list holds only the
                // parameter builder, so only parameter-based definitions are produced.
                var propBuilder = new PropDefsFactory(_uiDoc.Document);
                var customFamilyPropDefs = new List<IPropDefsBuilder>
                {
                    new DefsBuilder_Parameter()
                };
            
                // Only the first old-version point is sampled, on the assumption that points of
                // one version share a parameter set; if that point is not the Revit family view
                // model, the cast yields null and the old pass is skipped.
                var oldVersionPoint = fieldPoints.FirstOrDefault(f => !f.IsNewVersion) as FieldPointFamilyViewModel_Revit;
                if (oldVersionPoint?.PointInstance != null)
                {
                    var oldVersionFamParamsPropDefs = propBuilder.ConstructDefinitions(oldVersionPoint.PointInstance, customFamilyPropDefs);
                    foreach (var paramPropDef in oldVersionFamParamsPropDefs)
                    {
                        // Definitions of any other kind are ignored, so only parameter definitions
                        // can become columns.
                        if (paramPropDef is Parameter_PropDefinition prop)
                        {
                            string parameterName = prop.PropertyKey.Name;
                            // A column is added only when no existing column has the same
                            // PropertyKey, which also keeps repeated calls from duplicating
                            // columns.
                            if (!_ignoreParameterNames.Any(p => parameterName.Contains(p, StringComparison.OrdinalIgnoreCase)) &&
                                !Columns.Any(c => prop.PropertyKey == (c as PointManagerCustomColumnViewModel_Revit)?.PropertyKey))
                            {
                                Columns.Add(new PointManagerCustomColumnViewModel_Revit(
                                    prop.PropertyKey, prop.PropertyKey.Name, getParameterSource(prop), prop.IsReadOnly,
                                    FieldPointVersionType.Old));
                            }
                        }
                    }
                }

                // This pass must follow the old one: a parameter seen in both passes ends as one
                // column marked All rather than two.
                var newVersionPoint = fieldPoints.FirstOrDefault(f => f.IsNewVersion) as FieldPointFamilyViewModel_Revit;
                if (newVersionPoint?.PointInstance != null)
                {
                    var newVersionFamParamsPropDefs = propBuilder.ConstructDefinitions(newVersionPoint.PointInstance, customFamilyPropDefs);
                    foreach (var paramPropDef in newVersionFamParamsPropDefs)
                    {
                        if (paramPropDef is Parameter_PropDefinition prop)
                        {
                            string parameterName = prop.PropertyKey.Name;
                            if (!_ignoreParameterNames.Any(p => parameterName.Contains(p, StringComparison.OrdinalIgnoreCase)))
                            {
                                // Columns are matched by PropertyKey, not by name, so two
                                // parameters with the same display name but different keys stay
                                // separate.
                                var column = Columns.FirstOrDefault(c => prop.PropertyKey == (c as PointManagerCustomColumnViewModel_Revit)?.PropertyKey);
                                if (column != null)
                                {
                                    // A parameter found on both the old and the new sample is
                                    // widened to cover all versions instead of being added again.
                                    column.UpdateVersionType(FieldPointVersionType.All);
                                }
                                else
                                {
                                    // Only on the new sample, so the column applies to new-version
                                    // points alone.
                                    Columns.Add(new PointManagerCustomColumnViewModel_Revit(
                                        prop.PropertyKey, prop.PropertyKey.Name, getParameterSource(prop), prop.IsReadOnly,
                                        FieldPointVersionType.New));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a readable source label from the definition's kind and its ParameterSource text,
        /// for example "Revit Instance Parameter" when ParameterSource is "Instance".
        /// </summary>
        private string getParameterSource(IElementPropertyDefinition paramPropDef)
        {
            if (paramPropDef is BuiltInParameterDefinition builtInParamPropDef)
            {
                return $"Revit {builtInParamPropDef.ParameterSource} Parameter";
            }
            else if (paramPropDef is SharedParameterDefinition sharedParamPropDef)
            {
                // A shared parameter counts as the product's own only when its key appears in the
                // BIMPro_SharedParameters grouping; otherwise it is labelled as a plain shared
                // parameter.
                if (!BradeLia.Revit.PropertyData.PropDefs.Groupings.BIMPro_SharedParameters
                    .Any(x => x.PropertyKey.Equals(paramPropDef.PropertyKey)))
                {
                    return $"Shared {sharedParamPropDef.ParameterSource} Parameter";
                }

                return $"BradeLia {sharedParamPropDef.ParameterSource} Parameter";
            }
            else if (paramPropDef is FamilyParameterDefinition familyParamPropDef)
            {
                // The definition's own flag separates the product's family parameters from other
                // family parameters.
                if (!familyParamPropDef.IsBIMProFamilyParameter)
                {
                    return $"Family {familyParamPropDef.ParameterSource} Parameter";
                }
                else
                {
                    return $"BradeLia Family {familyParamPropDef.ParameterSource} Parameter";
                }
            }

            // Fallback label for a definition of any other kind.
            return "Parameter";
        }
    }

    /// <summary>
    /// Represents a view model for a point manager custom column for the Revit implementation.
    /// </summary>
    /// <seealso cref="PointManagerCustomColumnViewModel" />
    public class PointManagerCustomColumnViewModel_Revit : PointManagerCustomColumnViewModel
    {
        /// <summary>
        /// Gets the property key.
        /// </summary>
        /// <value>
        /// The property key.
        /// </value>
        public PropertyKey PropertyKey { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PointManagerCustomColumnViewModel_Revit"/> class.
        /// </summary>
        /// <param name="propertyKey">The property key.</param>
        /// <param name="name">The name.</param>
        /// <param name="source">The source.</param>
        /// <param name="isReadOnly">if set to <c>true</c> [is read only].</param>
        /// <param name="versionType">Type of the version.</param>
        public PointManagerCustomColumnViewModel_Revit(
            PropertyKey propertyKey, 
            string name, 
            string source, 
            bool isReadOnly, 
            FieldPointVersionType versionType) 
            : base(name, source, isReadOnly, versionType)
        {
            // Kept so the columns view model can match this column to parameter definitions by key
            // rather than by display name.
            PropertyKey = propertyKey;
        }
    }
}
