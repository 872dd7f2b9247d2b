/*
 * Drawing record that is exchanged as JSON, with the file name used as its display text. Only the
 * members marked with JsonProperty are serialized. Its own version constant hides the base one,
 * and both the constructor and Upgrade write it to Version.
 */
using BradeLia;
using Newtonsoft.Json;
using System;

namespace PriraFen.Controllers_CAD
{
    public class DwgModel : BaseModel
    {
        private const int VERSION_NUMBER = 1;

        [JsonProperty]
        public int id { get; set; }

        [JsonProperty]
        public int PackageId { get; set; }

        [JsonProperty]
        public string FileName { get; set; }

        [JsonProperty]
        public DateTime Created { get; set; }

        [JsonProperty]
        public DateTime Updated { get; set; }

        [JsonProperty]
        public bool IsValid { get; set; }

        public DwgModel() 
        {
            // The base constructor has already set Version; this line replaces it with this
            // class's constant.
            Version = VERSION_NUMBER;
        }

        /// <summary>
        /// Returning the file name makes lists and combo boxes that show this object display the
        /// name.
        /// </summary>
        public override string ToString()
        {
            return FileName;
        }

        internal string GetInfo()
        {
            // Example: id 7 with file name "A.dwg" gives "id: 7, name: A.dwg".
            return string.Format("id: {0}, name: {1}", id, FileName);
        }

        public void Upgrade()
        {
            Version = VERSION_NUMBER;
        }
    }
}
