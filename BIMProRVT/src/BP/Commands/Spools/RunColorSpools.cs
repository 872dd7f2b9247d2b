/*
 * Lets the user assign a colour to each spool number and applies those colours through the Revit
 * colour controller while the dialog is open. Saved settings are loaded first, and defaults are
 * requested when the list is empty. The settings wrapper feeds a view model whose selections seed
 * the controller. Only a dialog result of true copies the edited selections back and serialises
 * them. Any other result returns Cancelled without writing.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using BradeLia.Logging;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using BradeLia.XMLSettings;
using ZalraVel;
using EvteRex.DataModels.Colors;
using EvteRex.UI.Colors;
using Revit_Core.Controllers;
using System;
using System.Linq;
using Autodesk.Revit.UI;

namespace BP.Commands.Spools
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunColorSpools : IBIMProCommand
    {
        internal static string ToolTipDes = "The Color Spools command allows you to visually differentiate spools within your BIM model view by coloring them based on their Spool Number.You can customize the color for each spool number, making it easier to identify and manage spools. The spool number is determined by the last trailing digit, ranging from 0 through 9.\n\nHow to Use:\n1.   Activate the \"Color Spools\" command.\n2.   Specify the color for each spool number (0 through 9).\n3.   The tool will automatically apply the specified colors to the spools in the current view based on their Spool Number.";

        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;
        internal override string ClassName => "RunColorSpools";

        internal override BradeLia.Revit.Ribbon.BradeLiaButton Button
        {
            get
            {
                BradeLiaButton value = new BradeLiaStackedSplitButton
                {
                    ButtonName = "Color Spools",
                    ButtonID = Name,
                    GroupName = "Spools",
                    SplitName = "Colors",
                    Order = 5.2,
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
            Result result = Result.Succeeded;

            SettingsXML<ColorSpoolsSettings> sClass = new SettingsXML<ColorSpoolsSettings>(SettingsFolderPath);

            // Only an empty stored list leads to this call, and its return value is discarded.
            if (!sClass.XMLSettings.Settings.Any())
            {
                _ = sClass.XMLSettings.GetDefaultSettings();
            }

            // Unlike Color Services, the view model is built directly from the settings wrapper,
            // with no form-data step in between.
            ColorSpools_ViewModel spoolsVM = new ColorSpools_ViewModel(sClass);

            // ColorCommand.ColorSpools tells the shared controller which colouring mode these
            // selections belong to.
            Color_Controller_Revit colorClass = new Color_Controller_Revit(ActiveUIDoc, ColorCommand.ColorSpools, spoolsVM.ColorSelections.Select(x => x.ColorSelection).ToList());

            ColorSpoolsDlg spoolsDlg = new ColorSpoolsDlg(spoolsVM, colorClass);
            // The dialog is modal, so the lines below run only after it closes.
            _ = spoolsDlg.ShowDialog();

            // Null or false both mean cancel, and the saved file is left untouched.
            if (spoolsDlg.DialogResult != true)
            {
                return Result.Cancelled;
            }

            // The whole settings list is overwritten with the dialog's selections before being
            // serialised.
            sClass.XMLSettings.Settings = spoolsDlg.ViewModel.ColorSelections.Select(x => x.Model.convertToColorSelectionSetting()).ToList();
            sClass.SerializeToXML();

            return result;
        }
    }
}
