/*
 * Tracks the job and package chosen for a Revit document and loads job and package lists through
 * the fabrication REST client when they are first needed. The constructor runs extensible-storage
 * initialization in a transaction and then reads the saved job id. Each list getter first checks
 * IsAuthenticated, which may start a login. Packages merges active and archived packages for the
 * current job, and SetJob clears that cache when the job changes.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Application;
using BradeLia.Fab.Authentication;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.Utilities;
using BradeLia.UI.Extensions;
using PriraFen.Controllers_2_5;
using CydeVio;
using System.Collections.Generic;
using System.Linq;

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
                // A login is attempted only when the client is signed out; the return value is
                // read again afterwards, so a failed login yields false.
                if (!BradeLiaFabRestClient.Instance.IsAuthenticated)
                {
                    LoginDataModel dataModel = new LoginDataModel();
                    dataModel.RunLogin();
                }

                return BradeLiaFabRestClient.Instance.IsAuthenticated;
            }
        }

        public List<Package> Packages
        {
            get
            {
                // An empty list is refetched as if null, so both calls repeat on every read while
                // the job has no packages.
                if (IsAuthenticated && _packages.IsNullOrEmpty())
                {
                    _packages = Package.GetMany(_jobId);
                    // Archived packages are appended after the active ones, so GetPackage and
                    // Package can find an archived package, with the active list searched first.
                    List<Package> archivedPackages = Package.GetManyArchived(_jobId);
                    if (!archivedPackages.IsNullOrEmpty())
                        _packages.AddRange(archivedPackages);
                }
                return _packages;
            }
        }

        public Package Package
        {
            get => GetPackage(_packageId.ToString());
        }

        public List<Job> Jobs
        {
            get
            {
                if (IsAuthenticated && _jobs.IsNullOrEmpty())
                {
                    _jobs = Job.GetMany();
                }
                return _jobs;
            }
        }

        public Job Job
        {
            get => Jobs?.FirstOrDefault(job => job.Id == _jobId);
        }

        public ProjectManagementContext(Document doc)
        {
            TransactionUtils.WrapInTransaction(doc, () => BimProExtensibleStorageManager.Initialize(doc), "BIMProExtensibleStorage initialize");
            // The job id is read only after the initialization transaction has run.
            _jobId = BimProExtensibleStorageManager.JobId;
        }

        public void SetJob(int jobId)
        {
            // Only packages depend on the job id; the jobs cache is kept.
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
