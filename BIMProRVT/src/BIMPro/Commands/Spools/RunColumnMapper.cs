/*
 * Opens the column mapper dialog, which links Revit parameters to custom columns. Before running,
 * validate checks the model's family version and parameters against the required maintenance level
 * and opens model maintenance if either falls short, yet it still lets the command continue.
 * RunMethod builds form data, a controller and a view model, loads the stored mapping from
 * extensible storage into the view model, and shows the dialog modally while the ribbon panel is
 * disabled.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using Autodesk.Windows;
using ObroLix.DrawingAndProductivity.UI;
using ObroLix.HELPERS;
using ObroLix.Spools.UI;
using Microsoft.Win32;
using BradeLia.Common;
using BradeLia.Common.Interfaces;
using BradeLia.Common.Products;
using BradeLia.Logging;
using BradeLia.Revit.Ribbon;
using BradeLia.Revit.Utilities;
using BradeLia.UI.Extensions;
using Revit_Core.ModelMaintenance;
using System;
using System.Linq;

using PriraFen.Controllers_2_5;
using Revit_Core.Controllers;
using Revit_Core.Utilities;

namespace BIMPro.Commands.Spools
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class RunColumnMapper : IBIMProCommand
    {
        internal  override bool RequireNetwork => true;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;
        internal static string ToolTipDes = "Link Revit Parameters to custom-created columns in BRADELIA FAB. Streamline your workflow by pushing essential data from Revit BRADELIA BIM directly to BRADELIA FAB, enhancing project data management and integration.";
        internal override BradeLiaButton Button => new BradeLiaButton
        {
            ButtonName = "(Beta) Column\nMapper",
            ButtonID = Name,
            GroupName = "Utilities",
            Order = 3.0,
            SmallIcon = EmbeddedResource.ColumnMapper_16.IntPtr,
            LargeIcon = EmbeddedResource.ColumnMapper_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.ColumnMapper_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.ColumnMapper_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisiblityEnabledCustomColumns.Invoke()
        };

        private protected override bool validate()
        {
            if (!base.validate())
                return false;

            // The family version parameter is read first because FamiliesUpToDate compares it
            // against MinimumRequiredUpdateVersion_Family.
            var familyVersionParam = ModelMaintenanceUtils.GetVersionParam(Doc, new ModelMaintenanceParamDef_Family());
            if (!ModelMaintenanceUtils.FamiliesUpToDate(Doc, familyVersionParam, new ModelMaintenanceParamDef_Family(), ModelMaintenanceManager.MinimumRequiredUpdateVersion_Family)
                || !ModelMaintenanceUtils.ParametersUpToDate(Doc))
            {
                ModelMaintenanceManager.OpenModelMaintenance(Doc);
            }

            // validate returns true even after opening maintenance, so an outdated model does not
            // stop the dialog from opening.
            return true;
        }

        private protected override Result RunMethod()
        {
            DisableRibbonAndHandleException(() =>
            {
                var formData = new Revit_Core.Application.CustomColumnMapper_FormData_Revit(Doc);
                var controller = new Revit_Core.Controllers.CustomColumnMapperController_Revit(Doc);
                var viewModel = new EvteRex.DataModels.ColumnMapper.ColumnMapperViewModel(formData, controller);
                // Loading happens before the dialog is constructed, so the dialog opens showing
                // the mapping already saved in the document.
                controller.LoadFromExtensibleStorage(viewModel);
                var dlg = new EvteRex.UI.ColumnMapper.ColumnMapperDlg(viewModel);
               
                dlg.ShowDialog();
            });

            return Result.Succeeded;
        }

        private void DisableRibbonAndHandleException(Action action)
        {
            try
            {
                // The panel is disabled while the modal dialog is open, and the finally block
                // turns it back on whether the action returns normally or throws.
                ComponentManager.Ribbon.IsPanelEnabled = false;
                action();
            }
            catch (Exception e)
            {
                // The exception is logged here and then thrown again, so the caller still sees the
                // failure after the panel has been re-enabled.
                Log.Instance.Error(e);
                throw e;
            }
            finally
            {
                ComponentManager.Ribbon.IsPanelEnabled = true;
            }
        }
    }
}
