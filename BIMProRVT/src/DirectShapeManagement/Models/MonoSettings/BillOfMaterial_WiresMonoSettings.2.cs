using DirectShapeManagement.ViewModels;
using ZalraVel.Excel;
using System;
using System.Collections.Generic;

namespace DirectShapeManagement.Models.MonoSettings
{
    /// <summary>
    /// A class to store all the mono settings for wires.This class store the data in the mono selection.
    /// </summary>
    public class BillOfMaterial_WiresMonoSettings : IPropertiesParsable
    {
        /// <summary>
        /// WireSize
        /// </summary>
        public string WireSize { get; set; }

        /// <summary>
        /// Total wire length
        /// </summary>
        public string TotalWireLength { get; set; }

        /// <summary>
        /// Wire extension
        /// </summary>
        public string WireExtension { get; set; }

        /// <summary>
        /// Return settings, assigns the settings list to tabitem with cell data and row
        /// </summary>
        /// <returns></returns>
        public IEnumerable<TabItem> GetValues()
        {
            // Row order in the exported sheet.
            return new List<TabItem>()
            {
                 new TabItem("Wire Size", WireSize, isBold:false, fontSize:11, greyLine:false),
                 new TabItem("Total Wire Length", TotalWireLength, isBold:false, fontSize:11, greyLine:false),
                 new TabItem("Wire Extension", WireExtension, isBold:false, fontSize:11, greyLine:false)
            };
        }

        /// <summary>
        /// Check equality for the settings.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Rejects null and other types.
            if (!(obj is BillOfMaterial_WiresMonoSettings settings))
            {
                return false;
            }

            return string.Equals(WireSize, settings.WireSize) &&
                    string.Equals(TotalWireLength, settings.TotalWireLength) &&
                    string.Equals(WireExtension, settings.WireExtension);
        }

        /// <summary>
        /// crate hashcode for particular property
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            var hashCode = 19;

            // ?? returns the first non-null term, so a non-null WireSize decides the hash alone.
            // The others count only while every earlier one is null; all null gives 0.
            return ((hashCode * 23) + WireSize?.GetHashCode())
                ?? ((hashCode * 23) + TotalWireLength?.GetHashCode())
                ?? ((hashCode * 23) + WireExtension?.GetHashCode())
                ?? 0;
        }
    }
}
