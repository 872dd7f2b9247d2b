/*
 * Opens a pipe exchange by naming the API address, the expected data type and an upper limit Max.
 */
using System;

namespace IxviDex.Entities
{
    [Serializable]
    public class InitialMessage
    {
        /// <summary>
        /// Each new instance gets a fresh Guid unless a serializer or caller overwrites it later.
        /// </summary>
        public Guid PipeName { get; set; } = Guid.NewGuid();

        public InitialMessage() { }
        /// <summary>
        /// Max stays 0 here.
        /// </summary>
        public InitialMessage(string apiUrl, string dataType)
        {
            ApiUrl = apiUrl;
            DataType = dataType;
        }

        public InitialMessage(string apiUrl, string dataType, int max)
        {
            DataType = dataType;
            Max = max;
            ApiUrl = apiUrl;
        }

        public string DataType { get; set; }
        public int Max { get; set; }
        public string ApiUrl { get; set; }
    }
}
