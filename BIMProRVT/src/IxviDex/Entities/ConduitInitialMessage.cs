/*
 * Start-up message for a conduit transfer that passes every argument straight to
 * FabProInitialMessage. The only difference is that the data type string defaults to the
 * ConduitDataMessage class name.
 */
using IxviDex.Entities.Messages;
using Newtonsoft.Json;
using System;

namespace IxviDex.Entities
{
    [Serializable]
    public class ConduitInitialMessage : FabProInitialMessage
    {
        
        public ConduitInitialMessage(string jobId,
                                    string packageId,
                                    string apiUrl,
                                    int max,
                                    bool ignoreRevisions,
                                    string dataType = "ConduitDataMessage") :
                                    base(jobId, packageId, apiUrl, max, ignoreRevisions, dataType)
        {
        }
    }
}
