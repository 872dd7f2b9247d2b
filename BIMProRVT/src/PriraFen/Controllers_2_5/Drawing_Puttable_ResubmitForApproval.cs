/*
 * Resubmits drawings for approval with one PUT carrying the distinct drawing ids as a
 * comma-separated string and an email_info object. EmailInfo defines the subject, body and
 * recipients fields of that object.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using RestSharp;
using System.Collections.Generic;
using System.Linq;

namespace PriraFen.Controllers_2_5
{
    public class Drawing_Puttable_ResubmitForApproval
    {
        [JsonProperty(PropertyName = "drawing_ids")]
        public string DrawingIds { get; set; }
        /// <summary>
        /// ResetWork holds an EmailInfo and is written under the email_info key.
        /// </summary>
        [JsonProperty(PropertyName = "email_info")]
        public EmailInfo ResetWork { get; set; }

        public static void PutMany(string route, List<int> drawingIds, RestClient client = null)
        {
            // Distinct drops repeats, so [12, 12, 15] becomes "12,15"; this method always sets
            // ResetWork to null.
            ClientHelper.PutOne<Drawing_Puttable_ResubmitForApproval, Drawing>(
                route,
                new Drawing_Puttable_ResubmitForApproval()
                {
                    DrawingIds = string.Join(",", drawingIds.Distinct()),
                    ResetWork = null
                },
                client: client
                );
        }
    }
    public class EmailInfo
    {
        [JsonProperty(PropertyName = "email_subject")]
        public string EmailSubject { get; set; }
        [JsonProperty(PropertyName = "email_body")]
        public string EmailBody { get; set; }
        [JsonProperty(PropertyName = "email_recipients")]
        public string EmailRecipients { get; set; }
    }
}
