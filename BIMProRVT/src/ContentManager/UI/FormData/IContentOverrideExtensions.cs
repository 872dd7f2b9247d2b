using ContentManager.Settings;
using ContentManager.UI.ViewModels;

namespace ContentManager.UI.FormData
{
    public static class IContentOverrideExtensions
    {
        public static ParameterSet_VM GetDefaultParameterSet_VM(this IContentOverrideData propertyOverrideData)
        {
            var defaultParamSet = ParameterSet.Default.Clone();

            //Add the Default Property Overrides for the current ContentOverride
            foreach (var propertyOverride in propertyOverrideData.DefaultPropertyOverrides)
            {
                // The overrides are added by reference, not cloned, so they are shared with
                // DefaultPropertyOverrides.
                defaultParamSet.PropertyOverrides.Add(propertyOverride);
            }

            // The cast fails at runtime unless the data object also implements
            // IConstructedPropertyData.
            return new ParameterSet_VM(defaultParamSet, propertyOverrideData.DefaultPropertyOverrides, (IConstructedPropertyData)propertyOverrideData);
        }

        /// <summary>
        /// Will determine if a property is valid for the Content item and the content overrides provided
        /// </summary>
        /// <param name="contentItem">The Content item we wish to check the properties for Validity</param>
        /// <param name="contentOverride">The current ContentOverride, so we know what's my default properties etc</param>
        /// <returns></returns>
        public static bool IsValidForContent(this ContentManager.Settings.ConstructedProperty constructedProperty, IContentItem contentItem, IContentOverrideData contentOverride)
        {
            // Hands the check to the override data, so the rules live in one place.
            return contentOverride.IsValidForContent(constructedProperty, contentItem);
        }
    }
}
