/*
 * Represents one ancillary item mapped to snake_case JSON names, and converts lists of them to and
 * from JSON arrays with Newtonsoft.Json. SerializeMany writes each item separately and wraps the
 * pieces in brackets. DeSerializeMany parses an array and deserializes each object child on its
 * own. Only KitName raises PropertyChanged; the other properties are plain auto-properties, so
 * bound views get no notice when they change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BradeLia.Logging;

namespace BradeLia.Data
{

    public class AncillaryModel : INotifyPropertyChanged, IComponentModel
    {

        #region Properties

        [JsonProperty(PropertyName = "ancillary_id")]
        public int AncillaryId { get; set; }

        [JsonProperty(PropertyName = "length")]
        public double Length { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "quantity")]
        public double Quantity { get; set; }

        [JsonProperty(PropertyName = "depth")]
        public double Depth { get; set; }

        [JsonProperty(PropertyName = "width_or_diameter")]
        public double WidthOrDiameter { get; set; }

        [JsonProperty(PropertyName = "usage_type")]
        public string UsageType { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "product_code")]
        public string ProductCode { get; set; }

        [JsonProperty(PropertyName = "group")]
        public string Group { get; set; }

        [JsonProperty(PropertyName = "group_name")]
        public string GroupName { get; set; }

        [JsonProperty(PropertyName = "is_ancillary_kit")]
        public bool IsAncillaryKit { get; set; }


        /// <summary>
        /// Backing field, needed so the KitName setter can raise a notification.
        /// </summary>
        private string _kitName;
        [JsonProperty(PropertyName = "kit_name")]
        public string KitName
        {
            get { return _kitName; }
            set
            {
                _kitName = value;
                // Fires on every assignment, even when the new value equals the old one.
                this.onChanged("KitName");
            }
        }
        #endregion
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        #region Private Methods
        public override string ToString()
        {
            // Leaves out KitName, IsAncillaryKit and GroupName, so two items that differ only in
            // those fields print the same text.
            return "Id: " + AncillaryId + " | Depth: " + Depth + " | WidthOrDiameter: " + WidthOrDiameter + " | Length: " + Length + " | ProductCode: " + ProductCode + " | Quantity: " + Quantity
                    + " | Type: " + Type + " | UsageType: " + UsageType + " | Name: " + Name + " | Group: " + Group;
        }
        private void onChanged(string sProp)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(sProp));
        }

        #endregion

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
        public static string SerializeMany(List<AncillaryModel> AncillaryModels)
        {
            List<string> Jsons = new List<string>();
            foreach (AncillaryModel Ancillary in AncillaryModels)
            {
                string json = Ancillary.Serialize();
                Jsons.Add(json);
            }
            // An empty list gives "[]". The parts are joined with commas only, without being
            // checked or reformatted.
            return "[" + string.Join(",", Jsons) + "]";
        }

        public static List<AncillaryModel> DeSerializeMany(string json)
        {
            List<AncillaryModel> Ancillaries = new List<AncillaryModel>();
            try
            {
                // Text that is not a JSON array throws here, and the catch below turns that into
                // an empty list.
                var myData = JArray.Parse(json) as JArray;
                // Children<JObject> skips array entries that are not objects, such as numbers or
                // nested arrays. Each kept object is turned back into text and deserialized alone.
                foreach (JObject item in myData.Children<JObject>())
                {
                    AncillaryModel ancillary = DeSerializeOne(item.ToString());
                    if (ancillary != null)
                    {
                        Ancillaries.Add(ancillary);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown, and items deserialized before the failure are
                // still returned.
                Log.Instance.Error(ex);
            }
            return Ancillaries;
        }

        public static AncillaryModel DeSerializeOne(string json)
        {
            // Newtonsoft returns null for the JSON literal null, which DeSerializeMany filters
            // out. JSON names missing from the text leave defaults such as 0, false or null.
            return JsonConvert.DeserializeObject<AncillaryModel>(json);
        }
    }
}
