/*
 * Copies job and spool fabrication data onto the Revit assembly behind each uploaded spool.
 * SetUploadParameters keeps only Revit spool views that resolve to an assembly, chooses the area
 * value and passes each one to updateElement. updateElement reads the job fields from the settings
 * and the rest from the spool, then writes sixteen properties through updateParameter. A property
 * that cannot be found is skipped, and the remaining properties are still written.
 */
using Autodesk.Revit.DB;
using ObroLix;
using ObroLix.ProjectManagement;
using ObroLix.ProjectManagement.Views;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using System.Collections.Generic;


namespace SolmeRia.Revit
{
    public static class SpoolUploadFinished_ParameterExtensions
    {
        public static void SetUploadParameters(UploadDrawingsSettings settings, List<SpoolView> spoolViewsToUpload)
        {
            foreach (var spoolView in spoolViewsToUpload)
            {
                if (spoolView != null)
                {
                    // Views that are not SpoolView_Revit give null here and are skipped, as are
                    // views whose assembly is null.
                    var asm = (spoolView as SpoolView_Revit)?.GetAssembly();

                    if (asm != null)
                    {
                        // A null or empty area, or the literal text "NULL", means the spool
                        // supplies no area, so the assembly's current area display value is
                        // written back instead. Any other text, such as "L2-East", replaces the
                        // current area.
                        var spoolArea = string.IsNullOrEmpty(spoolView?.Area) || spoolView.Area == "NULL"
                                           ? PropDefs.BIMPro.m_area.GetProperty(asm)?.DisplayValue
                                           : spoolView.Area;

                        updateElement(asm, settings, spoolView, spoolArea);
                    }
                }
            }
        }

        private static void updateElement(Element element, UploadDrawingsSettings settings, SpoolView spool, string area)
        {
            if (element is null)
            {
                return;
            }

            if (spool is null)
            {
                return;
            }

            // settings.Job is dereferenced without a check, so settings and its Job must be
            // non-null; the null checks above cover only the element and the spool.
            var jobId = settings.Job.Id;
            var jobName = settings.Job.JobName;
            var jobNumber = settings.Job.JobNumber;
            var packageId = spool.PackageId;
            var packageName = spool.PackageName;
            var spoolId = spool.Id;
            var percentComplete = spool.PercentComplete;
            var workflow = spool.WorkFlowName;
            var status = spool.Status;
            var budget = spool.FpBudget;
            var hoursLeft = spool.HoursLeft;
            var estimatedTimeLeft = spool.EstimatedTimeLeft;
            var completedOn = spool.FabCompletedOn;
            var workItemsCount = spool.WorkItemsCount;
            var dueDate = spool.DueDate;

            updateParameter(element, PropDefs.BIMPro.m_job_id, jobId);
            updateParameter(element, PropDefs.BIMPro.m_job_name, jobName);
            updateParameter(element, PropDefs.BIMPro.m_job_number, jobNumber);
            updateParameter(element, PropDefs.BIMPro.m_package_id, packageId);
            updateParameter(element, PropDefs.BIMPro.m_package_name, packageName);
            updateParameter(element, PropDefs.BIMPro.m_area, area);
            updateParameter(element, PropDefs.BIMPro.m_spool_id, spoolId);
            updateParameter(element, PropDefs.BIMPro.m_FAB_percent_complete, percentComplete);
            updateParameter(element, PropDefs.BIMPro.m_FAB_workflow, workflow);
            updateParameter(element, PropDefs.BIMPro.m_FAB_budget, budget);
            updateParameter(element, PropDefs.BIMPro.m_FAB_hours_left, hoursLeft);
            updateParameter(element, PropDefs.BIMPro.m_FAB_estimated_time_left, estimatedTimeLeft);
            updateParameter(element, PropDefs.BIMPro.m_FAB_work_items_count, workItemsCount);
            updateParameter(element, PropDefs.BIMPro.m_FAB_due_date, dueDate);
            updateParameter(element, PropDefs.BIMPro.m_FAB_status, status);
            updateParameter(element, PropDefs.BIMPro.m_FAB_completed_on, completedOn);
        }

        private static void updateParameter(Element element, IElementPropertyDefinition propDef, object value)
        {
            // A null definition, or a definition the element has no property for, makes this call
            // a no-op instead of an error.
            var prop = propDef?.GetProperty(element);
            if (prop is null)
            {
                return;
            }

            prop.WriteValue(value);
        }
    }
}
