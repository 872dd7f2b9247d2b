/*
 * Builds the update body for one drawing, which holds area and original_name inside callParams
 * under a callAction of "update". It is PUT to the caller's route, and the drawing id also goes
 * into an ids query parameter.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;

namespace PriraFen.Controllers_2_5
{
    public class Drawing_Puttable
    {
        [JsonProperty(PropertyName = "callParams")]
        public Drawing_Puttable_Data CallParam { get; set; }

        [JsonProperty(PropertyName = "callAction")]
        public string CallAction { get; set; } = "update";

        /// <summary>
        /// The drawing's Name, not its OriginalName, fills original_name. A null Id gives an empty
        /// ids value, because ToString on an empty nullable returns an empty string.
        /// </summary>
        public static Drawing PutOne(string route, Drawing drawing, RestClient client = null) => ClientHelper.PutOne<Drawing_Puttable, Drawing>(route, new Drawing_Puttable
        {
            CallParam = new Drawing_Puttable_Data
            {
                Area = drawing.DrawingArea,
                OriginalName = drawing.Name,
            }
        }, parameters: new Dictionary<string, string>
        {
            { "ids", drawing.Id.ToString() }
        }, client: client);
    }

    public class Drawing_Puttable_Data
    {
        [JsonProperty(PropertyName = "area")]
        public string Area { get; set; }

        [JsonProperty(PropertyName = "original_name")]
        public string OriginalName { get; set; }
    }
}
