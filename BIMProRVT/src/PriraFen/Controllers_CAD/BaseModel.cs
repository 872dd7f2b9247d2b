/*
 * Base for the versioned models: the constructor stamps the class's version number, and GetJson
 * serializes the runtime object, so a subclass's opted-in properties are written.
 */
using Newtonsoft.Json;

namespace PriraFen.Controllers_CAD
{
    [JsonObject(MemberSerialization.OptIn)]
    public class BaseModel
    {
        private const int VERSION_NUMBER = 1;

        public int Version { get; set; }

        public BaseModel()
        {
            Version = VERSION_NUMBER;
        }

        public string GetJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
