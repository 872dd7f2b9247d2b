/*
 * Start-up message for a FabPro data transfer. Job, package, API address, max and data type go to
 * GroupedInitialMessage, while the ignore-revisions flag is stored here because the base
 * constructor call takes no such argument.
 */
using IxviDex.Entities.Messages;
using Newtonsoft.Json;
using System;

namespace IxviDex.Entities
{
    [Serializable]
    public class FabProInitialMessage : GroupedInitialMessage
    {

        public FabProInitialMessage(string jobId,
                                    string packageId,
                                    string apiUrl,
                                    int max,
                                    bool ignoreRevisions,
                                    string dataType = "FabProDataMessage") :
                                    base(jobId, packageId, apiUrl, max, dataType)
        {
            IgnoreRevisions = ignoreRevisions;
        }

        public bool IgnoreRevisions { get; set; }
    }
}
