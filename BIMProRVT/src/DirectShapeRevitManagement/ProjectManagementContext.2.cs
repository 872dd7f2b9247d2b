/*
 * Keeps the selected job and package for a Revit document and fetches job and package lists on
 * demand through the fabrication REST client singleton. The constructor sets up extensible storage
 * inside a transaction and takes the stored job id from it. List reads go through IsAuthenticated,
 * which starts a login when the client is signed out. SetJob drops the cached packages when the
 * job changes, so the next read fetches them for the new job.
 */
using Autodesk.Revit.DB;
using BradeLia.Fab.Authentication;
using PriraFen.Controllers_2_5;
using CydeVio;
using BradeLia;
using System.Collections.Generic;
using System.Linq;
using ObroLix.HELPERS.Application;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.UI.Extensions;
using BradeLia.Revit.Utilities;

namespace DirectShapeRevitManagement
{
    public class ProjectManagementContext
    {
        private int _jobId;
        private int _packageId;        
        private List<Package> _packages;
        private List<Job> _jobs;

        public bool IsAuthenticated
        {
            get
            {
                // Reading this property can start a login flow; the client is checked again
                // afterwards, so the result is false if that attempt did not authenticate.
                if (!BradeLiaFabRestClient.Instance.IsAuthenticated)
                    LoginExtensions.RunLogin(new LoginDataModel());
                return BradeLiaFabRestClient.Instance.IsAuthenticated;
            }
        }
        public List<Package> Packages
        {
            get
            {
                // An empty cached list counts as missing, so a job with no packages calls
                // Package.GetMany again on every read.
                if (IsAuthenticated && _packages.IsNullOrEmpty()) _packages = Package.GetMany(_jobId);
                return _packages;
            }
        }
        public Package Package
        {
            get
            {
                // The id is compared as text against each package's Id.ToString(); before any
                // SetPackage call it is 0.
                return GetPackage(_packageId.ToString());
            }
        }
        public List<Job> Jobs
        {
            get
            {
                if (IsAuthenticated && _jobs.IsNullOrEmpty()) _jobs = Job.GetMany();
                return _jobs;
            }
        }
        public Job Job
        {
            get
            {
                return Jobs?.FirstOrDefault(job => job.Id == _jobId);
            }
        }

        public ProjectManagementContext(Document doc)
        {
            TransactionUtils.WrapInTransaction(doc, () => BimProExtensibleStorageManager.Initialize(doc), "BIMProExtensibleStorage initialize");
            _jobId = BimProExtensibleStorageManager.JobId;
        }

        public void SetJob(int jobId)
        {
            // Jobs stay cached because Job.GetMany takes no job id; only the job-specific package
            // list is cleared.
            if (_jobId != jobId)
                _packages = null;
            _jobId = jobId;
        }

        public Package GetPackage(string packageId)
        {
            return Packages?.FirstOrDefault(p => p.Id.ToString() == packageId);
        }

        public void SetPackage(int packageId)
        {
            _packageId = packageId;
        }
    }
}
