/*
 * Extension helpers around a Revit document: detecting cloud-hosted models by path, reading the
 * job and package ids held by BimProExtensibleStorageManager and resolving them through the
 * PriraFen controllers, and collecting view schedules. The job and package lookups read from the
 * storage manager's singleton, not from the document passed in. GetAssignedPackage takes the job
 * id as a separate argument.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Application;

using System;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.HELPERS.Extensions
{
    static class DocumentExtensions
    {
        #region [.: IsBIM360Model :.]
        internal static bool IsBIM360Model(this Document doc)
        {
            return IsBIM360ModelPath(doc.PathName);
        }
        #endregion

        #region [.: IsBIM360ModelPath :.]
        internal static bool IsBIM360ModelPath(string path)
        {
            List<string> clouds = new List<string>();

            clouds.Add("bim 360");
            clouds.Add("autodesk docs");

            string _pathLowercase = path.ToLower();

            return clouds.Any(p => _pathLowercase.Contains(p));
        }
        #endregion

        #region [.: GetAssignedJobId :.]
        internal static string GetAssignedJobId()
        {
            return (string)BimProExtensibleStorageManager.Instance.GetValue(BimProExtensibleStorageManager.Settings.JobID);
        }
        #endregion

        #region [.: GetAssignedJob :.]
        /// <summary>
        /// Get the Job currently assigned to the document.
        /// </summary>
        internal static PriraFen.Controllers_2_5.Job GetAssignedJob(this Document doc)
        {
            string jobIdString = (string)BimProExtensibleStorageManager.Instance.GetValue(BimProExtensibleStorageManager.Settings.JobID);
            int jobId;

            // A blank or non-numeric id returns null without querying; "42" parses and fetches job
            // 42.
            if (string.IsNullOrWhiteSpace(jobIdString) || !int.TryParse(jobIdString, out jobId))
                return null;

            return PriraFen.Controllers_2_5.Job.GetOne(jobId);
        }
        #endregion

        #region [.: GetAssignedPackage :.]
        internal static PriraFen.Controllers_2_5.Package GetAssignedPackage(this Document doc, int? jobId)
        {
            // The stored value is unboxed straight to int, and it is read before the job id is
            // checked.
            int _packageId = (int)BimProExtensibleStorageManager.Instance.GetValue(BimProExtensibleStorageManager.Settings.PackageID);

            // A missing job id or a package id of zero or less means no package is assigned.
            if (!jobId.HasValue || jobId is null || _packageId <= 0)
                return null;

            IEnumerable<PriraFen.Controllers_2_5.Package> packages = PriraFen.Controllers_2_5.Package.GetMany(jobId.Value);

            // All packages of the job are fetched and then filtered by id, giving null when none
            // matches.
            return packages.FirstOrDefault(p => p.Id == _packageId);
        }
        #endregion

        #region [.: GetViewSchedules :.]

        internal static IEnumerable<ViewSchedule> GetViewSchedules(this Document document)
        {
            return document.GetAll<ViewSchedule>();
        }

        private static IEnumerable<T> GetAll<T>(this Document document)
        {
            // OfClass filters by the type T, and Cast expects every collected element to be a T;
            // the collector runs only when the result is enumerated.
            return new FilteredElementCollector(document).OfClass(typeof(T)).Cast<T>();
        }

        #endregion
    }
}
