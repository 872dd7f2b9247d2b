/*
 * Runs the anchor-calculation command. It refuses non-3D views, then opens the modal dialog inside
 * a transaction group whose Assimilate merges the dialog's transactions into one undo step.
 */
using ObroLix.HELPERS;
using ObroLix.Hangers;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Hangers_Revit.Commands
{
    internal static class CalculateAnchors
    {
        internal static Autodesk.Revit.UI.Result runCalculateAnchors(IBradeliaCommand_Revit bradeliaCommand_Revit) 
        {
            View view = bradeliaCommand_Revit.ActiveView;
            Autodesk.Revit.UI.UIDocument uiDoc = bradeliaCommand_Revit.ActiveUIDoc;
            Document doc = bradeliaCommand_Revit.Doc;

            if (!(view is View3D))
            {
                TaskDialog.Show("3D View Required For Anchor Calculation", "Anchor calculation requires a 3d View. Please try again from a 3D view. ");
                return Autodesk.Revit.UI.Result.Cancelled;
            }

            using (TransactionGroup transactionGroup = new TransactionGroup(doc, "Calculate Anchors"))
            {
                transactionGroup.Start();                
                // Building the data model already gathers anchors and edits the view, so that work
                // falls inside the group too.
                RunCalculateAnchorsDlg dlg = new RunCalculateAnchorsDlg(new CalculateAnchors_DataModel(uiDoc));
                dlg.ShowDialog();

                transactionGroup.Assimilate();
            }
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
