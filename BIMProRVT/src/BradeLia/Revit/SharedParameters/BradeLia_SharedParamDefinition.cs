/*
 * Describes one shared parameter: its name, its own group, the Revit parameter group it is placed
 * under, whether it binds per instance or per type, and the feature locks it requires. Implicit
 * conversions from tuples let definitions be written as tuple literals. Each conversion takes the
 * parameter name from the first tuple element and copies the remaining elements across.
 */
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Fab.Authentication;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;
using System.Collections.Generic;

namespace BradeLia.Revit.SharedParameters
{
    public class BradeLia_SharedParamDefinition : ISharedParameterDefinition
    {
        public BuiltInParameterGroup RevitParameterGroup { get; }

        internal string ParameterName { get; }

        string ISharedParameterDefinition.ParameterName => ParameterName;

        internal BradeLiaSharedParamGroup ParameterGroup { get; }

        /// <summary>
        /// Through the interface, the group is exposed as its description text, which the loader
        /// uses to look up the definition group in the shared parameter file.
        /// </summary>
        string ISharedParameterDefinition.ParameterGroup => ParameterGroup.GetDescription();

        public bool IsInstance { get; }

        public List<FeatureLocks> RequiredFeatureLocks { get; }

        public BradeLia_SharedParamDefinition(string parameterName, BradeLiaSharedParamGroup parameterGroup, 
            BuiltInParameterGroup revitParameterGroup, bool isInstance, List<FeatureLocks> requiredFeatureLocks = null)
        {
            this.ParameterName = parameterName;
            this.ParameterGroup = parameterGroup;
            this.RevitParameterGroup = revitParameterGroup;
            this.IsInstance = isInstance;
            // A null argument becomes an empty list, so callers can enumerate the locks without a
            // null check.
            this.RequiredFeatureLocks = requiredFeatureLocks ?? new List<FeatureLocks> ();
        }

        public static implicit operator BradeLia_SharedParamDefinition((KeyDefinition_SharedParam_BIMPro paramDef,
            BradeLiaSharedParamGroup sharedParamGroup, BuiltInParameterGroup revitParamGroup, bool isInstance) parameterDef)
        {
            // The name comes from ParameterName, and no feature locks are attached.
            return new BradeLia_SharedParamDefinition(parameterDef.paramDef.ParameterName, parameterDef.sharedParamGroup, parameterDef.revitParamGroup,
                parameterDef.isInstance);
        }

        public static implicit operator BradeLia_SharedParamDefinition((SharedParameterDefinition paramDef,
            BradeLiaSharedParamGroup sharedParamGroup, BuiltInParameterGroup revitParamGroup, bool isInstance) parameterDef)
        {
            // Here the name comes from PropertyName, and no feature locks are attached.
            return new BradeLia_SharedParamDefinition(parameterDef.paramDef.PropertyName, parameterDef.sharedParamGroup, parameterDef.revitParamGroup,
                parameterDef.isInstance);
        }

        public static implicit operator BradeLia_SharedParamDefinition((SharedParameterDefinition paramDef,
            BradeLiaSharedParamGroup sharedParamGroup, BuiltInParameterGroup revitParamGroup, bool isInstance,
            List<FeatureLocks> requiredFeatureLocks) parameterDef)
        {
            // Same as the four-element form, but the feature locks are passed through.
            return new BradeLia_SharedParamDefinition(parameterDef.paramDef.PropertyName, parameterDef.sharedParamGroup, parameterDef.revitParamGroup,
                parameterDef.isInstance, parameterDef.requiredFeatureLocks);
        }
    }
}
