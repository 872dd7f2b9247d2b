/*
 * Turns a list of (label, count) pairs into up to five nullable size counts for JSON output. The
 * constructor lowercases each label and matches it against five fixed size labels that end in a
 * plus sign. A match stores the count in the matching property, a later duplicate overwrites an
 * earlier one, and unmatched labels are skipped. Properties left null are omitted when serialized,
 * and their JSON names are the mixed-case labels without the plus.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BradeLia.Logging.Analytics
{
    public class CatalogProductInfo
    {
        //Bang-it+ sizes
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "1/4\" Bang-It")]
        public int? BangIt_1_4 { get; set; } = null;
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "3/8\" Bang-It")]
        public int? BangIt_3_8 { get; set; } = null;
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "1/2\" Bang-It")]
        public int? BangIt_1_2 { get; set; } = null;
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "5/8\" Bang-It")]
        public int? BangIt_5_8 { get; set; } = null;
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore, PropertyName = "3/4\" Bang-It")]
        public int? BangIt_3_4 { get; set; } = null;
        public CatalogProductInfo(IEnumerable<Tuple<string, int>> collection)
        {
            foreach (var item in collection)
            {

                // Lowercasing makes the match case-insensitive, so labels that differ only in
                // letter case land in the same property; a null label would throw here.
                switch (item.Item1.ToLower())
                {
                    case "1/4\" bang-it+":
                        this.BangIt_1_4 = item.Item2;
                        break;
                    case "3/8\" bang-it+":
                        this.BangIt_3_8 = item.Item2;
                        break;
                    case "1/2\" bang-it+":
                        this.BangIt_1_2 = item.Item2;
                        break;
                    case "5/8\" bang-it+":
                        this.BangIt_5_8 = item.Item2;
                        break;
                    case "3/4\" bang-it+":
                        this.BangIt_3_4 = item.Item2;
                        break;
                }



            }

        }
    }
}
