/*
 * Holds one fabrication item as a single serializable record: its handle and ids, names, material,
 * gauge, weight, extents as strings, and lists of ancillaries, connectors, custom data and
 * dimensions. Serialize and DeSerialize turn the whole object into JSON and back through
 * Newtonsoft.Json, using the public property names as keys.
 */
using System.Collections.Generic;

using BradeLia.Data_CAD;
using PriraFen.Data_CAD;

using Newtonsoft.Json;

namespace BradeLia.Controllers_CAD
{
    public class BIMProMajItem
    {
        public string AcadHandle { get; set; }
        public List<AncillaryModel> Ancillaries { get; set; }
        public int CID { get; set; }
        public List<ConnectorModel> Connectors { get; set; }
        public List<ValueModel> CustomDatas { get; set; }
        public List<ValueModel> Dimensions { get; set; }
        public string ExtentsMin { get; set; }
        public string ExtentsMax { get; set; }
        public string GaugeSpecification { get; set; }
        public bool IsAStraight { get; set; }
        public string Material { get; set; }
        public string Name { get; set; }
        public string ServiceName { get; set; }
        public int ServiceId { get; set; }
        public string SourceName { get; set; }
        public string SpoolName { get; set; }
        public string UniqueId { get; set; }
        public double Weight { get; set; }
        /// <summary>
        /// The four lists start empty, so a new item can be filled with Add without null checks.
        /// </summary>
        public BIMProMajItem()
        {
            Ancillaries = new List<AncillaryModel>();
            CustomDatas = new List<ValueModel>();
            Connectors = new List<ConnectorModel>();
            Dimensions = new List<ValueModel>();

        }
        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// Newtonsoft runs the parameterless constructor first, so a list that is missing from the
        /// JSON stays empty instead of null.
        /// </summary>
        public static BIMProMajItem DeSerialize(string sJSON)
        {
            return JsonConvert.DeserializeObject<BIMProMajItem>(sJSON);
        }

    }
}
