/*
 * Lets the user reclassify the elements returned by Selections.GetSelectedOrActiveViewElements and
 * writes the result back to FormTypeMapperSettings XML. runFormTypeMapper collects the elements
 * and stops silently if there are none. Otherwise it loads the settings from SettingsFolderPath
 * and builds a FormTypeMapperDataModel_Revit over both. launchDialog shows FormTypeMapperDlg on
 * that shared model and serializes the updated settings only when the dialog reports Save.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.DrawingAndProductivity;
using ObroLix.DrawingAndProductivity.DataModel;
using ObroLix.DrawingAndProductivity.UI;
using ObroLix.HELPERS;
using BradeLia.Revit.Application;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using BradeLia.XMLSettings;

namespace BP.Commands.DataTools
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class RunFormTypeMapper : IBIMProCommand
    {
        /// <summary>
        /// The embedded \n sequences split this text into the paragraphs and numbered steps of the
        /// tooltip.
        /// </summary>
        internal static string ToolTipDes = "The Item Classifier command allows MEP users to change the Item Classification of an element that BRADELIA BIM has automatically identified. Users can override the classification from \"Calculated\" to \"Ignorable\" or \"Accessory.\" This command works with both Revit Fabrication ITMs and Families. Preselecting elements will isolate the operation to just those elements, while no preselection will apply the operation to all elements in the current view.\n\nHow to Use:\n1.   Select the element(s) whose Item Classification you want to change, or leave unselected to apply to all elements in the current view.\n2.   Choose the new classification: \"Ignorable\" or \"Accessory.\" \n3.   The tool will update the classification of the selected element(s) accordingly.";
        internal override bool RequireNetwork
        {
            get
            {
                return false;
            }
        }

        internal override bool RequireJob
        {
            get
            {
                return false;
            }
        }

        internal override bool RequirePackage
        {
            get
            {
                return false;
            }
        }

        internal override string SettingsFolderPathOverride
        {
            get { return RevitRunTime.SettingsFileLocation_YearAgnostic; }
        }

        internal override BradeLiaButton Button {
            get
            {
                // A new stacked-button description is built each time the property is read, with
                // ButtonID reusing the command's Name.
                return new BradeLiaStackedButton()
                {
                    ButtonName = "Item\nClassifier",
                    ButtonID = Name,
                    GroupName = "Data Tools",
                    Order = 4,
                    SmallIcon = EmbeddedResource.Classification_16.IntPtr,
                    LargeIcon = EmbeddedResource.Classification_32.IntPtr,
                    LargeDarkIcon = EmbeddedResource.Classification_32_Dark.IntPtr,
                    SmallDarkIcon = EmbeddedResource.Classification_32_Dark.IntPtr,
                    ToolTip = ToolTipDes,
                    VisibilityPredicate = new System.Func<bool>(() => RibbonBuilder.VisibilityDefault())
                };
            }
        }

        private protected override Result RunMethod()
        {
            return runFormTypeMapper();
        }


        private Result runFormTypeMapper()
        {
            var selectedElements = Selections.GetSelectedOrActiveViewElements(ActiveUIDoc, true, false);

            // An empty element list ends the command with Succeeded and no message, before any
            // settings file is read.
            if(selectedElements.Count == 0)
            {
                return Result.Succeeded;
            }

            // The settings are loaded before the model is built, because
            // FormTypeMapperDataModel_Revit receives the loaded SettingsXML together with the
            // elements.
            var settingsXML = new SettingsXML<FormTypeMapperSettings>(SettingsFolderPath, null, null, true);
            var revitData = new FormTypeMapperDataModel_Revit(selectedElements, settingsXML);
            launchDialog(revitData);
            return Result.Succeeded;
        }

        /// <summary>
        /// Returns the closed dialog, which runFormTypeMapper does not use. The dialog and the
        /// caller share the same revitData instance, so UpdateSettingsAndSerialize works on
        /// whatever state the dialog left in it. When Save is false, nothing is serialized.
        /// </summary>
        private FormTypeMapperDlg launchDialog(FormTypeMapperDataModel_Revit revitData)
        {
            var dlg = new FormTypeMapperDlg(revitData);
            dlg.ShowDialog();
            // Save the data if the user selects OK
            if (dlg.Save)
            {
                revitData.UpdateSettingsAndSerialize();
            }

            return dlg;
        }
    }
}
