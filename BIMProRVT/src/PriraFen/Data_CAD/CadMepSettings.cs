/*
 * Settings that map item aliases to joint, cut and material data, kept as opt-in JSON together
 * with an error-box flag and a program-files folder. The constructor starts Joints and Cuts as
 * empty lists, so code can add to them at once; Materials stays null until it is assigned or read
 * from JSON. Joint, Cut and Material are plain string records keyed by ItemAlias.
 */
using PriraFen.Controllers_CAD;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PriraFen.Data_CAD
{
    [JsonObject(MemberSerialization.OptIn)]
    public class CadMepSettings : BaseModel
    {
        private const int VERSION_NUMBER = 1;

        [JsonProperty]
        public bool ErrorBox { get; set; }

        [JsonProperty]
        public string ProgramFilesFolder { get; set; }

        [JsonProperty]
        public List<Joint> Joints { get; set; }

        [JsonProperty]
        public List<Cut> Cuts { get; set; }

        /// <summary>
        /// The constructor does not create this list, so a new instance holds null here until it is
        /// assigned or deserialized.
        /// </summary>
        [JsonProperty]
        public List<Material> Materials { set; get; }

        public CadMepSettings()
        {
            Version = VERSION_NUMBER;
            Joints = new List<Joint>();
            Cuts = new List<Cut>();
        }

        /// <summary>
        /// Sets Version back to this class's constant, for example after older JSON has been
        /// loaded.
        /// </summary>
        public void Upgrade()
        {
            Version = VERSION_NUMBER;
        }
    }
    [JsonObject(MemberSerialization.OptIn)]
    public class Joint
    {
        [JsonProperty]
        public string ItemAlias { get; set; }

        /// <summary>
        /// The calculation is kept as raw text; nothing in this class parses or checks it.
        /// </summary>
        [JsonProperty]
        public string Calc { get; set; }

        [JsonProperty]
        public string JointType { get; set; }
    }
    [JsonObject(MemberSerialization.OptIn)]
    public class Cut
    {
        [JsonProperty]
        public string ItemAlias { get; set; }
      
        [JsonProperty]
        public string Calc { get; set; }
    }
    [JsonObject(MemberSerialization.OptIn)]
    public class Material
    {
        [JsonProperty]
        public string ItemAlias { get; set; }
        /// <summary>
        /// Length and Size are strings, so any numeric meaning is left to the code that reads them.
        /// </summary>
        [JsonProperty]
        public string Length { get; set; }
        [JsonProperty]
        public string Size { get; set; }
    }
}
