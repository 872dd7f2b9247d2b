/*
 * Builds the header frame of a hanger report from four shared parameters on a DirectShape: job
 * name, job number, package name and hanger name, each read by parameter GUID. As an extension
 * method it is called as shape.GetFrameViewModel(). Each value becomes a labelled ReportFrameCell,
 * in that fixed order.
 */
using DirectShapeManagement.ViewModels;
using BradeLia.Revit.PropertyData;
using Autodesk.Revit.DB;
using BradeLia.Revit.ElementDistillation;

namespace DirectShapeRevitManagement.Utilities
{
    public static class HangerReportUtils
    {
        public static HangerReportFrame_ViewModel GetFrameViewModel(this DirectShape shape)
        {
            string job = shape.get_Parameter(PropDefs.BIMPro.m_job_name.Guid).AsStringSafe();
            string jobNumber = shape.get_Parameter(PropDefs.BIMPro.m_job_number.Guid).AsStringSafe();
            string packageName = shape.get_Parameter(PropDefs.BIMPro.m_package_name.Guid).AsStringSafe();
            string hangerName = shape.get_Parameter(PropDefs.BIMPro.m_hanger_name.Guid).AsStringSafe();

            return new HangerReportFrame_ViewModel(new ReportFrameCell("Job Name:", job),
                                                   new ReportFrameCell("Job No:", jobNumber),
                                                   new ReportFrameCell("Package Name:", packageName),
                                                   new ReportFrameCell("Hanger Name:", hangerName));
        }
    }
}
