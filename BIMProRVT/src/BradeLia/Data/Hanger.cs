/*
 * Holds the display data for one hanger, mostly as text, including sizes, rod count and elevation.
 * Newtonsoft.Json serializes the public properties by default, but not ElementID, which is
 * internal, nor FabricationDimensionData, which is marked JsonIgnore. The separate
 * FabricationDimensionDataDisplay string is serialized. HangerCut reads its shared descriptive
 * fields from this class.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace BradeLia.Data
{
    public class Hanger
    {
        #region Properties
        internal int ElementID { get; set; }

        public string Description { get; set; }
        public string ServiceName { get; set; }
        public string HangerName { get; set; }
        public string Type { get; set; }
        public string MaterialName { get; set; }
        public string GroupName { get; set; }
        public string Mark { get; set; }
        public string ServiceColor { get; set; }
        public string Size { get; set; }
        public string RodCount { get; set; }
        public string RodSize { get; set; }
        public string BottomOfPipeElevation { get; set; }
        public string Ancillaries { get; set; }

        public string FabricationNotes { get; set; }
        public string FabricationComments { get; set; }

        public string FabricationDimensionDataDisplay { get; set; }

        [JsonIgnore]
        public List<double> FabricationDimensionData { get; set; }
        public string AttachmentsDataDisplay { get; set; }
        public string SpoolName { get; set; }
        #endregion

        #region Constructors
        #endregion
    }
}
