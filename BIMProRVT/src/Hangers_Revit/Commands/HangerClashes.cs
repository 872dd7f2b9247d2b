/*
 * Runs the hanger-clash command from a 3D view. It loads clash settings stored per model and view,
 * shows the modal clash dialog, then saves the dialog's clashes and restores transparency, the
 * section box and the earlier selection. Everything sits in one transaction group, assimilated at
 * the end into a single undo step.
 */
using ObroLix.HELPERS;
using ObroLix.Hangers;
using BradeLia.XMLSettings;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.Hangers.DataModel;
using ObroLix.Hangers.UI;
using System.Linq;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Creation;
using Autodesk.Revit.DB.Structure;

namespace Hangers_Revit.Commands
{
    internal static class HangerClashes
    {
        internal static Autodesk.Revit.UI.Result runHangerClashes(IBradeliaCommand_Revit bradeliaCommand_Revit)
        {
            View view = bradeliaCommand_Revit.ActiveView;
            Autodesk.Revit.UI.UIDocument uiDoc = bradeliaCommand_Revit.ActiveUIDoc;
            Document doc = bradeliaCommand_Revit.Doc;
            string settingFolderPath = bradeliaCommand_Revit.SettingsFolderPath;
            string modelName = bradeliaCommand_Revit.ModelName;

            if (!(view is View3D))
            {
                TaskDialog.Show("3D View Required For Clash", "Clash detection requires a 3d View. Please try again from a 3D view. ");
                return Autodesk.Revit.UI.Result.Cancelled;
            }
            using (TransactionGroup transactionGroup = new TransactionGroup(doc, "Hanger Clashes"))
            {
                transactionGroup.Start();
                // The path is the settings folder plus HangerClash and the model name, keyed by
                // view name, so each view of each model keeps its own clash list.
                SettingsXML<HangerClashesSettings> settings = new SettingsXML<HangerClashesSettings>(settingFolderPath + "\\HangerClash\\" + modelName, view.Name, "Clashes", false);

                HangerClashesDataModel_Revit dataModel = new HangerClashesDataModel_Revit(uiDoc, settings);
                RunHangerClashesDlg dlg = new RunHangerClashesDlg(dataModel);
                dlg.ShowDialog();

                // Runs after the modal dialog closes, so the saved list holds its final clashes.
                dataModel.Settings.XMLSettings.HangerClashes = dataModel.HangerClashes.ToList();
                dataModel.Settings.SerializeToXML();

                // Resetting happens before Assimilate, so these changes join the same undo step.
                dataModel.IsTransparencyToggled = false;
                dataModel.ResetSectionBox();
                if (dataModel.PreviousSelectedIds.Any())
                {
                    // Restores the selection held before the dialog from its stored integer ids.
                    uiDoc.Selection.SetElementIds(dataModel.PreviousSelectedIds.Select(x => new ElementId(x)).ToList());
                }
                transactionGroup.Assimilate();
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
