/*
 * Provides the ribbon command that shows or hides the Spool Manager dockable pane. validate first
 * runs the base checks. It then looks for the shared parameters listed in RequiredSharedParameters
 * on the Assemblies category and opens model maintenance when they are absent. RunMethod looks up
 * the pane by a fixed id and toggles it, wrapping the show in a ResultTracker. Button describes
 * the ribbon entry, and the tooltip text comes from ToolTipDes.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Parameters;
using BradeLia.Logging;
using BradeLia.Logging.Analytics;
using BradeLia.UI.Extensions;
using System;

namespace BP.Commands.Spools
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunManageSpools : IBIMProCommand
    {
        /// <summary>
        /// Parameter names that validate requires on the Assemblies category, read through each
        /// property definition's PropertyName.
        /// </summary>
        private readonly string[] RequiredSharedParameters = new string[] {
                BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_pdf_file.PropertyName,
                BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_FAB_status.PropertyName,
                BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_FAB_workflow.PropertyName,
                BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_FAB_budget.PropertyName,
                BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_FAB_hours_left.PropertyName,
                BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_FAB_estimated_time_left.PropertyName,
                BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_FAB_percent_complete.PropertyName,
                BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_FAB_due_date.PropertyName,
                BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_FAB_work_items_count.PropertyName,
                BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_package_id.PropertyName,
                BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_package_name.PropertyName,
                BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_maj_path.PropertyName, 
                BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_uploaded_time.PropertyName,
                BradeLia.Revit.PropertyData.PropDefs.BIMPro.m_FAB_completed_on.PropertyName
            };

        internal override bool RequireNetwork { get { return false; } }
        internal override bool RequireJob { get { return true; } }
        internal override bool RequirePackage { get { return false; } }

        internal override string ClassName { get { return nameof(RunManageSpools); } }
        /// <summary>
        /// A new button description is built on each access, which places it at Order 0 in the
        /// Spools group and uses ToolTipDes as its tooltip.
        /// </summary>
        internal override BradeLia.Revit.Ribbon.BradeLiaButton Button
        {
            get
            {
                return new BradeLia.Revit.Ribbon.BradeLiaButton()
                {
                    ButtonName = "Manage\nSpools",
                    ButtonID = Name,
                    GroupName = "Spools",
                    Order = 0,
                    SmallIcon = EmbeddedResource.SpoolManager_16.IntPtr,
                    LargeIcon = EmbeddedResource.SpoolManager_32.IntPtr,
                    LargeDarkIcon = EmbeddedResource.SpoolManager_32_Dark.IntPtr,
                    SmallDarkIcon = EmbeddedResource.SpoolManager_16_Dark.IntPtr,
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = () => BradeLia.Revit.Ribbon.RibbonBuilder.VisibilityDefault(),
                };
            }
        }

        /// <summary>
        /// Returns false only when the base validation fails; a missing shared parameter does not
        /// stop the command.
        /// </summary>
        private protected override bool validate()
        {
            if (!base.validate())
            {
                return false;
            }

            ElementId categoryId = new ElementId(BuiltInCategory.OST_Assemblies);
            // The whole array is passed in one call, and a true result lets the command proceed
            // without opening maintenance.
            if (ParameterHelpers.HasSharedParameter(this.Doc, categoryId, this.RequiredSharedParameters))
            {
                return true;
            }

            // Missing parameters open the model maintenance window instead of blocking, and
            // validate returns true afterwards in either case, so RunMethod still runs.
            Revit_Core.ModelMaintenance.ModelMaintenanceManager.OpenModelMaintenance(Doc);
            return true;
        }

        private protected override Result RunMethod()
        {
            // This id must match the id under which the pane was registered with Revit, otherwise
            // the lookup does not find the Spool Manager pane.
            var dpId = new DockablePaneId(new Guid("CA726A52-CFAA-4466-AB3E-0E67C67898DD"));
            // The null-conditional call leaves dp null when UIApp is null, and the toggle below is
            // then skipped.
            DockablePane dp = UIApp?.GetDockablePane(dpId);
            if (dp != null)
            {
                // Toggle: a shown pane is hidden; a hidden pane is shown inside the tracker below.
                if (dp.IsShown()) { dp.Hide(); }
                else
                {
                    // The tracker is disposed when the using block ends, right after the pane is
                    // shown and the log line is written.
                    using (var result = new ResultTracker(new LogEventHandler($"Open Spool Manager Pane", Doc.Title, Doc.Application.VersionNumber, BradeLia.Common.Products.BradeLiaProducts.ApplicationProduct, "Spool Manager")))
                    {
                        dp.Show();
                        Log.Instance.Info($"Open Spool Manager dockable pane");
                    }
                }
            }


            // Succeeded is returned whether the pane was shown, hidden, or not found.
            return Result.Succeeded;
        }
        /// <summary>
        /// Tooltip text used by Button.
        /// </summary>
        internal static string ToolTipDes = "The Manage Spools command serves as the central hub for managing all aspects of spools within your BIM model. This comprehensive tool allows you to assign and move spools between BRADELIA FAB packages, create sheets, print PDFs, and generate MAJ files. Additionally, it provides a gateway for uploading your spools to BRADELIA FAB for your prefab management team.";
    }
}
