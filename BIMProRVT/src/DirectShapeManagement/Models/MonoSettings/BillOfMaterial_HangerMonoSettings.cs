using DirectShapeManagement.ViewModels;
using ZalraVel.Excel;
using System;
using System.Collections.Generic;

namespace DirectShapeManagement.Models.MonoSettings
{
    /// <summary>
    /// A class to store all the mono settings for hangers.This class store the data in the mono selection.
    /// </summary>
    public class BillOfMaterial_HangerMonoSettings : IPropertiesParsable
    {
        /// <summary>
        /// hanger type
        /// </summary>
        public string HangerType { get; set; }
        
        /// <summary>
        /// Hanger size
        /// </summary>
        public string HangerSize { get; set; }
       
        /// <summary>
        /// System abbreviation
        /// </summary>
        public string SystemAbbreviation { get; set; }

        /// <summary>
        /// Bottom of pipe elevation.
        /// </summary>
        public string BottomOfPipeElevation { get; set; }

        /// <summary>
        /// Bottom of insulation elevation.
        /// </summary>
        public string BottomOfInsulationElevation { get; set; }

        /// <summary>
        /// The revit entity that has been associated to the hanger.
        /// </summary>
        public string AssociatedElements { get; set; }

        /// <summary>
        /// Return settings, assigns the settings list to tabitem with cell data and row
        /// </summary>
        /// <returns></returns>
        public IEnumerable<TabItem> GetValues()
        {
            // The order of this list is the row order in the exported sheet, which differs from
            // the property order: associated elements come before BOP and BOI.
            return new List<TabItem>()
            {
                 new TabItem("Hanger Type", HangerType, isBold:false, fontSize:11, greyLine:false),
                 new TabItem("Hanger Size", HangerSize, isBold:false, fontSize:11, greyLine:false),
                 new TabItem("System Abbreviation", SystemAbbreviation, isBold:false, fontSize:11, greyLine:false),
                 new TabItem("BOM Associated elements", AssociatedElements, isBold:false, fontSize:11, greyLine:false),
                 new TabItem("BOP", BottomOfPipeElevation, isBold:false, fontSize:11, greyLine:false),
                 new TabItem("BOI", BottomOfInsulationElevation, isBold:false, fontSize:11, greyLine:false),
            };
        }

        /// <summary>
        /// Check equality for the particular class
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Pattern match also rejects null, so Equals(null) is false.
            if (!(obj is BillOfMaterial_HangerMonoSettings settings))
            {
                return false;
            }

            // Ordinal, case-sensitive comparison; two null values count as equal.
            return string.Equals(HangerType, settings.HangerType)
                && string.Equals(HangerSize, settings.HangerSize)
                && string.Equals(SystemAbbreviation, settings.SystemAbbreviation)
                && string.Equals(AssociatedElements, settings.AssociatedElements)
                && string.Equals(BottomOfPipeElevation, settings.BottomOfPipeElevation)
                && string.Equals(BottomOfInsulationElevation, settings.BottomOfInsulationElevation);
        }

        /// <summary>
        /// TO return hash code
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            var hashCode = 19;

            // When HangerType is not null, the first term is already non-null and ?? stops there,
            // so the hash depends only on HangerType. Later terms count only while every earlier
            // property is null, and all null gives 0. Example: HangerType "A" gives 437 +
            // "A".GetHashCode(), whatever the other fields are. This is still consistent with
            // Equals, since equal objects have equal HangerType.
            return ((hashCode * 23) + HangerType?.GetHashCode())
                ?? ((hashCode * 23) + HangerSize?.GetHashCode())
                ?? ((hashCode * 23) + SystemAbbreviation?.GetHashCode())
                ?? ((hashCode * 23) + AssociatedElements?.GetHashCode())
                ?? ((hashCode * 23) + BottomOfPipeElevation?.GetHashCode())
                ?? ((hashCode * 23) + BottomOfInsulationElevation?.GetHashCode())
                ?? 0;
        }
    }
}
