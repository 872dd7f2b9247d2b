/*
 * Deletes dimension definitions by sending a PUT to a caller-built route, with an empty
 * DimensionDefinition_Deletable object as the body; the parsed response is discarded.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;

namespace PriraFen.Controllers_2_5
{
    public class DimensionDefinition_Deletable
    {
        public DimensionDefinition_Deletable() { }

        public static void DeleteMany(string route)
        {
            var updatable = new DimensionDefinition_Deletable();

            var updated = ClientHelper.PutOne<DimensionDefinition_Deletable, DimensionDefinition>(route, updatable, client: BradeLiaFabRestClient.Instance.Client);
        }
    }
}
