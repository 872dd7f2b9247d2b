using System;
using System.Collections.Generic;
using ZalraVel.Excel;
using DirectShapeManagement.ViewModels;

namespace DirectShapeManagement.Models.MonoSettings
{
    /// <summary>
    /// Bill-of-material export settings for construction, holding only the associated-elements
    /// value.
    /// </summary>
    [Serializable]
    public class Construction_MonoSettings : IPropertiesParsable
    {
        #region Public properties

        public string AssociatedElements { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Yields a single label/value pair; the label text is what the export shows.
        /// </summary>
        public IEnumerable<TabItem> GetValues()
        {
            var values = new List<TabItem>
            {
                new TabItem("Associated elements", AssociatedElements)
            };

            return values;
        }

        /// <summary>
        /// Determines whether two settings are equal by comparing their associated elements.
        /// </summary>
        /// <param name="obj">
        /// The settings to compare with these settings.
        /// </param>
        /// <returns>
        /// True if the two settings are equal, false otherwise.
        /// </returns>
        public override bool Equals(object obj)
        {
            var gathering = obj as Construction_MonoSettings;
            if (gathering == null)
            {
                return false;
            }

            // Ordinal, case-sensitive comparison; null equals null.
            return string.Equals(AssociatedElements, gathering.AssociatedElements);
        }

        /// <summary>
        /// Creates a hash of the settings - used when these objects are in collections.
        /// </summary>
        /// <returns>
        /// Integer hash code
        /// </returns>
        public override int GetHashCode()
        {
            const int Multiplier = 19;
            
            // A null value makes the sum null, so the hash falls back to 0 below. Otherwise it is
            // 19 * 23 = 437 plus the string hash, so equal strings give equal hashes.
            var hashCode = Multiplier * 23 + AssociatedElements?.GetHashCode();

            return hashCode.GetValueOrDefault();
        }

        #endregion
    }
}
