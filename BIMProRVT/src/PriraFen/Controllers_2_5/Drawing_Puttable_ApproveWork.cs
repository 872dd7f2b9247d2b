/*
 * Marks drawings as approved work with a single PUT whose body carries the drawing ids as a
 * comma-separated string and a reset_work flag.
 */
using Newtonsoft.Json;
using BradeLia.Fab.Authentication;
using System.Collections.Generic;
using System.Linq;
using RestSharp;

namespace PriraFen.Controllers_2_5
{
    public class Drawing_Puttable_ApproveWork
    {
        [JsonProperty(PropertyName = "drawing_ids")]
        public string DrawingIds { get; set; }
        [JsonProperty(PropertyName = "reset_work")]
        public int? ResetWork { get; set; } = 0;

        public static void PutMany(string route, List<Drawing> drawings, bool resetCompletedWork, RestClient client = null)
        {
            // Convert.ToInt32 turns the bool into 1 or 0. Ids are joined without Distinct, so Ids
            // 4, 9 and 4 send "4,9,4", and a null list throws in Select.
            ClientHelper.PutOne<Drawing_Puttable_ApproveWork, Drawing>(
                route,
                new Drawing_Puttable_ApproveWork()
                {
                    DrawingIds = string.Join(",", drawings.Select(p => p.Id)),
                    ResetWork = System.Convert.ToInt32(resetCompletedWork)
                },
                client: client
                );
        }
    }
}
