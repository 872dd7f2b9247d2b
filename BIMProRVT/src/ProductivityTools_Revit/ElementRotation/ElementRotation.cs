using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Revit.Application;
using Revit_Core.Commands;

namespace ProductivityTools_Revit.ElementRotation
{
    internal class ElementRotation : IGetsRevitResult
    {
        private UIApplication UIApp { get; }

        private UIDocument UIDoc { get; }

        private Document Doc { get; }

        public ElementRotation(UIApplication uiApp, UIDocument uiDoc)
        {
            UIApp = uiApp;
            UIDoc = uiDoc;
            Doc = UIDoc.Document;
        }

        public Result GetResult()
        {
            return this.runRotateElements();
        }

        private Result runRotateElements()
        {
            using (WarningSuppressions.SuppressDuplicateValueWarning(UIApp))
            {
                RotateElements();
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// The picks and the dialog all run inside one group. Whatever the dialog changed is
        /// assimilated on OK and rolled back otherwise.
        /// </summary>
        private void RotateElements()
        {
            using (TransactionGroup transactionGroup = new TransactionGroup(Doc, "Element Rotation"))
            {
                transactionGroup.Start();
                RunElementRotationDlg window;
                using (ElementRotationSelectionMode elementRotation = new ElementRotationSelectionMode(UIDoc))
                {
                    var element0 = elementRotation.SelectElementRotation("Select element for rotation");
                    if (element0 == null)
                    {
                        // Returning here disposes the group without assimilating it, which
                        // discards any changes made so far.
                        return;
                    }
                    var element1 = elementRotation.SelectBaseRotationElement(element0.Value.element, "Select the element around whose connection the rotation will be performed");
                    if (element1 == null)
                    {
                        return;
                    }
                    var elementRotationDataModel = new ElementRotationDataModel_Revit(Doc, element0.Value.element, element1.Value.element, element1.Value.xyz);
                    window = new RunElementRotationDlg(elementRotationDataModel);
                    window.ShowDialog();
                }
                // WPF DialogResult is nullable. Closing the window without OK counts as cancel.
                if (window.DialogResult != true)
                {
                    transactionGroup.RollBack();
                    return;
                }
                transactionGroup.Assimilate();
            }
        }
    }
}
