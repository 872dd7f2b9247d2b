/*
 * Creates jobs and packages, lists jobs, workflows and the packages for a possibly null job id,
 * assigns a chosen job or package to the model, and updates elements.
 */
using PriraFen.Controllers_2_5;
using System.Collections.Generic;

namespace EvteRex.DataModels.Project
{
    public interface IProjectManager_Controller
    {
        Job AddJob();
        Package AddPackage(Job selectedJob);
        List<Job> GetJobs();
        List<(int? PackageId, Package)> GetPackages(int? JobId);
        List<Workflow> GetWorkflows();

        void AssignJobToModel(Job selectedJob, bool UpdateProjectInfo);
        void AssignPackageToModel(Package selectedPackage);
		void UpdateElements();
    }
}
