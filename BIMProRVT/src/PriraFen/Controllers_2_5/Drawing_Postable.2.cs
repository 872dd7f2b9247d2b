/*
 * Shapes the POST bodies that create drawings in a package at /api/drawings/{package_id} and
 * returns the drawings the call yields. One overload wraps Drawing objects in a callParams
 * envelope, and the other two send anonymous objects with app_type and a pdfs list, one of them
 * also carrying the drawings.
 */
using BradeLia.Fab.Authentication;
using PriraFen.Controllers_2_5;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace PriraFen.Controllers_2_5
{
    public class Drawing_Postable
    {
        [JsonProperty(PropertyName = "callParams")]
        public CallParams<Drawing> CallParams { get; set; }

        /// <summary>
        /// ToList puts a new list into CallParams.Data, so later adds or removals on the caller's
        /// list do not change the body.
        /// </summary>
        public static List<Drawing> PostMany(int package_id, List<Drawing> drawings, string app_type, RestSharp.RestClient client = null) => ClientHelper.PostMany<Drawing_Postable, Drawing>($"/api/drawings/{package_id}", new Drawing_Postable
        {
            CallParams = new CallParams<Drawing>
            {
                Data = drawings.ToList()
            }
        }, client: client);

        public static List<Drawing> PostMany(int package_id, List<string> pdfPaths, string app_type, RestSharp.RestClient client = null) => ClientHelper.PostMany<dynamic, Drawing>($"/api/drawings/{package_id}", new
        {
            app_type = app_type,
            pdfs = pdfPaths
        }, client: client);

        public static List<Drawing> PostMany(int package_id, List<Drawing> drawings, List<string> pdfPaths, string app_type, RestSharp.RestClient client = null) => ClientHelper.PostMany<dynamic, Drawing>($"/api/drawings/{package_id}", new
        {
            app_type = app_type,
            drawings = drawings,
            pdfs = pdfPaths
        }, client: client);
    }
}
