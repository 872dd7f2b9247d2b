using System.Net;
using System.Net.Http;

namespace PriraFen.Controllers_2_5
{
    /// <summary>
    /// A job's master package, under which the drafting packages of the job are made.
    /// </summary>
    public class MasterPackage : Package
    {
        /// <summary>
        /// Posts the drafting package; on success it takes the id the service gave it. The status
        /// is OK when the service returned the new package.
        /// </summary>
        public HttpResponseMessage CreateAndAddDraftPkg(DraftingPackage draftingPackage)
        {
            var created = PostOne(draftingPackage);
            if (created == null)
            {
                return new HttpResponseMessage(HttpStatusCode.BadRequest);
            }

            draftingPackage.Id = created.Id;
            return new HttpResponseMessage(HttpStatusCode.OK);
        }
    }
}
