using System;
using System.Collections.Generic;
using Dimensions.Common.Interfaces;

namespace Dimensions.UI
{
    /// <summary>
    /// Maps a rule's data model type to the collapsed card type used to show it.
    /// </summary>
    internal static class IDimensionOptions_Extensions
    {
        internal static Type GetCollapsedCard(this IDimensionOptions dataModel)
        {
            // Matches the exact runtime type only. A concrete rule class gets null unless its own
            // type is a key.
            var dataModelType = dataModel.GetType();

            if (dimentionOptionCollapseCardMap.TryGetValue(dataModelType, out var cardType))
            {
                return cardType;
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
