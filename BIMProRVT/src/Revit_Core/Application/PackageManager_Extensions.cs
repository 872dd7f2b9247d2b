/*
 * Copies a package's job and package details onto a Revit element's matching BIMPro properties. A
 * fixed table pairs each property definition with a getter on the package, and the update walks
 * that table in order.
 */
using Autodesk.Revit.DB;
using ObroLix.BRADELIA.WPF;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using BradeLia.Revit.Utilities;
using PriraFen.Controllers_2_5;
using System.Collections.Generic;

namespace Revit_Core.Application
{
    internal static class PackageManager_Extensions
    {
        /// <summary>
        /// Does nothing when either argument is null. Properties the element does not have are
        /// skipped, so a partly set-up element still gets the values it can hold.
        /// </summary>
        public static void UpdatePackageParameters(this Package package, Element element)
        {
            if (package == null || element is null) 
                return;

            // update Job and Package parameter
            foreach (var prop in jobAndPackageParamsToUpdate)
            {
                var mspro = prop.defn.GetProperty(element);
                if (mspro is null) 
                    continue;

                var packageValue = prop.getValueFunc(package);
                mspro?.WriteValue(packageValue);
            }
        }

        /// <summary>
        /// Each entry pairs a property definition with the package value it receives; adding a
        /// property means adding a pair here.
        /// </summary>
        private static List<(IElementPropertyDefinition defn, System.Func<Package, object> getValueFunc)>
            jobAndPackageParamsToUpdate { get; } =
            new List<(IElementPropertyDefinition defn, System.Func<Package, object> getValueFunc)>
            {
                (PropDefs.BIMPro.m_job_id, p => p.JobId),
                (PropDefs.BIMPro.m_job_name, p => p.JobName),
                (PropDefs.BIMPro.m_job_number, p => p.JobNumber),
                (PropDefs.BIMPro.m_package_id, p => p.Id),
                (PropDefs.BIMPro.m_package_name, p => p.PackageName),
            };
    }
}
