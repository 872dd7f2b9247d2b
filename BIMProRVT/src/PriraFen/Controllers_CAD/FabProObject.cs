/*
 * FabProObject carries one fabrication item for the CAD API. Its opt-in JSON contract sends only
 * members marked [JsonProperty]. DimensionModels and OptionModels are not serialized themselves;
 * the read-only Dimensions and Options properties expose them as "name:value" strings built by
 * GetCleanedValueModelName. GetDimensionValue reads a single named dimension with a
 * case-insensitive lookup through IsEqualTo. PostMany posts a batch of these objects to
 * "/cadapi/itms".
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using RestSharp;

namespace PriraFen.Controllers_CAD
{
    /// <summary>
    /// Under OptIn, members without [JsonProperty] are left out of JSON. Examples are Name, Alias,
    /// ItemType, Airturns, the model lists and the geometry values further down.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class FabProObject
    {
        [Browsable(true)]
        public string Name { get; set; }
        [Browsable(true)]
        public string Alias { get; set; }
        [Browsable(true)]
        public FabProObjectE ItemType { get; set; }

        /// <summary>
        /// CmItem is kept out of both JSON and XML serialization, so it lives only in memory.
        /// </summary>
        [JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public object CmItem { get; set; }

        /// <summary>
        /// JsonProperty without a name uses the property name as the key, so these keys appear
        /// exactly as spelled here, including "alt_number".
        /// </summary>
        [JsonProperty]
        public int PackageID { get; set; }

        [JsonProperty]
        public string SpoolName { get; set; }
        #region Diameters

        [JsonProperty]
        public double BranchDiameter1 { get; set; }
        [JsonProperty]
        public double BranchDiameter2 { get; set; }
        [JsonProperty]
        public int CID { get; set; }
        [JsonProperty]
        public string ItemAlias { get; set; }
        [JsonProperty]
        public string ItemDrawingName { get; set; }
        [JsonProperty]
        public double ItemGauge { get; set; }
        [JsonProperty]
        public string ItemGaugeSpecification { get; set; }
        [JsonProperty]
        public string ItemGloballyUniqueID { get; set; }
        [JsonProperty]
        public long ItemHandle { get; set; }
        [JsonProperty]
        public string ItemInsulation { get; set; }
        [JsonProperty]
        public string ItemMaterialAbrv { get; set; }
        [JsonProperty]
        public string ItemMaterialName { get; set; }
        [JsonProperty]
        public string ItemNotes { get; set; }
        [JsonProperty]
        public int ItemNumber { get; set; }
        [JsonProperty]
        public string alt_number { get; set; }
        [JsonProperty]
        public string ItemPriceListName { get; set; }
        [JsonProperty]
        public string ItemServiceAbbreviation { get; set; }
        [JsonProperty]
        public string ItemServiceName { get; set; }
        [JsonProperty]
        public string ItemServiceType { get; set; }
        [JsonProperty]
        public string ItemSourceName { get; set; }
        [JsonProperty]
        public string ItemSpecification { get; set; }
        [JsonProperty]
        public string ItemSpecificationAbbreviation { get; set; }
        [JsonProperty]
        public string ItemStatus { get; set; }
        [JsonProperty]
        public double ItemWeight { get; set; }
        [JsonProperty]
        public string ItemZone { get; set; }
        [JsonProperty]
        public double Length { get; set; }
        [JsonProperty]
        public double LengthAdjust { get; set; }
        [JsonProperty]
        public int ItemQuantity { get; set; }
        [JsonProperty]
        public string ItemConnectorName_1 { get; set; }
        [JsonProperty]
        public string ItemConnectorName_2 { get; set; }
        [JsonProperty]
        public string ItemConnectorName_3 { get; set; }
        [JsonProperty]
        public string ItemConnectorName_4 { get; set; }
        /// <summary>
        /// These three counts carry no [JsonProperty], so they are never sent.
        /// </summary>
        public int Airturns { get; set; }
        public int Connectors { get; set; }
        public int Dampers { get; set; }

        #endregion

        #region System Parameters

        [JsonProperty]
        public string ItemDescription { get; set; }
        /// <summary>
        /// Dimensions reads DimensionModels directly, so DimensionModels must be set, even to an
        /// empty list, before this object is serialized or Dimensions is read.
        /// </summary>
        public List<PriraFen.Data_CAD.ValueModel> DimensionModels { get; set; }
        [JsonProperty]
        public List<string> Dimensions =>
            DimensionModels.Select(p => GetCleanedValueModelName(p)).ToList();

        public bool IsCatalogue { get; set; }
        public string Material { get; set; }
        public string Notes { get; set; }
        public string Number { get; set; }
        public List<PriraFen.Data_CAD.ValueModel> OptionModels { get; set; }
        /// <summary>
        /// Options has the same requirement on OptionModels.
        /// </summary>
        [JsonProperty]
        public List<string> Options =>
            OptionModels.Select(p => GetCleanedValueModelName(p)).ToList();
        public string Order { get; set; }
        public string ServiceType { get; set; }
        public string SourceDescription { get; set; }
        public string WeldType { get; set; }

        #endregion

        /// <summary>
        /// Diameter through IsCut are in-memory only and take no part in the JSON contract.
        /// </summary>
        public double Diameter { get; set; }
        public double Collar { get; set; }
        public double Offset { get; set; }
        public double RightCollar { get; set; }
        public double RightDiameter { get; set; }
        public double LeftCollar { get; set; }
        public double LeftDiameter { get; set; }
        public double PipeDiameter { get; set; }
        public double BranchLength1 { get; set; }
        public double Angle1 { get; set; }
        public double Offset1 { get; set; }
        public double Extension1 { get; set; }
        public bool IsJoint { get; set; }
        public bool IsCut { get; set; }
        /// <summary>
        /// Takes the first model whose Name matches ignoring case, so "length" finds "Length". It
        /// returns 0 when the list is null or empty or has no match.
        /// </summary>
        public double GetDimensionValue(string name)
        {
            if (DimensionModels == null || DimensionModels.Count == 0)
                return 0;

            var d = DimensionModels.Where(p => IsEqualTo(p.Name, name)).FirstOrDefault();
            if (d != null)
                return (double)d.Value;

            return 0;
        }

        /// <summary>
        /// Returns the stored value as is, without conversion. A boxed int 0 stands in when the
        /// list is null or empty or the name is absent.
        /// </summary>
        private object GetOptionValue(string name)
        {
            if (OptionModels == null || OptionModels.Count == 0)
                return 0;

            var d = OptionModels.Where(p => IsEqualTo(p.Name, name)).FirstOrDefault();
            if (d != null)
                return d.Value;

            return 0;
        }
        /// <summary>
        /// Builds "Name:Value", with a null Value giving "Name:". A '#' is stripped, so "#Dia" with
        /// 10 gives "Dia:10", and spaces become underscores, so "Side A" with 2 gives "Side_A:2".
        /// The Name must not be null.
        /// </summary>
        internal static string GetCleanedValueModelName(PriraFen.Data_CAD.ValueModel pValueModel)
        {
            string prop = pValueModel.Name + ":" + pValueModel.Value?.ToString();
            if (pValueModel.Name.Contains('#'))
                prop = pValueModel.Name.Replace("#", string.Empty) + ":" + pValueModel.Value?.ToString();
            if (pValueModel.Name.Contains(' '))
                prop = pValueModel.Name.Replace(' ', '_') + ":" + pValueModel.Value?.ToString();

            return prop;
        }

        public FabProObject()
        { }

        public override string ToString()
        {
            // Positions 1 and 2 are the fixed texts "NOT_TRACKED" and "--". Null members such as
            // Number or Alias print as empty text.
            return String.Format("{0}: {1} : {2} : {3} : {4} : {5}, Alias: {6}"
                , Number
                , "NOT_TRACKED"
                , "--"
                , ItemType.ToString()
                , Name
                , ItemSourceName
                , Alias
                );
        }

        /// <summary>
        /// string.Compare with ignoreCase true compares under the current culture, and two nulls
        /// compare as equal.
        /// </summary>
        public bool IsEqualTo(string value, string compareTo)
        {
            return (string.Compare(value, compareTo, true) == 0);
        }

        #region API Methods

        /// <summary>
        /// The sequence is turned into a list before posting, so a lazy query is run exactly once,
        /// here.
        /// </summary>
        public static void PostMany(IEnumerable<FabProObject> fabproObjects, RestClient client)
        {
            BradeLia.Fab.Authentication.ClientHelper.PostMany<FabProObject>("/cadapi/itms", fabproObjects.ToList(), null, null, client);
        }

        #endregion

    }
}
