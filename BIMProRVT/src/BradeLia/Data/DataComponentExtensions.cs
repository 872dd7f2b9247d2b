using System;
using System.Collections.Generic;

using BradeLia.Common.Enumerations;

namespace BradeLia.Data
{
    public static class DataComponentExtensions
    {
        /// <summary>
        /// True only for components listed in MultiItemComponents.
        /// </summary>
        public static bool IsMultiItemComponent(this DataComponent dataComponent)
        {
            return MultiItemComponents.Contains(dataComponent);
        }

        /// <summary>
        /// Gets the list of DataComponents that support multiple values in the dataModel.
        /// </summary>
        public static List<DataComponent> MultiItemComponents = new List<DataComponent>()
        {
            DataComponent.AssemblyElements,
            DataComponent.FieldPoints,
            DataComponent.SupportedStraights,
            DataComponent.HangerAttachments
        };
    }
}
