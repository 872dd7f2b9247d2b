using DirectShapeManagement.ViewModels;
using ZalraVel.Excel;
using System;
using System.Collections.Generic;

namespace DirectShapeManagement.Models.MonoSettings
{
    /// <summary>
    /// A class to store all the mono settings for construction.
    /// This class store the data in the mono selection.
    /// </summary>
    public class Construction_MonoSettings : IPropertiesParsable
    {
        /// <summary>
        /// Gets or sets associated elements.
        /// </summary>
        public string AssociatedElements { get; set; }

        /// <summary>
        /// Return settings, assigns the settings list to tabitem with cell data and row.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<TabItem> GetValues()
        {
            return new List<TabItem>()
            {
                 new TabItem("Associated elements", AssociatedElements, isBold:false, fontSize:11, greyLine:false),
            };
        }

        /// <summary>
        /// Check equality for specific property.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Rejects null and other types.
            if (!(obj is Construction_MonoSettings settings))
            {
                return false;
            }

            return string.Equals(AssociatedElements, settings.AssociatedElements);
        }

        /// <summary>
        /// Generate hash code for the particular property.
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // 19 * 23 = 437.
            var hashCode = 19 * 23;
            var propertyHash = AssociatedElements?.GetHashCode();
            // + binds tighter than ??, so this reads (437 + propertyHash) ?? 0. A null
            // AssociatedElements gives 0, not 437.
            hashCode = hashCode + propertyHash ?? 0;

            return hashCode;
        }
    }
}
