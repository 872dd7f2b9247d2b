using ObroLix.ProjectManagement.UI;
using PriraFen.Controllers_2_5;

namespace ObroLix.ProjectManagement
{
    /// <summary>
    /// Checks that a job and a package are set before spools are sent out, and lets the user
    /// pick the one that is missing.
    /// </summary>
    internal static class PackageRequired
    {
        internal enum Results
        {
            /// <summary>
            /// Job and package were both set; nothing changed.
            /// </summary>
            NOT_REQUIRED,

            /// <summary>
            /// There was no job; job holds the one picked, or null when none was.
            /// </summary>
            REQUIRED_NEW_JOB,

            /// <summary>
            /// There was no package; package holds the one picked, or null when none was.
            /// </summary>
            REQUIRED_NEW_PACKAGE,

            /// <summary>
            /// There was no package and the job has a master package: a drafting package is to
            /// be made under it.
            /// </summary>
            REQUIRED_NEW_DRAFTING_PACKAGE
        }

        /// <summary>
        /// A missing job is asked for first; a package is asked for only once there is a job.
        /// </summary>
        internal static Results CheckRequiredFields(ref Job job, ref Package package)
        {
            if (job == null)
            {
                var jobsDlg = new RunJobsDlg(null, false);
                jobsDlg.ShowDialog();
                job = jobsDlg.DialogResult == true ? jobsDlg.SelectedJob : null;
                return Results.REQUIRED_NEW_JOB;
            }

            if (package == null)
            {
                if (job.MasterPackage != null)
                {
                    return Results.REQUIRED_NEW_DRAFTING_PACKAGE;
                }

                var packagesDlg = new RunPackagesDlg(job, null);
                packagesDlg.ShowDialog();
                package = packagesDlg.DialogResult == true ? packagesDlg.SelectedPackage : null;
                return Results.REQUIRED_NEW_PACKAGE;
            }

            return Results.NOT_REQUIRED;
        }
    }
}
