/*
 * Gathers what a project form needs for a document: all workflows and jobs, the job assigned to
 * the document, and, when a job is set, that job's packages and the document's assigned package.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using ProjectManager_Revit.DataModels.Project;
using ObroLix.HELPERS.Extensions;
using PriraFen.Controllers_2_5;
using Job = PriraFen.Controllers_2_5.Job;
using Package = PriraFen.Controllers_2_5.Package;

namespace Revit_Core.Application
{
    public class ProjectManager_FormData_Revit : IProjectManager_FormData
    {
        public Job SelectedJob { get; set; }
        public Package SelectedPackage { get; set; }
        public List<Job> Jobs { get; set; }
        public List<(int? PackageId, Package)> Packages { get; set; }
        public List<Workflow> Workflows { get; set; }

        public ProjectManager_FormData_Revit(Document document)
        {
            Workflows = Workflow.GetMany();
            Jobs = Job.GetMany();
            
            SelectedJob = document.GetAssignedJob();

            // When the document has no assigned job, Packages and SelectedPackage are left null,
            // not empty.
            if (SelectedJob != null)
            {
                Packages = getPackages();
                var pack = document.GetAssignedPackage(SelectedJob.Id);
                SelectedPackage = pack;
            }
        }

        private List<(int? PackageId, Package)> getPackages()
        {
            List<(int? PackageId, Package)> _packages = new List<(int? PackageId, Package)>();
            // Each package is paired with its own JobId value as the tuple's first item.
            Package.GetMany((int)SelectedJob.Id).ForEach(x => _packages.Add((x.JobId, x)));

            return _packages;
        }
    }
}
