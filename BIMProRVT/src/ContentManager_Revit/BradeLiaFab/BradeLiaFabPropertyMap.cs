using BradeLia.Revit;
using System.Collections.Generic;
using BradeLia.Fab.Authentication;
using BradeLia.Revit.Attributes;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;
using BradeLia.Revit.SharedParameters;

namespace ContentManager_Revit.BradeLiaFab
{
    public class BradeLiaFabPropertyMap : IMSuiteFabProperty
    {
        /// <summary>
        /// Feature locks that must be licensed before this map is used; empty means no requirement.
        /// </summary>
        public List<FeatureLocks> RequiredFeatureLocks { get; } =
            new List<FeatureLocks>();

        /// <summary>
        /// Creates a new property map for mapping BradeLia Evolve Property to a parameter for schedulability. 
        /// </summary>
        /// <param name="defaultProperty">the property based 
        ///     the BradeLia Fab property setting on the element.</param>
        /// <param name="userFacingParameter">the parameter based 
        ///     the BradeLia Fab parameter setting on the element.</param>
        /// <param name="isUserFacing">
        ///     True when the BradeLia_Fab_Use Property is Y, 
        ///     false when the BradeLia_Fab_Use property is N or null.  
        /// </param>
        public BradeLiaFabPropertyMap(IElementPropertyDefinition defaultProperty, 
            IElementPropertyDefinition userFacingParameter, bool isUserFacing,
            List<FeatureLocks> requiredFeatureLocks = null)
        {
            DefaultProperty = defaultProperty;
            Parameter = userFacingParameter;
            IsUserFacing = isUserFacing;
            // A null list keeps the empty default, so RequiredFeatureLocks is never null; a
            // non-null list is stored as given, not copied.
            if (requiredFeatureLocks != null)
            {
                RequiredFeatureLocks = requiredFeatureLocks;
            }
        }

        internal static BradeLiaFabPropertyMap GetEvolveAttributePropertyMap(SharedParameterDefinition electricalParameter)
        {
            var electricalPropDefAttribute = electricalParameter.GetEvolveParameterAttribute();
            // The default property is keyed as an instance shared parameter named by the
            // attribute's EvolveParameterName, and a null Guid becomes an empty string in the key.
            var defaultProperty = new SharedParameterDefinition(new BradeLia.PropertyData.PropertyDefinitions.PropertyKey(
                "SharedParameter",
                electricalPropDefAttribute.EvolveParameterName,
                new List<string> { $"{ParameterSource.Instance}", electricalPropDefAttribute.Guid ?? "" }));

            // Electrical maps are always user-facing and always carry the electrical feature
            // locks.
            return new BradeLiaFabPropertyMap(defaultProperty, electricalParameter, true, 
                BradeLia_SharedParamDefinitions.ElectricalFeatureLocks);
        }

        public IElementPropertyDefinition DefaultProperty { get; }
        public IElementPropertyDefinition Parameter { get; }
        public bool IsUserFacing { get; }

        /// <summary>
        /// Allows a (default, parameter, isUserFacing) tuple to be used wherever a map is expected;
        /// maps built this way get an empty feature-lock list.
        /// </summary>
        public static implicit operator BradeLiaFabPropertyMap(
            (IElementPropertyDefinition, IElementPropertyDefinition, bool) defaultAndParam)
        {
            return new BradeLiaFabPropertyMap(defaultAndParam.Item1, defaultAndParam.Item2,
                defaultAndParam.Item3);
        }
    }
}
