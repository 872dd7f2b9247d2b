/*
 * A status entry (name, layer tag, colour, output flag and job id) that Newtonsoft.Json serializes
 * in opt-in mode, so only members marked JsonProperty are read or written. Upgrade stamps the
 * inherited Version.
 */
using Newtonsoft.Json;
using System;

namespace BradeLia.Data_CAD
{
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class StatusModel : PriraFen.Controllers_CAD.BaseModel
    {
        internal const int VERSION_NUMBER = 1;

        [Newtonsoft.Json.JsonPropertyAttribute]
        public int Id { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute]
        public string Name { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute]
        public string LayerTag { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute]
        public int Color { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute]
        [Newtonsoft.Json.JsonConverter(typeof(BoolConverter))]
        public bool Output { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute]
        public int JobID { get; internal set; }

        /// <summary>
        /// This has no JsonProperty attribute, so opt-in serialization leaves it out.
        /// </summary>
        internal object CmStatus { get; set; }

        public StatusModel() { }

        public void Upgrade()
        {
            // Every Version value, known or not, reaches the same empty case.
            switch (Version)
            {
                default:
                case VERSION_NUMBER:
                    {
                        break;
                    }
            }

            Version = VERSION_NUMBER;
        }
    }
}
