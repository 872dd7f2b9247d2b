/*
 * Ribbon command that checks the active view, then loads quick tag rules and saved select-all-like
 * searches from XML settings. It validates each rule against the controller's form data before any
 * tagging happens. Because HasUI is true, it then shows the setup dialog. The other branch would
 * place tags for the selected rules only.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using static BradeLia.UI.Extensions.EmbeddedResource;
using BradeLia.Logging;
using BradeLia.Revit.Ribbon;
using BradeLia.XMLSettings;

using SelectAllLike.Model;

using System;
using System.Collections.Generic;
using System.Linq;

using Tags.Model;
using Tags.UI;
using Tags.UI.ViewModel;

using Tags_Revit;

namespace BP.Commands.Annotation
{
    [
        // Make IExternalCommand Transactional.
        Transaction(TransactionMode.Manual),
        // Don't recompute geometry when partial regen occurs during a failure processing.
        Regeneration(RegenerationOption.Manual)
    ]
    public class RunQuickTag_Setup : IBIMProCommand
    {

        internal new static string ToolTipDes = "Adds Tags to Elements in the Active View.";

        /// <summary>
        /// The command needs no network, job or package, and HasUI sends RunMethod down the dialog
        /// branch.
        /// </summary>
        internal override bool RequireNetwork => false;
        internal override bool RequireJob => false;
        internal override bool RequirePackage => false;
        internal override bool HasUI => true;

        /// <summary>
        /// This expression-bodied property builds a new button object each time it is read.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaStackedSplitButton()
        {
            // Button Text, Name and Tooltip.
            ButtonName = "Quick Tag Setup",
            ButtonID = this.Name,
            SplitName = "QuickTag",

            // Locations in Revit Ribbon.
            GroupName = "Annotation",
            Order = 1.4D,

            // Icons.
            SmallIcon = QuickTag_16.IntPtr,
            LargeIcon = QuickTag_32.IntPtr,
            LargeDarkIcon = QuickTag_32_Dark.IntPtr,
            SmallDarkIcon = QuickTag_16_Dark.IntPtr,

            ToolTip = ToolTipDes,

            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault()
        };

        private protected override Result RunMethod()
        {
            // Quick Tagging is not allowed in an Unlocked View3D.
            if (ActiveView is Autodesk.Revit.DB.View3D && !((Autodesk.Revit.DB.View3D)ActiveView).IsLocked)
            {
                Autodesk.Revit.UI.TaskDialog.Show("Error", "Cannot place tags in an unlocked 3D View. Please lock the view.");
                Log.Instance.Info(ClassName + " failed. View3D is unlocked.");
                // The command returns Succeeded even though it stops, so the rejection reaches
                // only the message box and the log.
                return Result.Succeeded;
            }
            // Quick Tagging is not allowed in an unsupported View.
            else if (!(ActiveView is Autodesk.Revit.DB.View3D) && !(ActiveView is Autodesk.Revit.DB.ViewSection) && !(ActiveView is Autodesk.Revit.DB.ViewPlan))
            {
                Autodesk.Revit.UI.TaskDialog.Show("Error", "View is invalid. Please select a section, plan, or 3D view and try again.");
                Log.Instance.Info(ClassName + " failed. Incorrect View Selection.");
                return Result.Succeeded;
            }

            // Both settings files are read from the same SettingsFolderPath, and this settings
            // object is later handed to the dialog.
            SettingsXML<QuickTagSettings> settings = new SettingsXML<QuickTagSettings>(SettingsFolderPath);
            List<QuickTagRule> quickTagRules = settings.XMLSettings.QuickTagRules;

            SettingsXML<SelectAllLikeSettings> settings_SelectAllLike = new SettingsXML<SelectAllLikeSettings>(SettingsFolderPath);
            List<Search> SelectAllLikeSearches = settings_SelectAllLike.XMLSettings.Searches;

            QuickTag_RevitController quickTag_RevitController = new QuickTag_RevitController(ActiveUIDoc, quickTagRules, SelectAllLikeSearches);

            // Every rule is validated before either branch, using the form data the controller
            // exposes, so both the dialog and direct placement get rules that have already been
            // checked.
            quickTagRules.ForEach(rule => new QuickTagValidator(rule, quickTag_RevitController.QuickTag_FormData).Validate());

            if (HasUI)
            {
                QuickTag_ViewModel vm = new QuickTag_ViewModel(quickTagRules, quickTag_RevitController);
                QuickTagDlg dlg = new QuickTagDlg(settings, vm);
                // ShowDialog blocks until the dialog closes, and the command returns Succeeded
                // whatever the user chose.
                dlg.ShowDialog();
                return Result.Succeeded;
            }
            else
            {
                // Only rules flagged IsSelected are passed on, so unselected rules are skipped
                // without being reported.
                List<QuickTagRule> selectedQuickTagRules = quickTagRules.Where(x => x.IsSelected == true).ToList();
                quickTag_RevitController.PlaceTags(selectedQuickTagRules);

                return Result.Succeeded;
            }

        }
    }
}
