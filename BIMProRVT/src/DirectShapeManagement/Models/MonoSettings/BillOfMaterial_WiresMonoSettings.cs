using System;
using System.Collections.Generic;
using DirectShapeManagement.ViewModels;
using ZalraVel.Excel;

namespace DirectShapeManagement.Models.MonoSettings
{
    /// <summary>
    /// Bill-of-material export settings for wires. Each property holds a text value that the export
    /// shows under a fixed label.
    /// </summary>
    [Serializable]
    public class BillOfMaterial_WiresMonoSettings : IPropertiesParsable
    {
        #region Public properties

        public string WireSize { get; set; }
        public string TotalWireLength { get; set; }
        public string WireExtension { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Returns one label/value pair per property, always in the order size, total length,
        /// extension. Null values are passed through unchanged.
        /// </summary>
        public IEnumerable<TabItem> GetValues()
        {
            var values = new List<TabItem>
            {
                new TabItem("Wire Size", WireSize),
                new TabItem("Total Wire Length", TotalWireLength),
                new TabItem("Wire Extension", WireExtension)
            };

            return values;
        }

        /// <summary>
        /// Determines whether two settings are equal by comparing their wire size, total wire length and wire extension.
        /// </summary>
        /// <param name="obj">
        /// The settings to compare with these settings.
        /// </param>
        /// <returns>
        /// True if the two settings are equal, false otherwise.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Returns false for null or any object that is not of this settings type.
            var gathering = obj as BillOfMaterial_WiresMonoSettings;
            if (gathering == null)
            {
                return false;
            }

            // Ordinal, case-sensitive comparison; two null values count as equal.
            return string.Equals(WireSize, gathering.WireSize)
                   && string.Equals(TotalWireLength, gathering.TotalWireLength)
                   && string.Equals(WireExtension, gathering.WireExtension);

        }

        /// <summary>
        /// Creates a hash of the settings - used when these objects are in collections.
        /// </summary>
        /// <returns>
        /// Integer hash code
        /// </returns>
        public override int GetHashCode()
        {
            unchecked
            {
                const int Multiplier = 19;
                var hashCode = Multiplier * 23 + WireSize?.GetHashCode()
                               ?? Multiplier * 23 + TotalWireLength?.GetHashCode()
                               ?? Multiplier * 23 + WireExtension?.GetHashCode();

                return hashCode.GetValueOrDefault();
            }
        }

        #endregion
    }
}
