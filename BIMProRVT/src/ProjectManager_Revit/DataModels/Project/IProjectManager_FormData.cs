/*
 * Holds the selected job and package and the lists of workflows, jobs and packages, with each
 * package tagged by a nullable id.
 */
using PriraFen.Controllers_2_5;
using System.Collections.Generic;

namespace ProjectManager_Revit.DataModels.Project
{
    public interface IProjectManager_FormData
    {
        Job SelectedJob { get; set; }
        Package SelectedPackage { get; set; }

        List<Workflow> Workflows { get; set; }
        List<Job> Jobs { get; set; }
        List<(int? PackageId, Package)> Packages { get; set; }
    }
}
