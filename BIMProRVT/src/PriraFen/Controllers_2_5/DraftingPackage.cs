using Newtonsoft.Json;

namespace PriraFen.Controllers_2_5
{
    /// <summary>
    /// A package made under a job's master package; it takes the job and the name of its master.
    /// </summary>
    public class DraftingPackage : Package
    {
        [JsonProperty(PropertyName = "master_package_id")]
        public int? MasterPackageId { get; set; }

        public DraftingPackage(MasterPackage masterPackage)
        {
            MasterPackageId = masterPackage.Id;
            JobId = masterPackage.JobId;
            JobName = masterPackage.JobName;
            JobNumber = masterPackage.JobNumber;
            PackageName = masterPackage.PackageName;
        }
    }
}
