/*
 * Picks the collapsed card type for a rule's data model by checking which options interface its
 * runtime type implements.
 */
using System;
using System.Collections.Generic;
using Dimensions.Common.Interfaces;

namespace Dimensions.UI
{
    internal static class IDimensionOptions_Extensions
    {
        internal static Type GetCollapsedCard(this IDimensionOptions dataModel)
        {
            // Matches the first key type that the runtime type derives from or implements.
            var dataModelType = dataModel.GetType();

            // Returns null when the runtime type implements neither mapped interface.
            foreach (var entry in dimentionOptionCollapseCardMap)
            {
                if (entry.Key.IsAssignableFrom(dataModelType))
                {
                    return entry.Value;
                }
            }

            return null;
        }

        private static Dictionary<Type, Type> dimentionOptionCollapseCardMap = new Dictionary<Type, Type>()
        {
            { typeof(IDimensionOptions_Angular), typeof(DimensionRule_Collapsed_Angular) },
            { typeof(IDimensionOptions_Linear), typeof(DimensionRule_Collapsed_Linear) }
        };
    }
}
