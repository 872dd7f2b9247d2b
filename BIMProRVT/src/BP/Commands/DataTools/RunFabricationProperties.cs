/*
 * Opens the fabrication-properties dialog for the selected FabricationPart elements and reselects
 * them once it closes. runPartData builds a Revit_FabricationPropertiesData from the parts and
 * passes it to RunFabricationPropertiesDlg. With no parts selected, it shows an error message
 * instead.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ObroLix.DrawingAndProductivity;
using ObroLix.DrawingAndProductivity.UI;
using ObroLix.HELPERS;
using BradeLia.Revit.Ribbon;
using BradeLia.Revit.Utilities;
using System.Linq;

namespace BP.Commands.DataTools
{
    [Autodesk.Revit.Attributes.Transaction(Autodesk.Revit.Attributes.TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(Autodesk.Revit.Attributes.RegenerationOption.Manual)]
    public class RunFabricationProperties : IBIMProCommand
    {
        internal static string ToolTipDes = "View and Set Fabrication Properties.";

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

        internal override BradeLiaButton Button {
            get
            {
                // This command builds no ribbon button, unlike the other data tools in this
                // folder.
                return null;
            }
        }

        private protected override Result RunMethod()
        {
            return runPartData();
        }

        private Result runPartData()
        {
            // Only the exact FabricationPart type passes. The deferred query is evaluated again
            // for Any, for ToList and for the reselection after the dialog.
            var fabParts = ElementSelections.GetSelectedElements(ActiveUIDoc).Where(x => x.GetType() == typeof(FabricationPart));

            if (fabParts.Any())
            {
                var data = new Revit_FabricationPropertiesData(ActiveUIDoc, fabParts.ToList());
                var dlg = new RunFabricationPropertiesDlg(data);
                dlg.ShowDialog();

                // Reselect the elements
                ActiveUIDoc.Selection.SetElementIds(fabParts.Select(x => x.Id).ToList());
            }
            else
            {
                // An empty selection still returns Succeeded, so the caller sees the message but
                // no failure.
                TaskDialog.Show("Error", "Please select elements to update.");
                return Result.Succeeded;
            }
            return Result.Succeeded;
        }
    }
}
