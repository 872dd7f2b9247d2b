/*
 * Lets the user pick a colour for each service found among the selected or active-view elements,
 * then stores those choices. RunMethod collects the distinct service names and loads saved
 * settings from the settings folder. It merges the settings and names into form data and a view
 * model, then gives the initial selections to a Revit colour controller that the dialog uses. The
 * view model's selections are converted back and written to XML only when the dialog returns true.
 * A cancel leaves the stored file as it was.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using BP.Commands.Utilities;
using ObroLix.HELPERS;
using BradeLia.Logging;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using BradeLia.XMLSettings;
using ZalraVel;
using EvteRex.DataModels.Colors;
using EvteRex.UI.Colors;
using Revit_Core.Application;
using Revit_Core.Controllers;
using Revit_Core.Utilities;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;

namespace BP.Commands.Spools
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunColorServices : IBIMProCommand
    {
        internal static string ToolTipDes = "The Color Services command allows you to visually differentiate MEP elements within your BIM model by coloring them based on their assigned system. This command works with Revit Fabrication ITMs and system families such as Pipe, Conduit, and Duct, making it easier to identify and manage different MEP systems.\n\nHow to Use:\n1.   Activate the \"Color Services\" command.\n2.   Specify the color for each MEP system.\n3.   Based on their assigned system, the tool will automatically apply the specified colors to the MEP elements in the current view.";

        /// <summary>
        /// These three overrides return false, so the command declares no need for a network, job
        /// or package.
        /// </summary>
        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;
        internal override string ClassName => "RunColorServices";

        internal override BradeLia.Revit.Ribbon.BradeLiaButton Button
        {
            get
            {
                // SplitName "Colors" is shared with Color Spools and Show Spooled. Order 5.3
                // places this entry between their 5.2 and 5.4.
                BradeLiaButton value = new BradeLiaStackedSplitButton
                {
                    ButtonName = "Color Services",
                    ButtonID = Name,
                    GroupName = "Spools",
                    SplitName = "Colors",
                    Order = 5.3,
                    SmallIcon = EmbeddedResource.Color_16.IntPtr,
                    LargeIcon = EmbeddedResource.Color_32.IntPtr,
                    LargeDarkIcon = EmbeddedResource.Color_32_Dark.IntPtr,
                    SmallDarkIcon = EmbeddedResource.Color_16_Dark.IntPtr,
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = () => RibbonBuilder.VisibilityDefault()
                };

                return value;
            }
        }

        private protected override Result RunMethod()
        {
            EvteRex.UI.Colors.ColorServicesDlg servicesDlg;

            Result result = Result.Succeeded;

            // Each element is mapped to its service name, and Distinct runs before the null
            // filter. For example, elements with services A, A, null and B yield [A, B].
            List<string> serviceNames = ActiveUIDoc.GetSelectedOrActiveViewElements(false, false).Select(p => ObroLix.HELPERS.ElementUtils.GetElementServiceName(p, Doc)).Distinct().Where(p => p != null).ToList();

            // With no named services there is nothing to colour, so the user is told and the
            // command still returns Succeeded rather than Cancelled.
            if (serviceNames == null || !serviceNames.Any())
            {
                TaskDialog.Show("No Services In Model", "Please define services and try again.");
                return result = Result.Succeeded;
            }

            // Loads any saved colour settings from SettingsFolderPath. The same object is later
            // written back to that location.
            SettingsXML<ColorServicesSettings> sClass = new SettingsXML<ColorServicesSettings>(SettingsFolderPath);

            // Pairs the stored settings with the service names found now, so the view model is
            // built from both.
            ColorServices_FormData_Revit formDataClass = new ColorServices_FormData_Revit(sClass, serviceNames);

            ColorServices_ViewModel servicesVM = new ColorServices_ViewModel(formDataClass.Settings);

            // The controller gets the view model's starting selections and the ColorServices mode
            // before the dialog opens.
            Color_Controller_Revit colorClass = new Color_Controller_Revit(ActiveUIDoc, ColorCommand.ColorServices, servicesVM.ColorSelections.Select(x => x.ColorSelection).ToList());

            servicesDlg = new ColorServicesDlg(servicesVM, colorClass);
            servicesDlg.ShowDialog();

            // DialogResult is a nullable bool, so both false and null count as a cancel and skip
            // saving.
            if (servicesDlg.DialogResult != true)
            {
                return Result.Cancelled;
            }

            // Replaces the stored list as a whole with the dialog's final selections, then
            // persists it.
            sClass.XMLSettings.Settings = servicesDlg.ViewModel.ColorSelections.Select(x => x.Model.convertToColorSelectionSetting()).ToList();
            sClass.SerializeToXML();

            return result;
        }
    }
}
